/*
 * When a grid item is selected, stores the name of the object carrying its LevelInformation
 * component as TimeTrialDifficult; items without that component are ignored.
 */
using UnityEngine;

public class telvabex_TimeSetter : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
    }

    void OnSelectItem(GameObject level)
    {
        LevelInformation info = level.GetComponent<LevelInformation>();

        if (info)
        {
            PlayerPrefsWrapper.SetString("TimeTrialDifficult", info.name);

            if (Manager.Instance != null && !Manager.Instance.Release)
                Debug.Log("you select TimeTrialDifficult " + info.name);
        }
    }


}
