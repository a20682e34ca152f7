/*
 * Drives the garage screen: it finds the car picked in the "CarSelection" grid, fills every
 * CarItemCommand button in the scene with that car's items, marks the buttons whose first item is
 * selected, and shows the physics stats on three progress bars. UpdateItemsGui starts this through
 * a coroutine after a short wait, and UpdateCar applies the customization to the car model. The
 * button array is shared state, set by the coroutine and read by activateSelectedButton.
 */
using UnityEngine;
using System.Collections;

public class GarageGui : MonoBehaviour {
	public ProgressBar handling;	
	public ProgressBar topSpeed;
	public ProgressBar acceleration;

	public UILabelDynamic labelCarname;
	
	private CarItemCommand [] buttons;
		
	void Start () {
	}

	/// <summary>
	/// Returns the Selected object of the UIGridSelected component whose GameObject is named
	/// "CarSelection"; other grids are ignored.
	/// </summary>
	public GameObject getSelectedCar()
	{
		UIGridSelected[] uIGridSelectedList = FindObjectsOfType(typeof(UIGridSelected)) as UIGridSelected[];
		UIGridSelected uIGridSelectedItem = null;
		foreach (UIGridSelected uIGridSelected in uIGridSelectedList) {
			if (uIGridSelected.name == "CarSelection") {
				uIGridSelectedItem = uIGridSelected;
				break;
			}
		}

		return uIGridSelectedItem.Selected;
	}

	/// <summary>
	/// A button is activated only when its first item is selected; buttons with no items are
	/// deactivated.
	/// </summary>
	private void activateSelectedButton() {
		for (int i = 0; i < buttons.Length; i++) {				
				if (buttons[i].items == null || buttons[i].items.Count == 0) {
						buttons[i].SendMessage ("DeActivate");
						continue;
				} else {
						if (buttons[i].items[0].IsSelected ()) {
								buttons[i].SendMessage ("Activate");
						} else {
								buttons[i].SendMessage ("DeActivate");
						}
				}
		}
	}
	
	/// <summary>
	/// The parameter order is power, handling, speed, which is not the order of the stat fields in
	/// item values.
	/// </summary>
	public void UpdateProgress (int power, int handlingVal, int speed){
		handling.Progress = handlingVal;
		topSpeed.Progress = speed;
		acceleration.Progress = power;
	}
	
	/// <summary>
	/// Shows the stats of the car model child whose name starts with ci.carModel, without regard to
	/// case; if no child matches, nothing changes.
	/// </summary>
	private void updateProgresses(CarInformations ci) {
		GameObject currentCar = null;
		
		foreach( Transform t in ci.transform )
		{
			if( t.gameObject.name.ToLower().StartsWith( ci.carModel.ToLower() ) ) // ignore the Label object attached as child
			{
				currentCar = t.gameObject;
				break;
			}
		}

		if (currentCar == null)
		{
			return;
		}

		CustomizeCar cc = currentCar.GetComponent<CustomizeCar>();
		
		if (cc != null) {
			Item it = cc.GetItem ("physics");
			if (it == null) {
				return;
			}
						
			// Physics values are read by position: index 3 is power, 4 is speed, 5 is handling;
			// int.Parse throws on text that isn't a whole number.
			int power = int.Parse (it.values [3]);
			int speed = int.Parse (it.values [4]);
			int handling = int.Parse (it.values [5]);
			
			UpdateProgress (power, handling, speed);
						
			if (labelCarname) {
				labelCarname.TextKey = ci.carName;
			}
		}
	}
		
