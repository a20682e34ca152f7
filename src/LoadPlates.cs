/*
 * Builds the row of purchased plates for the plate screen and handles selling one of them.
 * reloadPlates reads the saved list through NumberPlateSystem.getPurchasedPlates and makes one
 * plateItem prefab child per plate. Each child is wired to the draggable camera and its PlateData,
 * then the grid reloads its selection and the empty-list message is toggled. SellPlate matches the
 * grid's selection to a saved plate and asks GuiManager for a confirmation naming OnSellYes or
 * OnSellNo. A yes pays out, saves the shorter list and reloads the scene; a no rebuilds the row.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadPlates : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;
	public UIGridSelected grid;
	public UIGridPaging paging;

	public float yOffset = -0.28f;
	public float xOffset = 0.8f;

	public PlateData.PlateType currentPlateType = PlateData.PlateType.Short;
	private List<PlateData> purchasedPlates;
	public string PurchasedPlatesKey = "PurchasedPlates";

	/// <summary>
	/// Percent kept back from the purchase price when selling: 20 means the player gets 80 percent.
	/// </summary>
	public int sellPercentage = 20;
	public GameObject message;


	private PlateData plateToSell = null;
	private PlateData plateToDelete = null;
	
	void Awake() 
	{
		reloadPlates();
	}
	
	//reload plates
	private void reloadPlates()
	{
		//Init purchasedPlates
		purchasedPlates = null;
		if (purchasedPlates == null)
		{
			// The list is read from saved prefs on every rebuild, so the row shows the last saved
			// state rather than an older in-memory list.
			purchasedPlates = NumberPlateSystem.getPurchasedPlates(PurchasedPlatesKey);
		}
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("Purchased: " + purchasedPlates);
		}
		
		GameObject PlateTemplet = (GameObject) Resources.Load("plateItem", typeof(GameObject));
		PlateListData platesList = (PlateListData) Resources.Load("platesList", typeof(PlateListData));
			
		// Items are laid left to right from x 0 at height yOffset, each xOffset further along, so
		// with the defaults the third plate sits at x 1.6.
		Vector3 currentVector3 = Vector3.zero;
		currentVector3.y = yOffset;
		
		for (int i = 0; i < purchasedPlates.Count; i++)
		{
			PlateData p = purchasedPlates[i];
			
			GameObject mp = (GameObject)Instantiate(PlateTemplet);
			mp.transform.parent = this.transform;
			mp.transform.localPosition = currentVector3;
			
			UIDragCamera dragcam = mp.GetComponent<UIDragCamera>();
			dragcam.draggableCamera = draggableCamera;
			
			PlateInformations datainfo = mp.GetComponent<PlateInformations>();
			// plateindex equals the plate's position in purchasedPlates and in the row.
			datainfo.plateindex = i;
			datainfo.plateModel = p.model;
			datainfo.setPlateData(p);

			currentVector3.x += xOffset;
		}
		
		// Runs after all children exist, so the grid's selection can be restored onto the new
		// items.
		UIGridSelected gridselected = draggableCamera.GetComponent<UIGridSelected>();
		gridselected.LoadSelected();
		

		// The message is shown only for an empty list and hidden otherwise, so a rebuild after
		// selling the last plate brings it back.
		if (purchasedPlates.Count == 0)
		{
			if (message != null)
			{
				message.SetActiveRecursively(true);
			}
		}
		else
		{
			if (message != null)
			{
				message.SetActiveRecursively(false);
			}
		}
		
	}
	
	//when user has selected a plate
	void OnSelectItem(GameObject selectedPlate)
	{
		// Both messages go to the chosen item with DontRequireReceiver, so an item lacking either
		// method is skipped without error.
		selectedPlate.SendMessage("UpdatePlate", SendMessageOptions.DontRequireReceiver);
		selectedPlate.SendMessage("SetPlateCodeInPrefs", SendMessageOptions.DontRequireReceiver);
	}
	
	//when user has clicked "Sell Plate" button
	public void SellPlate()
	{
		// Nothing selected, or a selection without PlateInformations, leaves selectedPlateData
		// null, and no saved plate can then match.
		GameObject selectedContent = grid.Selected;
		PlateInformations plateInfo = null;
		if (selectedContent != null)
		{
			plateInfo = selectedContent.GetComponent<PlateInformations>();
		}
				
		//current selected platedata
		PlateData selectedPlateData = null;
		PlateData purchasedPlateData = null;
		if (plateInfo)
		{
			selectedPlateData = plateInfo.getPlateData();
		}
		
		//get all purchased plates
		if (purchasedPlates == null)
		{
			purchasedPlates = NumberPlateSystem.getPurchasedPlates(PurchasedPlatesKey);
		}
		
		//looping to look for selected plate in all purchased plates
		foreach (PlateData pd in purchasedPlates)
		{
			// Plates are matched by unique code rather than by reference, because the item's
			// PlateData need not be the instance held in purchasedPlates.
			if (selectedPlateData != null && pd.getUniqueCode() == selectedPlateData.getUniqueCode())
			{
				//found from purchased lists
				purchasedPlateData = pd;
				break;
			}
		}
		
		GuiManager guiManager = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		if (purchasedPlateData != null)
		{
			// Kept until the dialog answers, because OnSellYes receives no arguments and reads the
			// plate from this field.
			plateToSell = purchasedPlateData;
			//compute the selling price
			int priceToSubtract = (plateToSell.price * sellPercentage) / 100;
			int finalPrice = plateToSell.price - priceToSubtract;
			guiManager.ShowMessageTwoButtons(gameObject, "Sell Plate", "Yes", "No", "OnSellYes", "OnSellNo", "price is " + finalPrice);
		}
		else
		{
			//nothing selected, show err message
			guiManager.ShowOKMessage(gameObject, "No plate to sell", "Ok", "OnSellNo" ,"Please buy plate");
		}

	}

	private void OnSellYes()
	{
		// Returns without effect if SellPlate never found a plate to sell.
		if (plateToSell == null)
		{
			return;
		}

		//compute the selling price
		int priceToSubtract = (plateToSell.price * sellPercentage) / 100;
		int finalPrice = plateToSell.price - priceToSubtract;
		int currentMoney = PlayerPrefsWrapper.GetInt("Money", 0);
		currentMoney += finalPrice;
		PlayerPrefsWrapper.SetInt("Money", currentMoney);
		// Clears the plate stored under plate_model, PlateCode and PlateNumber, whichever plate
		// that was.
		PlayerPrefsWrapper.SetString("plate_model", string.Empty);
		PlayerPrefsWrapper.SetString("PlateCode", string.Empty);
		PlayerPrefsWrapper.SetString("PlateNumber", string.Empty);

		// plateToSell is the very instance taken from purchasedPlates, so the reference match
		// removes it.
		purchasedPlates.Remove(plateToSell);
		// Rewrites the saved key list without this plate before Save.
		NumberPlateSystem.setPurchasedPlates(PurchasedPlatesKey, purchasedPlates);
		PlayerPrefsWrapper.Save();
		
		Dictionary<string, string> articleParams = new Dictionary<string, string>();
		articleParams.Add("Code", plateToSell.code);
		articleParams.Add("Number", plateToSell.number);
		articleParams.Add("Model", plateToSell.model);
		articleParams.Add("Price", plateToSell.price.ToString());
		FlurryAndroid.logEvent("Sold Plate", articleParams);
		AppEngineUtility.logEvent("Sold Plate Code=" + plateToSell.code + ", Sold Plate Number=" + plateToSell.number + ", Sold Plate Model=" + plateToSell.model + ", Sold Plate price=" + plateToSell.price.ToString());
		//reload the new plates
		Application.LoadLevel(Application.loadedLevel);
	}

	/// <summary>
	/// Walks the children backwards because detaching one shifts the indexes of those after it.
	/// </summary>
	private void OnSellNo()
	{
		// Removes the existing plate items before building the row again.
		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			Transform child = transform.GetChild(i);
			if (child.GetComponent<PlateInformations>() != null)
			{
				// Destroy takes effect only at the end of the frame, so detaching first keeps the
				// old items out of this transform's children while reloadPlates builds the new
				// ones.
				child.parent = null;
				Destroy(child.gameObject);
			}
		}
		reloadPlates();
	}
	
}
