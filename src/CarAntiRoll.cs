/*
 * Keeps a car's local pitch and roll within set degree limits. When a limit is hit, it snaps the
 * angle back and reverses and damps the spin. Start only checks that the parent transform is
 * identity, and logs errors otherwise.
 */
using UnityEngine;

public class CarAntiRoll : MonoBehaviour {
    public int minX, maxX, minZ, maxZ;
    Vector3 temp;

	void Start () {
        if (transform.parent)
        {
            if (transform.parent.localPosition != Vector3.zero)
            {
                Debug.LogError("cars position is not zero");
            }
            if (transform.parent.localRotation != Quaternion.identity)
            {
                Debug.LogError("cars rotation is not one");
            }
            if (transform.parent.localScale != Vector3.one)
            {
                Debug.LogError("cars scale is not one");
            }
        }
	}
	
	void Update () {
        bool clamped = false;
        temp = transform.localEulerAngles;
        // Euler angles come back in the range 0 to 360, so values over 180 are mapped to
        // negatives: 350 becomes -10, which then clamps to -5 if minX is -5.
        if (temp.x > 180)
        {
            temp.x -= 360;
        }
        if (temp.z > 180)
        {
            temp.z -= 360;
        }
        if (temp.x < minX)
        {
            temp.x = minX;
            clamped = true;
        }
        if (temp.x > maxX)
        {
            temp.x = maxX;
            clamped = true;
        }
        if (temp.z < minZ)
        {
            temp.z = minZ;
            clamped = true;
        }
        if (temp.z > maxZ)
        {
            temp.z = maxZ;
            clamped = true;
        }

        if (clamped)
        {
            transform.localEulerAngles = temp;
            rigidbody.angularVelocity = -rigidbody.angularVelocity * 0.2f;
        }
	}
}
