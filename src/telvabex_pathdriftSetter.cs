/*
 * Marks each path entry under root as locked or unlocked and records the chosen path. Whenever the
 * object starts or is enabled, each child of root shows its lock sprite unless PlayerProgress
 * reports its key unlocked. The key joins the saved scene name, first letter capitalised, with the
 * child's LevelInformation name; for example, scene desert and path A give Desert_A Path_Status.
 * OnSelectItem saves the selected path name under PathToLoad.
 */
using UnityEngine;
using System;

public class telvabex_pathdriftSetter : MonoBehaviour 
{
    public GameObject root = null;

	// Use this for initialization
	void Start () 
    {
        detectunlocked();

	}

    void OnEnable()
    {
        detectunlocked();
    }

    void detectunlocked()        
    {
        for (int i = 0; i < root.transform.childCount; i++)
        {
            GameObject body = root.transform.GetChild(i).gameObject;
            UISprite img = body.transform.FindChild("lock").GetComponent<UISprite>();

            LevelInformation info = body.GetComponent<LevelInformation>();
            string itemName = UppercaseFirst(PlayerPrefsWrapper.GetString("scene")) + "_"
                + info.name + " Path_Status";
            
            img.enabled = !PlayerProgress.IsUnlocked(itemName);

            if (Manager.Instance != null && !Manager.Instance.Release)
                Debug.Log(itemName + " is lock == " + img.enabled);            
        }
    }

    void OnSelectItem(GameObject level)
    {
        LevelInformation info = level.GetComponent<LevelInformation>();
        if (info)
        {
            PlayerPrefsWrapper.SetString("PathToLoad", info.name);

            if (Manager.Instance != null && !Manager.Instance.Release)
                Debug.Log("you select path " + info.name);
        }
    }

    public string UppercaseFirst(string s)
    {
        char[] array = s.ToCharArray();
        // Empty input returns empty instead of indexing element 0.
        if (array.Length == 0) { return string.Empty; }
        array[0] = char.ToUpper(array[0]);
        return new string(array);
    }
}
