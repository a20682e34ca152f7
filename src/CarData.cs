/*
 * Serializable record of one car's shop and placement data. Its purchase and selection state is
 * kept in PlayerPrefsWrapper under keys built from model.
 */
using UnityEngine;


[System.Serializable]
public class CarData
{
	public string name = string.Empty, model = string.Empty, previewModel = string.Empty;
	public int price, xp;
	public Vector3 pos;
	public Quaternion rot;
	public Vector3 scale;
	public string bodyMeshName;

	public Vector3[] tirePos;
	public Quaternion[] tireRot;
	public Vector3[] tireScale;
    public CarData GetFirstFree()
    {
        return null;
    }
    /// <summary>
    /// Does not check funds; IsPurshasable does that. Deducts price from Money, adds it to the S5
    /// total, and saves.
    /// </summary>
    public void DoPurshase()
    {
        PlayerPrefsWrapper.SetInt(model + "IsPurshased", 1);
        int money = PlayerPrefsWrapper.GetInt("Money");
        PlayerPrefsWrapper.SetInt("Money", money - price);
        int s5 = PlayerPrefsWrapper.GetInt("S5", 0);
        PlayerPrefsWrapper.SetInt("S5", s5 + price);        
        PlayerPrefsWrapper.Save();
    }
    public bool IsPurshasable()
    {
        int money = PlayerPrefsWrapper.GetInt("Money");
        int star = PlayerPrefsWrapper.GetInt("Star");
        // Both conditions must hold: 600 money with 2 stars still fails for a car priced 500 that
        // needs 3.
        if (money >= price && star >= xp)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// A car with no price and no xp requirement counts as owned without a saved flag.
    /// </summary>
    public bool IsPurchased()
    {
        if (price <= 0 && xp <= 0)
        {
            return true;
        }
        return PlayerPrefsWrapper.GetInt(model + "IsPurshased", 0) == 1;
    }
    public bool IsSelected()
    {
        string selectedCar = PlayerPrefsWrapper.GetString("car_body_model", string.Empty);
        return model == selectedCar;
    }
    public void Select()
    {
        PlayerPrefsWrapper.SetString("car_body_model", model);
        PlayerPrefsWrapper.Save();
    }
}
