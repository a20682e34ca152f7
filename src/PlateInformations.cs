/*
 * Binds one PlateData entry to a plate model shown under this menu item. The data comes from
 * setPlateData, which takes placement from the "platesList" resource entry with the same model, or
 * from loadPlateData by plateindex when nothing was assigned. On select, it instantiates the model
 * from Resources unless a model child already exists, and saves the model id in prefs unless the
 * plate is locked. On unselect, it destroys the model children, resets the tip label and asks
 * "PlateSystem" to update the price.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlateInformations : MonoBehaviour {

	/// <summary>
	/// Contain information about the the plate on some index
	/// </summary>
	public int plateindex; //the index of the plate as it will appear in the list
	/// <summary>
	/// Stays null until setPlateData or loadPlateData runs; UpdatePlate and SetPlateCodeInPrefs do
	/// nothing while it is null.
	/// </summary>
	PlateData plateData; // plateInformation for plateIndex 
	[HideInInspector]
	public string plateName;
	[HideInInspector]
	public string plateModel;
	public GameObject modelObject;
	public bool isLocked;
	public bool unlockAtStart = false;
	public GameObject isLockedLabelObject;



	public PlateData getPlateData(){
		return plateData;
	}

	public void setPlateData(PlateData pData){
		plateData = pData;
		// pData itself is changed: pos, rot and scale are overwritten from the first list entry
		// with the same model. With no match, pData keeps its placement and plateName and
		// plateModel keep their earlier values.
		PlateListData availablePlates = (PlateListData)Resources.Load("platesList" , typeof(PlateListData));
		foreach(PlateData plate in availablePlates.plates){
			if(plateData.model == plate.model){
				plateName = plate.name;
				plateModel = plate.model;
				plateData.pos = plate.pos;
				plateData.rot = plate.rot;
				plateData.scale = plate.scale;
				break;
			}
		}


	}

	public void UpdatePlate(){
		if (plateData != null){
			// modelObject must already be set, by InstantiatePlate or in the inspector, and must
			// have children named exactly "label(code)" and "label(number)".
			Transform platecodeChild = modelObject.transform.FindChild("label(code)");
			Transform platenumberChild = modelObject.transform.FindChild("label(number)");
			UILabelDynamic plateCode = platecodeChild.gameObject.GetComponent<UILabelDynamic>();
			UILabelDynamic plateNumber = platenumberChild.gameObject.GetComponent<UILabelDynamic>();
			plateCode.type = UILabelDynamic.Type.None;
			plateCode.TextKey = plateData.code;
			plateNumber.type = UILabelDynamic.Type.None;
			plateNumber.TextKey = plateData.number;
		}

	}

	public void SetPlateCodeInPrefs(){
		if(plateData != null){
			PlayerPrefsWrapper.SetString("PlateCode", plateData.code);
			PlayerPrefsWrapper.SetString("PlateNumber", plateData.number);
			PlayerPrefsWrapper.SetString("currentSelectedPlate", plateData.getUniqueCode());
			if(Manager.Instance != null && !Manager.Instance.Release)Debug.Log("PlateCode: " + plateData.code);
			if(Manager.Instance != null && !Manager.Instance.Release)Debug.Log("PlateNumber: " + plateData.number);
		}

	}



	void loadPlateData(){
		PlateListData availablePlates = (PlateListData)Resources.Load("platesList" , typeof(PlateListData));
		// plateindex picks an entry by position in the same resource list that setPlateData
		// searches by model.
		if(plateindex >= availablePlates.plates.Length){
			Debug.LogError ("plates index is worng ");
		}
		plateData = availablePlates.plates[plateindex];
		plateName = plateData.name;
		plateModel = plateData.model;
	}

	// when the text instantiate in the selection menu, the position isn't set
	// wait a moment to set the position
	void Start(){
		if(!this.enabled) return;
		StartCoroutine(fixPos());
	}

	void OnEnable(){

	}

	/// <summary>
	/// After 0.2 seconds, moves the first child not named "label" or "locklabel" (compared in lower
	/// case) to plateData.pos, relative to this transform.
	/// </summary>
	IEnumerator fixPos(){
		yield return new WaitForSeconds (0.2f);
		bool found = false;
		GameObject plate = null;
		foreach (Transform t in this.transform) {
			string name = t.name.ToLower();
			if(name == "label")
				continue;
			else if(name == "locklabel")
				continue;
			
			found = true;
			plate = t.gameObject;
			break;
		}

		if (found) {
			plate.transform.localPosition = plateData.pos;
		}
	}


	/// <summary>
	/// debug is set by loadAssetBundle and cleared on unselect; elapsed is only reset to zero.
	/// </summary>
	Manager m;
	string debug = "debug text";
	float elapsed;


	/// <summary>
	/// Shows the loading overlay while the bundle for plateData.model downloads, then instantiates
	/// its main asset as the plate and hides the overlay.
	/// </summary>
	IEnumerator loadAssetBundle(){

		m = FindObjectOfType(typeof(Manager)) as Manager;
		if(m){
			m.ShowLoading("Loading Plate", true, false, false);
		}



		debug = AssetBundleManager.GetPath(plateData.model);

		elapsed = 0f;

		WWW w = AssetBundleManager.Get(plateData.model);
		yield return w;

		//assume all asset bundles are gameobject
		GameObject g = (GameObject)w.assetBundle.mainAsset;
		InstantiatePlate(g);

		if(m){
			m.HideLoading("Loading Plate");
		}
	}

	/// <summary>
	/// The copy is parented here with local placement from plateData and becomes modelObject, so
	/// UpdatePlate writes to the new instance.
	/// </summary>
	void InstantiatePlate(GameObject baseModel){
		GameObject component = Instantiate(baseModel) as GameObject;
		component.transform.parent = this.transform;
		component.transform.localPosition = plateData.pos;
		component.transform.localRotation = plateData.rot;
		component.transform.localScale = plateData.scale;
		modelObject = component;
	}

	void checkifLoadingIsRequired(){

		//load Object
		bool found = false;
		// Any child other than the label and lock label counts as a loaded model, so selecting
		// again does not create a second copy.
		foreach (Transform t in this.transform) {
			string name = t.name.ToLower();
			if(name == "label")
				continue;
			else if(name == "locklabel")
				continue;

			found = true;
			break;
		}


		if (!found) {
			// Falls back to the plateindex entry; the model string is then used as the Resources
			// path.
			if(plateData == null) loadPlateData();
			InstantiatePlate( (GameObject)Resources.Load(plateData.model) );
		}
	}

	void OnSelectItem(){
		// The tip shows "loading" only while the synchronous load below runs, then is cleared.
		UILabel tip = transform.FindChild("Label").GetComponent<UILabel>();
		tip.text = "loading";

		checkifLoadingIsRequired();
		tip.text = string.Empty;

		if (isLockedLabelObject) {
			isLockedLabelObject.SetActiveRecursively(isLocked);
		}

		// Locked plates are still shown but are not saved as the chosen model.
		if (!isLocked) {
			string model_id = string.Empty;
			model_id = plateData.model;



			PlayerPrefsWrapper.SetString("plate_model", model_id);
			PlayerPrefsWrapper.Save();

			if(Manager.Instance != null && !Manager.Instance.Release)Debug.Log("plate_model: "+ model_id);
		}
	}
	void OnUnSelectItem(){
		debug = string.Empty;

		StopCoroutine("loadAssetBundle");

		// Unload runs only when a model name is present.
		if (plateData != null && plateData.model != string.Empty) {
			AssetBundleManager.Unload(plateData.model);
		}

		foreach (Transform t in this.transform) {
			string name = t.name.ToLower();
			if(name == "label")
				continue;
			else if(name == "locklabel")
				continue;

						// Immediate destruction removes the model now, so the next select finds no
						// model child and loads it again.
						DestroyImmediate(t.gameObject, true);
		}
		
		UILabel tip = transform.FindChild("Label").GetComponent<UILabel>();
		tip.text = "--";


		// DontRequireReceiver means no error if nothing on "PlateSystem" handles UpdatePrice.
		GameObject.Find("PlateSystem").SendMessage("UpdatePrice", SendMessageOptions.DontRequireReceiver);
	}

	void OnDestroy(){
		// Hides an overlay that loadAssetBundle may have left shown.
		Manager.Instance.HideLoading("Loading Plate");
	}
}
