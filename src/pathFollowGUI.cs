/*
 * Drives the HUD for a path run. It shows the timer, the current, final and best scores, toggles
 * the start marker and the restart and continue buttons, and steers the cameras and PlayMaker
 * state machines. Progress is read from player, and enableNextPath moves that player to the next
 * path. StartMarker and SpawnPoint are looked up among the children of the current path's parent
 * and replaced when unlockPath receives the next path.
 */
using UnityEngine;

using HutongGames.PlayMaker;

public class pathFollowGUI : MonoBehaviour {
	
	public playerFollowPath player;
	public LookAtTheTarget smLookAt;
	public CamSmoothLookAtFromPos camLookAt;
	
	public UILabel finalScoreLabel;
	public UILabel currentScoreLabel;
	public UILabel currentTimeLabel;
	public UILabel isInsidePathLabel;
	public GameObject continueButton;
	public GameObject restartButton;
	
	public GameObject marker;
	public GameObject restartPoint;
	
	public UISprite pathSprite;
	
	float finalScore;
	float currentScore;
	float currentTime;
	public GameObject targetFSMObject;
	public GameObject targetBoard;
	public UILabel highScoreLabel;
	
	public float highScoreLimit = 75;
	
	void Start () {
		
		continueButton.SetActiveRecursively(false);
		restartButton.SetActiveRecursively(false);
		
		// Update and resetCarToMarker use these results without null checks.
		marker = getChildInParent(player.path.transform.parent.gameObject,"StartMarker");
		restartPoint = getChildInParent(player.path.transform.parent.gameObject,"SpawnPoint");
		
		// The sprite name must equal the path object's name.
		pathSprite.spriteName = player.path.name;
		
		pathSprite.gameObject.SetActiveRecursively(true);
		highScoreLabel.gameObject.SetActiveRecursively(true);
		isInsidePathLabel.gameObject.SetActiveRecursively(true);
		currentTimeLabel.gameObject.SetActiveRecursively(true);
		currentScoreLabel.gameObject.SetActiveRecursively(true);
		finalScoreLabel.gameObject.SetActiveRecursively(true);
	}
	
	void Update () {
		if(player == null)
		{
			return;
		}
		if(player.startPathTime > 0)
		{
			currentTimeLabel.text = "Current time: " + Mathf.Round(player.duration);
		}
		
		// A started run outside the path clears the running labels and prompts a return; testing
		// marker.active limits the activation to once per exit.
		if(player.startPathTime > 0 && !player.isInsidePath)
		{
			if(currentScoreLabel != null)
				currentScoreLabel.text = string.Empty;
			
			if(currentTimeLabel != null)
				currentTimeLabel.text = string.Empty;
			
			if(isInsidePathLabel != null)
			{
				isInsidePathLabel.text = "GET BACK TO START";
				if(!marker.active)
				{
					marker.SetActiveRecursively(true);
					restartButton.SetActiveRecursively(true);
				}
			}
		}
		else if(isInsidePathLabel != null)
		{
			isInsidePathLabel.text = string.Empty;
			if(player.isInsidePath && marker.active)
			{
				marker.SetActiveRecursively(false);
				restartButton.SetActiveRecursively(false);
			}
			
		}
	}
	
	public void showFinalScore(Vector2 score, GameObject completedPath)
	{
		// Zeroed first so this script's Update treats the run as over.
		player.startPathTime = 0f;
		currentScoreLabel.text = string.Empty;
		currentTimeLabel.text = string.Empty;
		
		if(Manager.Instance != null
		&& !Manager.Instance.Release)
		{
			Debug.Log("path name: "+completedPath.name);
		}
		
		// Accuracy is scaled by run speed against the path's reference duration; for example,
		// pathDuration 20, duration 25 and score.x 80 give round(0.8 * 80) = 64.
		float scoreToFloat = Mathf.Round(player.pathDuration/ player.duration * score.x);
		
		if(finalScoreLabel != null)
		{
			if(player.startPathTime > 0 && !player.isInsidePath)
			{
				finalScoreLabel.text = string.Empty;
			}
			else
			{
				finalScoreLabel.text = "Final Score: "+scoreToFloat;
			}
			
			ScoreManager sm = (ScoreManager) FindObjectOfType(typeof(ScoreManager));
			if(sm)
			{
				sm.PushLevel(new ScoreManager.Level(completedPath.name, string.Empty, scoreToFloat, 0));
			}
			
			// The best score is kept per scene and path under "<scene>_<path>_Score" and is
			// replaced only by a higher value.
			string curScore = Application.loadedLevelName + "_" + completedPath.name + "_Score";
			float prevScore = PlayerPrefsWrapper.GetFloat(curScore,0f); 
			
			if(Manager.Instance != null
			&& !Manager.Instance.Release)
			{
				Debug.Log("prev score: "+ prevScore);
			}
			
			if(prevScore < scoreToFloat)
				PlayerPrefsWrapper.SetFloat(curScore,scoreToFloat);
			
		}
		
		setCamToPath(scoreToFloat);
		
		// The explosion threshold of 50 is separate from highScoreLimit, which setCamToPath uses.
		if(scoreToFloat >= 50)
		{
			PlayMakerFSM fsm = ActionHelpers.GetGameObjectFsm(targetBoard, "Explosion");
			fsm.Fsm.Event("Animation Start");
		}
	}
	
