/*
 * On submit, the text "givemore" (in any case) adds money, xp and star to the saved Money, TotalXP
 * and Star values, and "giveless" sets all three to zero. The prefs are saved after every submit.
 */
using UnityEngine;

public class CheatMode : MonoBehaviour
{
    public UIInputDynamic input;
    public int money = 10000; 
    public int xp = 1000; 
    public int star = 100; 
    
    void OnSubmit()
    {
        if (input == null)
        {
            // Falls back to a UIInputDynamic on this object when none is assigned.
            input = GetComponent<UIInputDynamic>();
        }
        if (input.text.ToLower() == "givemore")
        {
            int curMoney = PlayerPrefsWrapper.GetInt("Money");
            int curXp = PlayerPrefsWrapper.GetInt("TotalXP");
            int curStar = PlayerPrefsWrapper.GetInt("Star");

            PlayerPrefsWrapper.SetInt("Money", curMoney + money);
            PlayerPrefsWrapper.SetInt("TotalXP", curXp + xp);
            PlayerPrefsWrapper.SetInt("Star", curStar + star);
        }
        else if (input.text.ToLower() == "giveless")
        {
            PlayerPrefsWrapper.SetInt("Money", 0);
            PlayerPrefsWrapper.SetInt("TotalXP", 0);
            PlayerPrefsWrapper.SetInt("Star", 0);
        }
        PlayerPrefsWrapper.Save();
    }
}
