/*
 * On start, boosts the CarControl on this object by the saved upgrade levels for the model named
 * in car_body_model. Each level adds one percent to the matching values: top speed scales forward
 * grip, handling scales sideways grip and grip range, and acceleration scales
 * motorPerformancePeak.
 */
using UnityEngine;

public class LoadUpgradeFromPlayerPrefs : MonoBehaviour {
	

	// Use this for initialization
	void Start () {
	

		CarControl carController = GetComponent<CarControl>();
		string modelName = PlayerPrefsWrapper.GetString("car_body_model");
		int topSpeedUpgrade = PlayerPrefsWrapper.GetInt("Upgrade_" + modelName + "_TopSpeed", 0);
		int accelerationUpgrade = PlayerPrefsWrapper.GetInt("Upgrade_" + modelName + "_Acceleration", 0);
		int handlingUpgrade = PlayerPrefsWrapper.GetInt("Upgrade_" + modelName + "_Handling", 0);
		//ForwardWheelFriction.grip
		carController.ForwardWheelFriction.grip = carController.ForwardWheelFriction.grip * (1.0f + topSpeedUpgrade * 0.01f);
		//SidewaysWheelFriction.grip
		carController.SidewaysWheelFriction.grip = carController.SidewaysWheelFriction.grip * (1.0f + handlingUpgrade * 0.01f);
		//SidewaysWheelFriction.gripRange
		carController.SidewaysWheelFriction.gripRange = carController.SidewaysWheelFriction.gripRange * (1.0f + handlingUpgrade * 0.01f);
		//motorPerformancePeak
		carController.motorPerformancePeak = carController.motorPerformancePeak * (1.0f + accelerationUpgrade * 0.01f);
		
	}
	
}