	public void showCurrentScore(Vector2 score)
	{
		float scoreToFloat = Mathf.Round(player.pathDuration/ player.duration * score.x);
		
		if(currentScoreLabel != null)
		{
			currentScoreLabel.text = "Current Score: "+scoreToFloat;
		}
	}
	
	public void unlockPath(GameObject nextPath )
	{	
		// Same scene_path key pattern, with a _Status suffix.
		var pathtoUnlock = Application.loadedLevelName + "_" + nextPath.name + "_Status";
		if(Manager.Instance != null
		&& !Manager.Instance.Release)
		{
			Debug.Log("pathtoUnlock: "+pathtoUnlock);
		}
		
		PlayerProgress.UnlockLevel(pathtoUnlock);
		
		continueButton.SetActiveRecursively(true);
		
		// The marker and spawn point move to the next path's group, so the restart button and
		// resetCarToMarker use that group.
		marker = getChildInParent(nextPath.transform.parent.gameObject,"StartMarker");
		restartPoint = getChildInParent(nextPath.transform.parent.gameObject,"SpawnPoint");
		
		if(marker != null)
			marker.SetActiveRecursively(true);
		
	}
	
	public void enableNextPath()
	{
		player.switchToNextPath();
		continueButton.SetActiveRecursively(false);
		player.startPathTime = 0;
		
		pathSprite.spriteName = player.path.name;
		
		pathSprite.gameObject.SetActiveRecursively(true);
		
		var curScore = Application.loadedLevelName + "_" + player.path.name + "_Score";
		
		ScoreManager sm = (ScoreManager) FindObjectOfType(typeof(ScoreManager));
		if(sm)
		{
			sm.NewLevel(curScore);
		}
		
		// Read under the same key that showFinalScore writes.
		float score = PlayerPrefsWrapper.GetFloat(curScore,0f);
		
		highScoreLabel.text = "Highest Score: " + score;
		
		currentScoreLabel.text = string.Empty;
		currentTimeLabel.text = string.Empty;
		finalScoreLabel.text = string.Empty;
		
		resetCarToMarker();
		
		PlayMakerFSM fsm = ActionHelpers.GetGameObjectFsm(targetBoard, "Explosion");
		fsm.Fsm.Event("Reset");
		
		PlayMakerFSM f = ActionHelpers.GetGameObjectFsm(targetFSMObject, "CameraFlyBy");
		
		if(f == null)
			return;
		
		if(Manager.Instance != null
		&& !Manager.Instance.Release)
		{
			Debug.Log("sending event fly");
		}
		
		smLookAt.target = player.path.transform.parent;
		
		f.Fsm.Event("StartFlyBy");
	}
	
	public void setCamToPlayer(GameObject playerCar)
	{
		smLookAt.target = playerCar.transform;
	}
	
	public void setCamToPath(float scoreX)
	{
		
		camLookAt.pos = player.playerTransform;
		
		// Scores above highScoreLimit, 75 by default, aim the camera at the target board; lower
		// ones aim it at the path group.
		if(scoreX > highScoreLimit)
		{
			camLookAt.target = targetBoard.transform;	
		}
		else{
			camLookAt.target = player.path.transform.parent.transform;
		}
		
		GameObject.Find("Main Camera").SendMessage("SwitchToPathLook",SendMessageOptions.DontRequireReceiver);
	}
	
	public void resetCarToMarker()
	{
		// The message goes to the object named "MAIN" and is dropped if nothing there receives it.
		GameObject.Find("MAIN").SendMessage("resetCar",restartPoint.transform,SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Searches direct children only and returns the first name match, or null.
	/// </summary>
	GameObject getChildInParent(GameObject parent, string childName)
	{
		GameObject child = null;
		
		foreach (Transform ct in parent.transform)
		{
			if(ct.gameObject.name == childName)
			{
				child = ct.gameObject;
				break;
			}
		}
		
		return child;
	}
}
