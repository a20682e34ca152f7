/*
 * Treats a box centred on this object and sized by its lossyScale as a zone. When the scene's
 * cameraMan position enters the zone, the trigger adds itself to camTriggers; when it leaves, it
 * removes itself. Each change calls swicthCamera, so the most recently entered trigger's cameraId
 * is used.
 */
using UnityEngine;

public class cameraTrigger : MonoBehaviour {
	[HideInInspector]
	public int cameraId = 0;
	
	private cameraMan cm;
	
	private bool camManIn = false;
	
	private Bounds bounds {
		get {
			return new Bounds(transform.position, transform.lossyScale);
		}
	}
	
	// Use this for initialization
	void  Start (){
		cm = FindObjectOfType(typeof(cameraMan)) as cameraMan;
	}
	
	// Update is called once per frame
	void  Update (){
		if (camManIn != bounds.Contains(cm.transform.position)) {
			camManIn = !camManIn;
			 // toggle
			if (camManIn) {
				cm.camTriggers.Add(this);
			} else {
				cm.camTriggers.Remove(this);
			}
			cm.swicthCamera();
		}
	}

    void OnDrawGizmos(){
        Gizmos.color = new Color(.2f,.3f,3f, 0.35F);
        Gizmos.DrawWireCube(transform.position, transform.lossyScale);
    }
}
