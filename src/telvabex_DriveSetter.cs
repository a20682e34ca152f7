using UnityEngine;

public class telvabex_DriveSetter : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// The item is used only if it has a LevelInformation; otherwise nothing is stored.
    /// </summary>
    void OnSelectItem(GameObject level)
    {
        LevelInformation info = level.GetComponent<LevelInformation>();

        if (info)
        {

            // The same name is stored as DriveLevel and as scene, and the go button loads the
            // scene value.
            PlayerPrefsWrapper.SetString("DriveLevel", info.name);

            if (Manager.Instance != null && !Manager.Instance.Release)
                Debug.Log("you select DriveLevel " + info.name);

            //We have to set scene name here rather than in grid_SelectDriveLevel_Initialize because in that method, we take this gameObject name not the actual level name
            PlayerPrefsWrapper.SetString("scene", info.name);
            if (Manager.Instance != null && !Manager.Instance.Release)
                Debug.Log("scene set to " + info.name);

        }
    }


}
