using UnityEngine;

/// <summary>
/// Component with empty Start and Update bodies.
/// </summary>
public class DialogSystemManager : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
