/*
 * Keeps exactly one of four input-control objects active: each activate method first deactivates
 * all four through disableAllControls, then switches its own object back on.
 */
using UnityEngine;

public class ActivateControl : MonoBehaviour {
    public GameObject keyboard;
    public GameObject joypad;
    public GameObject joystick;
    public GameObject accelerometer;

    /// <summary>
    /// Every one of the four fields must be assigned, since each is written without a null check.
    /// </summary>
    void disableAllControls()
    {
        keyboard.active=false;
        joypad.active=false;
        joystick.active=false;
        accelerometer.active=false;
    }

    void activateKeyboard()
    {
        disableAllControls();
        keyboard.active=true;
    }

    void activateJoypad()
    {
        disableAllControls();
        joypad.active=true;
    }

    void activateJoystick()
    {
        disableAllControls();
        joystick.active=true;
    }

    void activateAccelerometer()
    {
        disableAllControls();
        accelerometer.active=true;
    }
}
