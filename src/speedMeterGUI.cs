using UnityEngine;

/// <summary>
/// The speedometer: shows the speed in km/h and the rev dial value that AttachSpeedo sets.
/// </summary>
public class speedMeterGUI : MonoBehaviour
{
	public int speedValue;
	public int rpmValue;
	public Rect position = new Rect(10, 10, 120, 40);
	
	void OnGUI()
	{
		GUI.Label(position, speedValue + " km/h\n" + rpmValue);
	}
}
