/*
 * Runs a cooldown for an achievement button. A click records the current time, grants the
 * achievement's star, money and xp rewards, and fills progressSlider from 0 to 1 over expireTime
 * seconds. Update advances the slider while shouldStartTimer is set. OnDisable and OnEnable save
 * and reload lastDateTime as text under achievementKey + "_DateTime", so the cooldown keeps
 * counting while the object is disabled or the game is closed. Start fills the cash and star
 * labels from the same achievement.
 */
using UnityEngine;
using System;

public class ButtonTimer : MonoBehaviour {
	public UISlider progressSlider;
	/// <summary>
	/// This is the start of the current cooldown; if nothing was saved it stays at
	/// DateTime.MinValue, so the elapsed time is huge and the slider starts full.
	/// </summary>
	public DateTime lastDateTime;
	/// <summary>
	/// This is the cooldown length in seconds.
	/// </summary>
	public double expireTime = 60;
	
	public bool activateOnClick = true;
	/// <summary>
	/// This is true while a cooldown runs, and it also makes StartTimer return early.
	/// </summary>
	public bool shouldStartTimer;
	public string achievementKey;
	
	void Awake()
	{
		// Awake runs before OnEnable, so the slider is already assigned when OnEnable writes to
		// it.
		progressSlider = GetComponentInChildren<UISlider>();
	}
	
	void Start () 
	{
		AchievementInfo achievement = AchievementsManager.Instance.GetSocialAchievement(achievementKey);
		
		UILabelDynamic cashLabel = transform.FindChild("cashLabel").gameObject.GetComponent<UILabelDynamic>();
        UILabelDynamic starLabel = transform.FindChild("starLabel").gameObject.GetComponent<UILabelDynamic>();
		
		if(cashLabel!= null)
			cashLabel.TextKey = achievement.money.ToString();
		if(starLabel!= null)
			starLabel.TextKey = achievement.star.ToString();
	}
	
	void Update()
	{
		if(shouldStartTimer)
		{
			// For example, with expireTime 60 and 15 seconds since lastDateTime, the slider is set
			// to 0.25; at 60 seconds or more it is pinned to 1 and the timer stops.
			TimeSpan currentTime = DateTime.Now.Subtract(lastDateTime);
			double elapsedTime = currentTime.TotalSeconds;
			if(elapsedTime >= expireTime)
			{
				shouldStartTimer = false;
				progressSlider.sliderValue = 1f;
			}
			else
			{
				double slider = (elapsedTime)/expireTime;
				progressSlider.sliderValue = (float)(slider);
			}
		}
	}
	
	void OnDisable()
	{
		DateTime lastSavedTime = lastDateTime;
		// The time is stored with DateTime.ToString and read back with DateTime.Parse, so both
		// sides use the current culture's format.
		PlayerPrefsWrapper.SetString(achievementKey + "_DateTime", lastSavedTime.ToString());
	}
	
	void OnEnable()
	{
		string dateString = PlayerPrefsWrapper.GetString(achievementKey + "_DateTime", string.Empty);
		// An empty string means nothing was saved, so lastDateTime keeps its current value.
		if(dateString != string.Empty)
		{
			lastDateTime = DateTime.Parse(dateString);
		}
		TimeSpan currentTime = DateTime.Now.Subtract(lastDateTime);
		double elapsedTime = currentTime.TotalSeconds;
		// If the cooldown ran out while the object was disabled, the slider shows full; otherwise
		// it resumes from the saved fraction.
		if(elapsedTime >= expireTime)
		{
			shouldStartTimer = false;
			progressSlider.sliderValue = 1f;
		}
		else
		{
			double slider = (elapsedTime)/expireTime;
			progressSlider.sliderValue = (float)(slider);
			shouldStartTimer = true;
		}
	}
	
	void OnClick()
	{
		if(!activateOnClick)
			return;
		StartTimer();
	}
	
	void StartTimer()
	{
		// While a cooldown runs, a new start is refused, so rewards can be granted again only
		// after it ends.
		if(shouldStartTimer)
			return;
		
		progressSlider.sliderValue = 0;
		lastDateTime = DateTime.Now;
		shouldStartTimer = true;
		
		// The completion call's result is not checked here; rewards are granted whenever
		// GetSocialAchievement finds the achievement.
		AchievementsManager.Instance.SocialAchievementCompleted(achievementKey);
		AchievementInfo achievement = AchievementsManager.Instance.GetSocialAchievement(achievementKey);
		if(achievement != null)
		{
			int cash = PlayerPrefsWrapper.GetInt("Star", 0);
			PlayerPrefsWrapper.SetInt ("Star", cash + achievement.star);
			int money = PlayerPrefsWrapper.GetInt("Money", 0);	
			PlayerPrefsWrapper.SetInt("Money", money + achievement.money);
			int xp = PlayerPrefsWrapper.GetInt("TotalXP", 0);	
			PlayerPrefsWrapper.SetInt("TotalXP", xp + achievement.xp);
			UILabelDynamic.Refresh();
		}
	}
	
	void disableButton(){
		// Disabling the collider blocks clicks, and icon_d replaces icon; enableButton reverses
		// both changes.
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
