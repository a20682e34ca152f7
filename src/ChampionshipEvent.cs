using UnityEngine;

public class ChampionshipEvent : MonoBehaviour {

    /// <summary>
    /// Hides the inherited Object.name, so reads through this type get this field.
    /// </summary>
    public string name;
    public Participant[] participants;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
