using UnityEngine;
using System.Collections.Generic;
[System.Serializable]

public class EconomyDataBase : ScriptableObject
{
	
	/// <summary>
	/// One reward row, looked up by a key such as "lights;2".
	/// </summary>
	[System.Serializable]
	public class EconomyData
	{
		public string key;      //the mod key
		public int star;        //amount of star we need to give when the mod is upgraded/selected
		public int money;       //amount of money we need to give when the mod is upgraded/selected
		public int xp;          //amount of xp we need to give when the mod is upgraded/selected
		public string extra;    //extra string for future use
		
		
		/// <summary>
		/// Defaults make a missing entry award nothing.
		/// </summary>
		public EconomyData()
		{
			key = "nil";  
			star = 0;    
			money = 0;   
			xp = 0;      
			extra = "nil"; 
		}
	}
	
	
	
	
	
	public List<EconomyData> items;  //container

}
