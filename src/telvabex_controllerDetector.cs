/*
 * Drives a controls and audio settings screen. Start deactivates all four control radio buttons,
 * and the detect coroutine then activates the one matching the controller type from RelayGUIInput.
 * It also loads the checkboxes and sliders from PlayerPrefsWrapper. The loadedfromPref flag stops
 * the checkbox and sensitivity handlers from writing prefs until that loading is done. Flipping
 * controls mirrors the on-screen steering and pedal images around this object's x position. Volume
 * changes are saved and pushed to each matching audio component, and OnDisable saves the prefs.
 */
using UnityEngine;
using System.Collections;

public class telvabex_controllerDetector : MonoBehaviour {

    public UIRadioButton keyboardButton;
	public UIRadioButton steeringButton;
	public UIRadioButton joystickButton;
    public UIRadioButton acceleratingButton;
    public UICheckboxDynamic autoAccelerate;
    public UICheckboxDynamic flipControl;
    public UISlider steeringSensitivity;
    public UISlider tiltSensitivity;
    public UISlider musicVolume;
    public UISlider sfxVolume;

    /// <summary>
    /// False until detect has loaded the stored settings. While it is false, the auto-accelerate,
    /// flip and sensitivity handlers return at once, so any earlier call leaves prefs and layout
    /// alone.
    /// </summary>
    bool loadedfromPref = false;

    public UITextureDynamic accelerate;
    public UITextureDynamic brake;
    public UITextureDynamic steering;
    public UITextureDynamic joystick;
    public UITextureDynamic keyboard;
    
    /// <summary>
    /// Scratch vector reused by OnFlipControl for offsets and new positions.
    /// </summary>
    Vector3 temp;
    
    /// <summary>
    /// Detection runs once per lifetime; later enables reload only the volumes.
    /// </summary>
    void Start () {
        DoDetect();
	}
    
    /// <summary>
    /// Only the volume sliders load here, with 0.5 defaults; the other controls load in detect.
    /// </summary>
    void OnEnable(){
        float music_volume = PlayerPrefsWrapper.GetFloat("MusicVolume", 0.5f);
        musicVolume.sliderValue = music_volume;
    
        float sfx_volume = PlayerPrefsWrapper.GetFloat("SFXVolume", 0.5f);
        sfxVolume.sliderValue= sfx_volume;
    }
    
    void DoDetect(){
        // Clearing all four first means an unrecognised controller type selects none of them here.
        if (acceleratingButton)
            acceleratingButton.DeActivate();
            
        if (joystickButton)
            joystickButton.DeActivate();
            
        if (steeringButton)
            steeringButton.DeActivate();
            
        if (keyboardButton)
            keyboardButton.DeActivate();
            
        // Started by name, so this string must match the detect method name exactly.
        StartCoroutine ("detect");
    }
    
    /// <summary>
    /// Saves through PlayerPrefsWrapper whenever this screen is disabled, covering the values the
    /// handlers set.
    /// </summary>
    void OnDisable(){
        PlayerPrefsWrapper.Save();
    }
    
    IEnumerator detect(){
        // Any string other than the four cases activates no button.
        string controlType = RelayGUIInput.GetControllerType();
        switch (controlType){
            case "Accelerometer":
                if (acceleratingButton)
                    acceleratingButton.Activate();
                break;
            case "Joystick":
                if (joystickButton)
                    joystickButton.Activate();
                break;
            case "Steering":
                if (steeringButton)
                    steeringButton.Activate();
                break;
            case "Keyboard":
                if (keyboardButton)
                    keyboardButton.Activate();
                break;
        }
        
        string txt = PlayerPrefsWrapper.GetString("AutoAccelerate","false");
        // Only the exact string "true" counts as checked.
        autoAccelerate.updateCheckbox(txt=="true"?true:false);
        
        txt = PlayerPrefsWrapper.GetString("ControlFlip","false");
        flipControl.updateCheckbox(txt=="true"?true:false);
        
        float sens = PlayerPrefsWrapper.GetFloat("SteeringSensitivity",0.5f);
        steeringSensitivity.sliderValue = sens;
        
        sens = PlayerPrefsWrapper.GetFloat("AccelerometerSensitivity",0.5f);
        tiltSensitivity.sliderValue = sens;
        
        // Set before the two calls below so that they run fully and apply the loaded states to the
        // layout and the accelerate image.
        loadedfromPref = true;
        
        
        // Passes the checkbox state rather than the prefs string, so the layout matches what the
        // checkbox shows.
        OnAutoAccelerate(autoAccelerate.isChecked);
        OnFlipControl(flipControl.isChecked);
        
        // All the work runs synchronously inside StartCoroutine, before this single yield.
        yield return null;
    }
    
