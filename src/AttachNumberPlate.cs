/*
 * Puts a number plate model under this object when it wakes. It records the plate type in prefs
 * and picks a model of that type from the platesList asset, matching the saved plate_model by the
 * prefix before its first underscore. It then instantiates that model from Resources at plateScale
 * and fills its code and number labels from the PlateCode and PlateNumber prefs. Later calls can
 * replace the label texts with given or random values; when no model loaded, the setters do
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttachNumberPlate : MonoBehaviour {

    public PlateData.PlateType plateType;
    public Vector3 plateScale=new Vector3(1,1,1);

    UILabelDynamic code;
    UILabelDynamic number;

    // Use this for initialization
    void Awake () {

        // Stores the type as text in prefs, so other code can read whether this car uses long or
        // short plates.
        if (plateType == PlateData.PlateType.Long)
        {
            PlayerPrefsWrapper.SetString("plate_type", "Long");
        }
        else if (plateType == PlateData.PlateType.Short)
        {
            PlayerPrefsWrapper.SetString("plate_type", "Short");
        }
       
        string pModel = PlayerPrefsWrapper.GetString("plate_model");

        PlateListData plList = (PlateListData)Resources.Load("platesList", typeof(PlateListData));
           List < PlateData> pdata = new  List <PlateData> ();
        foreach (PlateData pDataRes in plList.plates)
        {
            if (pDataRes.type == plateType)
            {
                pdata.Add(pDataRes);
            }
        }


        string plateName = string.Empty;

        // With no model stored, the first listed plate of this type is used.
        if (pModel == string.Empty)
        {
            pModel = pdata[0].model;
        }else
        {
            // Compares on the part before the first underscore. For example, a stored "Euro_Long"
            // gives the prefix "euro", and the first model of this type containing "euro" is
            // chosen. If none matches, the stored name is loaded as it stands.
            string[] fmodel = pModel.ToLower().Split('_');
            foreach (PlateData pDataRes in pdata)
            {
                if (pDataRes.model.ToLower().Contains(fmodel[0]))
                {
                    pModel = pDataRes.model;
                    break;
                }
            }
        }

        GameObject plateModelRes = (GameObject)Resources.Load(pModel);

        // If the model isn't found in Resources, the labels stay null, and the setters and
        // RandomizePlate do nothing.
        if (plateModelRes)
        {
            GameObject pModelGO = (GameObject)Object.Instantiate(plateModelRes, transform.position, transform.rotation);
            pModelGO.transform.parent = transform;
            pModelGO.transform.localScale = plateScale;

            Transform pgCode = pModelGO.transform.FindChild("label(code)");
            Transform pgNumber = pModelGO.transform.FindChild("label(number)");
            code = pgCode.gameObject.GetComponent<UILabelDynamic>();
            number = pgNumber.gameObject.GetComponent<UILabelDynamic>(); ;
            // Type None makes the labels show TextKey as plain text rather than as a lookup key.
            code.type = UILabelDynamic.Type.None;
            code.TextKey = PlayerPrefsWrapper.GetString("PlateCode");
            number.type = UILabelDynamic.Type.None;
            number.TextKey = PlayerPrefsWrapper.GetString("PlateNumber");
        }
    }




    public void SetPlateCode(string c)
    {
        if (code == null)
            return;
        code.TextKey = c;
    }
    public void SetPlateNumber(string n)
    {
        if (number == null)
            return;
        number.TextKey = n;
    }
    public void RandomizePlate()
    {
        // Returns only when both labels are missing.
        if (code == null && number == null)
            return;
        string letters = string.Empty;
        // Builds a code from random lowercase letters ('a' plus 0–25) and a number from random
        // digits.
        for (int i = 0; i < Random.Range(1, 2); i++)
            letters += GetLetter();

        code.TextKey = letters;

        string numbers = string.Empty;
        for (int i = 0; i < Random.Range(1, 5); i++)
            numbers += GetNumber().ToString();

        number.TextKey = numbers;
        
        if ((Manager.Instance != null) && (Manager.Instance.Release == false))
            Debug.Log("Plate: " + code.TextKey + "|" + number.TextKey);
    }

    private int GetNumber()
    {
        return Random.Range(0, 9);
    }

    private string GetLetter()
    {
        int _num = Random.Range(0, 26);
        return ((char)('a' + _num)).ToString();
    }
}
