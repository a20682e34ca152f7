/*
 * Drives the plate-purchase screen. Text from the code and number inputs is mirrored onto the
 * selected grid plate's labels, priced by length and palindrome rules, and checked against saved
 * plates and the player's money. Input or grid selection runs UpdatePlate then UpdatePrice, which
 * ends in canPurchase to set the message and buy button. Purchase checks again, appends a
 * PlateData, saves the whole list and deducts finalPrice. The static setPurchasedPlates and
 * getPurchasedPlates store the list in PlayerPrefsWrapper and are also used by the plate listing.
 */
using UnityEngine;
using System.Collections.Generic;

public class NumberPlateSystem : MonoBehaviour {
	
	public bool validate = false;
	
	public UIInputDynamic plateCode;
	public UIInputDynamic plateNumber;
	public UILabelDynamic platePrice;
	public UILabelDynamic message;
	
	public int palindromeMultiplierForCode = 2;
	public int pricePerCode = 200;
	
	public int palindromeMultiplierForNumber = 2;
	public int pricePerNumber = 500;
	
	/// <summary>
	/// The last total from UpdatePrice. Purchase charges and stores this value, so it has to be
	/// recomputed whenever the inputs change.
	/// </summary>
	public int finalPrice;

	public UIGridSelected grid;	
	
	public string PurchasedPlatesKey = "PurchasedPlates";
	/// <summary>
	/// Loaded lazily from prefs on first need; after that Purchase adds to it and saves it.
	/// </summary>
	private List<PlateData> purchasedPlates;
	
	public GameObject buyButton;

	
	/// <summary>
	/// Clears both inputs and the shown price, then runs the usual refresh so the labels, price and
	/// button match the empty inputs.
	/// </summary>
	void Start ()
	{
		if (purchasedPlates == null)
		{
			purchasedPlates = getPurchasedPlates(PurchasedPlatesKey);
		}
		
		plateCode.text = string.Empty;
		plateNumber.text = string.Empty;
		platePrice.enabled = false;
		platePrice.TextKey = string.Empty;
		platePrice.enabled = true;
		
		UpdatePlate();
		UpdatePrice();
	}
	
