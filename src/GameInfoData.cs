/*
 * Asset that holds an array of game setups.
 */
using UnityEngine;
public class GameInfoData : ScriptableObject 
{
	public GameInfo[] gameList;
}
