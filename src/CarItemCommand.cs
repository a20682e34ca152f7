using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Button that applies its items to the car selected in the "CarSelection" grid, or offers them for
/// sale.
/// </summary>
public class CarItemCommand : MonoBehaviour {

	[Serializable]
	public class ItemsContainer {
		public string category;
		public int id;
	}
	
	public ItemsContainer[] container;
	public string owner;
	public List<Item> items;
	
	public GameObject[] forwards;

	//this function will try to get the selected car object by searching in the CarSelection grids
	GameObject getSelectedCar () {
		// Uses the first grid named "CarSelection". If there is none, grid stays null.
		UIGridSelected[] grids = FindObjectsOfType(typeof(UIGridSelected)) as UIGridSelected[];
		UIGridSelected grid = null;
		foreach (UIGridSelected g in grids) {
			if (g.name == "CarSelection") {
				grid = g;
				break;
			}
		}
		return grid.Selected;
	}

	
	void OnPress (bool isPressed) {
		if (isPressed) {
			if (items == null || items.Count == 0 )
				return;

			GameObject sCar = getSelectedCar();
			CarInformations sCarInfo = sCar.GetComponent<CarInformations>();
			CustomizeCar sCarCar = sCar.GetComponentInChildren<CustomizeCar>();

			// On a car not yet bought, items are only previewed. The return also skips the
			// forwards below.
			if (!sCarInfo.CarInfo.IsPurchased()) { //The selected car is not purchased, apply items as default
				foreach (Item i in items) { //this is for the special color of the car
					Item ri = sCarCar.Data.GetReferneceItem(i); //get reference item by comparing category and id, using this for item data
					ri.Change(sCarCar.gameObject);
				}
				return;
			} else {
				BuyMessage buyDialog = FindObjectOfType(typeof(BuyMessage)) as BuyMessage;

				//pass message parameters to buy dialog
				buyDialog.ownerObj = sCarCar.gameObject;
				//check if all items in this container are purchased
				//yes, equipe them to the selected car
				//no, popup buy dialog and buy items money, then equipe it to the selected car
				bool allPurchased = true;
				foreach (Item i in items) {
					if (!i.IsPurchased()) {
						allPurchased = false;
						break;
					}
				}

				// Owned car with every item owned: select and apply them, then close any open
				// dialog.
				if (allPurchased) {
					foreach (Item i in items) { //this is for the special color of the car
						Item ri = sCarCar.Data.GetReferneceItem(i); //get reference item by comparing category and id, using this for item data
						ri.Select();
						ri.Change(sCar.GetComponentInChildren<CustomizeCar>().gameObject);
					}
					buyDialog.Hide();
				} else {				
					//popup buy dialog
					buyDialog.items = new List<Item>();
					buyDialog.car = null;
					foreach (Item i in items) { //this is for the special color of the car

						Item ri = sCarCar.Data.GetReferneceItem(i); //get reference item by comparing category and id, using this for item data
						ri.Change(sCar.GetComponentInChildren<CustomizeCar>().gameObject);
						
						buyDialog.items.Add(i);
					}
					buyDialog.Show("Buy");
				}
			}
			
			//notify the forwards
			foreach (GameObject o in forwards)
				o.SendMessage("OnItemPressed", this);
		}
	}
}
