/*
 * A purchase dialog whose callers fill in items or a car before calling Show. Show adds up the
 * price and XP, hides the dialog when both totals are zero or below, fills the labels and turns on
 * the child camera. Buy compares the stored Money and Star values with those totals. It then
 * purchases and selects each item, grants the A14 or A39 achievement for certain items, buys the
 * car and refreshes the garage. If funds are short, it shows a "not enough" message instead. Hide
 * turns off the camera and clears both targets, and Awake calls it so the dialog starts hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyMessage : MonoBehaviour {	
	
	public GameObject ownerObj;
	public List<Item> items;
	public CarData car;
	
	public UILabelDynamic moneyLabel;
	public UILabelDynamic xpLabel;
	public UILabelDynamic buyLabel;
	public GameObject window;
	public UILabelDynamic notEnoughMessage;

	private int totalPrice;
	private int totalXP;
	
	public void Show ( string message ) {
		totalPrice = getTotalPrice();
		totalXP = getTotalXP();
		// With neither items nor a car, both totals are -1, so the dialog hides instead of
		// showing.
		if ( totalPrice <= 0 && totalXP <= 0 ) {
			Hide();
			return;
		}
		moneyLabel.TextKey = totalPrice.ToString();
		xpLabel.TextKey = totalXP.ToString();
		buyLabel.TextKey = message;
		Camera c = GetComponentInChildren<Camera>();
		c.enabled = true;
		if (!window.active)
			window.SetActiveRecursively(true);
		notEnoughMessage.enabled = false;
	}
	
	public void Hide () {
		Camera c = GetComponentInChildren<Camera>();
		c.enabled = false;
		car = null;
		items.Clear();
	}
	
	public void Buy () {
		int money = PlayerPrefsWrapper.GetInt("Money", 0);
		int xp = PlayerPrefsWrapper.GetInt("Star", 0);
		// The totals come from the last Show. Example: Money 500, Star 3, price 400 and XP 5 fail
		// the check, and the message becomes "Not enough Stars".
		if (money >= totalPrice && xp >= totalXP) {
			foreach (Item i in items) {
				i.DoPurchase();
				i.Select();
				if ( i.category == "physics" ) {
					CustomizeCar cCar = ownerObj.GetComponent<CustomizeCar>();
					Item[] suspensions = (Item[])cCar.Data.GetItems("physics");
				// Only the third item in the car's physics list earns A14, and any bonus it
				// returns is added to TotalXP.
				if ( suspensions[2] == i ) {
						int bonusXP = AchievementsManager.Instance.AchievementCompleted("A14");
						if (bonusXP > 0) {
							int totalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
							int newXP = bonusXP + totalXP;
							PlayerPrefsWrapper.SetInt("TotalXP", newXP);
						}
						PlayerPrefsWrapper.Save();
						StatisticsManager.Instance.UpdateStatistic("S4", 
							AchievementsManager.Instance.AchievementCompletedCount());
					}
				} else if ( i.category == "tyreTexture" ) {
						int bonusXP = AchievementsManager.Instance.AchievementCompleted("A39");
						if (bonusXP > 0) {
							int totalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
							int newXP = bonusXP + totalXP;
							PlayerPrefsWrapper.SetInt("TotalXP", newXP);
						}
						PlayerPrefsWrapper.Save();
						StatisticsManager.Instance.UpdateStatistic("S4", 
							AchievementsManager.Instance.AchievementCompletedCount());
				}
			}
			if (car != null) {
				car.DoPurshase();
				car.Select();
			}

			// Hide clears the items and the car, so a second call to Buy would find nothing to
			// purchase.
			Hide();
			UILabelDynamic.Refresh();
			GarageGui gui = FindObjectOfType(typeof(GarageGui)) as GarageGui;
			if (gui) {
				gui.UpdateItemsGui();
			}
			
		} else {
			window.SetActiveRecursively(false);
			notEnoughMessage.enabled = true;
			
			// Money is checked first, so when both are short only the money message shows.
			if (money < totalPrice) {
				notEnoughMessage.TextKey = "Not enough money";
			} else if (xp < totalXP) {
				notEnoughMessage.TextKey = "Not enough Stars";
			}
		}
	}
	
	void Awake () {
		Hide();
	}

	void Start () {
	}
	
	int getTotalPrice () {
		// A non-empty items list takes priority over the car. For example, items priced 100 and
		// 250 give 350 and the car price is ignored.
		if (items != null && items.Count > 0) {
			int price = 0;
			foreach (Item i in items)
				price += i.price;
			return price;
		} else if (car != null) {
			return car.price;
		}
		// -1 means there is nothing to buy, and Show treats it that way.
		Debug.LogError("no items");
		return -1;
	}
	
	int getTotalXP () {
		if (items != null && items.Count > 0) {
			int price = 0;
			foreach (Item i in items)
				price += i.xp;
			return price;
		} else if (car != null) {
			return car.xp;
		}
		Debug.LogError("no items");
		return -1;
	}
}
