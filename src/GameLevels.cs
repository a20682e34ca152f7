/*
 * Inspector level data under one app key; DriveAcademySetup.Start fills each Level's index, best
 * score, number and lock state.
 */
using UnityEngine;

public class GameLevels : MonoBehaviour {
	
	public string appKey;
	
	
	[System.Serializable]
	public class Level
	{
		public string levelName;
		public string levelOpts;
		public int firstStar;
		public int secondStart;
		public int thirdStart;
		
		public string ________________;
		
		public int levelIndex;
		public int maxScore;
		public string levelNum;
		public bool locked;
	}
	
	public Level[] levels;
}
