using UnityEngine;

/// <summary>
/// Turns this object to face the target every frame.
/// </summary>
public class LookAtTheTarget : MonoBehaviour {

    public Transform target;

	void Start () 
    {
	
	}
    void Update()
    {
        transform.LookAt(target);
    }
}
