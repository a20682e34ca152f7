/*
 * Each recieveMessage call logs and increments count, but only while a Manager instance exists
 * with Release false.
 */
using UnityEngine;

public class DebugControls : MonoBehaviour 
{	
	// Use this for initialization
	void Start () 
	{
	}
	
	void recieveMessage()
	{
        if (Manager.Instance != null && Manager.Instance.Release == false)
        {
            Debug.Log("DebugControls::receiveMessage() -> Count: " + count++);
        }
	}
	
	public int count;
}
