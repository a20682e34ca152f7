/*
 * Drives a car's brake-light visuals each frame from its CarControl inputs. The light child is
 * switched by shifting its material texture offset, and the flare child by changing its material
 * alpha. Awake must find both children by name for Update to run.
 */
using UnityEngine;

public class BrakeLight2 : MonoBehaviour {
    private GameObject lightObject, flareObject;

    private CarControl car;

    public string lightName = "Backlight", flareName = "Lightflare";
    private Vector2 onOffset = new Vector2(0, 0.5f), offOffset = new Vector2(0, 0);
    private Color onColor = new Color(1, 1, 1, 0.4f), offColor = new Color(1, 1, 1, 0);

    private void Awake()
    {
        lightObject = utiles.findChildByName(gameObject, lightName);
        if (lightObject == null)
        {
            // Disabling the component stops Update, which would otherwise use the missing child.
            enabled = false;
            return;
        }
        flareObject = utiles.findChildByName(gameObject, flareName);
        if (flareObject == null)
        {
            enabled = false;
            return;
        }
        car = GetComponent<CarControl>();
    }

    void Start() {
    }

    void Update() {
        if (car.brakeInput > 0 || car.handbrakeInput > 0 || car.gearInput == -1)
        {
            lightObject.renderer.material.mainTextureOffset = onOffset;
            flareObject.renderer.material.color = onColor;
        }
        else
        {
            lightObject.renderer.material.mainTextureOffset = offOffset;
            flareObject.renderer.material.color = offColor;
        }
    }
}