	/// <summary>
	/// Waits 0.01 s before reading the grid selection, then rebuilds the buttons' item lists for
	/// the selected car.
	/// </summary>
	private IEnumerator updateItemsGuiAfterSomeTime() {
		yield return new WaitForSeconds(0.01f);
			
		GameObject selected = getSelectedCar();

		CarInformations ci = selected.GetComponent<CarInformations>();

		CarItems carItems = selected.GetComponent<CarItems>();
		if( carItems == null )
		{
			// A CarItems component is added when the car has none, so its item list can still be
			// checked below.
			carItems = selected.AddComponent<CarItems>();
		}

		if (carItems.items == null) {
			Debug.LogError("no customization items for car : " + ci.carModel);
			yield break;
		}
			
		string carName = ci.carModel;
						
		buttons = FindObjectsOfType(typeof(CarItemCommand)) as CarItemCommand[];
			
		// 10000 and -10000 are sentinels; buttons with exactly one container narrow them to the
		// lowest and highest single item ids, and the category of the lowest one is kept.
		int smallestId = 10000;
		int beggestId = -10000;
				string scategory = string.Empty;			
		for (int i = 0; i < buttons.Length; i++) {
			buttons[i].owner = carName;
			buttons[i].items = new System.Collections.Generic.List<Item>();
						
			foreach (CarItemCommand.ItemsContainer container in buttons[i].container) {
				Item it = carItems.GetItem (container.category, container.id);
				if (it != null) {
						it.owner = carName;
						buttons[i].items.Add (it);
						
				}
			}
					
			if (buttons[i].container.Length == 1) {
				if (buttons[i].container[0].id < smallestId) {
					smallestId = buttons[i].container[0].id;
					scategory = buttons[i].container[0].category;
				}
				if (buttons[i].container[0].id > beggestId) {
					beggestId = buttons[i].container[0].id;
				}
			}
		}		
						
		// Example: single-item buttons with ids 2, 3 and 4 give the range 2..4; if the saved
		// selection in that category has id 7, item 2 is selected and applied to the car.
		if (smallestId != 10000) {
						
						CarItemsData orginal  = (CarItemsData)Resources.Load(carName + "_items", typeof(CarItemsData));
						// The loaded asset is copied with Instantiate, so setting owner here
						// leaves the Resources asset unchanged.
						CarItemsData data = (CarItemsData) Instantiate(orginal);
						data.owner = carName;
						Item selectedItem = data.GetSelectedItem (scategory);
						
						int si = data.GetItemIdInCategory(selectedItem);
						
						if (si < smallestId || si > beggestId) {
								
								Item newSelect = data.GetItem(scategory, smallestId); 
				newSelect.owner = carName;				
								newSelect.Select();						
								newSelect.Change(selected);
								
									
						}
				}
		
		// Runs after the item lists are filled, because it reads each button's items.
		activateSelectedButton();
		updateProgresses (ci);
		yield return null;
	}
	
	public void UpdateItemsGui () {
		StartCoroutine(updateItemsGuiAfterSomeTime());
	}

	/// <summary>
	/// Applies the customization to the selected car's model, taken as the first child not named
	/// label or locklabel, then sends OnSelectItem to that child's parent, which is the selected
	/// object.
	/// </summary>
	public void UpdateCar()
	{
		GameObject selected = getSelectedCar();
		GameObject carModel = null;
		bool found = false;
		
		foreach( Transform t in selected.transform )
		{
			string sName = t.name.ToLower();
			if( sName == "label" ) // ignore the Label object attached as child
			{
				// ignore
			}
			else if( sName == "locklabel" ) // ignore the lockedLabel object attached as child
			{
				// ignore
			}
			else
			{
				carModel = t.gameObject;
				found = true;
				break;
			}
		}

		CustomizeCar cc = carModel.GetComponent<CustomizeCar>();
		cc.DoCustomize();

		CarInformations ci = carModel.transform.parent.GetComponent<CarInformations>();
		if( ci )
		{
			ci.gameObject.SendMessage("OnSelectItem");
		}

	}
		
	/// <summary>
	/// For each physics item on the pressed button, shows its power, speed and handling on the
	/// first GarageGui found in the scene; a button with no items changes nothing.
	/// </summary>
	private void OnItemPressed(CarItemCommand button) {
		if( button == null )
		{
			return;
		}

		if( button.items == null || button.items.Count == 0)
		{
			return;
		}
		
		
		foreach (Item item in button.items) {		
			if (item.category == "physics") {									
				int power = int.Parse (item.values [3]);
				int speed = int.Parse (item.values [4]);
				int handling = int.Parse (item.values [5]);
				GarageGui gg = FindObjectOfType(typeof(GarageGui)) as GarageGui;
				if (gg) {
					gg.UpdateProgress (power, handling, speed);
				}										
			}
		}
	}
	
} // GarageGui: MonoBehaviour
