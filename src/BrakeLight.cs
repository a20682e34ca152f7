using UnityEngine;

/// <summary>
/// Swaps one material slot on the car body between brakeMaterials[1] while braking or handbraking
/// and brakeMaterials[0] otherwise. It expects at least two brake materials and a CarControl on the
/// same object.
/// </summary>
public class BrakeLight : MonoBehaviour {

    public GameObject carBody;

    public Material[] brakeMaterials;

    private CarControl car;

    public int brakeMaterialIndex = 0;

	// Use this for initialization
	void Start () {
        car = (CarControl)GetComponent("CarControl");
	}
	
	// Update is called once per frame
	void Update () {

        if (carBody == null)
            return;

        if (car.brakeInput > 0 || car.handbrakeInput > 0)
        {
            // Renderer.materials returns a copy, so the changed array has to be assigned back for
            // the swap to show.
            Material[] mats = carBody.renderer.materials;
            mats[brakeMaterialIndex] = brakeMaterials[1];
            carBody.renderer.materials = mats;
        }
        else
        {
            Material[] mats = carBody.renderer.materials;
            mats[brakeMaterialIndex] = brakeMaterials[0];
            carBody.renderer.materials = mats;
        }


	}
}
