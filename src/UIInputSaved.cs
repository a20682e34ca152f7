using UnityEngine;

/// <summary>
/// Variation of the input script that scans the specified PlayerPrefs field on start, and saves it on end.
/// </summary>

[AddComponentMenu("NGUI/UI/Input (Saved)")]
public class UIInputSaved : UIInput
{
	public string playerPrefsField;

	void Start ()
	{
		Init();

		if (!string.IsNullOrEmpty(playerPrefsField) && PlayerPrefsWrapper.HasKey(playerPrefsField))
		{
			text = PlayerPrefsWrapper.GetString(playerPrefsField);
		}
	}

	void OnApplicationQuit()
	{
		// Saved only on application quit, so edits are lost if this component is destroyed before
		// then.
		if (!string.IsNullOrEmpty(playerPrefsField)) PlayerPrefsWrapper.SetString(playerPrefsField, text);
	}
}
