/*
 * Blends the car's sideways wheel grip from its starting value toward side_maxSpeed.grip as speed
 * rises to maxSpeed. Start caches the starting grip from CarControl, or disables this component if
 * there is none, and Update recomputes the grip every frame.
 */
using UnityEngine;

public class ChangeCarGripUpToSpeed : MonoBehaviour
{
    CarControl control = null;
    CarFrictionCurve forward_orginal;
    CarFrictionCurve side_orginal;

    public CarFrictionCurve forward_maxSpeed;
    public CarFrictionCurve side_maxSpeed;
    public float maxSpeed = 300;

    void Start()
    {
        control = base.gameObject.GetComponent<CarControl>();
        if (control == null)
        {
            this.enabled = false;
            return;
        }
            
        this.forward_orginal = new CarFrictionCurve();
        this.side_orginal = new CarFrictionCurve();

        this.forward_orginal.grip = control.ForwardWheelFriction.grip;
        this.side_orginal.grip = control.SidewaysWheelFriction.grip;

        
    }

    void Update()
    {
        float speed = new Vector2(Vector3.Dot(rigidbody.velocity, transform.forward), Vector3.Dot(rigidbody.velocity, transform.right)).magnitude;
        // This equals speed / maxSpeed clamped to 0..1. At speed 150 with maxSpeed 300 it is 0.5,
        // so the grip sits halfway between the two values.
        float spNormal = Mathf.Clamp(1.0f - (this.maxSpeed - speed) / this.maxSpeed, 0, 1);
        
        float startGrip = this.side_orginal.grip;
        float diffGrip = (this.side_maxSpeed.grip - this.side_orginal.grip);
        
        control.SidewaysWheelFriction.grip = startGrip + (diffGrip * spNormal);
        
    }
}
