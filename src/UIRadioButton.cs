/*
 * Makes a button one member of a numbered group. When an input event matches the chosen trigger,
 * it sends Activate to its own GameObject. Activate switches the configured objects, forwards the
 * message, tints the Background sprite and sends DeActivate to every other UIRadioButton found
 * with the same group number. DeActivate runs its own lists and restores the original tint, and
 * isActive records which of the two ran last. Awake and OnEnable can start either call through
 * SendMessage, so other components on the same object receive it too.
 */
using UnityEngine;

public class UIRadioButton : MonoBehaviour {

    public bool activateOnEnable = false;
    public bool deactivateOnEnable = false;
    public bool deactivateOnWake = true;
    
    /// <summary>
    /// Buttons sharing this number deactivate each other; the default is 0, so buttons left
    /// unassigned all form one group.
    /// </summary>
    public int myGroup = 0;
    public Color activeColor, orginalColor;
    public GameObject[] onActivateEnable, onActivateDisable;
    public GameObject[] onDeActivateEnable, onDeActivateDisable;
    public GameObject[] forwardActivate ;
    public string [] forwardActivateByName;
    public GameObject[] forwardDeActivate;
    [HideInInspector]
    public bool isActive;
    
    public GameObject target;
    public Trigger trigger = Trigger.OnClick;
    
    public bool includeChildren = false;
    /// <summary>
    /// Object names that the private SetActiveRecursively will not switch on; the children of an
    /// excluded object are still visited.
    /// </summary>
    public string[] exclude = new string[] {"LockLabel","UnlockButton"}; 
    /// <summary>
    /// Set by OnPress and read by Update, so the OnHold trigger fires every frame between press and
    /// release.
    /// </summary>
    bool isHolded = false;
    public enum Trigger {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnHold,
        None
    }

    void OnHover( bool isOver ) {
        if( (isOver && trigger == Trigger.OnMouseOver) ||
            (!isOver && trigger == Trigger.OnMouseOut) ) {
                Send();
        }
    }

    void OnPress( bool isPressed ) {
        isHolded = isPressed;
        if( (isPressed && trigger == Trigger.OnPress) ||
            (!isPressed && trigger == Trigger.OnRelease) ) {
                Send();
        }
    }

    void OnClick() {
        if( trigger == Trigger.OnClick )
            Send();
    }

    void Update() {
        if( isHolded && (trigger == Trigger.OnHold) ) {
            Send();
        }
    }

    void Send() {
        // Nothing is sent while this component is disabled or its object is inactive; the message
        // goes to this object, so every component on it with an Activate method runs.
        if(!enabled || !gameObject.active)
            return;
        if(target == null)
            target = gameObject;
        gameObject.SendMessage ("Activate", gameObject,SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Only turns objects on: with state false it changes nothing but still walks the whole
    /// hierarchy, and an excluded name skips only that object, not its children.
    /// </summary>
    void SetActiveRecursively(GameObject obj, bool state){
        bool include = true;
        foreach (string name in exclude){
            if (obj.name == name){
                include = false;
                break;
            }
        }
        if (include && state)
            obj.active = true;

        foreach (Transform child in obj.transform){
            SetActiveRecursively(child.gameObject,state);
        }
    }

    public void Activate (){
        foreach (GameObject obj in onActivateEnable){
            SetActiveRecursively(obj,true);
        }

        foreach (GameObject obj in onActivateDisable){
            // Unity's own SetActiveRecursively, which ignores the exclude list.
            obj.SetActiveRecursively(false);
        }

        foreach (GameObject obj in forwardActivate){
            obj.SendMessage ("Activate",gameObject,SendMessageOptions.DontRequireReceiver);
        }

        foreach (string item in forwardActivateByName){
            // Names with no active match in the scene are skipped.
            GameObject o = GameObject.Find(item);
            if (o)
                o.SendMessage ("Activate",gameObject,SendMessageOptions.DontRequireReceiver);
        }

        Transform t = transform.FindChild("Background");
        if (t){
            UISlicedSprite u = t.gameObject.GetComponent<UISlicedSprite>();
            if (u)
                u.color = activeColor;
                
        }
        if (target == null)
            target = gameObject;
        
        UIRadioButton[] radios = FindObjectsOfType(typeof(UIRadioButton)) as UIRadioButton[];
        // FindObjectsOfType returns only active objects, so buttons in inactive hierarchies keep
        // their current state.
        foreach (UIRadioButton radio in radios){
            if (radio!=this && radio.myGroup == myGroup)
                radio.gameObject.SendMessage ("DeActivate",gameObject,SendMessageOptions.DontRequireReceiver);
        }
        
        isActive = true;
    }

    public void DeActivate (){
        foreach (GameObject obj in onDeActivateEnable){
            obj.SetActiveRecursively(true);
        }

        foreach (GameObject obj in onDeActivateDisable){
            obj.SetActiveRecursively(false);
        }

        foreach (GameObject obj in forwardDeActivate){
            obj.SendMessage ("DeActivate",gameObject,SendMessageOptions.DontRequireReceiver);
        }

        Transform t = transform.FindChild("Background");
        if (t){
            UISlicedSprite u = t.gameObject.GetComponent<UISlicedSprite>();
            if (u)
                u.color = orginalColor;
        }

        isActive = false;
    }

	// Use this for initialization
	void Awake () {
        if (deactivateOnWake)
            gameObject.SendMessage("DeActivate",this,SendMessageOptions.DontRequireReceiver);
	}

    void Start(){
    }

    void OnEnable() {
        if (activateOnEnable)
            gameObject.SendMessage ("Activate",this,SendMessageOptions.DontRequireReceiver);

        if (deactivateOnEnable)
            gameObject.SendMessage("DeActivate",this,SendMessageOptions.DontRequireReceiver);
    }
}
