using UnityEngine;

public class CameraEffect : MonoBehaviour 
{
	/// <summary>
	/// Image names set in the inspector.
	/// </summary>
	public string[] imageList;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	
	void Update () 
	{
	
	}
}
