/*
 * Shows an achievement's money and star rewards on two child labels, and on click grants those
 * rewards once the achievements manager reports the achievement completed. Each reward value comes
 * from the AchievementInfo looked up by achievementKey. The running totals are kept in the
 * PlayerPrefsWrapper keys "Star", "Money" and "TotalXP". Two helpers swap the icon textures and
 * toggle the collider to show the button as disabled or enabled.
 */
using UnityEngine;

/// <summary>
/// Button that grants a social achievement's reward once, with star and stars labels filled from
/// that achievement.
/// </summary>
public class ButtonAchievement : MonoBehaviour {
	public string achievementKey;
	// Use this for initialization
	void Start () 
	{
		int counter = PlayerPrefsWrapper.GetInt(achievementKey);
		AchievementInfo achievement = AchievementsManager.Instance.GetSocialAchievement(achievementKey);
		
		// Labels are found by child name, and each label's text key is set to the reward number
		// written as text.
		UILabelDynamic cashLabel = transform.FindChild("cashLabel").gameObject.GetComponent<UILabelDynamic>();
        UILabelDynamic starLabel = transform.FindChild("starLabel").gameObject.GetComponent<UILabelDynamic>();
		
		if(cashLabel)
			cashLabel.TextKey = achievement.money.ToString();
		if(starLabel)
			starLabel.TextKey = achievement.star.ToString();
	}
	
	void OnClick()
	{
		// Rewards are added only when the manager returns an achievement, so a null return leaves
		// every stored total unchanged.
		AchievementInfo achievement = AchievementsManager.Instance.SocialAchievementCompleted(achievementKey);
		if(achievement != null)
		{
			// Each total is read with a default of 0 and written back as a sum; for example, a
			// stored Star of 5 plus an achievement.star of 2 stores 7.
			int stars = PlayerPrefsWrapper.GetInt("Star", 0);
			PlayerPrefsWrapper.SetInt ("Star", stars + achievement.star);
			int money = PlayerPrefsWrapper.GetInt("Money", 0);	
			PlayerPrefsWrapper.SetInt("Money", money + achievement.money);
			int xp = PlayerPrefsWrapper.GetInt("TotalXP", 0);	
			PlayerPrefsWrapper.SetInt("TotalXP", xp + achievement.xp);
			// The refresh runs after all three writes so that dynamic labels show the new totals.
			UILabelDynamic.Refresh();
		}
	}
	
	/// <summary>
	/// Turning off the collider stops the button from receiving clicks, and icon_d is shown in
	/// place of icon.
	/// </summary>
	void disableButton(){
		UITextureDynamic icon = transform.FindChild("icon").gameObject.GetComponent<UITextureDynamic>();
		UITextureDynamic icon_d = transform.FindChild("icon_d").gameObject.GetComponent<UITextureDynamic>();
		gameObject.collider.enabled = false;
		icon.enabled = false;
		icon_d.enabled = true;
	}
	
	void enableButton(){
		UITextureDynamic icon = transform.FindChild("icon").gameObject.GetComponent<UITextureDynamic>();
		UITextureDynamic icon_d = transform.FindChild("icon_d").gameObject.GetComponent<UITextureDynamic>();
		gameObject.collider.enabled = true;
		icon.enabled = true;
		icon_d.enabled = false;
	}

}
