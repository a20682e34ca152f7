/*
 * Builds and applies a car's look and handling from per-model item data, loaded from Resources as
 * owner plus "_items" and instantiated as a private copy on first use. DoCustomize walks a fixed
 * list of categories, taking the saved selection for a player car, or the first free item or an
 * item by upgrade index for an AI car, saving and applying each. Dump writes the player's saved
 * choices as a string that SetCustomize parses and applies. On network spawn the owning side
 * customizes itself and sends that string by RPC to other peers.
 */
using UnityEngine;

//this is a container class for the actual data
public class CustomizeCar : MonoBehaviour
{
	/// <summary>
	/// Instantiate copies the loaded asset, so setting owner on this copy leaves the Resources
	/// asset untouched.
	/// </summary>
	private CarItemsData data;
	//load the current customize settings
	
	public bool isAI = false;
	
	/// <summary>
	/// Item index for AI physics, tyreMesh and engineMesh when not -1; DoCustomize sets it to 0
	/// when it falls back to the first free physics item.
	/// </summary>
	public int upgrade = -1;
	
	/// <summary>
	/// Empty means the saved car_body_model preference is used, then the first entry of the
	/// carsList asset.
	/// </summary>
	public string owner = string.Empty;
	
	/// <summary>
	/// After the first access every call returns the same private copy.
	/// </summary>
	public CarItemsData Data
	{
		get
		{
 			if(data == null)
			{
				CarItemsData itemData =(CarItemsData)Resources.Load(owner +"_items" , typeof(CarItemsData));
				data = ( CarItemsData)Instantiate(itemData);
				
				data.owner = owner;
			}
			if(data == null)
			{
				Debug.LogError("no items for " + owner);
				return null;
			}
			
			return data;
		}
	}
		
	/// <summary>
	/// RPCMode.Others excludes the sender, which has already applied its own customization.
	/// </summary>
	void OnNetworkInstantiate(NetworkMessageInfo info) 
	{
		
		if(networkView.isMine)
		{
			DoCustomize();	
			
			string dump = Dump();
			networkView.RPC("receiveCustomizeCar" , RPCMode.Others , owner , dump);
		}
	}
	
	[RPC]
	void receiveCustomizeCar(string owner , string dataString)
	{
		this.owner = owner;
		// This load path checks the asset and stops with an error before instantiating.
		if(data == null)
		{
			CarItemsData itemData =(CarItemsData)Resources.Load(owner +"_items" , typeof(CarItemsData));
			if(itemData == null)
			{
				Debug.LogError("no items for " + owner);
				return;
			}
			data = ( CarItemsData)Instantiate(itemData);
				
			data.owner = owner;
		}
		
		SetCustomize(dataString);
	}
	
	
	void Awake ()
	{
		
	}
	
	/// <summary>
	/// Looks an item up by numeric id and tags it with this car's owner; used for AI upgrade picks.
	/// </summary>
	Item getItem(string category , int id )
	{
		if(data == null)
		{
			CarItemsData itemData =(CarItemsData)Resources.Load(owner +"_items" , typeof(CarItemsData));
			data = ( CarItemsData)Instantiate(itemData);
			
			data.owner = owner;
		}
		
		if(data == null)
			return null;
		
		Item item = data.GetItem(category , id);
		
		if(item != null)
			item.owner = owner;
		
		return item;
	}
	
