using UnityEngine;

/// <summary>
/// Back reference from a spawned AI car to the spawner object that created it.
/// </summary>
public class MySpawnPointIs : MonoBehaviour {

	public	GameObject	spawn;
	
	// Use this for initialization
	void Start () {
		
	}

}
