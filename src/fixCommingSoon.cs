/*
 * On enable, turns off UILabelDynamic when the parent has other children.
 */
using UnityEngine;

public class fixCommingSoon : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
		
	void OnEnable ()
	{
		if (transform.parent.transform.childCount > 1)
			GetComponent<UILabelDynamic>().enabled = false;
	}

	void OnDisable ()
	{
	}
}
