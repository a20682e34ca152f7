/*
 * At start, switches every assigned object and its children to flag, skipping empty slots.
 */
using UnityEngine;

public class EnableObjects : MonoBehaviour 
{
	public GameObject[] objects;
	
	public bool flag = false;
	
	// Use this for initialization
	void Start () 
	{
		foreach(GameObject o in objects)
		{
			if(o)
				o.SetActiveRecursively(flag);
		}
	}
	
}
