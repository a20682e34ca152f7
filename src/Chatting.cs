/*
 * Declares a private set of chat states and two handlers that only log their names when
 * Manager.Instance exists and is not a release build.
 */
using UnityEngine;

public class Chatting : MonoBehaviour 
{
	private GameObject chatWith;	
		
	private enum ChattingState
	{
		Start,
		ShowDialogs,
		MeStart,
		MeChatting,
		ChatWithStart,
		ChatWithChatting,
		ChatWithEnd,		
	}
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void CloseChatting(GameObject obj)
	{
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("CloseChatting");
		}
	}
	
	void StartChatting(GameObject obj)
	{
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("StartChatting");
		}
	}
		
}
