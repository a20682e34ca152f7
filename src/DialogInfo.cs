/*
 * Holds one dialog step's text keys, image, voice and links; an empty name defaults to the
 * GameObject's name.
 */
using UnityEngine;

public class DialogInfo : MonoBehaviour {
	
	public string name;
	
	public string desc;
	public string player;
	public string image;
	
	public AudioClip voice;
	
	public string nextDialogID;
	public string nextScene;

	void Start () {
		
		if (name == string.Empty)
		{
			name = gameObject.name;
		}
		
	}
}
