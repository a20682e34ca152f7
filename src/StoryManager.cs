/*
 * Flies the main camera through a comic, one child position at a time, by feeding a PlayMaker FSM.
 * Start sorts the children numerically, binds the FSM variables and records the camera's
 * orthographic size, then after waitTime moves to the first position. GotoNextCar writes each
 * position's target, timing, audio and zoom into the FSM and fires "NextCar", or "StopFlyby" past
 * the last; Update mirrors the FSM zoom onto the camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using HutongGames.PlayMaker;

public class StoryManager : MonoBehaviour {

	public List<GameObject> comicPositions;
	
	public int comicIndex = -1;
	public float waitTime = 2.0f;
	public PlayMakerFSM cameraFlyFsm;
	public Camera mainCamera;
	public string loadSceneAfterEnd = string.Empty;
	
	public FsmGameObject position;
	public FsmGameObject lookPosition;
	
	public FsmFloat fsmWaitTime;
	public FsmFloat fsmReachTime;
	public FsmObject fsmAudioObject;
	
	public FsmFloat fsmOriginalZoom;
	public FsmFloat fsmRequireZoom;
	public FsmFloat fsmCurrentZoom;
	public FsmBool fsmZoomIn;
	public FsmFloat fsmZoomTime;
	public float lastValue;
	
	// Use this for initialization
	void Start () {
		
		mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		
		cameraFlyFsm = ActionHelpers.GetGameObjectFsm(gameObject, "FSM");
		
		
		
		
		FsmGameObject camera = cameraFlyFsm.FsmVariables.GetFsmGameObject("camera");
		camera.Value = mainCamera.gameObject;
		
		comicPositions = new List<GameObject>();
		
		foreach(Transform trChild in gameObject.transform)
		{
		    comicPositions.Add(trChild.gameObject);
		}
		
		comicPositions.Sort(delegate(GameObject go1, GameObject go2)
		{ 
			// Child names must parse as integers or int.Parse throws; sorting numerically keeps
			// "10" after "9".
			int val1 = int.Parse(go1.name);
			int val2 = int.Parse(go2.name);
			return val1.CompareTo(val2); 
		});
		
		// comicIndex becomes -1 so the first GotoNextCar lands on position 0.
		reset();
		
		
		position = cameraFlyFsm.FsmVariables.GetFsmGameObject("Position");
		lookPosition = cameraFlyFsm.FsmVariables.GetFsmGameObject("lookPosition");
		
		fsmWaitTime = cameraFlyFsm.FsmVariables.GetFsmFloat("waitTime");
		fsmReachTime = cameraFlyFsm.FsmVariables.GetFsmFloat("reachTime");
		fsmAudioObject = cameraFlyFsm.FsmVariables.GetFsmObject("audioClip");
		
		fsmOriginalZoom = cameraFlyFsm.FsmVariables.GetFsmFloat("originalZoom");
		fsmRequireZoom = cameraFlyFsm.FsmVariables.GetFsmFloat("requireZoom");
		fsmCurrentZoom = cameraFlyFsm.FsmVariables.GetFsmFloat("currentZoom");
		fsmZoomIn = cameraFlyFsm.FsmVariables.GetFsmBool("zoomIn");
		fsmZoomTime = cameraFlyFsm.FsmVariables.GetFsmFloat("zoomTime");
		
		// Both zoom values start at the camera's current size; GotoNextCar divides by
		// fsmOriginalZoom, so this must be set before Initialize runs.
		fsmCurrentZoom.Value = fsmOriginalZoom.Value = mainCamera.orthographicSize;
		
		StartCoroutine("Initialize");
		
		MusicManager musicMng = (MusicManager) FindObjectOfType(typeof(MusicManager));
		if (musicMng)
		{
			musicMng.Play(MusicManager.MusicType.StoryMusic);
		}
	}
	
	IEnumerator Initialize()
	{
		yield return new WaitForSeconds(waitTime);
		GotoNextCar();
	}
	
	public void Advance()
	{
		// Within range it moves on only for autoScroll positions; once comicIndex has passed the
		// end, the story restarts from the first position.
		if (comicIndex < comicPositions.Count)
		{
			StoryInfo storyInfo = comicPositions[comicIndex].GetComponent<StoryInfo>();
			if (storyInfo.autoScroll == true)
			{
				GotoNextCar();
			}
		}
		else
		{
			reset();
			GotoNextCar();
		}
	}
	
	public void GotoNextCar()
	{
		
		// Pre-increment: from -1 the first call shows position 0; with four positions the fifth
		// call reaches 4 and stops the flyby.
		comicIndex++;
		if (comicIndex < comicPositions.Count)
		{
			StoryInfo storyInfo = comicPositions[comicIndex].GetComponent<StoryInfo>();
			
			
			storyInfo.HideAllBubbles();
			
			position.Value = comicPositions[comicIndex];
			lookPosition.Value = comicPositions[comicIndex];
			
			fsmWaitTime.Value = storyInfo.waitTime;
			fsmReachTime.Value = storyInfo.reachTime;
			fsmAudioObject.Value = storyInfo.audioClip;
			
			// A larger requireZoom gives a smaller orthographic size, which zooms in: original 5
			// with requireZoom 2 gives 2.5, while 1 keeps 5.
			fsmRequireZoom.Value = fsmOriginalZoom.Value / storyInfo.requireZoom;
			
			fsmZoomTime.Value = storyInfo.zoomTime;
			
			cameraFlyFsm.Fsm.Event("NextCar");
			
			if (Manager.Instance != null && Manager.Instance.Release == false)
			Debug.Log("Next strip...");
		}
		else
		{
			cameraFlyFsm.Fsm.Event("StopFlyby");
			if (Manager.Instance != null && Manager.Instance.Release == false)
			Debug.Log("Stop Flyby...");
		}
	}
	
	void Update()
	{
		// While the FSM reports zoomIn, its currentZoom drives the camera each frame; otherwise
		// the camera size is left alone.
		if (fsmZoomIn.Value == true)
		{
			mainCamera.orthographicSize = fsmCurrentZoom.Value;
		}
	}
	
	public void StopFlyByCall()
	{	
		if (Manager.Instance != null && Manager.Instance.Release == false)
			Debug.Log("stop fly by");
		
		Transform obj = transform.parent.FindChild("Panel");
		
		if (obj != null)
		{
			obj.gameObject.SetActiveRecursively(false);
		}
		
		LoadLevelCommand loadLevelCommand = gameObject.GetComponent<LoadLevelCommand>();
		if (loadLevelCommand == null)
		{
			loadLevelCommand = gameObject.AddComponent<LoadLevelCommand>();
		}
		
		// currentScene is set again after Start so career_menu holds when Do runs, whatever Start
		// assigns.
		loadLevelCommand.undoOnEscape = false;
		loadLevelCommand.currentScene = "career_menu";
		loadLevelCommand.Start();
		loadLevelCommand.currentScene = "career_menu";
		
		Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
		manager.RemoveAllCommandsAfterScene("career_menu");
		
		// "Race" uses the stored selected_track, an empty value switches to menu music and
		// career_menu, and anything else is used as the scene name.
		if (loadSceneAfterEnd == "Race")
		{
			
			string track = PlayerPrefsWrapper.GetString("selected_track");
			
			loadLevelCommand.menuScene = track;
			
		}
		else if (loadSceneAfterEnd == string.Empty)
		{
			MusicManager musicMng = (MusicManager) FindObjectOfType(typeof(MusicManager));
			if (musicMng)
			{
				musicMng.Play(MusicManager.MusicType.MenuMusic);
			}
			
			loadLevelCommand.menuScene = "career_menu";
		}
		else
		{
			loadLevelCommand.menuScene = loadSceneAfterEnd;
		}
		
		loadLevelCommand.Do();
	}
	
	/// <summary>
	/// Sets comicIndex to -1 so the next GotoNextCar starts at position 0, and shrinks every
	/// position's bubbles.
	/// </summary>
	void reset()
	{
		comicIndex = -1;
		
		foreach(GameObject go in comicPositions)
		{
			StoryInfo info = go.GetComponent<StoryInfo>();
			info.HideAllBubbles();
		}
	}
	
	void OnClick()
	{
		//If still flying
		if (fsmZoomIn.Value == true)
			return;
		
		//If click during flyby, Manager will be null.
		if (Manager.Instance != null && Manager.Instance.Release == false)
			Debug.Log("clickedd...");
		
		// With a valid index the click scales up every bubble of the current position and moves on
		// only if autoScroll is off; before the first position or after the last it restarts the
		// story.
		if (comicIndex > -1 && comicIndex < comicPositions.Count)
		{
			StoryInfo storyInfo = comicPositions[comicIndex].GetComponent<StoryInfo>();
			
			storyInfo.ShowAllBubbles();
			
			if (storyInfo.autoScroll == false)
			{
					GotoNextCar();
			}
			
		}
		else
		{
			reset();
			
			GotoNextCar();
		}
	}
}
