/*
 * Runs the visual upgrade shop. Each upgradeButtons entry carries a CarVisual category, and the
 * selection is tracked as three strings: car, category and item. Activate reads the car from prefs
 * and selects the first category, SetCategory selects that category's first item, and SetItem
 * shows either the item's price or its installed state and toggles purchaseButton to match.
 * Purchase checks the stored Star and Money values against the item, spends the money, and marks
 * the item as the only installed one in its category under a prefs key of the form
 * car_category_partKey.
 */
using UnityEngine;

public class CarVisualManager : MonoBehaviour {
    
    public GameObject[] carList;
    
    public GameObject[] upgradeButtons;
    public GameObject purchaseButton;
    public UILabel upgradeStatus;

    public string currentSelectedCar;
    public string currentSelectedCategory;
    public string currentSelectedItem;


    public string carKey = "car_body_model";//key used to save the value(if exists) of the active car
    public string catKey = "VisualCategory";
    public string itemKey = "VisualItem";

    void Start () {

    }

    public void disableAllButtons()
    {
        foreach (GameObject btn in upgradeButtons)
        {
            btn.SetActiveRecursively(false);
        }
    }

   

    /// <summary>
    /// Sets the flag of every item in the named category to 0 for the current car. Category names
    /// are compared case-insensitively, and only the first matching button is reset.
    /// </summary>
    void resetAllItemPrefsForCategory(string catName)
    {

        foreach (GameObject btn in upgradeButtons)
        {
            CarVisual catData = btn.GetComponent<CarVisual>();
            if (catData.categoryName.ToLower() == catName.ToLower())
            {
                foreach (CarVisual.Item itemData in catData.itemList)
                {
                    // Example: car "car1", category "Exhaust" and part "2" give the key
                    // "car1_Exhaust_2".
                    string itemKey = currentSelectedCar + "_" + catData.categoryName + "_" + itemData.partKey;
                    PlayerPrefsWrapper.SetInt(itemKey, 0);
                }
                break;
            }
            
        }

        
    }

    /// <summary>
    /// Finds the selected category and item, then checks XP before money; a shortfall in either
    /// writes a message to upgradeStatus and returns with nothing spent.
    /// </summary>
    public void Purchase()
    {
        CarVisual catData=null;
        CarVisual.Item itemData=null;

        //get the current category data from the name
        foreach (GameObject btn in upgradeButtons)
        {
            CarVisual catDt = btn.GetComponent<CarVisual>();
            if (catDt.categoryName.ToLower() == currentSelectedCategory.ToLower())
            {
                catData = catDt;
                foreach(CarVisual.Item item in catDt.itemList)
                {
                    if (item.partKey.ToLower() == currentSelectedItem.ToLower())
                    {
                        itemData = item;
                        break;

                    }
                }

                break;
            }
        }


        // If either lookup failed, for instance because the selected part key is not in the
        // category, the method does nothing.
        if (catData != null && itemData !=null)
        {
            int curXP = PlayerPrefsWrapper.GetInt("Star", 0);
            int curMoney = PlayerPrefsWrapper.GetInt("Money", 0);
            bool isValid=false;

            // XP is read from the Star pref, so an item with xp 5 needs at least 5 stored there.
            if (curXP >= itemData.xp)
            {
                isValid=true;
            }
            else
            {
                isValid=false;
                upgradeStatus.text="Not enough XP!\nYou need " + itemData.xp + " XP";
                return;
            }
            
            if(curMoney>=itemData.price)
            {
                isValid=true;
            }
            else
            {
                
                isValid=false;
                upgradeStatus.text="Not enough Money!\nYou need $" + itemData.price;
                return;
            }

            // Both failure branches return early, so on this path isValid is always true.
            if(isValid)
            {
                // Example: 250 money and a price of 100 leave 150 stored. Star is compared against
                // the requirement but never deducted.
                curMoney-=itemData.price;
                PlayerPrefsWrapper.SetInt("Money",curMoney);
                string itemKey = currentSelectedCar + "_" + catData.categoryName + "_" + itemData.partKey;
                if(Manager.Instance!=null && !Manager.Instance.Release)
                    Debug.Log("Purchasing upgrades: " + itemKey);
                // The category has to be cleared before the new key is set; in the reverse order
                // the reset would also zero the item just bought.
                resetAllItemPrefsForCategory(catData.categoryName);
                PlayerPrefsWrapper.SetInt(itemKey, 1);
                upgradeStatus.text=itemData.name + " installed";
                purchaseButton.SetActiveRecursively(false);

                // A few categories also set a fixed flag pref to 1, matched case-insensitively by
                // name.
                if (catData.categoryName.ToLower() == "exhaust")
                {
                    PlayerPrefsWrapper.SetInt("A37", 1);
                }
                if (catData.categoryName.ToLower() == "engine")
                {
                    PlayerPrefsWrapper.SetInt("A40", 1);
                }
                if (catData.categoryName.ToLower() == "numberplate")
                {
                    PlayerPrefsWrapper.SetInt("A41", 1);
                }
                if (catData.categoryName.ToLower() == "tyre")
                {
                    PlayerPrefsWrapper.SetInt("A39", 1);
                }
                
            }
        }
    }

