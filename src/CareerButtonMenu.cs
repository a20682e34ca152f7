/*
 * Shows one button at a time: Next hides all of them, advances the index, and wraps to 0 after the
 * last. With three buttons the order is 1, 2, 0, and each button shown is sent Activate.
 */
using UnityEngine;

public class CareerButtonMenu : MonoBehaviour {

    public GameObject[] buttons;

    private int currentButton;
	// Use this for initialization
	void Start () {
	}

    public void Next()
    {
        foreach(GameObject btn in buttons)
        {
            btn.SetActiveRecursively(false);
        }

        if(currentButton<(buttons.Length-1))
        {
            currentButton+=1;
        }
        else
        {
            currentButton=0;
        }

        buttons[currentButton].SetActiveRecursively(true);
        buttons[currentButton].SendMessage("Activate",SendMessageOptions.DontRequireReceiver);
    }
}