    /// <summary>
    /// With auto-accelerate on, the accelerate image's UITextureDynamic is disabled, and its
    /// OnDisable also turns off its UITexture. The choice is saved as "true" or "false".
    /// </summary>
    void OnAutoAccelerate(bool c) {
        if (!loadedfromPref)
            return;
            
        accelerate.enabled = !c;
        PlayerPrefsWrapper.SetString("AutoAccelerate", c?"true":"false");
        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log ("OnAutoAccelerate " + c);
    }
    
    void OnFlipControl(bool c){
        if (!loadedfromPref)
            return;
        
        PlayerPrefsWrapper.SetString("ControlFlip", c?"true":"false");
        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log ("OnFlipControl " + c);
            
        // Each offset d is this object's local x minus the control's. A control moves only when it
        // sits on the side the new mode vacates, so calling twice with the same flag changes
        // nothing.
        if (c == true){
            
            // Flipped: with this object at x 0, steering, joystick or keyboard at x -300 gives d
            // 300 and moves to x 300, while accelerate or brake at x 300 gives d -300 and moves to
            // x -300.
            float d = 0.0f;
            if (steering!=null){
                temp = transform.localPosition - steering.transform.localPosition;
                d = temp.x;
                if (d > 0){
                    temp = steering.transform.localPosition;
                    temp.x = transform.localPosition.x+d;
                    steering.transform.localPosition = temp;
                }
            }
            if (joystick!=null){
                temp = transform.localPosition - joystick.transform.localPosition;
                d = temp.x;
                if (d > 0){
                    temp = joystick.transform.localPosition;
                    temp.x = transform.localPosition.x+d;
                    joystick.transform.localPosition = temp;
                }
            }
            if (keyboard!=null){
                temp = transform.localPosition - keyboard.transform.localPosition;
                d = temp.x;
                if (d > 0){
                    temp = keyboard.transform.localPosition;
                    temp.x = transform.localPosition.x+d;
                    keyboard.transform.localPosition = temp;
                }
            }
            if (accelerate!=null){
                temp = transform.localPosition - accelerate.transform.localPosition;
                d = temp.x;
                if (d < 0){
                    temp = accelerate.transform.localPosition;
                    temp.x = transform.localPosition.x+d;
                    accelerate.transform.localPosition = temp;
                }
            }
            if (brake!=null){
                temp = transform.localPosition - brake.transform.localPosition;
                d = temp.x;
                if (d < 0){
                    temp = brake.transform.localPosition;
                    temp.x = transform.localPosition.x+d;
                    brake.transform.localPosition = temp;
                }
            }
        }else{
            // Unflipped reverses this: steering at x 300 gives d -300 and returns to x -300, and
            // pedals at x -300 return to x 300. The y and z values are kept throughout.
            float d = 0.0f;
            if (steering!=null){
                temp = transform.localPosition - steering.transform.localPosition;
                d = temp.x;
                if (d < 0){
                    temp = steering.transform.localPosition;
                    temp.x = transform.localPosition.x+d;
                    steering.transform.localPosition = temp;
                }
            }
            if (joystick!=null){
                temp = transform.localPosition - joystick.transform.localPosition;
                d = temp.x;
                if (d < 0){
                    temp = joystick.transform.localPosition;
                    temp.x = transform.localPosition.x+d;
                    joystick.transform.localPosition = temp;
                }
            }
            if (keyboard!=null){
                temp = transform.localPosition - keyboard.transform.localPosition;
                d = temp.x;
                if (d < 0){
                    temp = keyboard.transform.localPosition;
                    temp.x = transform.localPosition.x+d;
                    keyboard.transform.localPosition = temp;
                }
            }
            if (accelerate!=null){
                temp = transform.localPosition - accelerate.transform.localPosition;
                d = temp.x;
                if (d > 0){
                    temp = accelerate.transform.localPosition;
                    temp.x = transform.localPosition.x+d;
                    accelerate.transform.localPosition = temp;
                }
            }
            if (brake!=null){
                temp = transform.localPosition - brake.transform.localPosition;
                d = temp.x;
                if (d > 0){
                    temp = brake.transform.localPosition;
                    temp.x = transform.localPosition.x+d;
                    brake.transform.localPosition = temp;
                }
            }
        }
    }
    
