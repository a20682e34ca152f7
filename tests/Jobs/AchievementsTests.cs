/*
 * Checks achievement and statistic bookkeeping, which is kept in PlayerPrefs. AchievementsManager
 * pays an achievement once by key, and opening the career menu awards more from the saved money,
 * stars and events. The profile menu's lists then show the stored state as label rows. The reward
 * buttons are driven by OnClick messages and checked by the money, stars and XP they add.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Achievements and statistics: AchievementsManager and StatisticsManager over Resources' lists, the profile menu's
// lists and reward buttons.
public class AchievementsTests : HostTest
{
	/// <summary>
	/// Unset keys read as 0, which is the value every test starts from.
	/// </summary>
	static int Pref(string key) { return PlayerPrefsWrapper.GetInt(key, 0); }

	/// <summary>
	/// Reads one label's text from each row of the list in child order, so two calls line up index
	/// by index.
	/// </summary>
	static string[] Texts(Component list, string label)
	{
		return list.transform.Cast<Transform>().Select(r => r.Find(label).GetComponent<UILabel>().text).ToArray();
	}

	[Fact]
	public void AnAchievementPaysOnceAndShowsCompletedInTheList()
	{
		// The lowercase key still completes A16, as the prefs key and the lookup below show.
		int xp = AchievementsManager.Instance.AchievementCompleted("a16");

		Assert.Equal(AchievementsManager.achievementList.Single(a => a.key == "A16").xp, xp);
		Assert.True(xp > 0);
		Assert.Equal(1, Pref("A16"));
		Assert.Equal(-1, AchievementsManager.Instance.AchievementCompleted("A16"));
		Assert.Equal(0, AchievementsManager.Instance.AchievementCompleted("unknown"));
		Assert.Equal(1, AchievementsManager.Instance.AchievementCompletedCount());

		// Holding 2000 money, the career menu awards A50 and A51 (20 and 50 XP).
		PlayerPrefsWrapper.SetInt("Money", 2000);
		CareerScenes.Open();                 // the career menu checks the achievements and statistics when it opens
		// TotalXP is 70, made up only of the career menu's awards, so the direct call's XP did not
		// go into it.
		Assert.Equal(20 + 50, Pref("TotalXP"));

		LoadAchievements list = ProfileMenuScenes.List<LoadAchievements>();
		Player.RunFrames(2);

		string[] titles = Texts(list, "Label - Title"), values = Texts(list, "Label - Value");
		Assert.Equal(list.achievementList.Length, values.Length);
		// A16 and the two career menu awards are the only rows shown as completed.
		Assert.Equal(new[] { "Five podiums in a row", "Saver", "Rich" }, titles.Where((t, i) => values[i] == "Completed"));
		Assert.Equal(values.Length - 3, values.Count(v => v == "Not completed"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void ASocialRewardIsGrantedOnce()
	{
		ButtonAchievement button = ProfileMenuScenes.RewardButton<ButtonAchievement>(b => b.achievementKey = "A60");
		Player.RunFrames(2);
		AchievementInfo like = AchievementsManager.Instance.GetSocialAchievement("A60");

		button.SendMessage("OnClick");
		// The second click pays nothing, so the totals below equal one reward.
		button.SendMessage("OnClick");

		Assert.Equal(like.money, Pref("Money"));
		Assert.Equal(like.star, Pref("Star"));
		Assert.Equal(like.xp, Pref("TotalXP"));
	}

	[Fact]
	public void ATimedRewardIsRefusedInsideItsCooldownAndGrantedAfterIt()
	{
		ButtonTimer button = ProfileMenuScenes.RewardButton<ButtonTimer>(b => { b.achievementKey = "A62"; b.expireTime = 3600; });
		Player.RunFrames(2);
		int money = AchievementsManager.Instance.GetSocialAchievement("A62").money;

		button.SendMessage("OnClick");
		button.SendMessage("OnClick");
		Assert.Equal(money, Pref("Money"));

		// The cooldown is kept in the prefs across a menu close; one that started long ago has run out.
		button.gameObject.SetActive(false);
		// Two hours back is past the 3600 s cooldown set above.
		PlayerPrefsWrapper.SetString("A62_DateTime", DateTime.Now.AddHours(-2).ToString());
		button.gameObject.SetActive(true);
		button.SendMessage("OnClick");

		// The first click paid, the second was refused inside the cooldown, and the third paid.
		Assert.Equal(2 * money, Pref("Money"));
	}

	[Fact]
	public void StatisticsKeepTheBestValueAndAreListed()
	{
		StatisticsManager.Instance.UpdateStatistic("s1", 5);
		// The lower value under the other case of the key still leaves 5 in S1.
		StatisticsManager.Instance.UpdateStatistic("S1", 3);
		PlayerPrefsWrapper.SetInt("Star", 7);
		AchievementsManager.Instance.AchievementCompleted("A2");
		// One of the three career events done: the career menu keeps 33 (S10).
		PlayerPrefsWrapper.SetInt("Event 0_Status", 1);
		CareerScenes.Open();

		LoadStatistics list = ProfileMenuScenes.List<LoadStatistics>();
		Player.RunFrames(2);

		Assert.Equal(5, Pref("S1"));
		string[] values = Texts(list, "Label - Value");
		// Rows still at zero are filtered out, and the rest match the values set above in list
		// order.
		Assert.Equal(new[] { "5 podium finishes", "7 stars", "1 achievements", "33% of the career done" }, values.Where(v => !v.StartsWith("0 ")));
		Assert.Equal("Career progress", Texts(list, "Label - Title")[Array.FindIndex(list.statisticList, s => s.key == "S10")]);
	}
}