    /// <summary>
    /// Selection always starts from the first upgrade button's category: all of its item objects
    /// are switched on, its first item receives Activate, and SetCategory then picks that
    /// category's first item.
    /// </summary>
    public void Activate(GameObject button)
    {
        // The car id read here becomes the first part of every item key.
        currentSelectedCar = PlayerPrefsWrapper.GetString("car_body_model");
        CarVisual btnCat=upgradeButtons[0].GetComponent<CarVisual>();
        if(btnCat!=null)
        {
            foreach(CarVisual.Item itm in btnCat.itemList)
            {
                itm.obj.SetActiveRecursively(true);
            }
            //set the displayed label text for the first item of the first category
            btnCat.itemList[0].obj.SendMessage("Activate",SendMessageOptions.DontRequireReceiver);
            SetCategory(btnCat.categoryName);

        }
    }

    /// <summary>
    /// Selects the first item of the first button whose category matches case-insensitively; a
    /// matching category with an empty itemList would throw at itemList[0].
    /// </summary>
    public void SetCategory(string categoryName)
    {
        currentSelectedCategory=categoryName;
        if(Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log("Category: " + currentSelectedCategory);
        foreach(GameObject btn in upgradeButtons)
        {
            CarVisual catData=btn.GetComponent<CarVisual>();
            if(catData !=null && catData.categoryName.ToLower()==currentSelectedCategory.ToLower())
            {
                SetItem(catData.itemList[0].partKey);
                break;
            }
        }
    }

    /// <summary>
    /// Looks up the category and item the same way Purchase does, sets the item's StageSprite
    /// sprite to its image name, then reads the installed flag: a flag of 1 hides the purchase
    /// button, and any other value shows the name, price and XP and enables the button.
    /// </summary>
    public void SetItem(string itemName)
    {
        currentSelectedItem=itemName;
        if(Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log("Item: " + currentSelectedItem);
        CarVisual catData=null;
        CarVisual.Item itemData=null;
        foreach(GameObject btn in upgradeButtons)
        {
            CarVisual catDt=btn.GetComponent<CarVisual>();
            if(catDt.categoryName.ToLower()==currentSelectedCategory.ToLower())
            {
                catData=catDt;
                foreach(CarVisual.Item item in catDt.itemList)
                {
                    if(item.partKey.ToLower()==currentSelectedItem.ToLower())
                    {
                        itemData=item;
                        break;
                    }
                }
                break;
            }
        }


        if(catData!=null && itemData!=null)
        {
            // Uses the same car_category_partKey form that Purchase writes, here built from the
            // stored selection strings.
            string itemKeyName=currentSelectedCar + "_" + currentSelectedCategory + "_" + currentSelectedItem;
            int isActive=PlayerPrefsWrapper.GetInt(itemKeyName,0);
            Transform objX=null;
            // The item object needs a direct child named StageSprite; the child's UISprite, if it
            // has one, shows the item's image.
            objX=itemData.obj.transform.FindChild("StageSprite");
            UISprite spObj=(objX.gameObject).GetComponent<UISprite>();
            if(spObj!=null)
            {
                spObj.spriteName=itemData.image;
            }
      

            if(isActive==1)
            {
                
                upgradeStatus.text="This item is already installed";
                purchaseButton.SetActiveRecursively(false);
            }
            else
            {
                upgradeStatus.text=itemData.name +
                                    "\nPrice: "+ itemData.price + 
                                    "  XP: " + itemData.xp;
                purchaseButton.SetActiveRecursively(true);
                
            }
            
        }

    }
}
