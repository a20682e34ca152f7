/*
 * Lazily created singleton that loads the statistic definitions from resources into a static list.
 * Before each update it copies star, money and xp from economy data onto entries whose lookup key
 * isn't "nil". It also marks entries completed when their stored value is 1. UpdateStatistic saves
 * under the key that matches, ignoring case, only when the new value is larger.
 */
using System;
using UnityEngine;

public class StatisticsManager {
	
	private static StatisticsManager instance;
	
	public static StatisticInfo[] statisticList;
	
	StatisticsManager() {		
		StatisticInfoData sid = Resources.Load("statisticList", typeof(StatisticInfoData)) as StatisticInfoData;
		statisticList = sid.statisticList;
		updateDataFromPrefs();
	}
	
	public static StatisticsManager Instance {
		get {
			if(instance == null) {
				instance = new StatisticsManager();				
			}		
			return instance;
		}
	}
	
	void updateDataFromPrefs() {
		for (int i = 0; i < statisticList.Length; i++) {
			StatisticInfo s = statisticList[i];
			
			EconomyDataBase.EconomyData e = EconomyManager.Instance.GetDataForKey(s.key);
			if(e.key!="nil") {
				s.star = e.star;
				s.money = e.money;
				s.xp = e.xp;
			}
			
			int pStatus = PlayerPrefsWrapper.GetInt(s.key, 0);
			if(pStatus == 1) {
				s.isCompleted = true;
			} 				
		}		
	}	
		
	public void UpdateStatistic(string sKey, int sValue) {
		updateDataFromPrefs();		
		foreach (StatisticInfo s in statisticList) {
			if(s.key.ToLower() == sKey.ToLower()) {
				int a = PlayerPrefsWrapper.GetInt(s.key,0);
				// With 5 stored, a value of 7 is saved, while 5 or 3 leave it unchanged.
				if(sValue > a) {
                    PlayerPrefsWrapper.SetInt(s.key, sValue);
					break;
				}					
			}
		}
	}
}
