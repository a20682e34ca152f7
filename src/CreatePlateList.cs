/*
 * Reads the saved plate type, then fills this object with one instantiated "plateItem" prefab per
 * entry in the "platesList" asset, laid out in a horizontal row tied to the shared draggable
 * camera, and lets the grid restore its selection.
 */
using UnityEngine;

// the newly created plates should have UIDragCamera script based on their UIDragCamera script
public class CreatePlateList : MonoBehaviour {

	public UIDraggableCamera draggableCamera;
	public PlateData.PlateType currentPlateType;

	public float yOffset = -0.28f;
	public float xOffset = 0.8f;

	void Awake ()
	{
		// The preference defaults to "Long" and is compared without regard to case; any value
		// other than long or short leaves currentPlateType as set in the inspector.
		string prefValType = PlayerPrefsWrapper.GetString("plate_type", "Long");
		if(prefValType.ToLower() == "long")
		{
			currentPlateType = PlateData.PlateType.Long;
		}
		else if(prefValType.ToLower() == "short")
		{
			currentPlateType = PlateData.PlateType.Short;
		}
		
		GameObject plateItem = (GameObject)Resources.Load("plateItem", typeof(GameObject));
		PlateListData platesData = (PlateListData)Resources.Load("platesList", typeof(PlateListData));

		Vector3 localPosition = Vector3.zero;
		localPosition.y = yOffset;
		// Example: with xOffset 0.8 the third plate sits at x 1.6, at y yOffset.
		for(int i = 0; i < platesData.plates.Length; ++i)
		{
			GameObject go = (GameObject)Instantiate(plateItem);
			go.transform.parent = transform;
			go.transform.localPosition = localPosition;

			UIDragCamera uIDragCamera = go.GetComponent<UIDragCamera>();
			uIDragCamera.draggableCamera = draggableCamera;

			PlateInformations plateInfo = go.GetComponent<PlateInformations>();
			// plateindex is the entry's position in the asset's plates array.
			plateInfo.plateindex = i;

			localPosition.x += xOffset;
		}

		// Runs after every plate exists, so the grid can restore its selection among them.
		draggableCamera.GetComponent<UIGridSelected>().LoadSelected();
	}

	void Start () 
	{
	}
} // CreatePlateList: MonoBehaviour
