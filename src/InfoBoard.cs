/*
 * Fills a race info panel with a car name, a driver name and a thumbnail, each found by name among
 * this object's children. Awake and Start choose the labels' text mode: in multiplayer both labels
 * show plain English, while single player localizes the car label always and the driver label only
 * in career and quick race. Each setter finds its child itself if Start has not yet done so, and
 * an empty name or null image hides that child instead of setting it.
 */
using UnityEngine;
using System;

public class InfoBoard : MonoBehaviour {

	public UILabelDynamic carLabel;
	public UILabelDynamic driverLabel;
	public UITextureDynamic imageTexture;

	/// <summary>
	/// Names cycled by SetRandomBoard; its wrap-around uses the array's length, so entries can be
	/// added or removed freely.
	/// </summary>
	public string[] driverNames = new string[] {"Fierce", "Tenacious", "Con-10-dur", "FalconX", "SpeedManiac", 
		"Lionheart", "Flash", "ThunderBolt", "HeroWins", "SpeedMonster",
		"GiantDriving", "Hawk-I", "Mo_47_bin", "Kuzia_Pav", "DesertKing",
		"DutchLives", "MARK-III", "TrophyHunter", "7Starrer", "DangerUs", "ChaosRunner"};

	void Awake () {
		String modeName = PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace").ToLower();
		// Only the driver label is fetched here; the car label and thumbnail wait for Start.
		driverLabel = transform.FindChild("Label(name)").gameObject.GetComponent<UILabelDynamic>();
		
		// LANG
		if(NetworkLobby.IsMultiplayer() == true) {
			driverLabel.type = UILabelDynamic.Type.None;
			driverLabel.language = LanguageCode.EN;
		}
		else if(modeName == "career" || modeName == "quickrace") {
			driverLabel.type = UILabelDynamic.Type.Localization;
		}
		else {
			driverLabel.type = UILabelDynamic.Type.None;
			driverLabel.language = LanguageCode.EN;
		}
	}

	void Start () {
		carLabel = transform.FindChild("Label(car)").gameObject.GetComponent<UILabelDynamic>();
		carLabel.enabled = false;
		
		imageTexture = transform.FindChild("thumb").gameObject.GetComponent<UITextureDynamic>();
		
		// LANG
		if(NetworkLobby.IsMultiplayer() == true) {
			carLabel.type = UILabelDynamic.Type.None;
			driverLabel.type = UILabelDynamic.Type.None;
			carLabel.language = LanguageCode.EN;
			driverLabel.language = LanguageCode.EN;
		}
		else {
			carLabel.type = UILabelDynamic.Type.Localization;
			String modeName = PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace").ToLower();
			// Outside career and quick race the driver label keeps the plain-English setting Awake
			// gave it.
			if(modeName == "career" || modeName == "quickrace") {
				driverLabel.type = UILabelDynamic.Type.Localization;
			}
		}
	}

	/// <summary>
	/// Advances the persisted name index by one and wraps after the last entry: with the 21 default
	/// names, a stored 20 becomes 0 and a stored 5 becomes 6. With nothing stored the index reads
	/// as 0, so the first board shows entry 1, and entry 0 appears only after a full cycle.
	/// </summary>
	public void SetRandomBoard() {
		int index = PlayerPrefsWrapper.GetInt("LastDriverNameIndex", 0);
		if(index < driverNames.Length - 1) {
			index += 1;
		}
		else {
			index = 0;
		}
		
		string newDName = driverNames[index];
		
		SetDriverName(newDName);
		
		PlayerPrefsWrapper.SetInt("LastDriverNameIndex", index);
	}
	
	public void SetCarName(string carName) {
		// Looks the label up here too, so the call works before Start runs.
		if(carLabel == null) {
			carLabel = transform.FindChild("Label(car)").gameObject.GetComponent<UILabelDynamic>();
			carLabel.enabled = false;
		}

		// Deactivates the label's whole GameObject; nothing below reactivates it, so a later
		// non-empty name only sets its text key.
		if(carName == string.Empty) {
			if(carLabel != null) {
				carLabel.gameObject.SetActiveRecursively(false);				
			}
			return;
		}

		if(carLabel != null) {
			// LANG
			if(NetworkLobby.IsMultiplayer() == true) {
				carLabel.type = UILabelDynamic.Type.None;
				carLabel.language = LanguageCode.EN;
			}

			carLabel.TextKey = carName;
		}
	}
	
	public void SetDriverName(string driverName) {
		if(driverLabel == null) {
			driverLabel = transform.FindChild("Label(name)").gameObject.GetComponent<UILabelDynamic>();
		}
		
		if(driverName == string.Empty) {
			if(driverLabel != null) {
				driverLabel.gameObject.SetActiveRecursively(false);
			}
			return;
		}
		if(driverLabel != null) {
			driverLabel.TextKey = driverName;
		}
	}
	
	public void SetImage(Texture2D icon) {
		if(imageTexture == null) {
			imageTexture = transform.FindChild("thumb").gameObject.GetComponent<UITextureDynamic>();
		}
		
		if(icon == null) {
			if(imageTexture != null) {
				imageTexture.gameObject.SetActiveRecursively(false);
			}
			return;
		}
		
		// Unlike the label setters, a valid image reactivates the thumbnail that an earlier null
		// or empty call hid.
		if(imageTexture != null) {
			imageTexture.gameObject.SetActiveRecursively(true);
			imageTexture.enabled = false;
			imageTexture.SetTexture(icon);
			imageTexture.enabled = true;
		}
	}
	
	public void SetImageName (string imageName) {
		if(imageTexture == null) {
			imageTexture = transform.FindChild("thumb").gameObject.GetComponent<UITextureDynamic>();
		}

		if(imageName == string.Empty) {
			if(imageTexture != null) {
				imageTexture.gameObject.SetActiveRecursively(false);
			}
			return;
		}
		
		if(imageTexture != null) {
			imageTexture.gameObject.SetActiveRecursively(true);
			imageTexture.enabled = false;
			imageTexture.File = imageName;
			imageTexture.enabled = true;
		}

	}
}
