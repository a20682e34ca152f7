/*
 * Hides every direct child at start and shows them all again when this object's collider is
 * clicked.
 */
using UnityEngine;


public class ButtonVisibility : MonoBehaviour {
	
	public bool shouldHide;
	
	void Start () {
		this.hideButton(true);
	}
	
	void OnPress( bool isPressed )
	{
		
	}
	
	void OnHover (bool isOver)
	{
		
	}
	
	void OnMouseDown(){
		this.hideButton(false);
	}
	
	void hideButton(bool flag){
		if(flag){
			foreach (Transform child in transform){
				// Only direct children are toggled, not deeper descendants.
				child.gameObject.active = false;
			}
			
		} else if (flag == false) {
			foreach (Transform child in transform){
				child.gameObject.active = true;
			}
		}
	}
	
}
