/*
 * Every findChildByName overload ends in the generic Transform search, which walks the hierarchy;
 * getStringData and setFromStringData turn a texture's pixels into one line of text and back, and
 * a string made by the first can be read by the second.
 */
using UnityEngine;
using System;

/// <summary>
/// Helpers shared by the scripts: children found by name at any depth (inactive ones too), and
/// textures kept as strings in the prefs.
/// </summary>
public static class utiles
{
	public static GameObject findChildByName(this GameObject parent, string name)
	{
		Transform t = findChildByName<Transform>(parent.transform, name);
		return t == null ? null : t.gameObject;
	}
	
	public static GameObject findChildByName(Transform parent, string name)
	{
		return findChildByName(parent.gameObject, name);
	}
	
	public static T findChildByName<T>(this GameObject parent, string name) where T : Component
	{
		return findChildByName<T>(parent.transform, name);
	}
	
	/// <summary>
	/// The search is depth first: a child's whole subtree is checked before the next sibling, and
	/// the first match in that order wins. A child with the name but without a T is passed over,
	/// and its subtree is still searched.
	/// </summary>
	public static T findChildByName<T>(Transform parent, string name) where T : Component
	{
		foreach (Transform child in parent)
		{
			if (child.name == name && child.GetComponent<T>() != null)
				return child.GetComponent<T>();
			T found = findChildByName<T>(child, name);
			if (found != null)
				return found;
		}
		return null;
	}
	
	public static T findObjectByName<T>(string name) where T : Component
	{
		GameObject go = GameObject.Find(name);
		return go == null ? null : go.GetComponent<T>();
	}
	
	public static void enableChildrenByName(Transform parent, bool enable, string name)
	{
		foreach (Transform child in parent)
		{
			// The recursion also goes into a matched child, so objects with the same name nested
			// under it are set as well.
			if (child.name == name)
				child.gameObject.SetActiveRecursively(enable);
			enableChildrenByName(child, enable, name);
		}
	}
	
	// "width,height,base64 of the RGBA bytes"
	public static string getStringData(Texture2D texture)
	{
		Color[] pixels = texture.GetPixels();
		byte[] bytes = new byte[pixels.Length * 4];
		for (int i = 0; i < pixels.Length; i++)
		{
			Color32 c = pixels[i];
			bytes[i * 4] = c.r; bytes[i * 4 + 1] = c.g; bytes[i * 4 + 2] = c.b; bytes[i * 4 + 3] = c.a;
		}
		// Base64 has no commas, so the string splits into exactly three parts; a 2 by 1 texture
		// gives 8 bytes and 12 Base64 characters.
		return texture.width + "," + texture.height + "," + Convert.ToBase64String(bytes);
	}
	
	public static void setFromStringData(Texture2D texture, string data)
	{
		string[] parts = data.Split(',');
		int width = int.Parse(parts[0]), height = int.Parse(parts[1]);
		byte[] bytes = Convert.FromBase64String(parts[2]);
		Color[] pixels = new Color[width * height];
		// The data must hold 4 bytes for each of width*height pixels, or this indexing throws.
		for (int i = 0; i < pixels.Length; i++)
			pixels[i] = new Color32(bytes[i * 4], bytes[i * 4 + 1], bytes[i * 4 + 2], bytes[i * 4 + 3]);
		// Resize comes before SetPixels so the texture's size matches the width*height pixels
		// given.
		texture.Resize(width, height);
		texture.SetPixels(pixels);
		texture.Apply();
	}
}
