/*
 * Keeps per-object editor fold states, each holding per-property enable flags, and applies a
 * platform profile by asking every stored state to apply its properties. Fold states are created
 * lazily, either by reading a fold that has no entry yet or by setting a property flag. Profiles
 * are picked by index into the static name array, or by name, which is mapped to that index.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePrfileObject : MonoBehaviour {

	
	[HideInInspector]
	public List<Component> componentsLST = new List<Component>();
	[HideInInspector]
	public List<GameObject> objectsLST = new List<GameObject>();
	[HideInInspector]
	public List<Material> materialsLST = new List<Material>();
	
	[HideInInspector]
	public List<ObjectFold> objectsFoldsState = new List<ObjectFold>();
	
	/// <summary>
	/// Each list starts with one null entry, so a fresh component never has an empty list.
	/// </summary>
	public GamePrfileObject()
	{
		componentsLST.Add(null);
		objectsLST.Add(null);
		materialsLST.Add(null);
	}
	
	/// <summary>
	/// The array position is the profile id passed to applyProfile(int); for example "Mobile" is 1.
	/// </summary>
	public static string[] profiles = { "Windows","Mobile","Web"};
	
	ObjectFold getFoldState(object obj){
			
		for(int i=0;i<objectsFoldsState.Count;i++){
			if(objectsFoldsState[i].objectId == obj)
			{
				return objectsFoldsState[i];
			}
			
		}
		return null;
	}
	
	/// <summary>
	/// A Transform also clears the entries of its GameObject. The loop steps back after each
	/// removal so that adjacent matches are not skipped.
	/// </summary>
	public bool remFoldState(object obj)
	{
		if(obj is Transform)
		{
			remFoldState((obj as Transform).gameObject);
			
		}
		
		for(int i=0;i<objectsFoldsState.Count;i++){
			if(objectsFoldsState[i].objectId == obj)
			{
				objectsFoldsState.RemoveAt(i);
				i-=1;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Reading an object that has no entry creates one, folded open (true).
	/// </summary>
	public bool getObjectFold(object obj){
		
		ObjectFold o = getFoldState(obj);
		if(o != null){
			return o.foldValue;
		}
		
		setObjectFold(obj,true);
		return true;
		
	}
	
	public ObjectFold setObjectFold(object obj,bool val){
		// Only UnityEngine.Object values get an entry; anything else returns null and stores
		// nothing.
		if(obj is Object)
		{
			ObjectFold o = getFoldState(obj);
			if(o != null){
				o.foldValue = val;
				return o;
			}
			o = new ObjectFold();
			o.objectId = (Object)obj;
			o.foldValue = val;
			objectsFoldsState.Add(o);
			return o;
		}
		return null;
	}
	
	
	
	public bool getPropertyEnable(object obj,string pname,object pvalue,System.Type ptype){
		
		ObjectFold o = getFoldState(obj);
		if(o != null){
			return o.getPropertyEnable(pname,pvalue,ptype);
		}
		
		return false;
		
	}
	
	/// <summary>
	/// If the object has no entry yet, one is created first (folded open), and then the flag is
	/// stored on it.
	/// </summary>
	public void setPropertyEnable(object obj,string pname,object pvalue,System.Type ptype,bool val){
		if(obj is Object)
		{
			ObjectFold o = getFoldState(obj);
			if(o != null){
				o.setPropertyEnable(pname,pvalue,ptype,val);
				return;
			}
			o=setObjectFold(obj,true);
			if(o!=null){
				o.setPropertyEnable(pname,pvalue,ptype,val);
				return;
			}
		}
		
	}
	
	public void applyProfile(int profileId)
	{
		// Entries whose object is null are skipped.
		for(int i=0;i<objectsFoldsState.Count;i++){
			if(objectsFoldsState[i].objectId == null)
			{
				continue;
			}
			objectsFoldsState[i].applyProperties(profileId);
		}
		
		
	}
	
	/// <summary>
	/// A name not found in profiles does nothing.
	/// </summary>
	public void applyProfile(string name)
	{
		for(int i=0;i<profiles.Length;i++)
		{
			if(name == profiles[i])
			{
				applyProfile(i);
				return;
			}
		}
	}
	// Use this for initialization
	void Start () {
	}
}
