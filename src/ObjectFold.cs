/*
 * Keeps, for one Unity object, a per-profile value for each of its named public properties or
 * fields, and writes the chosen profile's values back through reflection. Each registered name
 * gets a PropertyEnabled entry. Its id is where a block starts in the list for its value type,
 * with one slot per profile, so profile k of that name lives at list[id + k]. A name must be
 * registered through setPropertyEnable or getPropertyEnable before getPropertyValue or
 * applyProperties read it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;
using Object = UnityEngine.Object;

[System.Serializable]
public class PropertyEnabled{
	/// <summary>
	/// Matched exactly against member names during the reflection lookups in applyProperties.
	/// </summary>
	public string pName;
	public bool enabledValue;
	/// <summary>
	/// Start index of this entry's block of per-profile slots in the typed list selected by its
	/// value type.
	/// </summary>
	public int id;
}

[System.Serializable]
public class ObjectFold {
	public Object objectId;
	public bool foldValue;
	
	public List<PropertyEnabled> properties = new List<PropertyEnabled>();
	
	public List<Vector2> vector2s = new List<Vector2>(); 
	public List<Vector3> vector3s = new List<Vector3>(); 
	public List<Vector4> vector4s = new List<Vector4>(); 
	public List<float> floats = new List<float>(); 
	public List<int> ints = new List<int>(); 
	public List<bool> bools = new List<bool>(); 
	public List<string> strings = new List<string>(); 
	public List<Rect> rects = new List<Rect>(); 
	public List<Color> colors = new List<Color>(); 
	public List<int> enums = new List<int>();
	public List<Object> gameobjects = new List<Object>();
	
	/// <summary>
	/// Read when a name is registered, so each block's size is fixed at that moment.
	/// </summary>
	string[] profiles{get{return GamePrfileObject.profiles;}}
	
	/// <summary>
	/// Appends one copy of pvalue per profile to the list matching ptype and records where the
	/// block starts. For example, with 3 profiles the first float property gets id 0 and slots 0 to
	/// 2, and the next gets id 3 and slots 3 to 5. For any other type nothing is appended and pe.id
	/// keeps its current value.
	/// </summary>
	public void getPropertyMemory(ref PropertyEnabled pe, object pvalue, Type ptype)
	{
		int numOfProfiles = profiles.Length;
		
		if(ptype == typeof(int)){
			pe.id = ints.Count;
			for (int i = 0; i < numOfProfiles; i++){
				ints.Add((int)pvalue);
			}
		}
		else if(ptype == typeof(bool)){
			pe.id = bools.Count;
			for (int i = 0; i < numOfProfiles; i++){
				bools.Add((bool)pvalue);
			}
		}
		else if(ptype == typeof(float)){
			pe.id = floats.Count;
			for (int i = 0; i < numOfProfiles; i++){
				floats.Add((float)pvalue);
			}
		}
		else if(ptype == typeof(Color)){
			pe.id = colors.Count;
			for (int i = 0; i < numOfProfiles; i++){
				colors.Add((Color)pvalue);
			}
		}
		else if(ptype == typeof(string)){
			pe.id = strings.Count;
			for (int i = 0; i < numOfProfiles; i++){
				strings.Add((string)pvalue);
			}
		}
		else if(ptype == typeof(Vector2))
		{
			pe.id = vector2s.Count;
			for (int i = 0; i < numOfProfiles; i++){
				vector2s.Add((Vector2)pvalue);
			}
		}
		else if(ptype == typeof(Vector3)){
			pe.id = vector3s.Count;
			for (int i = 0; i < numOfProfiles; i++){
				vector3s.Add((Vector3)pvalue);
			}
		}
		else if(ptype == typeof(Vector4)){
			pe.id = vector4s.Count;
			for (int i = 0; i < numOfProfiles; i++){
				vector4s.Add((Vector4)pvalue);
			}
		}
		else if(ptype == typeof(Rect)){
			pe.id = rects.Count;
			for (int i = 0; i < numOfProfiles; i++){
				rects.Add((Rect)pvalue);
			}
		}
		else if(typeof(Object).IsAssignableFrom(ptype)){
			pe.id = gameobjects.Count;
			for (int i = 0; i < numOfProfiles; i++){
				gameobjects.Add((Object)pvalue);
			}
		}
		else if(typeof(System.Enum).IsAssignableFrom(ptype)){
			pe.id = enums.Count;
			for (int i = 0; i < numOfProfiles; i++){
				enums.Add((int)pvalue);
			}
		}
		
	}

	/// <summary>
	/// ptype must select the same list used at registration, and profileId must be below the
	/// profile count used then; an unmatched ptype returns null.
	/// </summary>
	public object getPropertyValue(string pname, int profileId, Type ptype)
	{
		PropertyEnabled p = getProperty(pname);
		if(ptype == typeof(int)){
			return ints[profileId + p.id];
		}
		else if(ptype == typeof(bool)){
			return bools[profileId + p.id];
		}
		else if(ptype == typeof(float)){
			return floats[profileId + p.id];
		}
		else if(ptype == typeof(Color)){
			return colors[profileId + p.id];
		}
		else if(ptype == typeof(string)){
			return strings[profileId + p.id];
		}
		else if(ptype == typeof(Vector2))
		{
			return vector2s[profileId + p.id];
		}
		else if(ptype == typeof(Vector3)){
			return vector3s[profileId + p.id];
		}
		else if(ptype == typeof(Vector4)){
			return vector4s[profileId + p.id];
		}
		else if(ptype == typeof(Rect)){
			return rects[profileId + p.id];
		}
		else if(typeof(Object).IsAssignableFrom(ptype)){
			return gameobjects[profileId + p.id];
		}
		else if(typeof(System.Enum).IsAssignableFrom(ptype))
		{
			return enums[profileId + p.id];
		}
		return null;
	}
	
	PropertyEnabled getProperty(string pname)
	{
		for (int i = 0; i < properties.Count; i++) 
		{
			if(properties[i].pName == pname)
			{
				return properties[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Asking about an unknown name registers it as disabled, fills every profile slot with pvalue,
	/// and returns false.
	/// </summary>
	public bool getPropertyEnable(string pname,object pvalue, Type ptype)
	{
		PropertyEnabled p = getProperty(pname);
		if(p != null)
		{
			return p.enabledValue;
		}
		else
		{
			setPropertyEnable(pname,pvalue,ptype,false);
		}

		return false;
	}
	
	/// <summary>
	/// An existing entry only has its flag changed; its stored values stay as they are.
	/// </summary>
	public void setPropertyEnable(string pname,object pvalue, Type ptype, bool val)
	{
		PropertyEnabled p = getProperty(pname);
		if(p != null)
		{
			p.enabledValue = val;
			return;
		}
		
		PropertyEnabled newP = new PropertyEnabled();
		newP.pName = pname;
		newP.enabledValue = val;
		
		getPropertyMemory(ref newP,pvalue, ptype);
		properties.Add(newP);
	}
	
	
	/// <summary>
	/// Each enabled name is tried first as a public instance property of objectId's runtime type,
	/// then as a public field; names matching neither are skipped.
	/// </summary>
	public void applyProperties(int profileId)
	{
		Type curType = objectId.GetType();
		for (int i = 0; i < properties.Count; i++) 
		{
			if(properties[i].enabledValue)
			{
				PropertyInfo pi =  curType.GetProperty(properties[i].pName,BindingFlags.Public | BindingFlags.Instance);
				if(pi != null)
				{
					object pvalue = getPropertyValue(properties[i].pName, profileId, pi.PropertyType);
					pi.SetValue(objectId,pvalue,null);
				} 
				else
				{
					FieldInfo fi =  curType.GetField(properties[i].pName,BindingFlags.Public | BindingFlags.Instance);
					if(fi != null)
					{
						object pvalue = getPropertyValue(properties[i].pName, profileId, fi.FieldType);
						fi.SetValue(objectId,pvalue);
					}
				}
			}
		}
	}
}