	//retrive the active item in the category
	public Item GetItem(string category)
	{
		
		if(data == null)
		{
			CarItemsData itemData =(CarItemsData)Resources.Load(owner +"_items" , typeof(CarItemsData));
			data = ( CarItemsData)Instantiate(itemData);
			
			data.owner = owner;
		}
		
		Item item = data.GetSelectedItem(category);
		//  something went wrong get the first non-payment item of the category
		if(item == null)
			item = data.getFirsFreeItem(category);
		
		return item;
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	public void SetItemWhichContains(string category, string val)
	{
		
		// The same two-step owner fallback is repeated in DoCustomize, DoRandomCustomize, Dump and
		// SetCustomize.
		if(owner == string.Empty)
		{
			owner = PlayerPrefsWrapper.GetString("car_body_model" , string.Empty);
		}
		
		if(owner == string.Empty)
		{
			//first car of the list
			CarListData carList = (CarListData)Resources.Load("carsList", typeof(CarListData));
			owner = carList.cars[0].model;
		}
			
		
		if(data == null)
		{
			CarItemsData itemData =(CarItemsData)Resources.Load(owner+"_items" , typeof(CarItemsData));
			data = ( CarItemsData)Instantiate(itemData);
			
			data.owner = owner;
		}
		
		//get active items
		Item item = null;
		// AI cars, and player cars with no saved match, get a random matching item; only player
		// cars save the result with Select.
		if(!isAI)
			item = data.GetSelectedItemWhichContains(category,val);
		
		if(isAI || item == null)
			item = data.GetRandomItemWhichContains(category,val);
			
		//save for future use
		if(item != null)
		{
			//save it for future use
			if(!isAI)
				item.Select();
			//apply it
			item.Change(gameObject);
		}
	}
	
	public void DoCustomize()
	{
		if(owner == string.Empty)
		{
			owner = PlayerPrefsWrapper.GetString("car_body_model" , string.Empty);
		}
		
		if(owner == string.Empty)
		{
			//first car of the list
			CarListData carList = (CarListData)Resources.Load("carsList", typeof(CarListData));
			owner = carList.cars[0].model;
		}
			
		
		if(data == null)
		{
			CarItemsData itemData =(CarItemsData)Resources.Load(owner+"_items" , typeof(CarItemsData));
			data = ( CarItemsData)Instantiate(itemData);
			
			data.owner = owner;
		}
		
		
		string[] categories =  data.GetAllCategories();
		
		
		//exhaust
		Item item = null;
		if(!isAI)
			item = data.GetSelectedItem("exhaust");
		
		if(isAI || item == null)
			item = data.getFirsFreeItem("exhaust");
			
		//save for future use
		if(item != null)
		{
			//save it for future use
			if(!isAI)
				item.Select();
			//apply it
			item.Change(gameObject);
		}
		
		//bodyTexture
		item = null;
		if(!isAI)
			item = data.GetSelectedItem("bodyTexture");

		if(isAI || item == null)
			item = data.getFirsFreeItem("bodyTexture");
			
		//save for future use
		if(item != null)
		{
			//save it for future use
			if(!isAI)
				item.Select();
			//apply it
			item.Change(gameObject);
		}
		
		
		//racer
		item = null;
		if(!isAI)
			item = data.GetSelectedItem("racer");

		if(isAI || item == null)
			item = data.getFirsFreeItem("racer");
			
		//save for future use
		if(item != null)
		{
			//save it for future use
			if(!isAI)
				item.Select();
			//apply it
			item.Change(gameObject);
		}
		
		
		
		//physics
		item = null;
		if(!isAI)
			item = data.GetSelectedItem("physics");
		
		// An AI car with upgrade -1 skips the first branch with item still null, so it also gets
		// the first free item and upgrade becomes 0. A player car with no saved physics item takes
		// the same path.
		if(isAI && upgrade != -1)
			item = getItem("physics" , upgrade);
		else if(item == null)
		{
			item = data.getFirsFreeItem("physics");
			upgrade = 0;
		}
		if(item != null)
		{
			//save it for future use
			
			if(!isAI)
				item.Select();
			//values[0] extra power
			//values[1] extra grip
			//values[2] extra turn
			
			int extraPower = int.Parse(item.values[0]);
			int extraGrip = int.Parse(item.values[1]);
			int extraTurnnSpeed = int.Parse(item.values[2]);
			
			CarControl carControl = GetComponent<CarControl>();
			
			
			// Each value is a percentage: extraGrip 20 gives a factor of 1 + 20 * 0.01 = 1.2, and
			// 0 gives 1. The factors multiply the values CarControl already holds.
			if(carControl)
			{
				//modify wheel grip
				carControl.ForwardWheelFriction.grip *= 1 + ( extraGrip * 0.01f );
				carControl.SidewaysWheelFriction.grip *= 1 + ( extraTurnnSpeed * 0.01f );
				carControl.SidewaysWheelFriction.gripRange *= 1 + ( extraTurnnSpeed * 0.01f );
				carControl.motorPerformancePeak  *= 1 + ( extraPower * 0.01f );
			}
			
		}
		
		//tyreMesh
		item = null;
		if(!isAI)
			item = data.GetSelectedItem("tyreMesh");
		
		if(isAI && upgrade != -1)
			item = getItem("tyreMesh" , upgrade);
		else if(item == null)
			item = data.getFirsFreeItem("tyreMesh");
			
		//save for future use
		if(item != null)
		{
			//save it for future use
			if(!isAI)
				item.Select();
			//apply it
			item.Change(gameObject);
		}
		
		//tyreTexture
		item = null;
		if(!isAI)
			item = data.GetSelectedItem("tyreTexture");

		if(isAI || item == null)
			item = data.getFirsFreeItem("tyreTexture");
			
		//save for future use
		if(item != null)
		{
			//save it for future use
			if(!isAI)
				item.Select();
			//apply it
			item.Change(gameObject);
		}
		

		//lights
		item = null;
		if(!isAI)
			item = data.GetSelectedItem("lights");

		if(isAI || item == null)
			item = data.getFirsFreeItem("lights");
		
		
		if(item != null)
		{

			//save it for future use
			
			if(!isAI)
				item.Select();
			//apply it
			item.Change(gameObject);
		}
		
		//engineMesh
		item = null;
		if(!isAI)
			item = data.GetSelectedItem("engineMesh");
		
		if(isAI && upgrade != -1)
			item = getItem("engineMesh" , upgrade);
		else if(item == null)
			item = data.getFirsFreeItem("engineMesh");
			
		
		if(item != null)
		{
			//save it for future use
			
			if(!isAI)
				item.Select();
			//apply it
			item.Change(gameObject);
		}
		
		// Sent after every category is applied; this class's own handler is empty.
		gameObject.SendMessage("OnCustomizeFinished");
	}
	
	public void DoRandomCustomize()
	{
		if(owner == string.Empty)
		{
			owner = PlayerPrefsWrapper.GetString("car_body_model" , string.Empty);
		}
		
		if(owner == string.Empty)
		{
			//first car of the list
			CarListData carList = (CarListData)Resources.Load("carsList", typeof(CarListData));
			owner = carList.cars[0].model;
		}
			
		
		if(data == null)
		{
			CarItemsData itemData =(CarItemsData)Resources.Load(owner+"_items" , typeof(CarItemsData));
			data = ( CarItemsData)Instantiate(itemData);
			
			data.owner = owner;
		}
		
		
		string[] categories =  data.GetAllCategories();
		
		
		foreach(string categoryName in categories)
		{
			int numItems = data.GetItemsCount(categoryName);
			// With int bounds the maximum is excluded, so rnd runs from 0 to numItems - 1; with
			// zero items it is 0.
			int rnd = Random.Range(0 , numItems);
			
			Item item = data.GetItem(categoryName , rnd);
			
			// Only items with combinationType 0 are applied, and nothing is saved with Select.
			if(item != null && item.combinationType == 0)
			{
				item.Change(gameObject);
			}
			
		}
	
	}
	
	public void OnCustomizeFinished()
	{
	}
	
	public string Dump()
	{
		string dump = string.Empty;
			
		
		if(owner == string.Empty)
		{
			owner = PlayerPrefsWrapper.GetString("car_body_model" , string.Empty);
		}
		
		if(owner == string.Empty)
		{
			//first car of the list
			CarListData carList = (CarListData)Resources.Load("carsList", typeof(CarListData));
			owner = carList.cars[0].model;
		}
		
		// owner is lowercased in the field itself before the preference keys are built from it.
		owner = owner.ToLower();
		
		string key = string.Empty;
		string select  = string.Empty;
		key = owner +";exhaust";
		//exhaust
		select = PlayerPrefsWrapper.GetString(key , string.Empty);
		// Entries are key=value joined by '-', in the order exhaust, bodyTexture, physics,
		// tyreMesh, tyreTexture, lights, engineMesh, racer; e.g. for owner "car1" with exhaust 2
		// and no bodyTexture saved it begins "car1;exhaust=2-car1;bodyTexture=-", and the last
		// entry has no trailing dash.
		dump = key + "=" + select +"-";
		//bodyTexture
		key = owner +";bodyTexture";
		select = PlayerPrefsWrapper.GetString(key , string.Empty);
		
		dump = dump + key + "=" + select +"-";
		//physics
		key = owner +";physics";
		select = PlayerPrefsWrapper.GetString(key , string.Empty);
		
		dump = dump + key + "=" + select +"-";
		
		//tyreMesh
		key = owner +";tyreMesh";
		select = PlayerPrefsWrapper.GetString(key , string.Empty);
		
		dump = dump + key + "=" + select +"-";
		
		//tyreTexture
		key = owner +";tyreTexture";
		select = PlayerPrefsWrapper.GetString(key , string.Empty);
		
		dump = dump + key + "=" + select +"-";
		
		
		//lights
		key = owner +";lights";
		select = PlayerPrefsWrapper.GetString(key , string.Empty);
		
		dump = dump + key + "=" + select +"-";
		
		//engineMesh
		key = owner +";engineMesh";
		select = PlayerPrefsWrapper.GetString(key , string.Empty);
		
		dump = dump + key + "=" + select +"-";
		
		//racer
		key = owner +";racer";
		select = PlayerPrefsWrapper.GetString(key , string.Empty);
		
		dump = dump + key + "=" + select ;


		return dump;
	}
	
	public void SetCustomize(string dataString)
	{
		if(owner == string.Empty)
		{
			owner = PlayerPrefsWrapper.GetString("car_body_model" , string.Empty);
		}
		
		if(owner == string.Empty)
		{
			//first car of the list
			CarListData carList = (CarListData)Resources.Load("carsList", typeof(CarListData));
			owner = carList.cars[0].model;
		}
			
		owner = owner.ToLower();
		
		
		
		// Splits on '-', then '=', then ';', skipping tokens that lack either part; the text
		// before ';' is not used. "car1;physics=3" applies physics item "3", while "car1;racer="
		// has an empty value and applies the first free racer item.
		string[] tokens = dataString.Split(new char[]{'-'});
		
		for(int i = 0; i < tokens.Length ; i++)
		{
			string[] key_val = tokens[i].Split(new char[]{'='});
			if(key_val.Length < 2)
				continue;
			
			string key = key_val[0];
			string[] kk = key.Split(new char[]{';'});
			if(kk.Length < 2)
				continue;
			
			string val = key_val[1];
			
			string cat = kk[1];
			
			if(val == string.Empty )
			{
				Item item = data.getFirsFreeItem(cat);
				if(item != null)
				{
					item.Change(gameObject);
				}
			}else
			{
				// Looks the item up by its string value, unlike the numeric id used by getItem.
				Item item = data.GetItem(cat , val );
				if(item != null)
				{
					item.Change(gameObject);
				}
			}
		}
	}
	
	
}
