/*
 * Represents one car slot on a selection screen, with its CarData loaded lazily from the carsList
 * resource by carindex. On selection it instantiates the car model from Resources unless a
 * non-label child already exists. It then strips the model to a display-only copy, adds
 * CustomizeCar, and either selects the car or shows the unlock message. On unselection it destroys
 * every non-label child and unloads the model's asset bundle. Children named label or locklabel,
 * in any letter case, are never treated as the car.
 */
using UnityEngine;
using System.Collections;

public class CarInformations : MonoBehaviour {
	public int carindex;

    public CarData CarInfo { get { return carData; } }
	CarData carData;

	[HideInInspector]
	public string carName;
	[HideInInspector]
	public string carModel;

	public GameObject currentCarModel;
	public bool unlockAtStart;
	public bool isLocked = true;
	string debug = "debug text";
	
	float elapsed = 0f;
	Manager m = null;
	CarListData carsData;
    /// <summary>
    /// carName and carModel stay unset until this first runs.
    /// </summary>
    private void loadCarData()
    {
        carsData = (CarListData)Resources.Load("carsList", typeof(CarListData));
        if (carindex >= carsData.cars.Length)
        {
            Debug.LogError("cars index is worng ");
        }
        carData = carsData.cars[carindex];
        carName = carData.name;
        carModel = carData.model;        
    }

	void Start () {
        if (!enabled)
            return;
        StartCoroutine(fixPos());
    }
    void OnEnable()
    {


    }
    /// <summary>
    /// After 0.2 seconds, moves the first non-label child to the stored position, loading the data
    /// first if needed.
    /// </summary>
    System.Collections.IEnumerator fixPos()
    {
        yield return new WaitForSeconds(0.2f);
        bool found = false;
        GameObject car = null;
        foreach (Transform t in transform) {
            string _name = t.name.ToLower();
            if (_name == "label") {
                continue;
            }
            if (_name == "locklabel") {
                continue;
            }
            found = true;
            car = t.gameObject;
            break;
        }
        if (found)
        {
            if (carData == null) { loadCarData(); }
            car.transform.localPosition = carData.pos;
        }
    }
	/// <summary>
	/// Shows a loading overlay, waits for the bundle download to finish, builds the car from the
	/// bundle's main asset, then hides the overlay.
	/// </summary>
	IEnumerator loadAssetBundle() {
		
		m = FindObjectOfType(typeof(Manager)) as Manager;
		if (m) {
			m.ShowLoading("Loading Car", true, false, false);
		}

		debug = AssetBundleManager.GetPath(carData.model);
		elapsed = 0;

		WWW w  = AssetBundleManager.Get(carData.model);
		yield return w;

		GameObject g = (GameObject) w.assetBundle.mainAsset;
		InstantiateCar(g);
		
		if (m) {
			m.HideLoading("Loading Car");
		}
	}