	//used in UI dir TWC in selection plate scene
	public void OnInputChanged(char c)
	{
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("test Char...: " + c);
		}
		// UpdatePlate runs first, so text cut to maxChars is what gets priced.
		UpdatePlate();
		UpdatePrice();
	}
	
	//user has picked a plate from grid
	public void OnSelectItem(GameObject selectedPlate)
	{
		UpdatePlate();
		UpdatePrice();
	}
	
	public void Purchase()
	{
		// canPurchase runs again here because the inputs or money may have changed since the last
		// UpdatePrice; on refusal it has already set the message and hidden the button.
		if (canPurchase() == false)
		{
			return;
		}
		
		if (purchasedPlates == null)
		{
			purchasedPlates = getPurchasedPlates(PurchasedPlatesKey);
		}
		
		GameObject selectedContent = grid.Selected;
		PlateInformations plateInfo = selectedContent.GetComponent<PlateInformations>();
				
		//current selected platedata
		PlateData selectedPlateData = null;
		if (plateInfo)
		{
			selectedPlateData = plateInfo.getPlateData();
		}
		
		// Code and number come from the inputs, model and type from the selected grid plate, and
		// price is the finalPrice shown to the player; name and previewModel stay empty.
		PlateData plateOfChoice = new PlateData();
		plateOfChoice.code = plateCode.text;
		plateOfChoice.number = plateNumber.text;
		plateOfChoice.model = selectedPlateData.model;
		plateOfChoice.type = selectedPlateData.type;
		plateOfChoice.price = finalPrice;
		
		purchasedPlates.Add(plateOfChoice);

		Dictionary<string, string> articleParams = new Dictionary<string, string>();
		articleParams.Add("Code", plateOfChoice.code);
		articleParams.Add("Number", plateOfChoice.number);
		articleParams.Add("Model", plateOfChoice.model);
		articleParams.Add("Price", plateOfChoice.price.ToString());
		FlurryAndroid.logEvent("Purchased Plate", articleParams);
		AppEngineUtility.logEvent("Purchased Plate Code=" + plateOfChoice.code + ", Purchased Plate Number=" + plateOfChoice.number + ", Purchased Plate Model=" + plateOfChoice.model + ", Purchased Plate price=" + plateOfChoice.price.ToString());

		// Rewrites every plate's fields and the full key list, not only the new plate.
		string json = setPurchasedPlates(PurchasedPlatesKey, purchasedPlates);
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log ("All Plates: " + json);
		}
		
		message.color = new Color(0, 1f, 0f, 1f);
		message.enabled = false;
		message.TextKey = "Purchased";
		message.enabled = true;
		message.gameObject.SetActiveRecursively(true);
		
		//if button exist
		if (buyButton)
		{
			buyButton.SetActiveRecursively(false);
		}
		
		//reduce money
		int money = PlayerPrefsWrapper.GetInt("Money", 0);
		money = money - finalPrice;
		PlayerPrefsWrapper.SetInt("Money", money);
		
		//S5: add the spent amount
		int s5 = PlayerPrefsWrapper.GetInt("S5", 0);
		PlayerPrefsWrapper.SetInt("S5", s5 + finalPrice);
		
		//A41: mark a plate as purchased
		PlayerPrefsWrapper.SetInt("A41", 1);
		
		PlayerPrefsWrapper.Save();
	}
	
	//check if user can purchase or not
	private bool canPurchase()
	{
		// Checks for a duplicate first, then for money, and returns false at the first failure.
		// The message and button are set in every case.
		if (purchasedPlates == null)
		{
			purchasedPlates = getPurchasedPlates(PurchasedPlatesKey);
		}
		foreach (PlateData pd in purchasedPlates)
		{
			int hashcode;
			// Uses the same formula as PlateData.getUniqueCode on lowercased text, so code "ab"
			// with number "12" counts as already purchased when "AB" with "12" is saved.
			hashcode = (plateCode.text.ToLower() + plateNumber.text.ToLower()).GetHashCode();
			int testhashcode = Mathf.Abs(hashcode);
			string text = testhashcode.ToString();
			if (text == pd.getUniqueCode())
			{
				message.color = new Color(1f, 0, 0f, 1f);
				message.enabled = false;
				message.TextKey = "Already purchased";
				message.enabled = true;
				message.gameObject.SetActiveRecursively(true);
				if (buyButton)
				{
					buyButton.SetActiveRecursively(false);
				}
				return false;
			}
		}

		int currentMoney = PlayerPrefsWrapper.GetInt("Money", 0);
		// Equal money is enough: a balance of 500 buys a plate priced 500.
		if (finalPrice > currentMoney)
		{
			message.color = new Color(1f, 0, 0f, 1f);
			message.enabled = false;
			message.TextKey = "Not Enough Money";
			message.enabled = true;
			message.gameObject.SetActiveRecursively(true);
			//if button exist
			if (buyButton)
			{
				buyButton.SetActiveRecursively(false);
			}
			return false;
		}
		
		if (buyButton)
		{
			buyButton.SetActiveRecursively(true);
		}
		
		message.enabled = false;
		message.TextKey = string.Empty;
		message.enabled = true;
		message.gameObject.SetActiveRecursively(false);
		
		return true;
	}
	
	
	
	
	//stores every plate under its unique code and the list of codes under pKey, so another scene can read them back
	public static string setPurchasedPlates(string pKey, List<PlateData> pList)
	{
		// Each plate's fields go under its unique code plus a suffix, and the codes are joined
		// with spaces under pKey. For example, plates with codes 123 and 456 store "123 456" along
		// with keys such as 123_Code and 456_Price.
		string allPlatesString = string.Empty;
		for (int i = 0; i < pList.Count; ++i)
		{
			PlateData data = pList[i];
			
			string key = data.getUniqueCode();
			PlayerPrefsWrapper.SetString(key + "_Code", data.code);
			PlayerPrefsWrapper.SetString(key + "_Number", data.number);
			PlayerPrefsWrapper.SetString(key + "_Model", data.model);
			PlayerPrefsWrapper.SetString(key + "_Name", data.name);
			PlayerPrefsWrapper.SetString(key + "_PreviewModel", data.previewModel);
			PlayerPrefsWrapper.SetString(key + "_Type", data.getPlateType());
			PlayerPrefsWrapper.SetInt(key + "_Price", data.price);
			
			// No separator goes before the first key, so splitting gives no empty entry at the
			// front; an empty list stores an empty string.
			if (i == 0)
			{
				allPlatesString += key;
			}
			else
			{
				allPlatesString = allPlatesString + " " + key;
			}
		}
		
		PlayerPrefsWrapper.SetString(pKey, allPlatesString);
		PlayerPrefsWrapper.Save();
		
		return allPlatesString;
	}
	
	public static List<PlateData> getPurchasedPlates(string pKey)
	{
		List<PlateData> purchasedPlates = new List<PlateData>();
		
		string allPlatesString = PlayerPrefsWrapper.GetString(pKey);
		// An empty stored string splits into a single empty entry, which the length check skips,
		// so no saved plates gives an empty list.
		string[] allPlates = allPlatesString.Split(' ');
		for (int i = 0; i < allPlates.Length; ++i)
		{
			string unique = (string) allPlates[i];
			if (unique.Length > 0)
			{
				PlateData data = new PlateData();
				data.code = PlayerPrefsWrapper.GetString(unique + "_Code");
				data.number = PlayerPrefsWrapper.GetString(unique + "_Number");
				data.model = PlayerPrefsWrapper.GetString(unique + "_Model");
				data.name = PlayerPrefsWrapper.GetString(unique + "_Name");
				data.previewModel = PlayerPrefsWrapper.GetString(unique + "_PreviewModel");
				data.price = PlayerPrefsWrapper.GetInt(unique + "_Price");
				// Only "Long" restores as Long; anything else, including a missing value, becomes
				// Short.
				data.setPlateType(PlayerPrefsWrapper.GetString(unique + "_Type"));
				purchasedPlates.Add(data);
			}
		}
		
		return purchasedPlates;
	}

	
	//validate code format
	private bool validatePlateCode()
	{
		return true;
	}
	
	//validate number format
	private bool validatePlateNumber()
	{
		// The number counts as valid only if int.TryParse succeeds. A digit string too large for
		// an int also fails, showing the white message and blanking the price label.
		int result;
		bool b = int.TryParse(plateNumber.text, out result);
		
		//when number is not digits at all
		if (b == false)
		{
			message.color = new Color(1f, 1f, 1f, 1f);
			message.enabled = false;
			message.TextKey = "Enter digits only";
			message.enabled = true;
			message.gameObject.SetActiveRecursively(true);
			
			platePrice.enabled = false;
			platePrice.TextKey = string.Empty;
			platePrice.enabled = true;
		}
		
		return b;
	}
	
	/// <summary>
	/// The base number price falls as the number gets longer: 10000 for one digit down to 100 for
	/// five digits. Any other length, including empty, adds 0.
	/// </summary>
	private int calculateNumberPrice1(string number)
	{
		if (number.Length == 1)
		{
			return 10000;
		}
		if (number.Length == 2)
		{
			return 5000;
		}
		if (number.Length == 3)
		{
			return 2500;
		}
		if (number.Length == 4)
		{
			return 500;
		}
		if (number.Length == 5)
		{
			return 100;
		}
		
		return 0;
	}

	/// <summary>
	/// Adds the base amount again when the number reads the same backwards, so "121" gives 2500
	/// here on top of 2500 from calculateNumberPrice1.
	/// </summary>
	private int calculateNumberPrice2(string number)
	{
		if (IsPalindrome(number))
		{
			if (number.Length == 1)
			{
				return 10000;
			}
			if (number.Length == 2)
			{
				return 5000;
			}
			if (number.Length == 3)
			{
				return 2500;
			}
			if (number.Length == 4)
			{
				return 500;
			}
			if (number.Length == 5)
			{
				return 100;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Codes follow the same scheme at lower amounts: 1000 for one character down to 10 for five,
	/// otherwise 0.
	/// </summary>
	private int calculateCodePrice1(string code)
	{
		if (code.Length == 1)
		{
			return 1000;
		}
		if (code.Length == 2)
		{
			return 500;
		}
		if (code.Length == 3)
		{
			return 250;
		}
		if (code.Length == 4)
		{
			return 100;
		}
		if (code.Length == 5)
		{
			return 10;
		}
		
		return 0;
	}
	
	/// <summary>
	/// The palindrome bonus doubles the code's base amount, so "ABA" adds 250 twice.
	/// </summary>
	private int calculateCodePrice2(string code)
	{
		if (IsPalindrome(code))
		{
			if (code.Length == 1)
			{
				return 1000;
			}
			if (code.Length == 2)
			{
				return 500;
			}
			if (code.Length == 3)
			{
				return 250;
			}
			if (code.Length == 4)
			{
				return 100;
			}
			if (code.Length == 5)
			{
				return 10;
			}
		}
		
		return 0;
	}

	
	/// <summary>
	/// Starts by hiding any message. With validate set, it stops without changing finalPrice if
	/// either input is empty or the number fails to parse. The empty checks come first through
	/// short-circuiting, so blank input doesn't show the digits message.
	/// </summary>
	public void UpdatePrice()
	{
		message.enabled = false;
		message.TextKey = string.Empty;
		message.enabled = true;
		message.gameObject.SetActiveRecursively(false);
		
		if (validate)
		{
			if (plateNumber.text.Length == 0 || plateCode.text.Length == 0 || validatePlateNumber() == false || validatePlateCode() == false)
			{
				if (buyButton)
				{
					buyButton.SetActiveRecursively(false);
				}
				if (Manager.Instance != null && !Manager.Instance.Release) {
					Debug.Log("plateCode or plateNumber is invalid");
				}
				return;
			}
		}
		
		// The four parts add up; for example number "121" and code "AB" give 2500 + 2500 + 500 + 0
		// = 5500.
		finalPrice = 0;
		
		finalPrice = finalPrice + calculateNumberPrice1(plateNumber.text);
		finalPrice = finalPrice + calculateNumberPrice2(plateNumber.text);
		finalPrice = finalPrice + calculateCodePrice1(plateCode.text);
		finalPrice = finalPrice + calculateCodePrice2(plateCode.text);
		
		platePrice.enabled = false;
		platePrice.TextKey = finalPrice.ToString();
		platePrice.enabled = true;
		
		//update bought stuff
		canPurchase();
	}

	/// <summary>
	/// Cuts each input down to its maxChars and writes the text to the label(code) and
	/// label(number) children of the selected plate's model. Nothing happens if the selection has
	/// no PlateInformations.
	/// </summary>
	public void UpdatePlate()
	{
		GameObject selectedContent = grid.Selected;
		PlateInformations plateInfo = selectedContent.GetComponent<PlateInformations>();
		if (plateInfo)
		{
			Transform labelCode = plateInfo.modelObject.transform.FindChild("label(code)");
			Transform labelNumber = plateInfo.modelObject.transform.FindChild("label(number)");
			
			UILabelDynamic labelCodeMesh = labelCode.gameObject.GetComponent<UILabelDynamic>();
			UILabelDynamic labelNumberMesh = labelNumber.gameObject.GetComponent<UILabelDynamic>();
			
			if (plateCode.text.Length > plateCode.maxChars)
			{
				plateCode.text = plateCode.text.Substring(0, plateCode.maxChars);
			}
			labelCodeMesh.type = UILabelDynamic.Type.None;
			labelCodeMesh.TextKey = plateCode.text;

			if (plateNumber.text.Length > plateNumber.maxChars)
			{
				plateNumber.text = plateNumber.text.Substring(0, plateNumber.maxChars);
			}
			labelNumberMesh.type = UILabelDynamic.Type.None;
			labelNumberMesh.TextKey = plateNumber.text;
		}
	}

	/// <summary>
	/// Counts matches that don't overlap, because the search resumes after each match: "aaaa" holds
	/// "aa" twice.
	/// </summary>
	private int CountStringOccurrences(string text, string pattern)
	{
		// Loop through all instances of the string 'text'.
		int count = 0;
		int i = 0;
		while ((i = text.IndexOf(pattern, i)) != -1)
		{
			i += pattern.Length;
			count++;
		}
		return count;
	}

	//check if the string is palindromic or not
	private bool IsPalindrome(string src)
	{
		bool IsPalindrome = true;
		for (int i=0;i<src.Length/2;i++)
		{
			if (src[i] != src[src.Length - 1 - i])
			{
				IsPalindrome = false;
				break;
			}
		}
		return IsPalindrome;
	}
}
