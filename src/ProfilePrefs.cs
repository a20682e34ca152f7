/*
 * Adds HasString over PlayerPrefsWrapper.HasKey and a static ProfileCreated callback slot.
 */
using UnityEngine;

public class ProfilePrefs : PlayerPrefsWrapper {

    public static bool HasString(string key)
    {
        return PlayerPrefsWrapper.HasKey(key);
    }
    public delegate void DummyFunction();
    public static DummyFunction ProfileCreated;
}
