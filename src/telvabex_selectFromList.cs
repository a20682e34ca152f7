/*
 * Cycles a label through a fixed list of options and reports the choice as a string array to a
 * method on another object. On enable it restores the option saved under prefKey, or falls back to
 * the first entry and saves that instead. Each click advances to the next entry, wraps after the
 * last one, and saves the new choice. A choice of all, in any case, is expanded to every entry
 * except the last, so all belongs at the end of list.
 */
using UnityEngine;

public class telvabex_selectFromList : MonoBehaviour 
{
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
            // An empty or stale saved value matches no entry and takes the fallback branch below.
            string item = PlayerPrefsWrapper.GetString(prefKey, string.Empty);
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
                {
                    if (label.text.ToLower() == "all")
                    {
                        // Example: with list day, night, all and all chosen, the message carries
                        // day and night; the last slot, where all sits, is dropped.
                        string[] selectedList = new string[list.Length - 1];

                        for (int i = 0; i < selectedList.Length; i++)
                        {
                            selectedList[i] = list[i];
                        }

                        forwardTo.SendMessage(function, selectedList);
                    }
                    else
                    {
                        // Any other choice is sent as a one-element array, so the receiver always
                        // gets a string array.
                        string[] selectedList = new string[1];
                        selectedList[0] = label.text;

                        forwardTo.SendMessage(function, selectedList);
                    }
                }
            }
            else
            {
                label.text = list[0];
                PlayerPrefsWrapper.SetString(prefKey, list[0]);

                if (forwardTo && function != string.Empty)
                {
                    if (label.text.ToLower() == "all")
                    {
                        string[] selectedList = new string[list.Length - 1];

                        for (int i = 0; i < selectedList.Length; i++)
                        {
                            selectedList[i] = list[i];
                        }

                        forwardTo.SendMessage(function, selectedList);
                    }
                    else
                    {
                        string[] selectedList = new string[1];
                        selectedList[0] = label.text;

                        forwardTo.SendMessage(function, selectedList);
                    }
                }
            }
        }        
    }

    void OnClick()
    {
        for (int i = 0; i < list.Length; ++i)
        {
            // A label text that is not in list matches nothing, so the click changes nothing.
            if (list[i] == label.text)
            {
                // Example: with three entries, clicking while the third is shown wraps next from 3
                // to 0.
                int next = i+1;
                if (next >= list.Length)
                    next = 0;

                label.text = list[next];
                PlayerPrefsWrapper.SetString(prefKey, list[next]);

                if (forwardTo && function != string.Empty)
                {
                    if (label.text.ToLower() == "all")
                    {
                        string[] selectedList = new string[list.Length - 1];

                        for (int j = 0; j < selectedList.Length; j++)
                        {
                            selectedList[j] = list[j];
                        }
                        
                        forwardTo.SendMessage(function, selectedList);
                    }
                    else
                    {
                        string[] selectedList = new string[1];
                        selectedList[0] = label.text;

                        forwardTo.SendMessage(function, selectedList);
                    }
                }

                break;
            }
        }        
    }
}
