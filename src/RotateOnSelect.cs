/*
 * Spins a target around its up axis while this item is selected in a UIGridSelected grid.
 * Selecting the item turns the spin on and, when changeAlpa is set, makes the sprites under
 * target, or under this object if target is unset, fully opaque. Unselecting stops the spin and
 * fades those sprites to 0.2 alpha.
 */
using UnityEngine;

public class RotateOnSelect : MonoBehaviour {

    public GameObject target;
    public float speed;

    Vector3 temp;

    public UIGridSelected grid;


    public bool changeAlpa=true;
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // With no target the component switches itself off; OnSelectItem switches it on again.
        if (!target)
        {
            this.enabled = false;
            return;
        }
        // speed is in degrees per second, because it is scaled by frame time.
        target.transform.Rotate(Vector3.up, speed * Time.deltaTime);
	}

    void OnSelectItem()
    {
        this.enabled = true;

        if (changeAlpa)
        {
            GameObject objToChange = null;
            objToChange = target ? target : gameObject;
            UISprite[] ss = objToChange.GetComponentsInChildren<UISprite>();
            foreach (UISprite s in ss)
            {
                s.color = new Color(s.color.r, s.color.g, s.color.b, 1f);
            }
        }
    }

    void OnUnSelectItem()
    {
        this.enabled = false;
        if (changeAlpa)
        {
            GameObject objToChange = null;
            objToChange = target ? target : gameObject;
            UISprite[] ss = objToChange.GetComponentsInChildren<UISprite>();
            foreach (UISprite s in ss)
            {
                s.color = new Color(s.color.r, s.color.g, s.color.b, 0.2f);
            }
        }   
    }

    /// <summary>
    /// Tells the previously selected item to unselect before making this object the grid's
    /// selection.
    /// </summary>
    void OnSelect()
    {
        if (grid)
        {
            if (grid.Selected != null && grid.Selected != gameObject)
            {
                grid.Selected.SendMessage("OnUnSelectItem");
            }

            grid.ForceSelected(gameObject);
        }
    }

}
