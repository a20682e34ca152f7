/*
 * Trigger volume that shows its named sign when the player's car enters during a race, and hides
 * it when that car leaves. The car is taken as the grandparent of the touching collider and
 * compared with the racing system's car object. Both managers are found in the scene on start.
 */
using UnityEngine;

public class Navigator : MonoBehaviour {
	
	public NavigationManager navManager;
	public RacingSystem racingSystem;
	
	public string navSignString;
	
	// Use this for initialization
	void Start () {
		navManager = FindObjectOfType(typeof(NavigationManager)) as NavigationManager;
		racingSystem = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
	}
	
	void OnTriggerEnter(Collider theCollider) {
		
		if(racingSystem == null) {
			return;	
		}
		
		if(!racingSystem.raceStarted) { 
			return;	
		}
			
		if(theCollider.transform.parent == null) {
			Debug.LogError("OnTriggerEnter theCollider.transform.parent is null for " + theCollider.name);
			return;	
		}
		
		
		Transform theCar 	= theCollider.transform.parent.parent;	
		if(theCar == null || (racingSystem.carObject != theCar.gameObject) ) {
			return;
		}
		
		navManager.ShowSign(navSignString);
	}
	
	/// <summary>
	/// Unlike entry, exit hides the sign whether or not the race has started.
	/// </summary>
	void OnTriggerExit(Collider theCollider) {
		if(theCollider.transform.parent == null) {
			Debug.LogError("OnTriggerExit theCollider.transform.parent is null for " + theCollider.name);
			return;	
		}
		
		Transform theCar 	= theCollider.transform.parent.parent;
		if(theCar == null || (racingSystem.carObject != theCar.gameObject) ) {
			return;
		}
		
		navManager.HideSign();	
	}
}
