/*
 * Highlights a selectable item by brightening its child UITextureDynamic to opaque white and
 * scaling the object to 1.15 times its resting size. Unselecting tints the texture translucent
 * grey and restores the resting scale, which whichever handler runs first captures.
 */
using UnityEngine;

public class flagInformation : MonoBehaviour {

    public string fileName = "";

	// Use this for initialization
	void Start () 
    {
	
	}

    Vector3 origScale = Vector3.zero;
    void OnUnSelectItem()
    {
        // A zero scale stands for "not yet captured", so the resting scale is stored once, before
        // any resize changes it.
        if (origScale == Vector3.zero)
        {
            origScale = transform.localScale;
        }

        UITextureDynamic uiTextureDynamic = GetComponentInChildren<UITextureDynamic>();

        if (uiTextureDynamic != null)
        {
            uiTextureDynamic.TextureColor = new Color(0.5f, 0.5f, 0.5f, 0.75f);
        }

        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("unselcrted " + fileName);        

        transform.localScale = origScale;
    }

    void OnSelectItem()
    {
        if (origScale == Vector3.zero)
        {
            origScale = transform.localScale;
        }

        UITextureDynamic uiTextureDynamic = GetComponentInChildren<UITextureDynamic>();

        if (uiTextureDynamic != null)
        {
            uiTextureDynamic.TextureColor = new Color(1f, 1f, 1f, 1);
        }

        transform.localScale = origScale * 1.15f;

        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("selcrted " + fileName);                
    }
}
