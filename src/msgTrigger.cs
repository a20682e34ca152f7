/*
 * Works as a one-shot trigger: when the player's car enters, it asks messageShowSystem to show its
 * message and then deactivates itself.
 */
using UnityEngine;

public class msgTrigger : MonoBehaviour
{
	public Texture messageTexture;
	public AudioClip messageVoice;
	public FinesMessagesDataBase.MessageIndecator messageID;
    public float messageReadTime = 1;
	public float messageIOSpeed = 1;
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	bool carObstacle(GameObject obj)
	{
        RacingSystem racingSystem = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
        return (obj== racingSystem.carObject);
	}
	void OnTriggerEnter( Collider other )
	{		
		GameObject obj = other.gameObject;
		// Climbs to the nearest ancestor with a Rigidbody, because car colliders can sit on child
		// objects. It stops at the root if none is found.
		while ((obj.rigidbody == null) && (obj.transform.parent != null))//for unity car colider
		{
			obj = obj.transform.parent.gameObject;
		}
		if (carObstacle(obj))
		{
			messageShowSystem.ShowMessage(messageIOSpeed, messageReadTime, messageTexture, messageVoice, messageID);
			gameObject.active =false;
		}


	}

}
