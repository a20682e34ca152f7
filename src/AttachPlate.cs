/*
 * Manages a number plate model held as a child of this object. Plate data comes from the purchased
 * plate selected in prefs, from a random platesList entry, or from a "CODE NUMBER" string.
 * setPlateData copies position, rotation and scale from the platesList entry with the same model.
 * checkifLoadingIsRequired then instantiates that model from Resources, but only when no child
 * other than "label" or "locklabel" exists. UpdatePlate writes code and number into modelObject's
 * labels. The public setters always run these three steps in that order. A separate path loads the
 * model from an asset bundle, and UnLoadPlateNow removes the model and resets the label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AttachPlate : MonoBehaviour {

    public int plateindex;

    PlateData plateData;

    [HideInInspector]
    public string plateName;
    [HideInInspector]
    public string plateModel;
    public GameObject modelObject;

    float elapsed;
   
    Manager m;

    string debug = "debug text";

    /// <summary>
    /// The prefs key under which NumberPlateSystem looks up the purchased plates list.
    /// </summary>
    public string PurchasedPlatesKey = "PurchasedPlates";

    public PlateData getPlateData()
    {
        return plateData;
    }

    /// <summary>
    /// Keeps the given object itself, not a copy. When a platesList entry has the same model, its
    /// name, model and transform values are copied in; with no match, those fields stay unchanged.
    /// </summary>
    public void setPlateData(PlateData pData)
    {
        plateData = pData;

        PlateListData platesList = (PlateListData)Resources.Load("platesList", typeof(PlateListData));
        foreach (PlateData pd in platesList.plates)
        {
            if (plateData.model == pd.model)
            {
                plateName = pd.name;
                plateModel = pd.model;

                plateData.pos = pd.pos;
                plateData.rot = pd.rot;
                plateData.scale = pd.scale;

                break;
            }
        }
    }

    /// <summary>
    /// Needs modelObject, which is set only by InstantiatePlate or in the inspector, and expects
    /// children named "label(code)" and "label(number)".
    /// </summary>
    public void UpdatePlate()
    {
        if (plateData != null)
        {
            Transform tC = modelObject.transform.FindChild("label(code)");
            Transform tN = modelObject.transform.FindChild("label(number)");
            UILabelDynamic code = tC.gameObject.GetComponent<UILabelDynamic>();
            UILabelDynamic number = tN.gameObject.GetComponent<UILabelDynamic>();
            code.type = UILabelDynamic.Type.None;
            code.TextKey = plateData.code;

            number.type = UILabelDynamic.Type.None;
            number.TextKey = plateData.number;
        }
    }

    /// <summary>
    /// plateindex selects the entry straight from platesList; a value past the end is logged before
    /// the array is read.
    /// </summary>
    void loadPlateData()
    {
        PlateListData platesList = (PlateListData)Resources.Load("platesList", typeof(PlateListData));

        if (plateindex >= platesList.plates.Length)
            Debug.LogError("plates index is worng ");

        plateData = platesList.plates[plateindex];
        plateName = plateData.name;
        plateModel = plateData.model;
    }

    void Start()
    {
        if (!enabled)
            return;

        StartCoroutine(fixPos());
    }

    IEnumerator fixPos()
    {
        // Waits 0.2 s, then moves the first child that isn't a label to plateData's stored
        // position.
        yield return new WaitForSeconds(0.2f);
        //fixParent
        bool found = false;
        GameObject plate = null;
        foreach (Transform t in transform)
        {
            string tName = t.name.ToLower();
            if (tName == "label")
            {
                continue;
            }
            else
            if (tName == "locklabel")
            {
                continue;
            }
            else
            {
                found = true;
                plate = t.gameObject;
                break;
            }
        }

        if (found)
        {
            plate.transform.localPosition = plateData.pos;
        }
    }

    /// <summary>
    /// The alternative asset bundle path. It shows a loading message, waits for the bundle named by
    /// the model, instantiates its main asset and then hides the message.
    /// </summary>
    IEnumerator loadAssetBundle()
    {
        m = FindObjectOfType(typeof(Manager)) as Manager;
        if (m)
        {
            m.ShowLoading("Loading Plate", true, false, false);
        }
        debug = AssetBundleManager.GetPath(plateData.model);
        elapsed = 0;

        // Wait for asset bundle to download and get base, no inhertance anymore
        WWW w = AssetBundleManager.Get(plateData.model);
        yield return w;
        GameObject baseModel = (GameObject)w.assetBundle.mainAsset;

        InstantiatePlate(baseModel);

        if (m)
        {
            m.HideLoading("Loading Plate");
        }   
    }

    void InstantiatePlate(GameObject baseModel)
    {
        //Instantiate base plate
        GameObject o = (GameObject)Instantiate(baseModel);

        // Setup inheritance
        o.transform.parent = transform;

        o.transform.localPosition = plateData.pos;
        o.transform.localRotation = plateData.rot;
        o.transform.localScale = plateData.scale;
        
        modelObject = o;
    }

   public  void checkifLoadingIsRequired()
    {
        //fixParent
        bool found = false;
        foreach (Transform t in transform)
        {
            string tName = t.name.ToLower();
            if (tName == "label")
            {
                continue;
            }
            else
            if (tName == "locklabel")
            {
                continue;
            }
            else
            {
                found = true;
                break;
            }
        }

        // An existing model child is kept as it is, even when plateData now names another model;
        // only an empty slot gets a new instance.
        if (!found)
        {
            // Setup plateData
            if (plateData == null)
            {
                loadPlateData();
            }

            InstantiatePlate((GameObject)Resources.Load(plateData.model));
        }
    }

    /// <summary>
    /// Loads the plate the player has selected. If the current level's track names a plate type,
    /// that model overrides the purchased plate's model, while its code and number are kept.
    /// </summary>
    public void LoadPlateNow()
    {
        // check long/short
        TrackListData tracksList = (TrackListData)Resources.Load("tracksList", typeof(TrackListData));

        TrackData tData = tracksList.GetDataOf(Application.loadedLevelName);

        //get the current data...
        List<PlateData> pPlates = NumberPlateSystem.getPurchasedPlates(PurchasedPlatesKey);
        string ppKey = PlayerPrefsWrapper.GetString("currentSelectedPlate");

        PlateData pD = null;
        for (int i = 0; i < pPlates.Count; i++)
        {
            PlateData ppD = pPlates[i];
            // The selected plate is found by comparing each purchased plate's unique code with the
            // currentSelectedPlate pref; if nothing matches, nothing changes.
            if (ppD.getUniqueCode() == ppKey)
            {
                pD = ppD;
                break;
            }
        }

        if (pD == null)
            return;

        if (tData != null && !string.IsNullOrEmpty(tData.plateType))
            plateModel = tData.plateType;
        else
            plateModel = pD.model;

        // A fresh PlateData is used, so the purchased plate's own object is left unchanged by
        // setPlateData.
        PlateData selData = new PlateData();
        selData.model = plateModel;
        selData.code = pD.code;
        selData.number = pD.number;

        setPlateData (selData);

        checkifLoadingIsRequired();

        UpdatePlate();
    }

    /// <summary>
    /// Stops the bundle load, unloads the bundle, destroys every child except the two label
    /// objects, and sets the child "Label" back to "--".
    /// </summary>
    void UnLoadPlateNow()
    {
        debug = string.Empty;
        StopCoroutine("loadAssetBundle");
        if (plateData!=null && plateData.model != string.Empty)
            AssetBundleManager.Unload(plateData.model);

        //fixParent
        foreach (Transform t in transform)
        {
            string tName = t.name.ToLower();
            if (tName == "label")
            {
                continue;
            }
            else
            if (tName == "locklabel")
            {
                continue;
            }
            else
            {
                // DestroyImmediate with true also allows assets to be destroyed, so the child is
                // gone before the label reset below.
                DestroyImmediate(t.gameObject, true);
            }
        }

        //set back default label's text

        Transform dTlabel = transform.FindChild("Label");
        UILabel dLabel = dTlabel.GetComponent<UILabel>();
        dLabel.text = "--";
    }

    PlateData setRandomPlateData()
    {
        //pick random plate...
        PlateListData platesList = (PlateListData)Resources.Load("platesList", typeof(PlateListData));
        // Random.Range on ints excludes the upper bound, so the index covers the whole list.
        plateindex = Random.Range(0, platesList.plates.Length);

        plateModel = platesList.plates[plateindex].model;

        // setPlateData receives the list entry itself, so the code and number written by the
        // callers go into that loaded entry object.
        setPlateData(platesList.plates[plateindex]);

        return platesList.plates[plateindex];
    }

    public PlateData SetRandomPlate()
    {
        // random plate from the list...
        setRandomPlateData();

        string letters = string.Empty;
        for (int i = 0; i < Random.Range(1, 2); i++)
            letters += GetLetter();

        plateData.code = letters;

        string numbers = string.Empty;
        for (int i = 0; i < Random.Range(1, 5); i++)
            numbers += GetNumber().ToString();

        plateData.number = numbers;

        checkifLoadingIsRequired();
        
        UpdatePlate();
        
        return plateData;
    }
    
    public PlateData SetPlate(string plateNumber , string _model )
    {
        // Expects the code and number separated by a space. For example, "AB 1234" gives code "AB"
        // and number "1234".
        string[] codeNumber =  plateNumber.Split(' ');
        PlateData _data = new PlateData ();
        _data.model = _model;
        _data.code = codeNumber[0];
        _data.number = codeNumber[1];
        
        setPlateData( _data);

       checkifLoadingIsRequired();

		UpdatePlate();
        
        return _data;
    }


    public PlateData SetPlate (string plateNumber )
    {
        // random plate from the list...
        string[] codeNumber =  plateNumber.Split(' ');

        // Only the model is random here; the code and number come from the given text.
        setRandomPlateData();

        plateData.code = codeNumber[0];
        plateData.number = codeNumber[1];
        checkifLoadingIsRequired();
        

        UpdatePlate();
        return plateData;
    }
    /// <summary>
    /// Sets a random code and number on a plate of the given model
    /// </summary>
    /// <param name="_model">Model.</param>
    public PlateData  SetRandomPlate(string _model)
    {
         

        // Unlike SetRandomPlate(), the model is the one given, and a new PlateData holds the
        // random code and number.
        PlateData _data = new PlateData();
        _data.model = _model;

        //rand alpha
        string letters = string.Empty;
        for (int i = 0; i < Random.Range(1, 2); i++)
            letters += GetLetter();

        //rand num
        string numbers = string.Empty;
        for (int i = 0; i < Random.Range(1, 5); i++)
            numbers += GetNumber().ToString();

        _data.code = letters;
        _data.number = numbers;

        setPlateData(_data);
 
        checkifLoadingIsRequired();
        UpdatePlate();
        return _data;
    }

    int GetNumber()
    {
        return Random.Range(0, 9);
    }

    string GetLetter()
    {
        int _num = Random.Range(0, 26);
        return ((char)('a' + _num)).ToString();
    }

    void OnDestroy()
    {
        // Clears any loading message from the asset bundle path if this object is destroyed
        // mid-load.
        if(Manager.Instance)
            Manager.Instance.HideLoading("Loading Plate");
    }
}
