/*
 * Damps a car's spin when it moves fast and its heading strays too far from its direction of
 * travel.
 */
using UnityEngine;

public class CarAntiDrift : MonoBehaviour {
    public float factor;
    public int maxAngle;
    float cosAngle;
    public float velocityThreshold;
    Vector3 temp1;
    Vector3 temp2;

	void Start () {
        // cosAngle is the cosine of maxAngle; for 30 degrees it is about 0.866.
        cosAngle = Mathf.Cos(Mathf.Deg2Rad * maxAngle);
	}
	
	void Update () {
        if (rigidbody.velocity.sqrMagnitude > velocityThreshold * velocityThreshold)
        {
            temp1 = transform.forward;
            temp2 = rigidbody.velocity.normalized;
            float d = Vector3.Dot(temp1, temp2);
            // At 45 degrees off heading the dot is 0.707, which is below a 30-degree limit's
            // 0.866, so angular velocity is scaled by factor every frame.
            if (d < cosAngle)
            {
                rigidbody.angularVelocity *= factor;
            }
        }
	}
}
