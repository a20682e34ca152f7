using UnityEngine;
using System.Collections.Generic;
public class EconomyManager
{
	//singleton for global use
	private static EconomyManager instance;
	
	//dictionary of economy data to be accessed easly as we need to search star money and xp when needed by instert id as "lights;2"
	public static Dictionary<string, EconomyDataBase.EconomyData> items;
		
	//load and set data at constructor
	public EconomyManager()
	{
		// A missing asset leaves an empty dictionary, so every lookup returns the zero-reward
		// default.
		EconomyDataBase asset= (EconomyDataBase)Resources.Load("EconomyDataBase" , typeof(EconomyDataBase));
	
		//data container
		items = new Dictionary<string, EconomyDataBase.EconomyData>();
	
	
		if(asset == null)
		{
			return;
		}
		
		int itemCount = asset.items.Count;
		
		for(int i = 0 ;i < itemCount ; i++)
		{
			// Dictionary.Add throws on a duplicate key, stopping the load at that row.
			items.Add(asset.items[i].key , asset.items[i]);
		}
	}
	
	
	public static EconomyManager Instance
	{
		get
		{
			
			if(instance == null)
			{
				instance = new EconomyManager();
			}
			
			return instance;
		}
	}
	
	
	//helper method to search data
	public EconomyDataBase.EconomyData GetDataForKey(string key)
	{
		// Unknown keys return a fresh zero-reward instance rather than null.
		if(items == null)
			return null;
		
		if(items.ContainsKey(key))
			return items[key];
		else
		{
			//return empty instance
			return new EconomyDataBase.EconomyData();
		}
		
		
	}
}
