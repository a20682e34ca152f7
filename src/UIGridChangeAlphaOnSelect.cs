using UnityEngine;

/// <summary>
/// Sets the alpha of every UISprite and UILabel under target, or under this object when target is
/// unset. They get selectedAlpha when the grid item is selected and unselectedAlpha when it is
/// unselected. Each color keeps its RGB, so only transparency changes.
/// </summary>
public class UIGridChangeAlphaOnSelect : MonoBehaviour {

   

    public GameObject target;
    public float selectedAlpha;
    public float unselectedAlpha;

	// Use this for initialization
	void Start () {
	
	}
	
    void OnSelectItem()
    {
        // The enabled flag tracks selection state; the alpha change runs whether or not it was
        // already enabled.
        this.enabled = true;
        GameObject objToChange = null;
        // Unity's null check on target also treats a destroyed object as unset, so the code falls
        // back to this object.
        objToChange = target ? target : gameObject;
        UISprite[] ss = objToChange.GetComponentsInChildren<UISprite>();
        foreach (UISprite s in ss)
        {
            s.color = new Color(s.color.r, s.color.g, s.color.b, selectedAlpha);
        }
        UILabel[] ls = objToChange.GetComponentsInChildren<UILabel>();
        foreach (UILabel s in ls)
        {
            s.color = new Color(s.color.r, s.color.g, s.color.b, selectedAlpha);
        }
    }

    void OnUnSelectItem()
    {
        this.enabled = false;

        GameObject objToChange = null;
        objToChange = target ? target : gameObject;
        UISprite[] ss = objToChange.GetComponentsInChildren<UISprite>();
        foreach (UISprite s in ss)
        {
            s.color = new Color(s.color.r, s.color.g, s.color.b, unselectedAlpha);
        }
        UILabel[] ls = objToChange.GetComponentsInChildren<UILabel>();
        foreach (UILabel s in ls)
        {
            s.color = new Color(s.color.r, s.color.g, s.color.b, unselectedAlpha);
        }
    }
}
