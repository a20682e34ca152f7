/*
 * Tints a GUITexture with visibleColor while the mouse or touch position is over it and
 * hiddenColor otherwise, checked each frame when hideOnTouchEnded is set.
 */
using UnityEngine;

public class HideUnhide : MonoBehaviour {
	
	public GUITexture guiTexture;
	
	public bool hideOnTouchEnded;
	
	public Color hiddenColor;
	
	public Color visibleColor;
	
	// Use this for initialization
	void Start () {
		if(guiTexture == null){
			guiTexture = (GUITexture) GetComponent("GUITexture");
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(hideOnTouchEnded){
			if(guiTexture.HitTest(new Vector3(Input.mousePosition.x, Input.mousePosition.y,Input.mousePosition.z))){
				guiTexture.color = visibleColor;
			} else {
				guiTexture.color = hiddenColor;
			}
		}
	}
}
