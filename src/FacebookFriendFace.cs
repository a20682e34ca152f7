using UnityEngine;
using System.Collections;

/// <summary>
/// A friend's face in the Facebook grid: the friend's picture, and the friend's score read from
/// Facebook's scores for that user.
/// </summary>
public class FacebookFriendFace : MonoBehaviour
{
	public UITexture face;
	public UILabel scoreLabel;
	string userID;
	
	public void setUserID(string id)
	{
		userID = id;
		StartCoroutine(loadFace());
		updateScore();
	}
	
	IEnumerator loadFace()
	{
		WWW www = new WWW("https://graph.facebook.com/" + userID + "/picture");
		yield return www;
		if (www.error == null && face != null)
			face.material.mainTexture = www.texture;
	}
	
	public void updateScore()
	{
		Facebook.instance.graphRequest(userID + "/scores", scoreHandler);
	}
	
	void scoreHandler(string error, object result)
	{
		Hashtable reply = result as Hashtable;
		if (error != null || reply == null || scoreLabel == null)
			return;
		ArrayList data = reply["data"] as ArrayList;
		if (data != null && data.Count > 0)
			scoreLabel.text = ((Hashtable)data[0])["score"].ToString();
	}
}
