/*
 * Holds one visual-upgrade category: its name and its items, each with a scene object, shop text,
 * price, XP requirement, part key and sprite name.
 */
using UnityEngine;

[System.Serializable]
public class CarVisual : MonoBehaviour {

	[System.Serializable]
	public class Item{
		public GameObject obj;
		public string name = "Part 0";
		public string desc = "Spoiler";
		public int level = 1;
		public int price = 100;
		public int xp = 5;
		public string partKey = "0";
		public string image = "CarPack1";

	}
	
	public string categoryName;
	public Item[] itemList;
	// Use this for initialization
	void Start () {
	
	}

	
}
