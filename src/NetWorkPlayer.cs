/*
 * Unity component whose Awake, Start and level-loaded handlers are all empty.
 */
using UnityEngine;

public class NetWorkPlayer : MonoBehaviour 
{	
	void Awake()
	{
	}
	
	void Start () 
	{
	}
	
	void OnNetworkLoadedLevel () 
	{
	}
}
