/*
 * Keeps this car near carToFollow by switching CarControl's motor input each physics step: full
 * throttle beyond 50 units and none at or within 50, so 60 units away gives 1 and 30 gives 0.
 */
using UnityEngine;
using Prime31;

public class KeepAroundCar : MonoBehaviour {

    CarControl control;
    public GameObject carToFollow;
    public AI4EdyVehiclePhysics carToFollowAI;
    public AI4EdyVehiclePhysics thisAI;
    public float distance;
    // Use this for initialization
    void Start()
    {
        control = gameObject.GetComponent<CarControl>();
        carToFollowAI = carToFollow.GetComponent<AI4EdyVehiclePhysics>();
        thisAI = GetComponent<AI4EdyVehiclePhysics>();
        distance = Vector3.Distance(carToFollow.transform.position, gameObject.transform.position);
    }

	void FixedUpdate () {

        // The AI components are only checked to exist; when either is missing, the motor input
        // stays as last set.
        if (carToFollowAI == null || thisAI == null)
            return;
        distance = Vector3.Distance(carToFollow.transform.position, gameObject.transform.position);
        // keep close to
        if(distance < 50)
        {
            control.motorInput = 0;
        }
        else if(distance > 50)
        {
            control.motorInput = 1f;
        } 
        else
        {
            control.motorInput = 0;
        }
	}
}
