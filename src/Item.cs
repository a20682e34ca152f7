/*
 * Models one car-customization option and its saved state. Change walks a GameObject tree and,
 * depending on changeType, toggles matching children, swaps a texture or replaces children with a
 * prefab. Each success sets IsApplied, which clears IsApplied on the other items of the same
 * category in the owning CarItemsData, and then NotifyCombination applies any CombinationAnd or
 * CombinationOR items that list this item's index. Purchase and selection are kept in
 * PlayerPrefsWrapper under keys built from owner, category and the item's fields, and GetItem
 * parses the selection string back. Combination items cannot be bought or selected.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System;
using Prime31;
using System.Text;
using System.Linq;
using HutongGames.PlayMaker;

[System.Serializable]
public class Item
{
	public enum ApplyType { Private, Public }
	public enum ChangeType { SelectOne, ChangeMesh, ChangeTexture, ChangeProperties, CreateNew }
	public enum CombinationType { None, CombinationAnd, CombinationOR }

	public string owner = string.Empty;
	public string name = string.Empty;
	private bool isApplied = false;
    public string part = string.Empty;
    public string subPart = string.Empty;
    public string changeTo = string.Empty;
    public ApplyType applyType = ApplyType.Private;
	/// <summary>
	/// Filled lazily from the CustomizeCar on rootObj, so Change must have set rootObj before
	/// IsApplied is set to true or NotifyCombination runs.
	/// </summary>
	private CarItemsData objectOwner;

    public ChangeType changeType = ChangeType.SelectOne;
    public CombinationType combinationType = CombinationType.None;

	/// <summary>
	/// Indices into the owner's items array, read only when combinationType is CombinationAnd or
	/// CombinationOR.
	/// </summary>
	public int[] combination;


	public string category;
	public int price;
	public int xp;
    public string[] values;

	private GameObject obj;
	private GameObject rootObj;
	public string animation;

	public bool IsApplied {
		get {
			return isApplied;
		}
		set {
			isApplied = value;
			// Setting true keeps at most one applied item per category. The other items of this
			// category in the owner's list have the backing field cleared directly, which skips
			// this setter. Setting false touches nothing else.
			if (isApplied == true) {
				if(objectOwner == null){
					CustomizeCar car = rootObj.GetComponent<CustomizeCar>();
					if(car && car.Data)
						objectOwner = car.Data;
				}
				if(objectOwner != null){
					Item[] items = objectOwner.GetItems(category);
					foreach(Item i in items){
						if(i.Equals(this) == false)
							i.isApplied = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Field-by-field comparison that ignores owner, combinationType and animation. When either
	/// side's values or combination is null, that array is not compared at all.
	/// </summary>
	public bool Equals(Item item){
		if(this == null && item == null)
			return true;
		else if(this == null || item == null)
			return false;
		if(this.applyType != item.applyType)
			return false;
		if(this.changeType != item.changeType)
			return false;
		if(this.category != item.category)
			return false;
		if(this.name != item.name)
			return false;
		if(this.part != item.part)
			return false;
		if(this.subPart != item.subPart)
			return false;
		if(this.changeTo != item.changeTo)
			return false;
		if(this.price != item.price)
			return false;
		if(this.xp != item.xp)
			return false;
		if(this.values != null && item.values != null){
			if(this.values.Length != item.values.Length)
				return false;
		}
		if(this.combination != null && item.combination != null){
			if(this.combination.Length != item.combination.Length)
				return false;
		}
		if(this.values != null && item.values != null){
			for(int i = 0;i < this.values.Length;i++){
				if(this.values[i] != item.values[i])
					return false;
			}
		}
		if(this.combination != null && item.combination != null){
			for(int i = 0;i < this.combination.Length;i++){
				if(this.combination[i] != item.combination[i])
					return false;
			}
		}
		return true;
	}

	public bool IsPurchasable()
	{
		if(this.combinationType == CombinationType.CombinationAnd ||
		 	this.combinationType == CombinationType.CombinationOR)
			return false;
		// Both balances must cover the cost: for example, price 500 and xp 3 against Money 600 and
		// Star 2 gives false.
		int m = PlayerPrefsWrapper.GetInt ("Money", 0);
		int xp = PlayerPrefsWrapper.GetInt ("Star", 0);
		if (m >= this.price && xp >= this.xp)
			return true;
		else
			return false;
	}
	public bool IsPurchased()
	{
		if(this.combinationType == CombinationType.CombinationAnd ||
		   this.combinationType == CombinationType.CombinationOR)
			return false;
        // Free items count as owned without a lookup.
        if (this.price <= 0 && this.xp <= 0)
			return true;
		else {
			// Purchase key: owner "CarA", category "wheels", ChangeTexture, part "rim", empty
			// subPart, changeTo "tex1", price 100, xp 0 and no values give
			// "cara;wheels;ChangeTexture;rim;;tex1;100;0;". DoPurchase writes the same key.
			string str = this.owner.ToLower () + ";" + this.category +";"+ this.changeType.ToString ()+";"+ this.part +";"+ this.subPart +";"+ this.changeTo
			              +";"+ this.price +";"+ this.xp +";"+ this.getValuesString ();
			int num = PlayerPrefsWrapper.GetInt (str, 0);
			if (num == 0)
				return false;
			else
				return true;
		}
	}
	public bool DoPurchase()
	{
		if(this.combinationType == CombinationType.CombinationAnd ||
		   this.combinationType == CombinationType.CombinationOR)
			return false;
		int num = PlayerPrefsWrapper.GetInt ("Money", 0);
		int num2 = PlayerPrefsWrapper.GetInt ("Star", 0);
		num -= this.price;
		num2 -= this.xp;
			PlayerPrefsWrapper.SetInt("Money",num);
			// The price is also added to the running total kept under "S5".
			int s5=PlayerPrefsWrapper.GetInt("S5",0);
			PlayerPrefsWrapper.SetInt("S5",s5+price);
			PlayerPrefsWrapper.Save();
			string str = this.owner.ToLower () + ";" + this.category +";"+ this.changeType.ToString ()+";"+ this.part +";"+ this.subPart +";"+ this.changeTo
				+";"+ this.price +";"+ this.xp +";"+ this.getValuesString ();
			// Uses the same key format that IsPurchased reads, so IsPurchased returns true
			// afterwards.
			PlayerPrefsWrapper.SetInt(str,1);
			PlayerPrefsWrapper.Save();
			return true;
	}
	public void Select()
	{
		if(this.combinationType == CombinationType.CombinationAnd ||
		   this.combinationType == CombinationType.CombinationOR)
			return;
		// One selection per owner and category: selecting another item of the category overwrites
		// this entry. The value holds the seven fields that GetItem parses back, with values
		// joined by commas.
		string key = this.owner.ToLower () + ";" + this.category;
		string changeValue = this.changeType.ToString ()+";" +this.part+";" +this.subPart+";" +this.changeTo
			+";"+ this.price +";"+ this.xp +";"+ this.getValuesString ();
		PlayerPrefsWrapper.SetString (key, changeValue);
	}
	public bool IsSelected()
	{
		if(this.combinationType == CombinationType.CombinationAnd ||
		   this.combinationType == CombinationType.CombinationOR)
			return false;
		string key = this.owner.ToLower () + ";" + this.category;
		string stored = PlayerPrefsWrapper.GetString (key, string.Empty);
		if (stored == string.Empty)
			return false;
		else {
			// This is an exact string match, so a later change to price or xp, for example from
			// the economy override in GetItems, makes an earlier selection read as not selected.
			string val = this.changeType.ToString () + ";" + this.part + ";" + this.subPart + ";" + this.changeTo
				+ ";" + this.price + ";" + this.xp + ";" + this.getValuesString ();
			if (stored == val)
				return true;
		}
	    return false;
	}

	public void Change(GameObject gameObject)
	{

        if (gameObject == null) 
			return;
		// The first call fixes rootObj and recursive calls on children keep it, so
		// NotifyCombination receives the object this item was first changed on, not the current
		// child.
		obj = gameObject;
		if (rootObj == null)
			rootObj = obj;
		Item i = this;

        string objName = obj.name.ToLower();
		string changeTo = i.changeTo.ToLower();
		// Matching is lowercase substring matching. With part "spoiler" and changeTo "spoiler02",
		// a child named "Spoiler02" is activated and "Spoiler01" is deactivated, while objects
		// whose name lacks "spoiler" are left alone.
		if(i.changeType == Item.ChangeType.SelectOne){
			if(i.part == string.Empty)
				return;
			if(objName.Contains(i.part.ToLower())){
				if(objName.Contains(changeTo)){
					obj.SetActiveRecursively(true);
					i.IsApplied = true;
					i.NotifyCombination(rootObj);
				}
				else
					obj.SetActiveRecursively(false);
			}
		}
        else if (i.changeType == Item.ChangeType.ChangeMesh)
        {
        }
		else if(i.changeType == Item.ChangeType.ChangeTexture){
			if(string.IsNullOrEmpty(i.changeTo))
				return;
			// part may list several space-separated names, any of which selects the object;
			// objects without a renderer are skipped.
			string[] parts = i.part.ToLower().Split(' ');
			foreach (string part in parts) {
                if (obj.renderer != null && objName.Contains(part.ToLower()))
                {
					if(i.subPart == string.Empty) 
	                {
						int val;
						// A numeric changeTo loads no texture; it only marks the item applied and
						// notifies combinations.
						if(int.TryParse(i.changeTo,out val)){
							i.IsApplied = true;
							i.NotifyCombination(rootObj);
						}
						else{
							// changeTo is a Resources path, and the loaded texture becomes the
							// main texture of the first material.
							Texture2D tex = (Texture2D)Resources.Load(i.changeTo, typeof(Texture2D));
							obj.renderer.materials[0] = new Material (obj.renderer.materials[0]);
							obj.renderer.materials[0].mainTexture = tex;
							i.IsApplied = true;
							i.NotifyCombination(rootObj);
						}
	                } else
                    {
	                    for (int materialIndex = 0; materialIndex < obj.renderer.materials.Length; materialIndex++)
                        {
	                       // Unlike part, subPart is matched case-sensitively against material
	                       // names, and only the first matching material is changed.
	                       if(obj.renderer.materials[materialIndex].name.Contains(i.subPart) == true)
	                        {
	                            int val;
	                            if(int.TryParse(i.changeTo,out val)){
									i.IsApplied = true;
									i.NotifyCombination(rootObj);
								}
								else{
									Texture2D tex = (Texture2D)Resources.Load(i.changeTo, typeof(Texture2D));
		                            obj.renderer.materials[materialIndex] = new Material (obj.renderer.materials[materialIndex]);
		                            obj.renderer.materials[materialIndex].mainTexture = tex;
		                            i.IsApplied = true;
		                            i.NotifyCombination(rootObj);
								}
	                            break;
	                        }
	                    }
					}
                }
            }
		}
        else if (i.changeType == Item.ChangeType.CreateNew)
        {
            // Remove the current children before adding the new part
            if (objName.Contains(i.part.ToLower()))
            {
				// Destroy is deferred to the end of the frame, so the recursion below still visits
				// the old children when no clone is added.
				foreach (Transform child in obj.transform)
				{
					GameObject.Destroy(child.gameObject);
				}
                // With a prefab, the clone is parented under obj using the prefab's own local
                // position, rotation and scale. The return skips the recursion so the new clone is
                // not visited; without a prefab, control falls through to the recursion.
                GameObject prefab = Resources.Load(i.changeTo) as GameObject;
                if (prefab)
                {
                    GameObject clone = (GameObject)GameObject.Instantiate(prefab);
                    clone.transform.parent = obj.transform;
                    clone.transform.localPosition = prefab.transform.localPosition;
                    clone.transform.localRotation = prefab.transform.localRotation;
                    clone.transform.localScale = prefab.transform.localScale;
                    return;
                }
            }
        }
		// Every branch except a successful CreateNew continues into all children, so the whole
		// subtree below the given object is visited.
		foreach (Transform transform in obj.transform)
        {
			i.Change(transform.gameObject);
		}
    }
    /// <summary>
    /// Rebuilds the selected item from the string that Select stored. With nothing stored, it
    /// returns an item with only owner and category set. A stored string needs all seven fields, or
    /// indexing data fails.
    /// </summary>
    public static Item GetItem(string owner, string category)
    {
        string key = owner.ToLower() + ";" + category;
        string stored = PlayerPrefsWrapper.GetString(key,string.Empty);
		Item result = new Item();
		result.owner = owner.ToLower ();
		result.category = category;
        if (stored == string.Empty)
            return result;
		else {
			string[] data = stored.Split(';');
			result.changeType = (Item.ChangeType)Enum.Parse(typeof(Item.ChangeType),data[0]);
			result.part = data[1];
			result.subPart = data[2];
			result.changeTo = data[3];
			result.price = int.Parse(data[4]);
			result.xp = int.Parse(data[5]);
			result.setValues(data[6]);
		}
        return result;
    }
    public static Item[] GetItems(string owner, string category)
    {
        // Loads the asset named after the lowercased owner plus "_items" and returns null when it
        // is missing.
        CarItemsData data = (CarItemsData)Resources.Load(owner.ToLower()+"_items", typeof(CarItemsData));
		if(data == null){
			Debug.LogError("no item for : " + owner);
			return null;
		}
		List<Item> result = new List<Item>();
	    for (int i = 0; i < data.items.Length; i++)
		{
			if(data.items[i].category == category){
				EconomyDataBase.EconomyData dd = EconomyManager.Instance.GetDataForKey(data.items[i].name);
				// An economy entry whose key is "nil" means no override. Otherwise its star and
				// money replace xp and price on the loaded asset's own items, which are the same
				// instances that are returned.
				if(dd.key != "nil"){
					data.items[i].xp=dd.star;
					data.items[i].price=dd.money;
				}
				result.Add (data.items[i]);
			}
		}
		return result.ToArray ();
    }

	private string getValuesString(){
		if (this.values == null || this.values.Length == 0)
			return string.Empty;
		else {
			string str = string.Empty;
			// Joins with commas, so {"1","2","3"} gives "1,2,3"; a null or empty array gives an
			// empty string.
			for(int i = 0; i < this.values.Length;i++){
				if(i==0)
					str = this.values[i];
				else
					str = str +","+ this.values[i];
			}
			return str;
		}
	}
	public void setValues(string str){
		// An empty string leaves any existing values untouched; otherwise splitting on commas
		// reverses getValuesString.
		if (str == null || str == string.Empty)
			return;
		this.values = str.Split (',');
	}

	/// <summary>
	/// Combination items return at once, so a combination never triggers further combinations.
	/// </summary>
	public void NotifyCombination(GameObject obj){
		if(this.combinationType == CombinationType.CombinationAnd)
			return;
		else if(this.combinationType == CombinationType.CombinationOR)
			return;
		if(objectOwner == null){
			CustomizeCar car = rootObj.GetComponent<CustomizeCar>();
			if(car && car.Data)
				objectOwner = car.Data;
		}
		if(objectOwner == null)
			return;
		int index = objectOwner.GetItemId (this);

		for (int i = 0; i < objectOwner.items.Length; i++) {
			if(objectOwner.items[i].combinationType == Item.CombinationType.CombinationAnd){
				bool found = false;
				for(int j = 0;j < objectOwner.items[i].combination.Length;j++){
					if(objectOwner.items[i].combination[j] == index){
						found = true;
						break;
					}
				}
				if(found == false)
					continue;
				// For CombinationAnd, every listed item must be applied. With combination {2, 5}
				// and this item at index 5, items[2].IsApplied and items[5].IsApplied must both be
				// true before the combined item's Change runs on obj.
				for(int j = 0;j < objectOwner.items[i].combination.Length;j++){
					if(objectOwner.items[objectOwner.items[i].combination[j]].IsApplied==false){
						found = false;
						break;
					}
				}
				if(found == false)
					continue;
				objectOwner.items[i].Change(obj);
			}
			else if(objectOwner.items[i].combinationType == Item.CombinationType.CombinationOR){
				bool found = false;
				for(int j = 0;j < objectOwner.items[i].combination.Length;j++){
					if(objectOwner.items[i].combination[j] == index){
						found = true;
						break;
					}
				}
				if(found == false)
					continue;
				// For CombinationOR, membership alone is enough: the combined item is changed
				// whenever any listed item is applied.
				objectOwner.items[i].Change(obj);
			}
		}
	}
	public string Dump(){
		string result = string.Empty;
		Debug.LogError ("Not Implemented");
		return result;
	}
	public void Set(string dataString){
		Debug.LogError ("Not Implemented");
	}
}
