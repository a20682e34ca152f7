/*
 * Keeps the catalog of pickup item types, gives pickups their type and handles collecting them.
 * Static helpers reach the catalog through the scene object named itemsDesc and match entries by
 * name against the pickup's itemName. Collecting updates two static totals, spawns the item's
 * effect, removes the pickup and reports the collection to the object named PowerupManager.
 */
using UnityEngine;

public class ItemsDesc : MonoBehaviour
{
	
	[System.Serializable]
	public class allItems
	{
		public string name;
		public GameObject itemObject;
		public GameObject itemEffect;
		
		public float itemkeyValue = 1.0f;
	}
	
	/// <summary>
	/// Sum of itemkeyValue over collected items, while number2 counts them: items worth 1.0 and 2.5
	/// give 3.5 and 2.
	/// </summary>
	public static float number1 = 0;
	public static float number2 = 0;
	
	public allItems[] items = new allItems[1];
	
	static GameObject PowerupManager;
	
	void Start ()
	{
		PowerupManager = GameObject.Find( "PowerupManager" );
	}
	
	/// <summary>
	/// Returns the first matching index, or -1 when no entry matches or the catalog object is
	/// missing.
	/// </summary>
	public static int getItemIndex( pickableObject obj )
	{
		GameObject script = GameObject.Find( "itemsDesc" );
		ItemsDesc itemDesc = null;
		
		if( script != null )
		{
			itemDesc = script.GetComponent<ItemsDesc>();
			
			for( int i = 0;i < itemDesc.items.Length;i ++ )
			{
				if( itemDesc.items[ i ].name == obj.itemName )
					return i;
			}
		}
		return -1;
	}
	
	static allItems getItem( pickableObject obj )
	{
		GameObject script = GameObject.Find( "itemsDesc" );
		ItemsDesc itemDesc = null;
		
		if( script != null )
		{
			itemDesc = script.GetComponent<ItemsDesc>();
			
			for( int i = 0;i < itemDesc.items.Length;i ++ )
			{
				if( itemDesc.items[ i ].name == obj.itemName )
					return itemDesc.items[ i ];
			}
		}
		return null;
	}
	
	public static void assignRandItem( pickableObject obj )
	{
		GameObject script = GameObject.Find( "itemsDesc" );
		
		if( script != null )
		{
			ItemsDesc itemDesc = script.GetComponent<ItemsDesc>();
			
			if( itemDesc != null )
			{
				// The integer upper bound is exclusive, so three items give an index of 0, 1 or 2.
				int rand = Random.Range( 0, itemDesc.items.Length );
				ItemsDesc.allItems item = itemDesc.items[ rand ];
				
				obj.itemName = item.name;
				GameObject clone = (GameObject)Instantiate( item.itemObject, obj.transform.position, obj.transform.rotation );
				clone.transform.parent = obj.transform;
			}
		}
	}
	
	public static void captureObject( pickableObject obj )
	{
		allItems item = getItem( obj );
		
		if( item != null )
		{
			number2++;
			number1 += item.itemkeyValue;
			Instantiate( item.itemEffect, obj.transform.position, Quaternion.AngleAxis( 0, Vector3.up ) );
		}
		
		int index = ItemsDesc.getItemIndex( obj );
		int id = obj.gameObject.GetHashCode();
		
		obj.hideOrDestroy();
		
		if( PowerupManager != null )
		{
			// In a networked session the RPC reaches every peer; offline the message goes only to
			// the local manager.
			if( Network.isServer || Network.isClient )
			{
				PowerupManager.networkView.RPC( "powerupCollected", RPCMode.All, id );
			}
			else
			{
				PowerupManager.SendMessage( "powerupCollected", id, SendMessageOptions.DontRequireReceiver );
			}
		}
	}
	
	void OnDestroy ()
	{
		PowerupManager = null;
	}
}
