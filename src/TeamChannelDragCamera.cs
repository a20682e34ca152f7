using UnityEngine;

/// <summary>
/// The draggable camera of the team channels screen: the channel the camera is on (the nearest
/// one) hears CameraLookAtYou(true), the others false.
/// </summary>
public class TeamChannelDragCamera : UIDraggableCamera
{
	void LateUpdate ()
	{
		TeamChannel[] channels = (TeamChannel[])FindObjectsOfType(typeof(TeamChannel));
		TeamChannel on = null;
		float nearest = float.MaxValue;
		foreach (TeamChannel tc in channels) {
			Vector3 d = tc.transform.position - transform.position;
			float distance = d.x * d.x + d.y * d.y;
			if (distance < nearest) {
				nearest = distance;
				on = tc;
			}
		}
		foreach (TeamChannel tc in channels)
			tc.CameraLookAtYou(tc == on);
	}
}
