/*
 * Sets this object's UITextureDynamic to the unlocked license icon when the stored LicenseValid is
 * 1, else to the locked one, at Awake and on demand.
 */
using UnityEngine;

public class LicenseIconCheck : MonoBehaviour
{
	void Awake()
	{
		UpdateLicenseImage();
	}
	
	public void UpdateLicenseImage()
	{
		int valid = PlayerPrefsWrapper.GetInt("LicenseValid");
		
		UITextureDynamic tex = GetComponent<UITextureDynamic>();
		
		if(tex == null)
		{
			return;
		}
		
		tex.enabled = false;
		
		if(valid == 1)
		{
			tex.File = "LicenseIcon";
		}
		else
		{
			tex.File = "LicenseIconLocked";
		}
		
		tex.enabled = true;
		
	}
}
