/*
 * Switches between the garage and the visual upgrade views by deactivating one root object,
 * children included, before activating the other.
 */
using UnityEngine;

public class CarVisualSetter : MonoBehaviour {

    public GameObject visualObject;
    public GameObject garageObject;

    public GameObject purchaseButton;
	// Use this for initialization
	void Start () {
	
	}

    public void ShowVisual()
    {
        garageObject.SetActiveRecursively(false);
        visualObject.SetActiveRecursively(true);
    }

    public void ShowGarage()
    {
        visualObject.SetActiveRecursively(false);
        garageObject.SetActiveRecursively(true);
    }
	
}
