/*
 * One serializable dialog entry, which DialogsManager finds by name and then follows through
 * nextDialogID or nextScene.
 */
using UnityEngine;

[System.Serializable]
public class DialogInformation 
{
	public string name;
	public string type;
	public string desc;
	public string player;
	public string image;
	public string voice;
	public string nextDialogID;
	public string nextScene;
	
}
