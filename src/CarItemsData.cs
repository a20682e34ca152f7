/*
 * Holds the item table for one car and answers lookups on it. Items are addressed either by array
 * index or by position among items of the same category. A selection is stored in
 * PlayerPrefsWrapper under owner;category as seven semicolon-separated fields:
 * changeType;part;subPart;changeTo;price;xp;values. The GetSelected methods and the string GetItem
 * parse that text back into a probe Item and return the array entry equal to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarItemsData : ScriptableObject {
	
	string _owner;
	public Item[] items;
	public string owner
	{
		get
		{
			return _owner;
		}
		// Null or empty is stored as is, because ToLower cannot be called on null; any other owner
		// is lowercased so the keys match.
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				_owner = value;
			}
			else
			{
				_owner = value.ToLower();
			}
		}
	}
	
	/// <summary>
	/// Index in the whole array, matched by Item.Equals, or -1.
	/// </summary>
	public int GetItemId(Item item)
	{
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].Equals(item))
			{
				return i;
			}
		}
		return -1;
	}
	/// <summary>
	/// Counts same-category items before the match: with categories A,B,A,A and the item at index
	/// 3, the result is 2. Returns -1 if the item is absent.
	/// </summary>
	public int GetItemIdInCategory(Item item)
	{
		int counter = 0;
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].Equals(item))
			{
				return counter;
			}else{
				if (item.category == items[i].category)
				{				
					counter++;
				}
			}
		}
		return -1;
	}
	/// <summary>
	/// Numbering matches GetItemIdInCategory: id 1 among categories A,B,A returns the item at index
	/// 2.
	/// </summary>
	public Item GetItem(string category, int id)
	{
		int tempId = 0;
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].category == category)
			{
				if (tempId == id)
				{
					return items[i];
				}
				tempId++;
			}
		}
		Debug.LogWarning("item od category " + category + " index of " + id + " not found ");
		return null;
	}
    /// <summary>
    /// Matches on a substring of changeTo and returns the first hit in array order.
    /// </summary>
    public Item GetItemWhichContains(string category, string val)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].category == category && items[i].changeTo.Contains(val))
            {
                return items[i];
            }
        }
        Debug.LogWarning("item od category " + category + " which contains " + val + " not found ");        
        return null;
    }
    public Item GetRandomItemWhichContains(string category, string val)
    {
        List<Item> its = new List<Item>();
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].category == category && items[i].changeTo.Contains(val))
            {
                its.Add(items[i]);
            }
        }
        if (its.Count > 0)
        {
            // Random.Range with int bounds excludes the upper bound, so every index from 0 to
            // Count-1 is possible.
            return its[Random.Range(0, its.Count)];
        }
        Debug.LogWarning("item od category " + category + " which contains " + val + " not found ");
        return null;
    }
	public Item[] GetItems(string category)
	{
		List<Item> temp = new List<Item>();
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].category == category)
			{
                // Writes economy star and money into the shared array entries, so later reads see
                // these values; entries whose economy key is nil keep their own values.
                EconomyDataBase.EconomyData ed = EconomyManager.Instance.GetDataForKey(items[i].name);
                if (ed.key != "nil")
                {
                    items[i].xp = ed.star;
                    items[i].price = ed.money;
                }
				temp.Add(items[i]);				
			}
		}
		
		return temp.ToArray();
	}
    /// <summary>
    /// Walks category positions 0, 1, 2 and so on until it finds an item with zero price and zero
    /// xp. When the positions run out, GetItem logs a warning and null is returned.
    /// </summary>
    public Item getFirsFreeItem(string category)
    {
        bool loop = true;
        int id = 0;
        while (loop)
        {
            Item i = GetItem(category, id);
            if (i == null)
            {
                return null;
            }
            if (i.price == 0 && i.xp == 0)
            {
                return i;
            }
            id++;
        }
        return null;
    }
    public Item getFirsFreeItemWhichContains(string category, string val)
    {
        // Returns null early when no item of the category contains val at all.
        Item first = GetItemWhichContains(category, val);
        if (first == null)
        {
            return null;
        }
        for (int id = 0; id < items.Length; id++)
        {
            Item i = items[id];
            if (i.category == category && i.changeTo.Contains(val) && i.price == 0 && i.xp == 0)
            {
                return i;
            }
        }
        return null;
    }
	public Item GetSelectedItem(string category)
	{
		string key = owner.ToLower() + ";" + category;
		string item = PlayerPrefsWrapper.GetString(key, string.Empty);		
		if (item == string.Empty)
		{
			return null;
		}		
		
		Item itm = new Item();
		itm.owner = owner.ToLower();
		itm.category = category;
		
		string[] attributes = item.Split(';');
		
		// Enum.Parse and int.Parse throw on malformed fields, and text with fewer than seven
		// fields throws an index error.
		itm.changeType = (Item.ChangeType) System.Enum.Parse(typeof(Item.ChangeType), attributes[0]);
		itm.part = attributes[1];
		itm.subPart = attributes[2];
		itm.changeTo = attributes[3];
		itm.price = int.Parse(attributes[4]);
		itm.xp = int.Parse(attributes[5]);
		itm.setValues(attributes[6]);
		// Returns the stored array entry equal to the parsed one so callers get the shared
		// instance, or null if it no longer exists. The saved value has no name, so each entry's is taken.
		foreach (Item i in items)
		{
			itm.name = i.name;
			if (i.Equals(itm))
			{
				return i; 
			}
		}

		return null;
	}
    public Item GetSelectedItemWhichContains(string category, string changeTo)
    {
        string key = owner.ToLower() + ";" + category;
        string item = PlayerPrefsWrapper.GetString(key, string.Empty);
        if (item == string.Empty)
        {
            return null;
        }
        
        Item itm = new Item();
        itm.owner = owner.ToLower();
        itm.category = category;
        
        string[] attributes = item.Split(';');
        
        itm.changeType = (Item.ChangeType)System.Enum.Parse(typeof(Item.ChangeType), attributes[0]);
        itm.part = attributes[1];
        itm.subPart = attributes[2];
        itm.changeTo = attributes[3];
        // If the saved changeTo lacks the wanted text, the first free item that has it supplies
        // changeTo instead, so a saved choice that does not fit falls back to a free one before
        // matching.
        if (!attributes[3].Contains(changeTo))
        {
            Item freeItem = getFirsFreeItemWhichContains(category, changeTo);
            if (freeItem != null)
            {
                itm.changeTo = freeItem.changeTo;
            }
        }
        itm.price = int.Parse(attributes[4]);
        itm.xp = int.Parse(attributes[5]);
        itm.setValues(attributes[6]);

        foreach (Item i in items)
        {
            itm.name = i.name;
            if (i.Equals(itm))
            {
                return i;
            }
        }
        return null;
    }
    public Item GetItem(string category, string val)
    {
       
        Item itm = new Item();
        itm.owner = owner.ToLower();
        itm.category = category;
        // An empty value means nothing was chosen, so the first free item of the category is
        // returned without parsing.
        if (val == string.Empty)
        {
            return getFirsFreeItem(category);
        }
        string[] attributes = val.Split(';');
        
        itm.changeType = (Item.ChangeType)System.Enum.Parse(typeof(Item.ChangeType), attributes[0]);
        itm.part = attributes[1];
        itm.subPart = attributes[2];
        itm.changeTo = attributes[3];
        itm.price = int.Parse(attributes[4]);
        itm.xp = int.Parse(attributes[5]);
        itm.setValues(attributes[6]);
        foreach (Item i in items)
        {
            itm.name = i.name;
            if (i.Equals(itm))
            {                                
                return i;
            }
        }

        return null;
    }
	/// <summary>
	/// Maps an equal copy back to the array's own instance, or returns null.
	/// </summary>
	public Item GetReferneceItem(Item item)
	{
		foreach (Item i in items)
		{
			if (i.Equals(item))
			{
				return i;
			}
		}
		return null;
	}
	public string[] GetAllCategories()
	{
		// The dictionary serves only as a set to drop repeated categories.
		Dictionary<string, bool> cates = new Dictionary<string, bool>();		
		foreach (Item i in items)
		{
			if (!cates.ContainsKey(i.category))
			{
				cates.Add(i.category, true);
			}
		}
		// Returns null, not an empty array, when there are no items.
		if (cates.Keys.Count == 0)
		{
			return null;
		}
		string[] t = new string[cates.Keys.Count];
		int counter = 0;
		foreach (var q in cates.Keys)
			{
				t[counter] = q;
				counter++;
			}
		return t;
	}
	public int GetItemsCount(string category)
	{
		int temp = 0;
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].category == category)
			{
				temp++;
			}
		}
		return temp;
	}
}
