/*
 * Fills this object with one instantiated "carItem" prefab per entry in the "carsList" asset, laid
 * out in a horizontal row, and ties each item to the shared draggable camera.
 */
using UnityEngine;

// the newly created cars should have UIDragCamera script based on their UIDragCamera script
public class CreateCarList : MonoBehaviour {

	public UIDraggableCamera draggableCamera;
	
	public float yOffset = -0.28f;
	public float xOffset = 0.8f;
	
	void Awake()
	{
		GameObject carItem = (GameObject)Resources.Load("carItem", typeof(GameObject));
		CarListData anCarsData = (CarListData)Resources.Load("carsList", typeof(CarListData));
		
		Vector3 localPosition = Vector3.zero;
		localPosition.y = yOffset;
		// Example: with xOffset 0.8 the cars sit at x 0, 0.8, 1.6 and so on, all at y yOffset.
		for( int i=0; i<anCarsData.cars.Length; ++i)
		{
			GameObject go = (GameObject)Instantiate(carItem);
			go.transform.parent = transform;
			go.transform.localPosition = localPosition;
			
			UIDragCamera carUIDragCamera = go.GetComponent<UIDragCamera>();
			carUIDragCamera.draggableCamera = draggableCamera;
			
			CarInformations ci = go.GetComponent<CarInformations>();
			// carindex is the entry's position in the asset's cars array.
			ci.carindex = i;
			
			localPosition.x += xOffset;
		}
		
		// Called only after the row is built, so the grid can restore its saved selection among
		// the new items.
		draggableCamera.GetComponent<UIGridSelected>().LoadSelected();
	}
	
	void Start () 
	{
	}
	
} // CreateCarList: MonoBehaviour
