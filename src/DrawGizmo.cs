/*
 * Draws a solid red unit cube at this object's position while it is selected in the editor.
 */
using UnityEngine;

public class DrawGizmo : MonoBehaviour
{
    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 0, 0, 1.0f);
        Gizmos.DrawCube(transform.position, new Vector3(1, 1, 1));
    }
}
