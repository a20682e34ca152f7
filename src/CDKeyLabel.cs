/*
 * Shows the stored key on this object's UILabel, with every occurrence of its first eight
 * characters replaced by asterisks.
 */
using UnityEngine;

public class CDKeyLabel : MonoBehaviour
{	
	void Awake ()
	{
		UILabel label = (UILabel)gameObject.GetComponent<UILabel>();
		if (label == null)
		{
			return;
		}
		
		string key = PlayerPrefs.GetString ("CDKey", string.Empty);
		
		if (key != string.Empty)
		{
			label.text = key.Replace (key.Substring(0, 8), "********");
		}
	}
}
