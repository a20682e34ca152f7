/*
 * Runs the results screen after a race ends. On scene start it hides the leftover race HUD and
 * reads the mode, race position and rewards from player preferences. It then credits stars, money,
 * XP, level, streak achievements and statistics, and builds the leaderboard from
 * RacingSystem.finishedCars, with one row per CheckPointChecker.order. Each finished car then goes
 * through a license check that adds black points and either shows a multiplied prize or revokes
 * the license. Start fills currentGame, currentGameMoney and basePayoutMade before it calls
 * UpdateLeaderboardFor, and the row and money code read those fields. A delayed coroutine then
 * raises the FSM dialog event and, two seconds later, a profile sync.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Text;
using System.Collections.Generic;

public class RaceResults : MonoBehaviour {
	
	/// <summary>
	/// Receives the "Show Dialog" event from Initialize, one second after Start.
	/// </summary>
	public PlayMakerFSM thisFsm;
	
	public UILabelDynamic labelPosition;
	public UILabelDynamic labelPositionTextA;
	public UITextureDynamic textureXP;
	
	public UILabelDynamic labelFineWrongWay;
	public UILabelDynamic labelFineOutOfTrack;
	public UILabelDynamic labelFineCrash;
	
	public UILabelDynamic labelBlackPoints;
	public UILabelDynamic labelBlackPointsText;
	public UITextureDynamic textureBlackPoints;
	
	public UITextureDynamic nolicenseImage;
	
	/// <summary>
	/// Factor applied to a top-three prize in updateMoney. With a base prize of 300 and a value of
	/// 2, the row shows 600, and the player's saved Money gains the 300 difference.
	/// </summary>
	public int multiplerValue;
	
	/// <summary>
	/// All the leaderboard arrays are indexed by finishing order (CheckPointChecker.order,
	/// zero-based). Each array needs an entry for every order that can finish, or updateRow and
	/// updateMoney index past its end.
	/// </summary>
	public UILabelDynamic[] labelLeaderboardPos;
	public UILabelDynamic[] labelLeaderboardDriver;
	public UILabelDynamic[] labelLeaderboardStars;
	public UILabelDynamic[] labelLeaderboardMoney;
	public UITextureDynamic[] licenseImages;
	/// <summary>
	/// One image per leaderboard row. updateMoney activates and animates it when the car keeps its
	/// license and stays under maxBlackPoints.
	/// </summary>
	public GameObject[] multiImages;
	/// <summary>
	/// Copy of currentGame.money, set in Start before the leaderboard is built. updateRow divides
	/// it by the finishing position, and while it is still 0 every row shows 0.
	/// </summary>
	public int currentGameMoney = 0;
	
	public RacingSystem racingSystem;
	public CarMain carMain;
	public CarControl carControl;
	
	public Transform quickracePanel;
	public Transform careerPanel;
	public Transform serverPanel;
	public Transform clientPanel;
	
	public GameObject championButton;
	
	/// <summary>
	/// Preference keys for the player's license flags. isLicenseValid and revokeLicense write them;
	/// RefreshLicence then lets LicenseIconCheck components redraw.
	/// </summary>
	public static string LicenseValidKey = "LicenseValid";
	public static string LicenseInvalidKey = "LicenseInvalid";
	public string blackPointsKey = "BlackPoints";
	
	/// <summary>
	/// Reaching this many black points makes updateMoney revoke the license.
	/// </summary>
	public int maxBlackPoints = 24;
	/// <summary>
	/// Used only as the divisor maxBlackPoints/finePerBlackPoint, and that quotient is itself a
	/// divisor. With 24 and 5 the integer result is 4, so every 4 fines add one black point. This
	/// value must stay at or below maxBlackPoints, because a larger value makes the quotient 0.
	/// </summary>
	public int finePerBlackPoint = 5;
	
	private GameInfo currentGame;
	/// <summary>
	/// Lowercased mode from preferences, which Start replaces with "multiplayer" whenever the
	/// network is running as client or server.
	/// </summary>
	private string selectedGameMode = "quickrace";
	/// <summary>
	/// Set by ShowRaceResult. Once it is true, updateMoney still shows multiplied prizes but no
	/// longer adds the extra money to the saved balance.
	/// </summary>
	private bool cameBackFromChampionship = false;
	/// <summary>
	/// True only after Start has credited a base prize for a top-three finish. It gates the
	/// multiplier bonus in updateMoney, so practice runs, lower places and repeat career wins get
	/// no bonus.
	/// </summary>
	private bool basePayoutMade = false;
	
	/// <summary>
	/// Forwards "PostScore" to the scene object named FacebookUIManager. Nothing happens if that
	/// object is missing or has no receiver.
	/// </summary>
	public void OnFacebookButton() {
		GameObject facebookManager =  GameObject.Find("FacebookUIManager");
		if (facebookManager != null) {
			facebookManager.SendMessage("PostScore", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Shows the child "fbtwButton" only on Android and iPhone players and hides it on every other
	/// platform.
	/// </summary>
	void Awake(){
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log ("RaceResults awake");
		}
		GameObject go = transform.FindChild("fbtwButton").gameObject;
		if((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)) {
			if(go != null) {
				go.SetActive(true);
			}
		} else {
			if(go != null) {
				go.SetActive(false);
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		// Commentary is told to stop before the results are shown.
		GameObject commentaryManager = GameObject.Find("CommentaryManager");
		if (commentaryManager) {
			commentaryManager.SendMessage("Stop", SendMessageOptions.DontRequireReceiver);
		}
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log ("RaceResults onStart");
		}
		// Every leaderboard cell starts hidden and is switched on again by updateRow only for cars
		// that finished.
		foreach(UILabelDynamic label in labelLeaderboardPos) {
			label.gameObject.SetActive(false);
		}
		foreach(UILabelDynamic label in labelLeaderboardDriver) {
			label.gameObject.SetActive(false);
		}
		foreach(UILabelDynamic label in labelLeaderboardStars) {
			label.gameObject.SetActive(false);
		}
		foreach(UILabelDynamic label in labelLeaderboardMoney) {
			label.gameObject.SetActive(false);
		}
		// Images are shrunk to near-zero scale as well as deactivated. They come back later
		// through Reset and Play messages once their row or license result is shown.
		foreach(UITextureDynamic image in licenseImages) {
			image.gameObject.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
			image.gameObject.SetActive(false);
		}
		foreach(GameObject image in multiImages) {
			image.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
			image.SetActive(false);
		}
		if(labelBlackPoints) {
			labelBlackPoints.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		if(labelBlackPointsText) {
			labelBlackPointsText.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		if(textureBlackPoints) {
			textureBlackPoints.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		if(nolicenseImage) {
			nolicenseImage.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		
		if(labelBlackPoints) {
			labelBlackPoints.gameObject.SetActive(false);
		}
		if(textureBlackPoints) {
			textureBlackPoints.gameObject.SetActive(false);
		}
		if(labelBlackPointsText) {
			labelBlackPointsText.gameObject.SetActive(false);
		}
		if(nolicenseImage) {
			nolicenseImage.gameObject.SetActive(false);
		}
		
		// In-race HUD and dialogs are hidden by name. GameObject.Find only returns active objects,
		// so any already hidden are skipped.
		GameObject gui = GameObject.Find("GUI");
		if(gui != null) {
			gui.SetActive(false);
		}
		
		
		GameObject NavigatorGUI = GameObject.Find("NavigatorGUI");
		if(NavigatorGUI != null) {
			NavigatorGUI.SetActive(false);
		}
		
		
		GameObject miniMap = GameObject.Find("miniMap");
		if(miniMap != null) {
			miniMap.SetActive(false);
		}
		
		GameObject dlg = GameObject.Find("SubmitDlg");
		if(dlg != null) {
			dlg.SetActive(false);
		}
		dlg = GameObject.Find("LogoutConfirm");
		if(dlg != null) {
			dlg.SetActive(false);
		}
		dlg = GameObject.Find("MessageDlg");
		if(dlg != null) {
			dlg.SetActive(false);
		}
		
		string raceStatus 	= PlayerPrefsWrapper.GetString("RaceStatus");
		// The mode defaults to "quickrace" and is lowercased. A running network session overrides
		// it, whatever was stored.
		selectedGameMode 	= PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace").ToLower();
		if(Network.isClient || Network.isServer) {
			selectedGameMode = "multiplayer";
		}
		string selectedGameType = PlayerPrefsWrapper.GetString("selected_gameType", "lap").ToLower();
		int finalRaceScore 	= PlayerPrefsWrapper.GetInt("FinalRaceScore");
		
		
			
		// Scene references not set in the inspector are looked up. carControl comes from CarMain's
		// selected car and stays null if CarMain is absent.
		if(racingSystem == null) {
			racingSystem = (RacingSystem)FindObjectOfType(typeof(RacingSystem));
		}
		if(carMain == null) {
			carMain = (CarMain)FindObjectOfType(typeof(CarMain));
		}
		if(carControl == null && carMain != null) {
			carControl = carMain.getSelectedCar();
		}
		
		// Multiplayer rewards are read from NetworkLobby rather than local preferences. Both xp
		// and earnedXP come from the same "quickXP" key.
		if(selectedGameMode.ToLower() == "multiplayer") {
			careerPanel.gameObject.SetActive(false);
			quickracePanel.gameObject.SetActive(false);
			if(Network.isClient) {
				clientPanel.gameObject.SetActive(true);
				serverPanel.gameObject.SetActive(false);
			} else if(Network.isServer) {
				clientPanel.gameObject.SetActive(false);
				serverPanel.gameObject.SetActive(true);
			} else {
				Debug.LogError("selectedGameMode is multiplayer and game is not server or client");
			}
			
			// A fresh GameInfo holds this race's rewards, so later payout and leaderboard code can
			// treat every mode the same way.
			currentGame = new GameInfo();
			currentGame.gameID = selectedGameMode;
			currentGame.gameType = selectedGameType;
			currentGame.xp = NetworkLobby.GetInt("quickXP", 0);
			currentGame.money = NetworkLobby.GetInt("quickMoney", 0);
			currentGame.earnedXP = NetworkLobby.GetInt("quickXP", 0);
			currentGame.earnedStar = NetworkLobby.GetInt("quickStar", 0);
			
			textureXP.gameObject.SetActive(false);
			championButton.SetActive(false);
		} else if(selectedGameMode.ToLower() == "quickrace") {
			careerPanel.gameObject.SetActive(false);
			serverPanel.gameObject.SetActive(false);
			clientPanel.gameObject.SetActive(false);
			quickracePanel.gameObject.SetActive(true);
			
			currentGame = new GameInfo();
			currentGame.gameID = selectedGameMode;
			currentGame.gameType = selectedGameType;
			currentGame.xp = PlayerPrefsWrapper.GetInt("quickXP", 0);
			currentGame.money = PlayerPrefsWrapper.GetInt("quickMoney", 0);
			currentGame.earnedXP = PlayerPrefsWrapper.GetInt("quickXP", 0);
			currentGame.earnedStar = PlayerPrefsWrapper.GetInt("quickStar", 0);
			
			// Practice zeroes all rewards, so the leaderboard money and star columns show 0 for
			// every row.
			if(currentGame.gameType.ToLower() == "practice") {
				currentGame.xp = 0;
				currentGame.money = 0;
				currentGame.earnedXP = 0;
				currentGame.earnedStar = 0;
			}
			
			textureXP.gameObject.SetActive(false);
			championButton.SetActive(false);
		} else if(selectedGameMode.ToLower() == "career") {
			serverPanel.gameObject.SetActive(false);
			clientPanel.gameObject.SetActive(false);
			quickracePanel.gameObject.SetActive(false);
			careerPanel.gameObject.SetActive(true);
			
			// Career rewards come from the "eventsList" resource, matched to the stored EventID
			// without regard to case. If no entry matches, currentGame stays null and the payout
			// block below is skipped.
			GameInfoData dataList = (GameInfoData)Resources.Load("eventsList", typeof(GameInfoData));
			GameInfo[] gameInfos = dataList.gameList;
			string selectedGameID = PlayerPrefsWrapper.GetString("EventID", "Event 0");
			foreach(GameInfo gameInfo in gameInfos) {
				if(gameInfo.gameID.ToLower() == selectedGameID.ToLower()) {
					currentGame = gameInfo;
					break;
				}
			}
			textureXP.gameObject.SetActive(true);
		}
		
		// Rewards, streaks and statistics are only processed when the racing system reports the
		// race as finished. Initialize still runs either way.
		if(racingSystem != null && racingSystem.raceFinished) {
			// RacePosition is zero-based, so "0" means first. This raw value is shown first, and
			// updateRow later replaces it with order+1 for the player car.
			string nowRacePosition = PlayerPrefsWrapper.GetString("RacePosition");
			labelPosition.TextKey = nowRacePosition;
			// A top-three finish plays the win sound, clears LostCount and increases WinCount. Any
			// other position clears WinCount, increases LostCount and stores the event's lostScene
			// under three keys.
			if(nowRacePosition == "0") {
				labelPositionTextA.TextKey = "st";
				this.audio.Play();
				PlayerPrefsWrapper.SetInt("LostCount", 0);
				int winCount = PlayerPrefsWrapper.GetInt("WinCount", 0);
				winCount = winCount + 1;
				PlayerPrefsWrapper.SetInt("WinCount", winCount);
			} else if(nowRacePosition == "1") {
				labelPositionTextA.TextKey = "nd";
				this.audio.Play();
				PlayerPrefsWrapper.SetInt("LostCount", 0);
				int winCount = PlayerPrefsWrapper.GetInt("WinCount", 0);
				winCount = winCount + 1;
				PlayerPrefsWrapper.SetInt("WinCount", winCount);
			} else if(nowRacePosition == "2") {
				labelPositionTextA.TextKey = "rd";
				this.audio.Play();
				PlayerPrefsWrapper.SetInt("LostCount", 0);
				int winCount = PlayerPrefsWrapper.GetInt("WinCount", 0);
				winCount = winCount + 1;
				PlayerPrefsWrapper.SetInt("WinCount", winCount);
			} else {
				labelPositionTextA.TextKey = "th";
				if(currentGame != null) {
					PlayerPrefsWrapper.SetString("DialogID", currentGame.lostScene);
					PlayerPrefsWrapper.SetString("PostScene", currentGame.lostScene);
					PlayerPrefsWrapper.SetString("LostScene", currentGame.lostScene);
				}
				PlayerPrefsWrapper.SetInt("WinCount", 0);
				int lostCount = PlayerPrefsWrapper.GetInt("LostCount", 0);
				lostCount = lostCount + 1;
				PlayerPrefsWrapper.SetInt("LostCount", lostCount);
			}
			
			// Streak achievements run after the counters are updated. Any positive value returned
			// by AchievementCompleted is added to TotalXP.
			int loserPrefsCheckVal = PlayerPrefsWrapper.GetInt("LostCount", 0);
			if(loserPrefsCheckVal >= 5) {
				int loserAchievement = AchievementsManager.Instance.AchievementCompleted("A15");
				if(loserAchievement > 0) {
					int tempXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
					int newXP = loserAchievement + tempXP;
					PlayerPrefsWrapper.SetInt("TotalXP", newXP);
				 }
			}
			
			// A streak of 5 or more wins also meets the 3-win check below, so A16, A53 and A52 are
			// all attempted on the same race.
			int winnerPrefsCheckVal = PlayerPrefsWrapper.GetInt("WinCount", 0);
			if(winnerPrefsCheckVal >= 5) {
				int winnerAchievement = AchievementsManager.Instance.AchievementCompleted("A16");
				if(winnerAchievement > 0) {
					int tempXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
					int newXP = winnerAchievement + tempXP;
					PlayerPrefsWrapper.SetInt("TotalXP", newXP);
				 }
				winnerAchievement = AchievementsManager.Instance.AchievementCompleted("A53");
				if(winnerAchievement > 0) {
					int tempXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
					int newXP = winnerAchievement + tempXP;
					PlayerPrefsWrapper.SetInt("TotalXP", newXP);
				 }
			}
			
			if(winnerPrefsCheckVal >= 3) {
				int brilliantWinnerAchievement = AchievementsManager.Instance.AchievementCompleted("A52");
				if(brilliantWinnerAchievement > 0) {
					int tempXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
					int newXP = brilliantWinnerAchievement + tempXP;
					PlayerPrefsWrapper.SetInt("TotalXP", newXP);
				 }
			}
			
			// RacePosition must be a numeric string here, because int.Parse throws on an empty or
			// non-numeric value.
			int carPos = int.Parse(nowRacePosition);
			// First place gives 3, second gives 2 and third gives 1. The value is only used for
			// career ratings below.
			int star = 3 - carPos;
			int totalMoney = 0;
			int totalStar = 0;
			XPInfoData xpInfoDataList = (XPInfoData)Resources.Load("xpInfoList", typeof(XPInfoData));
			XPInfo[] xpInfoList = xpInfoDataList.xpInfoList;
			// The XP divisor grows with position. With earnedXP of 1000, first place gains 1000,
			// second gains 800 (1000/1.25) and third gains 500. Positions past sixth keep 1.0.
			float xpModifier = 1.0f;
			if(carPos == 0) { //1st Place
				xpModifier = 1.0f;
			} else if(carPos == 1) { //2nd Place
				xpModifier = 1.25f;
			} else if(carPos == 2) { //3rd Place
				xpModifier = 2.0f;
			} else if(carPos == 3) { //4th Place
				xpModifier = 4.0f;
			} else if(carPos == 4) { //5th Place
				xpModifier = 10.0f;
			} else if(carPos == 5) { //6th Place
				xpModifier = 20.0f;
			}
			
			if(currentGame != null) {
				if(selectedGameMode.ToLower() == "career") {
					// Career pays out only on the first top-three finish of an event, while its
					// "_Status" is still 0. Later wins update statistics but credit nothing and
					// leave basePayoutMade false.
					if(carPos >= 0 && carPos <= 2) { //if any of first 3
						int status = PlayerPrefsWrapper.GetInt(currentGame.gameID + "_Status");
						if(status == 0) {
							PlayerPrefsWrapper.SetInt(currentGame.gameID + "_Status", 1); //Completed
							int prevStar = PlayerPrefsWrapper.GetInt(currentGame.gameID + "_Rating", 0);
							// Brave_Points grow only when the rating improves. With earnedStar 9
							// and second place (star 2), this adds (9/3)*2 = 6.
							if(star > prevStar) {
								PlayerPrefsWrapper.SetInt(currentGame.gameID + "_Rating", star);
								//add pts
								int braveScore = PlayerPrefsWrapper.GetInt("Brave_Points");
								int newBraveScore = (currentGame.earnedStar / 3) * star;
								PlayerPrefsWrapper.SetInt("Brave_Points", newBraveScore + braveScore);
							}
							int tempStar = PlayerPrefsWrapper.GetInt("Star", 0);
							// Stars lose a third of earnedStar per place, using integer division.
							// With earnedStar 9 the places get 9, 6 and 3; with 10 they get 10, 7
							// and 4.
							int actualStar = currentGame.earnedStar - (carPos * (currentGame.earnedStar/3));
							totalStar = tempStar + actualStar;
							PlayerPrefsWrapper.SetInt("Star", totalStar);
							
							int tempMoney = PlayerPrefsWrapper.GetInt("Money", 0);
							// The prize is divided by the one-based place. A 900 prize pays 900,
							// 450 and 300 for the top three.
							totalMoney = tempMoney + (currentGame.money/(carPos+1));
							PlayerPrefsWrapper.SetInt("Money", totalMoney);
							basePayoutMade = true;
							
							int tempXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
							int newXP	= ((int)(currentGame.earnedXP/xpModifier)) + tempXP;
							PlayerPrefsWrapper.SetInt("TotalXP", newXP);
							
							int tempLevel = 0;
							// xpInfoList is walked in order and the loop stops at the first
							// threshold above newXP, so it has to be sorted by ascending xp. With
							// thresholds 0, 100 and 250 and newXP 180, the level of the 100 entry
							// is kept. Below the first threshold the level is 0.
							foreach(XPInfo xpInfo in xpInfoList) {
								if(newXP >= xpInfo.xp) {
									tempLevel = xpInfo.level;
								} else {
									break;
								}
							}
							PlayerPrefsWrapper.SetInt("XP", tempLevel);
							
						}
						// Each statistic reads its current count from the preference with the same
						// key and passes on that count plus one. S8 counts career top-three
						// finishes, repeats included, and S9 counts all other career finishes.
						int s8 = PlayerPrefsWrapper.GetInt("S8", 0);
						StatisticsManager.Instance.UpdateStatistic("S8", s8 + 1);
					} else {
						int s9 = PlayerPrefsWrapper.GetInt("S9", 0);
						StatisticsManager.Instance.UpdateStatistic("S9", s9 + 1);
					}
					PlayerPrefsWrapper.Save();
				} else if(selectedGameMode.ToLower() == "multiplayer" || selectedGameMode.ToLower() == "quickrace") {
					if(carPos >= 0 && carPos <= 2 && currentGame.gameType.ToLower() != "practice") {
						int tempStar = PlayerPrefsWrapper.GetInt("Star", 0);
						int actualStar = currentGame.earnedStar - (carPos * (currentGame.earnedStar/3));
						totalStar = tempStar + actualStar;
						PlayerPrefsWrapper.SetInt("Star", totalStar);
						
						int tempMoney = PlayerPrefsWrapper.GetInt("Money", 0);
						totalMoney = tempMoney + (currentGame.money/(carPos+1));
						PlayerPrefsWrapper.SetInt("Money", totalMoney);
						basePayoutMade = true;
						
						int tempXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
						int newXP	= ((int)(currentGame.earnedXP/xpModifier)) + tempXP;
						PlayerPrefsWrapper.SetInt("TotalXP", newXP);
						
						int tempLevel = 0;
						foreach(XPInfo xpInfo in xpInfoList) {
							if(newXP >= xpInfo.xp) {
								tempLevel = xpInfo.level;
							} else {
								break;
							}
						}
						PlayerPrefsWrapper.SetInt("XP", tempLevel);
						
						PlayerPrefsWrapper.Save();
					}
				}
				// Copied here, before UpdateLeaderboardFor runs below, so updateRow shows this
				// race's prize.
				currentGameMoney = currentGame.money;
			}
			
			int wrongWayCount = PlayerPrefsWrapper.GetInt("wrongwayCount");
			int crashCount = PlayerPrefsWrapper.GetInt("crashFinesCount");
			int outOfTrackCount = PlayerPrefsWrapper.GetInt("outOfTrackCount");
			
			if(labelFineWrongWay) {
				labelFineWrongWay.TextKey = wrongWayCount.ToString();
			}
			if(labelFineCrash) {
				labelFineCrash.TextKey = crashCount.ToString();
			}
			if(labelFineOutOfTrack) {
				labelFineOutOfTrack.TextKey = outOfTrackCount.ToString();
			}
			// The three fine counters are added together into the S6 running total.
			int totalFines = wrongWayCount + crashCount + outOfTrackCount;
			int tempTotalFineCoutnt = PlayerPrefsWrapper.GetInt("S6");
			StatisticsManager.Instance.UpdateStatistic("S6", tempTotalFineCoutnt + totalFines);
			
			// carControl must be set by this point, because its gameObject is passed straight in.
			UpdateLeaderboardFor(carControl.gameObject);
			
			string gameType = PlayerPrefsWrapper.GetString("selected_gameType", "lap");
			string track = PlayerPrefsWrapper.GetString("selected_track", "Desert");
			string playerName = PlayerPrefsWrapper.GetString("playerName", "Player");
			string difficulty = PlayerPrefsWrapper.GetString("difficulty", "easy");
			string raceID = Application.loadedLevelName+"_"+gameType+"_"+difficulty;
			// For any top-three finish, S11 grows by the full currentGame.money rather than the
			// place-divided amount, and S1 counts the finish.
			if(carPos >= 0 && carPos <= 2) {
					int brilliantWinnerTotalCount = AchievementsManager.Instance.AchievementCompleted("A1");
					if(brilliantWinnerTotalCount > 0) {
						int tempXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
						int newXP = brilliantWinnerTotalCount + tempXP;
						PlayerPrefsWrapper.SetInt("TotalXP", newXP);
					}
					int tempMoney = PlayerPrefsWrapper.GetInt("S11", 0);
					StatisticsManager.Instance.UpdateStatistic("S11", tempMoney + currentGame.money);
					int tempFTP = PlayerPrefsWrapper.GetInt("S1", 0);
					StatisticsManager.Instance.UpdateStatistic("S1", tempFTP + 1);
			}
			// HighScore keeps the largest TotalXP ever seen. S19 and the profile score receive the
			// current TotalXP after all the achievement bonuses above.
			int totalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
			int highScore = PlayerPrefsWrapper.GetInt("HighScore", 0);
			if(totalXP > highScore) {
				PlayerPrefsWrapper.SetInt("HighScore", totalXP);
			}
			
			StatisticsManager.Instance.UpdateStatistic("S19", totalXP);
			
			PRMGR.Instance.PushProfileScore(PlayerPrefsWrapper.GetCurrentProfileIndex(), string.Empty, totalXP);
			
			StatisticsManager.Instance.UpdateStatistic("S4", AchievementsManager.Instance.AchievementCompletedCount());
			
			// One final save covers the statistics and achievement XP written since the last save.
			PlayerPrefsWrapper.Save();
			
		}
		
		StartCoroutine("Initialize");
	}
	
	/// <summary>
	/// Waits one second before raising the dialog event, then schedules the sync two seconds later,
	/// so the sync starts about three seconds after Start.
	/// </summary>
	IEnumerator Initialize() {
		yield return new WaitForSeconds(1.0f);
		
		if(thisFsm) {
			thisFsm.Fsm.Event ("Show Dialog");
		}
		
		Invoke("DoProfileSyncOnFinished", 2.0f);
	}
	
	/// <summary>
	/// Both sync callback lists are cleared before DoProfileSync, so commands queued earlier are
	/// not run when this sync succeeds or fails.
	/// </summary>
	void DoProfileSyncOnFinished() {
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log ("RaceResults prepare sync");
		}
		EventTriggerAppEngine.PushInfo();
		ProfileManager profileManager =  FindObjectOfType(typeof(ProfileManager)) as ProfileManager;
		// The sync targets the profile currently selected in preferences.
		profileManager.ProfileViewIndex	 = PlayerPrefsWrapper.GetCurrentProfileIndex();
		profileManager.OnSyncSucceedCommand.Clear();
		profileManager.OnSyncFaildCommand.Clear();
		profileManager.DoProfileSync();
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log ("RaceResults finish start");
		}
	}
	
	public void StopFlyByCall() {
	}

	

	/// <summary>
	/// Rebuilds the leaderboard after returning from the championship view. The flag set first
	/// keeps updateMoney from crediting the multiplier bonus a second time.
	/// </summary>
	public void ShowRaceResult() {
		cameBackFromChampionship = true;
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log ("Showing Race Result... ");
		}
		
		// This is the same hide-and-shrink reset that Start performs, so rows and license icons
		// animate in again from scratch.
		foreach(UILabelDynamic label in labelLeaderboardPos) {
			label.gameObject.SetActive(false);
		}
		foreach(UILabelDynamic label in labelLeaderboardDriver) {
			label.gameObject.SetActive(false);
		}
		foreach(UILabelDynamic label in labelLeaderboardStars) {
			label.gameObject.SetActive(false);
		}
		foreach(UILabelDynamic label in labelLeaderboardMoney) {
			label.gameObject.SetActive(false);
		}
		foreach(UITextureDynamic image in licenseImages) {
			image.gameObject.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
			image.gameObject.SetActive(false);
		}
		foreach(GameObject image in multiImages) {
			image.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
			image.SetActive(false);
		}
		if(labelBlackPoints) {
			labelBlackPoints.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		if(labelBlackPointsText) {
			labelBlackPointsText.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		if(textureBlackPoints) {
			textureBlackPoints.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		if(nolicenseImage) {
			nolicenseImage.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		
		if(labelBlackPoints) {
			labelBlackPoints.gameObject.SetActive(false);
		}
		if(textureBlackPoints) {
			textureBlackPoints.gameObject.SetActive(false);
		}
		if(labelBlackPointsText) {
			labelBlackPointsText.gameObject.SetActive(false);
		}
		if(nolicenseImage) {
			nolicenseImage.gameObject.SetActive(false);
		}
		
		UpdateLeaderboardFor(carControl.gameObject);
	}
	
	/// <summary>
	/// Draws rows only once newCar's order is less than the number of finished cars. For example,
	/// order 2 with three finished cars draws the board, but with two finished cars it draws
	/// nothing.
	/// </summary>
	public void UpdateLeaderboardFor(GameObject newCar) {
		if(racingSystem == null) {
			racingSystem = (RacingSystem)FindObjectOfType(typeof(RacingSystem));
		}
		if(carMain == null) {
			carMain = (CarMain)FindObjectOfType(typeof(CarMain));
		}
		if(carControl == null) {
			carControl = carMain.getSelectedCar();
		}
		
		
		if(racingSystem != null) {
			if(Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log ("Racing system found.");
			}
			// newCar must carry a CheckPointChecker, because its order is read before any other
			// check.
			CheckPointChecker checker 	= newCar.GetComponent<CheckPointChecker>();
			int carOrder 				= checker.order;
			if(carOrder < racingSystem.finishedCars.Count && newCar != null) {
				// Every finished entry with an object gets a row. In single-player, the player's
				// license check is delayed through a coroutine, while each opponent is checked at
				// once and paid if its license is valid. Multiplayer skips the license and money
				// stage entirely.
				for(int i = 0; i < racingSystem.finishedCars.Count; i++) {
					if(racingSystem.finishedCars[i] != null && racingSystem.finishedCars[i].obj != null) {
						updateRow(racingSystem.finishedCars[i].obj);
						if(NetworkLobby.IsMultiplayer() == false) {
							if(racingSystem.finishedCars[i].obj == carControl.gameObject) {
								StartCoroutine(checkLicenseForPlayer(racingSystem.finishedCars[i].obj));
							} else {
								if(isLicenseValid(racingSystem.finishedCars[i].obj)) {
									CheckPointChecker opponentChecker = racingSystem.finishedCars[i].obj.GetComponent<CheckPointChecker>();
									updateMoney(racingSystem.finishedCars[i].obj, opponentChecker.totalFines);
								}
							}
							
						}
					}
				}
			}
		}
		
		
		
	}
	
	
	/// <summary>
	/// Fills the row at index CheckPointChecker.order for one car. The player's car is highlighted
	/// in orange and all others are white.
	/// </summary>
	void updateRow(GameObject carObject) {
		CheckPointChecker checker 	= carObject.GetComponent<CheckPointChecker>();
		int carOrder 				= checker.order;
		// The large position label is corrected to the one-based order for the player car.
		if(carObject == racingSystem.carObject) {
			labelPosition.TextKey = (carOrder+1).ToString();
		}
		
		Color col = new Color(1, 1, 1, 1);		
		if(carObject == carControl.gameObject) {
			col = new Color(0.9375f, 0.64453125f, 0.1015625f, 1f);
		}
		
		// The star count is clamped to 0 from fourth place on. tempStars scales it by a third of
		// earnedStar, so earnedStar 9 gives 9, 6 and 3. With earnedStar 10 first place shows 9
		// here, while Start credits 10.
		int star = 3 - carOrder;
		if(star <= 0) {
			star = 0;
		}
		int tempStars = star * (currentGame.earnedStar/3);
		
		if(NetworkLobby.IsMultiplayer() == false) {
			string selectedGameModeLower = PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace").ToLower();
			// In single-player career, each opponent's best rating and accumulated points are
			// saved under its driver name and the event, and are only raised when this race beats
			// the stored rating.
			if(selectedGameModeLower == "career" && carObject != carControl.gameObject) {
				int tempStarCareer = PlayerPrefsWrapper.GetInt(checker.playerName+"_"+currentGame.gameID+"_Rating", 0);
				if(star > tempStarCareer) {
					
					PlayerPrefsWrapper.SetInt(checker.playerName+"_"+currentGame.gameID+"_Rating", star);
					int tempCareerPoints = PlayerPrefsWrapper.GetInt(checker.playerName+"_Points", 0);
					PlayerPrefsWrapper.SetInt(checker.playerName+"_Points", (tempStars + tempCareerPoints));
					
					PlayerPrefsWrapper.Save();
				}
			}
		}
		
		int position = carOrder + 1;
		// Shown only for places 1 to 3. A 900 prize shows 900, 450 and 300. updateMoney may later
		// replace this with the multiplied amount.
		int money = currentGameMoney/position;
		
		//carOrder labelLeaderboardPos
		labelLeaderboardPos[carOrder].enabled = false;
		labelLeaderboardPos[carOrder].type = UILabelDynamic.Type.None;
		labelLeaderboardPos[carOrder].TextKey = (carOrder + 1).ToString();
		labelLeaderboardPos[carOrder].color = col;
		labelLeaderboardPos[carOrder].enabled = true;
		labelLeaderboardPos[carOrder].gameObject.SetActive(true);
		
		//carOrder labelLeaderboardDriver
		labelLeaderboardDriver[carOrder].enabled = false;
		if(NetworkLobby.IsMultiplayer() == false) {
			string selectedGameModeLower = PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace").ToLower();
			
			List<UILabelDynamic.FontsAtlas> tempFonts = new List<UILabelDynamic.FontsAtlas>();
			// Career names are localization keys with English and Arabic font atlases. In quick
			// races only the player's own row shows the raw stored playerName in the English font.
			// Other single-player modes show raw driver names.
			if(selectedGameModeLower == "career") {
				labelLeaderboardDriver[carOrder].type = UILabelDynamic.Type.Localization;
				
				UILabelDynamic.FontsAtlas tempFont = new UILabelDynamic.FontsAtlas();
				tempFont.language = LanguageCode.EN;
				tempFont.font = "911_porscha_regular_50";
				tempFonts.Add(tempFont);
				
				tempFont = new UILabelDynamic.FontsAtlas();
				tempFont.language = LanguageCode.AR;
				tempFont.font = "kacst_font_82";
				tempFonts.Add(tempFont);
				
				labelLeaderboardDriver[carOrder].fonts = tempFonts.ToArray();
				
				labelLeaderboardDriver[carOrder].TextKey = checker.playerName;
				
			} else if(selectedGameModeLower == "quickrace") {
				if(carObject == racingSystem.carObject) {
					labelLeaderboardDriver[carOrder].type = UILabelDynamic.Type.None;
					labelLeaderboardDriver[carOrder].language = LanguageCode.EN;
					
					UILabelDynamic.FontsAtlas tempFont = new UILabelDynamic.FontsAtlas();
					tempFont.language = LanguageCode.EN;
					tempFont.font = "911_porscha_regular_50";
					tempFonts.Add(tempFont);
					
					labelLeaderboardDriver[carOrder].fonts = tempFonts.ToArray();
					
					labelLeaderboardDriver[carOrder].TextKey = PlayerPrefsWrapper.GetString("playerName", "Player");
				} else {
					labelLeaderboardDriver[carOrder].type = UILabelDynamic.Type.Localization;
					
					UILabelDynamic.FontsAtlas tempFont = new UILabelDynamic.FontsAtlas();
					tempFont.language = LanguageCode.EN;
					tempFont.font = "911_porscha_regular_50";
					tempFonts.Add(tempFont);
					
					tempFont = new UILabelDynamic.FontsAtlas();
					tempFont.language = LanguageCode.AR;
					tempFont.font = "kacst_font_82";
					tempFonts.Add(tempFont);
					
					labelLeaderboardDriver[carOrder].fonts = tempFonts.ToArray();
					
					labelLeaderboardDriver[carOrder].TextKey = checker.playerName;
				}

			} else {
				labelLeaderboardDriver[carOrder].type = UILabelDynamic.Type.None;
				labelLeaderboardDriver[carOrder].language = LanguageCode.EN;
				
				UILabelDynamic.FontsAtlas tempFont = new UILabelDynamic.FontsAtlas();
				tempFont.language = LanguageCode.EN;
				tempFont.font = "911_porscha_regular_50";
				tempFonts.Add(tempFont);
				
				labelLeaderboardDriver[carOrder].fonts = tempFonts.ToArray();
				
				labelLeaderboardDriver[carOrder].TextKey = checker.playerName;
			}
		} else {
			// Multiplayer shows the checker's name as plain English text, with no font or type
			// changes.
			labelLeaderboardDriver[carOrder].language = LanguageCode.EN;
			labelLeaderboardDriver[carOrder].TextKey = checker.playerName;
		}
		labelLeaderboardDriver[carOrder].color = col;
		labelLeaderboardDriver[carOrder].enabled = true;
		labelLeaderboardDriver[carOrder].gameObject.SetActive(true);
		

		
		//carOrder labelLeaderboardMoney
		labelLeaderboardMoney[carOrder].enabled = false;
		labelLeaderboardMoney[carOrder].type = UILabelDynamic.Type.None;
		
		labelLeaderboardMoney[carOrder].color = col;
			
			
		if(position >= 1 && position <= 3) {
			labelLeaderboardMoney[carOrder].TextKey = money.ToString();
		} else {
			labelLeaderboardMoney[carOrder].TextKey = (0).ToString();
		}
		labelLeaderboardMoney[carOrder].enabled = true;
		labelLeaderboardMoney[carOrder].gameObject.SetActive(true);
		
		//carOrder labelLeaderboardStars
		
		
		if(NetworkLobby.IsMultiplayer() == false) {
			string selectedGameModeLower = PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace").ToLower();
			labelLeaderboardStars[carOrder].enabled = false;
			labelLeaderboardStars[carOrder].type = UILabelDynamic.Type.None;
			labelLeaderboardStars[carOrder].color = col;
			labelLeaderboardStars[carOrder].TextKey = tempStars.ToString();
			labelLeaderboardStars[carOrder].enabled = true;
			labelLeaderboardStars[carOrder].gameObject.SetActive(true);
		} else { //multiplayer
			//stars not required for multiplayer
			labelLeaderboardStars[carOrder].gameObject.SetActive(false);
		}
		
		// Each drawn row's license icon is reactivated and sent Reset then Play, undoing the
		// near-zero scale set when the screen was reset.
		licenseImages[carOrder].gameObject.SetActive(true);
		licenseImages[carOrder].SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
		licenseImages[carOrder].SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// The 1.5-second delay lets the player's license result appear after the rows have been drawn.
	/// </summary>
	IEnumerator checkLicenseForPlayer(GameObject playerCar) {
		yield return new WaitForSeconds(1.5f);
		
		if(isLicenseValid(playerCar)) {
			CheckPointChecker checker = playerCar.GetComponent<CheckPointChecker>();
			updateMoney(playerCar, checker.totalFines);
		}
	}
	
	/// <summary>
	/// Returns true only when the car's checker has LicenseValid equal to 1. For the player car
	/// (racingSystem.carObject), it also hides the shared license icon, picks its image, shows or
	/// hides the black-point UI and replays the icon animation.
	/// </summary>
	public bool isLicenseValid(GameObject playerCar) {
		CheckPointChecker checker = playerCar.GetComponent<CheckPointChecker>();
		int LicenseValid = checker.LicenseValid;
		int LicenseInvalid = checker.LicenseInvalid;
		
		bool validate = false;
		
		if(racingSystem.carObject == playerCar) {
			
			nolicenseImage.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
			nolicenseImage.gameObject.SetActive(false);
			nolicenseImage.enabled = false;
			
		}
		
		if(LicenseValid == 1) {
			validate = true;
			if(racingSystem.carObject == playerCar) {
				// A valid license clears the stored invalid flag, but only for the player car.
				PlayerPrefsWrapper.SetInt(LicenseInvalidKey, 0);
			}
			

			if(nolicenseImage) {
				nolicenseImage.File = "LicenseIcon";
			}
			
			
			
			if(racingSystem.carObject == playerCar) {
				
				if(labelBlackPoints) {
					labelBlackPoints.gameObject.SetActive(true);
				}
				if(textureBlackPoints) {
					textureBlackPoints.gameObject.SetActive(true);
				}
				if(labelBlackPointsText) {
					labelBlackPointsText.gameObject.SetActive(true);
				}
				
				if(labelBlackPoints) {
					labelBlackPoints.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
					labelBlackPoints.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
				}
				
				if(textureBlackPoints) {
					textureBlackPoints.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
					textureBlackPoints.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
				}
				
				if(labelBlackPointsText) {
					labelBlackPointsText.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
					labelBlackPointsText.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
				}
				
			}
			
		} else {
			
			// For an invalid player license the icon switches to the locked image and the
			// black-point display stays hidden.
			if(racingSystem.carObject == playerCar) {
				
				if(nolicenseImage) {
					nolicenseImage.File = "LicenseIconLocked";
				}
				if(labelBlackPoints) {
					labelBlackPoints.gameObject.SetActive(false);
				}
				if(textureBlackPoints) {
					textureBlackPoints.gameObject.SetActive(false);
				}
				if(labelBlackPointsText) {
					labelBlackPointsText.gameObject.SetActive(false);
				}
				
			}
		}
		
		
		if(racingSystem.carObject == playerCar){
			if(nolicenseImage) {
				nolicenseImage.enabled = true;
				nolicenseImage.gameObject.SetActive(true);
				nolicenseImage.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
				nolicenseImage.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
			}
		}
		return validate;
	}
	
	/// <summary>
	/// Updates black points from the race's fine count. Any fines add
	/// violations/(maxBlackPoints/finePerBlackPoint) points; with the defaults, 9 fines add 2 and 3
	/// fines add 0. A race with no fines removes one point, never going below 0.
	/// </summary>
	void updateMoney(GameObject playerCar, int violationCounts) {
		CheckPointChecker checker 	= playerCar.GetComponent<CheckPointChecker>();
		int carOrder 				= checker.order;
		int blackPoints 			= checker.blackPoints;
		
		if(violationCounts > 0) {
			int blackPointOffshoot = violationCounts/(maxBlackPoints/finePerBlackPoint);
			
			if(Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log("black points: "+blackPointOffshoot);
			}
			blackPoints = blackPoints + blackPointOffshoot;
		} else {
			if(blackPoints > 0) {
				blackPoints--;
			} else {
				blackPoints = 0;
			}
		}
		
		// Only the player car's total is saved and shown. Opponents' totals are worked out here
		// but not stored.
		if(racingSystem.carObject == playerCar) {
			PlayerPrefsWrapper.SetInt(blackPointsKey, blackPoints);
			
			if(labelBlackPoints) {
				labelBlackPoints.enabled = false;
				labelBlackPoints.TextKey = blackPoints.ToString();
				labelBlackPoints.enabled = true;
			}
		}
		
		// At or above the limit the license is revoked and no prize is shown. Otherwise the row's
		// money is multiplied and the row's multiplier image is animated.
		if(blackPoints >= maxBlackPoints) {
			revokeLicense(playerCar);
		} else {
			//set win props
			labelLeaderboardMoney[carOrder].enabled = false;
			labelLeaderboardMoney[carOrder].type = UILabelDynamic.Type.None;
			
			// This uses currentGame.money directly. Third place with 900 gives 300, shown as 600
			// with a multiplier of 2. Places below third show "0".
			int money = currentGame.money/(carOrder + 1);
			if(carOrder >= 0 && carOrder <= 2) {
				int obtainedMoney 	= money * multiplerValue;
				labelLeaderboardMoney[carOrder].TextKey = obtainedMoney.ToString();
			} else {
				labelLeaderboardMoney[carOrder].TextKey = "0";
			}
			
			labelLeaderboardMoney[carOrder].enabled = true;
			labelLeaderboardMoney[carOrder].gameObject.SetActive(true);

			
			multiImages[carOrder].SetActive(true);
			multiImages[carOrder].SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
			multiImages[carOrder].SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
			
			// The bonus is credited only to the player car, only before ShowRaceResult has run,
			// and only when Start already paid the base prize.
			if(racingSystem.carObject == playerCar && cameBackFromChampionship == false && basePayoutMade) {
				int tempWinningMoney = PlayerPrefsWrapper.GetInt("Money", 0);
				// Adds money*(multiplier-1) on top of the base prize saved in Start. A multiplier
				// of 1 adds nothing, and 0 would take the base prize back.
				int additionalMoney = (money*multiplerValue) - money;
				PlayerPrefsWrapper.SetInt("Money", (tempWinningMoney + additionalMoney));
				PlayerPrefsWrapper.Save();
			}
			
		}
		
	}
	
	/// <summary>
	/// Marks the car's checker as unlicensed and resets its black points to 0. For the player car
	/// it also saves these values and refreshes every license icon in the scene.
	/// </summary>
	public void revokeLicense(GameObject playerCar) {
		CheckPointChecker checker = playerCar.GetComponent<CheckPointChecker>();
		int LicenseInvalid 	= checker.LicenseInvalid = 1;
		int LicenseValid	= checker.LicenseValid	= 0;
		int blackPoints   	= checker.blackPoints = 0; //reset back points
		
		if(playerCar == racingSystem.carObject) {
			PlayerPrefsWrapper.SetInt(LicenseInvalidKey, LicenseInvalid);
			PlayerPrefsWrapper.SetInt(LicenseValidKey, LicenseValid);
			PlayerPrefsWrapper.SetInt(blackPointsKey, blackPoints);
			PlayerPrefsWrapper.Save();
			
			RefreshLicence();
		}
		
		// After the flags above, isLicenseValid always returns false here. That call also redraws
		// the locked icon for the player, and the lost-license events are logged for every revoked
		// car, opponents included.
		if(isLicenseValid(playerCar) == false) {
			FlurryAndroid.logEvent("Lost License");
			AppEngineUtility.logEvent ("Lost License");
		}
	}
	
	/// <summary>
	/// Calls UpdateLicenseImage on each active LicenseIconCheck in the scene, so their icons pick
	/// up the saved license flags.
	/// </summary>
	public static void RefreshLicence() {
		LicenseIconCheck[] licenceIconChecks = FindObjectsOfType(typeof(LicenseIconCheck)) as LicenseIconCheck[];
		for(int i=0;i<licenceIconChecks.Length; i++)
		{
			licenceIconChecks[i].UpdateLicenseImage();
		}
	}
}
