using UnityEngine;

/// <summary>
/// Moves this transform along its local z axis to where a wall blocks the line from the camera to
/// the player. It returns to its local origin when nothing is in the way.
/// </summary>
public class CameraObstruct : MonoBehaviour {

    public Transform playerTransform;
    public Transform cameraTransform;

    public LayerMask wallLayers = -1;

    void Start()
    {
    }

    void Update()
    {
        if (playerTransform == null || cameraTransform == null)
            return;

        RaycastHit hit;

        Vector3 newLocation = new Vector3(0, 0, 0);
        float newDistance = 0;

        // The ray stops at the player's distance, so only walls between camera and player count.
        // For example, a camera 10 m away with a wall 4 m in front of it gives a local z of 4.
        if (Physics.Raycast(cameraTransform.position, playerTransform.position - cameraTransform.position, out hit, (playerTransform.position - cameraTransform.position).magnitude, wallLayers))
        {
            newDistance = (hit.point - playerTransform.position).magnitude;

            newLocation = new Vector3(0, 0, (hit.point - cameraTransform.position).magnitude);
        }

        transform.localPosition = newLocation;
    }
}
