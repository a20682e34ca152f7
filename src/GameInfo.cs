using UnityEngine;
using System.Collections.Generic;
[System.Serializable]
public class GameInfo
{
	public GameInfo()
	{
		
	}
	
	public GameInfo(GameInfo gInfo)
	{
		gameID = gInfo.gameID;
		trackIndex = gInfo.trackIndex;
		gameType =  gInfo.gameType;
		difficulty = gInfo.difficulty;
		laps = gInfo.laps;
		// The opponent list reference is shared, not copied, so edits through either GameInfo
		// affect both.
		oppList = gInfo.oppList;
		time = gInfo.time;
		preScene = gInfo.preScene;
		postScene = gInfo.postScene;
		lostScene = gInfo.lostScene;
		xp = gInfo.xp;
		money = gInfo.money;
		isCompleted = gInfo.isCompleted;
		button = gInfo.button;
		requiredPosition = gInfo.requiredPosition;
		earnedXP = gInfo.earnedXP;
		rating = gInfo.rating;
		trackImage = gInfo.trackImage;
		trackImage_d = gInfo.trackImage_d;
		isChampionship = gInfo.isChampionship;
		// startTime and eliminationTime are not copied and reset to 0 in the copy.
		earnedStar = gInfo.earnedStar;
	
	}
	
	public string gameID;				//unique id for this game
	/// <summary>
	/// -1 marks freeride.
	/// </summary>
	public int trackIndex;				//value is determinted by the track spawner, set -1 for freeride
	public string gameType;				//for example lapmode,timmetrial ,... ( will be used in the pre scene text)
	public string difficulty;			//easy, medium , hard  (increace first speed value in first game(easy) )
	public int laps;					//how many laps , if 0 freeride
	public List<Opponent> oppList;		//opponents list ie second player in circulite,first guy in eliminatio game( actually for the first game in eliminatio mod )
	/// <summary>
	/// 0 disables the timer.
	/// </summary>
	public int time;					//in second , only the first value will be used , if time is 0 timer disabled
	public int startTime;				//in second , only the first value will be used , if time is 0 timer disabled
	public int eliminationTime;			//in second , only the first value will be used , if time is 0 timer disabled
	public string preScene;				//scene to show before game play start (in Additive mode , pause the game and show the scene)
	public string postScene;			//scene to show after game play end and player won (in Additive mode , pause the game and show the scene)
	public string lostScene;			//scene to show after game play end and player lost (in Additive mode , pause the game and show the scene)
	public int xp;						//not used yet
	public int money;					//not used yet
	public bool isCompleted;			//not used yet
	public int requiredPosition = 1;	//position that player needs to have to get next game
	public GameObject button;			//the button that was clicked to play this game (not used)
	public int earnedXP = 1; 			//earned xp after winning this game
	public int earnedStar = 15; 		//earned star after winning this game
	public string trackImage = "LapModeIcon"; //image file name
	public string trackImage_d = "LapModeIcon_d"; 
	/// <summary>
	/// Hidden from the inspector; set at runtime and copied with the rest.
	/// </summary>
	[HideInInspector]
	public int rating;
	
	public bool isChampionship = false ;  //indicate if the race is championship ?
}