	/// <summary>
	/// The instance is parented here and takes its local pose from carData, so the stored values
	/// are relative to this slot.
	/// </summary>
	void InstantiateCar(GameObject baseModel)
	{
		GameObject obj = (GameObject)Instantiate(baseModel);
		obj.transform.parent = transform;
		obj.transform.localPosition = carData.pos;
		obj.transform.localRotation = carData.rot;
		obj.transform.localScale = carData.scale;
		
		currentCarModel = obj;
		
		// Gameplay-only children are removed by exact, case-sensitive name, and each removal is
		// skipped when the child is absent.
		Transform audio = obj.transform.FindChild("Audio");
		if (audio) { DestroyImmediate(audio.gameObject, true); }
		
		Transform meshes = obj.transform.FindChild("CollidersMesh");
		if (meshes) { DestroyImmediate(meshes.gameObject, true); }
		
		Transform wheeals = obj.transform.FindChild("CollidersWheels");
		if (wheeals) { DestroyImmediate(wheeals.gameObject, true); }
		
		Transform fire = obj.transform.FindChild("fire");
		if (fire) { DestroyImmediate(fire.gameObject, true); }
		
		Transform cams = obj.transform.FindChild("FixedCameras");
		if (cams) { DestroyImmediate(cams.gameObject, true); }
		
		Transform scoreLabel = obj.transform.FindChild("ScoreLabel");		
		if (scoreLabel) { DestroyImmediate(scoreLabel.gameObject, true); }
		
		Transform flameLight = obj.transform.FindChild("flameLight");
		if (flameLight) { DestroyImmediate(flameLight.gameObject, true); }
		
		Transform headL = obj.transform.FindChild("HeadLightL");		
		if (headL) { DestroyImmediate(headL.gameObject, true); }
		
		Transform headR = obj.transform.FindChild("HeadLightR");		
		if (headR) { DestroyImmediate(headR.gameObject, true); }
		
		Transform label = obj.transform.FindChild("Label");		
		if (label) { DestroyImmediate(label.gameObject, true); }
		
		Transform nos = obj.transform.FindChild("NOS");		
		if (nos) { DestroyImmediate(nos.gameObject, true); }
		
		Transform cone = obj.transform.FindChild("cone");		
		if (cone) { DestroyImmediate(cone.gameObject, true); }
		
		Transform infoBoard = obj.transform.FindChild("InfoBoard");		
		if (infoBoard) { DestroyImmediate(infoBoard.gameObject, true); }
		
		// The flag object is searched for under this slot, not under the new instance. The saved
		// flag name, defaulting to flag_uae, is sent with DontRequireReceiver, so a missing
		// handler raises no error.
		GameObject temp = utiles.findChildByName(gameObject, "RacerFlagDrive");
		
		Transform driverFlag = null;
		if (temp)
		{
			driverFlag = temp.transform;
		}
		
		string selectedFlag = PlayerPrefsWrapper.GetString("driver_flag_texture", "flag_uae");
		
		if (driverFlag)
		{
			driverFlag.gameObject.SendMessage("setFlagTextureTo", selectedFlag, SendMessageOptions.DontRequireReceiver);
		}
		Transform camel = obj.transform.FindChild("Camel");
		if (camel)
		{
			Animator a = camel.gameObject.GetComponent<Animator>();
			if (a)
			{
				DestroyImmediate(a, true);
			}
		}
		
		GameObject ropes = utiles.findChildByName(obj, "ropes");
		if (ropes != null){
			ropes.SetActive(false);
		}
		
		
		
		RotateOnSelect r = GetComponent<RotateOnSelect>();
		if (r)
		{
			r.target = obj;
			r.enabled = true;
		}
		
		// Every root component except Transform is destroyed, leaving a display-only object; null
		// entries are scripts Unity could not load.
		Component[] t = obj.GetComponents<Component>();
		foreach (Component c in t)
		{
			if (c != null)
			{
				if (c.GetType() == typeof(Transform))
				{
					continue;
				}
				DestroyImmediate(c, true);
			}
			else
			{
				Debug.LogError("missing mono");
			}
		}
		// Added after the stripping loop so that the loop does not remove it.
		CustomizeCar cc = obj.AddComponent<CustomizeCar>();
		cc.owner = carData.model;

		cc.DoCustomize();
	}
	void checkifLoadingIsRequired()
	{
		bool found = false;
		foreach (Transform t in transform) {
			string _name = t.name.ToLower();
			if (_name == "label") {
				continue;
			}
			if (_name == "locklabel") {
				continue;
			}
			found = true;
			break;
		}
		if (carData == null) { loadCarData(); }
		// Instantiating only when no car child exists keeps repeated selections from stacking
		// models.
		if (!found)
		{
			InstantiateCar((GameObject)Resources.Load(carData.model));
		}
	}

	/// <summary>
	/// Plates on the model are reloaded first. An owned car is then saved as selected, while an
	/// unowned one is handed to BuyMessage with its item list cleared.
	/// </summary>
	void OnSelectItem() {
        checkifLoadingIsRequired();
		if (currentCarModel != null) {
			AttachPlate[] plates = currentCarModel.transform.GetComponentsInChildren<AttachPlate>();
			foreach (AttachPlate p in plates)
			{
				p.LoadPlateNow();
			}
		}
        
        BuyMessage bm = FindObjectOfType(typeof(BuyMessage)) as BuyMessage;
        if (carData.IsPurchased())
        {
            bm.Hide();
            carData.Select();
        }
        else
        {
            bm.items.Clear();
            bm.car = carData;
            bm.Show("Unlock");
        }       
	}

	void OnUnSelectItem() {
		debug = string.Empty;
        
		// StopCoroutine called by name only stops a coroutine that was started by name.
		StopCoroutine("loadAssetBundle");
        if (carData != null && carData.model != string.Empty)
        {            
            AssetBundleManager.Unload(carData.model);
        }
        // Destroying the model here makes the next selection instantiate it again.
        foreach (Transform child in transform)
        {
            string _name = child.name.ToLower();
            if (_name == "label")
            {
                continue;
            }
            if (_name == "locklabel")
            {
                continue;
            }
            DestroyImmediate(child.gameObject, true);            
        }
	}
    void OnDestroy()
    {
        // Hides the overlay in case the slot is destroyed while a load is still showing it.
        if (Manager.Instance)
        {
            Manager.Instance.HideLoading("Loading Car");
        }
    }
}
