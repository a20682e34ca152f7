/*
 * Turns this camera into a minimap. Start fits its viewport into the chosen screen corner and
 * places it 50 units above any object named miniMapTarget. Each LateUpdate can then follow the
 * target at that height and turn the view so the target's heading points up.
 */
using UnityEngine;

/*
 * Creates a MiniMap from an orthographic view
 */
 
public class MiniMap : MonoBehaviour
{
    public enum MiniMapAlighn {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    public GameObject target;
    public GameObject[] others;

    public float cameraSize;
    public bool followTargetPosition = false;
    public bool followTargetRotation = false;

    public MiniMapAlighn alighnment;
    public Vector2 size;

    private Vector3 pos;
    private Vector2 offset = new Vector2();

    // Use this for initialization
    void Start()
    {
        // Viewport coordinates run from 0 to 1, starting at the bottom-left, so a top or right
        // corner starts at 1 minus the size; size.y 0.25 gives y 0.75.
        switch(alighnment) {
            case MiniMapAlighn.TopLeft:
                offset.x = 0;
                offset.y = 1.0f - size.y;
                break;
            case MiniMapAlighn.TopRight:
                offset.x = 1.0f - size.x;
                offset.y = 1.0f - size.y;
                break;
            case MiniMapAlighn.BottomLeft:
                offset.x = 0;
                offset.y = 0;
                break;
            case MiniMapAlighn.BottomRight:
                offset.x = 1.0f - size.x;
                offset.y = 0;
                break;
        }
        camera.rect = new Rect(offset.x, offset.y, size.x, size.y);
        GameObject miniMapTarget = GameObject.Find("miniMapTarget");
        if (miniMapTarget != null) {
            pos.x = miniMapTarget.transform.position.x;
            pos.y = miniMapTarget.transform.position.y + 50;
            pos.z = miniMapTarget.transform.position.z;
            transform.position = pos;   
            miniMapInfo _miniMapInfo = miniMapTarget.GetComponent<miniMapInfo>();
            if (_miniMapInfo) {
                // A cameraSize of zero keeps the camera's own orthographic size.
                if (_miniMapInfo.cameraSize != 0) {
                    camera.orthographicSize = _miniMapInfo.cameraSize;
                }
            }
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if(target == null)
            return;

        if (followTargetPosition) {
            pos.x = target.transform.position.x;
            pos.y = target.transform.position.y + 50;
            pos.z = target.transform.position.z;
            transform.position = pos;   
        }

        if(followTargetRotation)
        {
            Vector3 forward = target.transform.forward;
            // Zeroing y keeps the up vector level, so pitching the target does not tilt the map.
            forward.y = 0.0f;
     
            Quaternion rot = Quaternion.identity;
            rot.SetLookRotation(Vector3.down, forward);
             
            transform.localRotation = rot;
        }
    }
}
