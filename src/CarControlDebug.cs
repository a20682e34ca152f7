/*
 * Debug panel for tuning the first car's sideways friction values at runtime. SetCarControlType
 * records which value is selected and shows its current number in currentValue; UpdateCarControl
 * later parses the text typed into theInput and writes it to the value selected last. Both methods
 * fetch the first car from CarMain again on every call. Enabling or disabling this component shows
 * or hides carControlDebugObject along with it.
 */
using UnityEngine;

public class CarControlDebug : MonoBehaviour {
	
	public enum CarControlType
	{
		Grip,
		GripRange,
		Drift,
		DriftRange,
		RearSideWaysGrip,
		FrontSideWaysGrip
	}
	public CarControlType currentCarControlType;
	public GameObject carControlDebugObject;
	public CarMain carMain;
	public CarControl carControl;
	
	public UIInput theInput;
	public UILabel currentValue;
	
	// Use this for initialization
	void Start () {
		// Requires a scene object named MAIN carrying CarMain; only the first entry of its Cars
		// list is ever edited here.
		carMain = GameObject.Find("MAIN").GetComponent<CarMain>();
		if(carMain && carMain.Cars.Length > 0)
			carControl = carMain.Cars[0];
	}
	
	void OnEnable()
	{
		if(carControlDebugObject != null)
		{
			carControlDebugObject.SetActiveRecursively(true);
		}
	}
	
	void OnDisable()
	{
		if(carControlDebugObject != null)
		{
			carControlDebugObject.SetActiveRecursively(false);
		}
	}
	
	public void SetCarControlType(string ccTypeString)
	{
		// With no cars available the method returns before touching the selection or the label.
		if(carMain && carMain.Cars.Length > 0)
			carControl = carMain.Cars[0];
		else
			return;
		// Matching is exact and case-sensitive, so an unknown string leaves the selection and the
		// label as they were. The DriftRange choice maps onto the driftSlope field.
		if(ccTypeString == "Grip")
		{
			if(Manager.Instance!=null && !Manager.Instance.Release)
				Debug.Log("Grip activated.");
			currentCarControlType = CarControlType.Grip;
			currentValue.text = carControl.SidewaysWheelFriction.grip.ToString();
		}
		else if(ccTypeString == "GripRange")
		{
			if(Manager.Instance!=null && !Manager.Instance.Release)
				Debug.Log("GripRange activated.");
			currentCarControlType = CarControlType.GripRange;
			currentValue.text = carControl.SidewaysWheelFriction.gripRange.ToString();
		}
		if(ccTypeString == "Drift")
		{
			if(Manager.Instance!=null && !Manager.Instance.Release)
				Debug.Log("Drift activated.");
			currentCarControlType = CarControlType.Drift;
			currentValue.text = carControl.SidewaysWheelFriction.drift.ToString();
		}
		if(ccTypeString == "DriftRange")
		{
			if(Manager.Instance!=null && !Manager.Instance.Release)
				Debug.Log("DriftRange activated.");
			
			currentCarControlType = CarControlType.DriftRange;
			currentValue.text = carControl.SidewaysWheelFriction.driftSlope.ToString();
		}
		if(ccTypeString == "RearSideWaysGrip")
		{
			if(Manager.Instance!=null && !Manager.Instance.Release)
				Debug.Log("RearSideWaysGrip activated.");
			currentCarControlType = CarControlType.RearSideWaysGrip;
			currentValue.text = carControl.rearSidewaysGrip.ToString();
		}
		if(ccTypeString == "FrontSideWaysGrip")
		{
			if(Manager.Instance!=null && !Manager.Instance.Release)
				Debug.Log("FrontSideWaysGrip activated.");
			
			currentCarControlType = CarControlType.FrontSideWaysGrip;
			currentValue.text = carControl.frontSidewaysGrip.ToString();
		}
	}
	
	public void UpdateCarControl()
	{
		if(carMain && carMain.Cars.Length > 0)
			carControl = carMain.Cars[0];
		else
			return;
		// float.Parse throws on text that is not a number, such as empty text, so nothing gets
		// written in that case; typing "0.8" writes 0.8 to the selected value.
		float testFloat = float.Parse(theInput.text);
		if(Manager.Instance!=null && !Manager.Instance.Release)
			Debug.Log("The float: " + testFloat);
		
		// Before any SetCarControlType call, the selection is whatever the Inspector set, which is
		// Grip by default.
		switch (currentCarControlType)
		{
			case CarControlType.Drift:
				carControl.SidewaysWheelFriction.drift = testFloat;
				break;
			case CarControlType.DriftRange:
				carControl.SidewaysWheelFriction.driftSlope = testFloat;
				break;
			case CarControlType.Grip:
				carControl.SidewaysWheelFriction.grip = testFloat;
				break;
			case CarControlType.GripRange:
				carControl.SidewaysWheelFriction.gripRange = testFloat;
				break;
			case CarControlType.RearSideWaysGrip:
				carControl.rearSidewaysGrip = testFloat;
				break;
			case CarControlType.FrontSideWaysGrip:
				carControl.frontSidewaysGrip = testFloat;
				break;
		}
		
	}
}
