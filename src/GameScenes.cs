/*
 * Holds the serialized list of menu scenes under one appKey, each scene carrying its name, number,
 * lock flag and level set.
 */
using System;
using UnityEngine;

public class GameScenes : MonoBehaviour {

	public string appKey;	
	
	public Scene[] scenes;
	
	[Serializable]
	public class Scene {
		[SerializeField]
		public string    ________________, sceneName, sceneNum;
		public bool             locked;
		public GameLevels sceneLevels;
		/// <summary>
		/// Filled at runtime from the scene's array position when the scene page is built.
		/// </summary>
		[HideInInspector]
		public int 				sceneIndex;
	}
}
