/*
 * When a grid item is selected, stores the fileName from its flagInformation component as
 * driver_flag_texture and saves preferences at once; items without that component are ignored.
 */
using UnityEngine;

public class telvabex_flagSetter : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
    }

    void OnSelectItem(GameObject flag)
    {
        flagInformation info = flag.GetComponent<flagInformation>();

        if (info)
        {
            PlayerPrefsWrapper.SetString("driver_flag_texture", info.fileName);

            if (Manager.Instance != null && !Manager.Instance.Release)
                Debug.Log("you select flag " + info.fileName);

            PlayerPrefsWrapper.Save();
        }
    }

}
