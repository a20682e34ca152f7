using UnityEngine;

/// <summary>
/// Cycles the label through list on click and sends the chosen string, not an array, to function on
/// forwardTo. Unlike telvabex_selectFromList, a click saves nothing to prefs.
/// </summary>
public class telvabex_selectCarDebug : MonoBehaviour {

    public string[] list;
    public UILabel label = null;
    public string prefKey = null;

    public GameObject forwardTo = null;
    public string function = null;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    void OnEnable()
    {
        if (list.Length > 0)
        {
            bool exist = false;
            string item = list[0];
            foreach (string s in list)
            {
                if (s == item)
                {
                    exist = true;
                    break;
                }
            }

            if (exist)
            {
                label.text = item;

                if (forwardTo && function != string.Empty)
                    forwardTo.SendMessage(function, label.text);
            }
            else
            {
                label.text = list[0];
                PlayerPrefsWrapper.SetString(prefKey, list[0]);

                if (forwardTo && function != string.Empty)
                    forwardTo.SendMessage(function, label.text);
            }
        }
    }

    /// <summary>
    /// The label must match an entry exactly, or the click does nothing. After the last entry it
    /// wraps to the first.
    /// </summary>
    void OnClick()
    {
        for (int i = 0; i < list.Length; ++i)
        {
            if (list[i] == label.text)
            {
                int next = i + 1;
                if (next >= list.Length)
                    next = 0;

                label.text = list[next];

                if (forwardTo && function != string.Empty)
                    forwardTo.SendMessage(function, label.text);
                
                break;
            }
        }
    }
}
