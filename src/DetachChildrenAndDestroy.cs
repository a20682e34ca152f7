/*
 * Removes this object as soon as it starts while keeping its children, which move up to its parent
 * or become root objects.
 */
using System.Collections.Generic;
using UnityEngine;



public class DetachChildrenAndDestroy : MonoBehaviour {

	void Start () {
		
		if(transform.parent!=null){

			// Children are copied first because reparenting them while iterating the transform
			// would change the collection being walked.
			List<Transform> tmp = new List<Transform>(); 
			foreach (Transform child in transform) 
			{ 
				  	tmp.Add(child);      
			} 
			foreach (Transform child in tmp) 
			{ 
				child.parent=transform.parent;   
			} 
		}
		else
		{
			transform.DetachChildren(); 
		}
		Destroy(gameObject);
	} 
	 
}