    void OnSteeringSensitivityChange(float val){
        if (!loadedfromPref)
            return;
        
        float s = val;
        // Stored values never drop below 0.1: a slider at 0.05 saves 0.1, though the slider itself
        // keeps 0.05.
        if (s<0.1f)s=0.1f;
        PlayerPrefsWrapper.SetFloat("SteeringSensitivity", s);
        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log ("OnSteeringSensitivityChange " + s);
    }
    
    void OnTiltSensitivityChange(float val){
        if (!loadedfromPref)
            return;
        
        float s = val;
        // Same 0.1 floor as steering, saved under the accelerometer key that detect reads back
        // into the tilt slider.
        if (s<0.1f)s=0.1f;
        PlayerPrefsWrapper.SetFloat("AccelerometerSensitivity", s);
        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log ("OnTiltSensitivityChange " + s);
    }
    
    /// <summary>
    /// Master volume reaches every ControlAudioVolume regardless of its audio type, but no
    /// ControlAudioVolumeJava; the value is saved but not loaded by this class.
    /// </summary>
    void OnMasterVolumChange(float val){
        PlayerPrefsWrapper.SetFloat("MasterVolum", val);
        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log ("OnMasterVolumChange " + val);
            
        // The null and length checks skip the loop when no such component exists.
        ControlAudioVolume[] tmp = FindObjectsOfType(typeof(ControlAudioVolume)) as ControlAudioVolume[];
        if (tmp!=null && tmp.Length>0){
            foreach (ControlAudioVolume v in tmp){
                v.SetVolume(val);
            }
        }
    }
    
    /// <summary>
    /// Unlike the sensitivity handlers, the volume handlers have no loadedfromPref guard and save
    /// at once.
    /// </summary>
    void OnMusicVolumeChange(float val){
        PlayerPrefsWrapper.SetFloat("MusicVolume", val);
        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log ("OnMusicVolumeChange " + val);
            
            
        ControlAudioVolume[] tmp = FindObjectsOfType(typeof(ControlAudioVolume)) as ControlAudioVolume[];
        if (tmp!=null && tmp.Length>0){
            foreach (ControlAudioVolume v in tmp){
                // Only music-type components change, in both the ControlAudioVolume and
                // ControlAudioVolumeJava sets.
                if (v.audioType == ControlAudioVolume.AudioType.Music)
                    v.SetVolume(val);
            }
        }
        
        ControlAudioVolumeJava[] tmpj = FindObjectsOfType(typeof(ControlAudioVolumeJava)) as ControlAudioVolumeJava[];
        if (tmpj!=null && tmpj.Length>0){
            foreach (ControlAudioVolumeJava v in tmpj){
                if (v.audioType == AudioTypeJava.Music)
                    v.SetVolume(val);
            }
        }
    }
    
    void OnSFXVolumeChange(float val){
        PlayerPrefsWrapper.SetFloat("SFXVolume", val);
        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log ("OnSFXVolumeChange " + val);

        ControlAudioVolume[] tmp = FindObjectsOfType(typeof(ControlAudioVolume)) as ControlAudioVolume[];
        if (tmp!=null && tmp.Length>0){
            foreach (ControlAudioVolume v in tmp){
                // SFX mirrors the music handler, filtering both component sets by the SFX type.
                if (v.audioType == ControlAudioVolume.AudioType.SFX)
                    v.SetVolume(val);
            }
        }
                
        ControlAudioVolumeJava[] tmpj = FindObjectsOfType(typeof(ControlAudioVolumeJava)) as ControlAudioVolumeJava[];
        if (tmpj!=null && tmpj.Length>0){
            foreach (ControlAudioVolumeJava v in tmpj){
                if (v.audioType == AudioTypeJava.SFX)
                    v.SetVolume(val);
            }
        }
    }
}
