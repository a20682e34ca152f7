using UnityEngine;

/// <summary>
/// The draggable camera of the team channels screen.
/// </summary>
public class TeamChannelDragCamera : UIDraggableCamera
{
}
