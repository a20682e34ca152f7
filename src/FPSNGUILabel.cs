/*
 * Counts frames and writes the count to a dynamic label about once per second; it switches itself
 * off in release builds or when no label is attached.
 */
using UnityEngine;

public class FPSNGUILabel : MonoBehaviour {
	private float elapsed = 0f;
	private int fps = 0;
	UILabelDynamic nGuiLabel;
	
	// Use this for initialization
	void Start () {
		Manager managerObj = FindObjectOfType(typeof(Manager)) as Manager;
		if( (bool)managerObj && managerObj.Release )
		{
			
			gameObject.SetActiveRecursively(false);
			enabled = false;
			return;
		}
		
		nGuiLabel = GetComponent<UILabelDynamic>();
		
		if(nGuiLabel == null)
			enabled = false;
		
	}
	
	// Update is called once per frame
	void Update () {
		elapsed += Time.deltaTime;
		fps++;
		if (elapsed >= 1) {
			// The overshoot past one second is dropped here, so each shown count covers slightly
			// more than one second.
			elapsed = 0;
			nGuiLabel.TextKey = fps.ToString("D");
			
			fps = 0;
		}
	}
}
