/*
 * Tracks how closely a player transform follows the waypoint line of the active path, scoring each
 * segment by distance and timing the run. Paths are grouped in paths, and only the active group is
 * enabled. Each Update runs pathCheck. It starts the run when the player comes within
 * pathMaxWidth, advances along segments, resets after the player strays beyond failDistance, and
 * reports periodic scores. pathFinished sends the final score and stops tracking until
 * switchToNextPath.
 */
using UnityEngine;

public class playerFollowPath : MonoBehaviour {
	
	public Transform m_playerTransform;
	
	public Transform playerTransform{
		get{
			return m_playerTransform;
		}
		// Changing the transform restarts progress on the current path, so path must already be
		// set.
		set{
			if(value != m_playerTransform){
				m_playerTransform = value;	
				resetPPath(path.GetComponent<wayPointsPath>());
			}
		}
	}
	
	public static playerFollowPath currentPlayer = null;
	public GameObject[] paths;
	public GameObject path;
	GameObject lastPath;
	public int currentPlace = 0;
	
	public float pathMinWidth = 0.5f;
	public float pathMaxWidth = 1.5f;
	public float failDistance = 2f;
	public float StepSize = 0.2f;
	
	Vector3 lastPlayerPos = Vector3.zero;
	public float playerDist = 0;
	public float playerAngle = 0;
	public float duration = -1;
	public float pathDuration = -1;
	
	public bool isInsidePath = false;
	
	public float startPathTime = 0f;
	public bool inEditorDrawPaths = true;
	
	/// <summary>
	/// Runs while the editor draws gizmos and makes this instance the static current player.
	/// </summary>
	void OnDrawGizmos()
	{
		currentPlayer = this;
	}
	
	void Start()
	{
		if(currentPlayer == null)
		{
			currentPlayer = this;
		}
		else if(currentPlayer != this)
		{
			Debug.LogError("more than ine player in the scene !!!");
		}
		
		for (int i = 0; i < paths.Length; i++) {
			if(paths[i])
				paths[i].SetActiveRecursively(false);
		}
		
		
		if(path)
		{
				activatePath(path, true);
		}
		else if(paths.Length > 0)
		{
			path = getNextPath(-1);
			if(path)
			{
				activatePath(path, true);
			}
		}
	}
	
	bool isEnabled = true;
	
	private void resetPPath(wayPointsPath wpp)
	{
		currentPlace = 0;
		playerDist = 0;
		isInsidePath = false;
		isPathFinished = false;
		duration = -1;
		lastCheckPlace = 0;
		
		pathDuration = wpp.pathDuration;
		lastCheckTime = Time.time;
		wpp.resetLines();
	}
	
	/// <summary>
	/// Index -1 selects paths[0], and the last index also wraps to paths[0]; with 3 entries, index
	/// 1 gives paths[2]. An entry without a wayPointsPath yields its first child that has one.
	/// </summary>
	private GameObject getNextPath(int index)
	{
		GameObject newPath = paths[0];
		
		if(index != -1 && index < paths.Length-1)
			newPath = paths[index +1];
		
		if(newPath == null)
			return null;
		
		if(newPath.GetComponent<wayPointsPath>() != null)
			return newPath;
		
		for (int i = 0; i < newPath.transform.childCount; i++) 
		{
			GameObject child = newPath.transform.GetChild(i).gameObject;
			if(child.GetComponent<wayPointsPath>() != null)
			{
				return child;	
			}
		}
		
		return newPath;
	}
	
	/// <summary>
	/// If aPath is a child of a paths entry, the whole entry is toggled instead.
	/// </summary>
	private void activatePath(GameObject aPath, bool val)
	{
		for (int i = 0; i < paths.Length; i++) 
		{
			if(paths[i] == aPath)
			{
				break;
			}
			else if(paths[i] && paths[i].transform == aPath.transform.parent)
			{
				aPath = paths[i];
			}
		}
		aPath.SetActiveRecursively(val);
	}
	
	private void oldnewPathActivate(GameObject oldPath, GameObject newPath)
	{
		if(oldPath)
		{
			activatePath(oldPath, false);
		}
		
		if(newPath)
		{
			activatePath(newPath, true);
		}
	}
	
	
	
	/// <summary>
	/// Returns null when crntPath is neither an entry nor the child of one.
	/// </summary>
	public GameObject switchPath(GameObject crntPath)
	{
		if(crntPath == null)
		{
			return getNextPath(-1);//start at the first path
		}
		for (int i = 0; i < paths.Length; i++) 
		{
			if(paths[i] == crntPath || (paths[i] && paths[i].transform == crntPath.transform.parent))
			{
				return getNextPath(i);
			}
		}
		
		return null;
	}
	
	public void pathFinished(GameObject fPath)
	{
		if(fPath != path)
		{
			Debug.LogError(fPath+" not the current path! currect is :"+path);
			return;
		}
		
		Vector2 score = path.GetComponent<wayPointsPath>().score;
		string textInfo = string.Format("accuracy : {0:F2}% done : {1:F2}%",score.x*100,score.y*100);
		
		InitializeSystem InitS = GameObject.Find("MAIN").GetComponent<InitializeSystem>();
		GameObject nextPath = switchPath(path);
		if(InitS != null)
		{
			InitS.showFinalScore(score*100, path);
			InitS.unlockPath(nextPath);
		}
		
		isPathFinished = true;
		// Update stops calling pathCheck until setEnabled(true).
		isEnabled = false;
	}
	
	public void switchToNextPath()
	{
		GameObject newPath = switchPath(path);
		oldnewPathActivate(path, newPath);
		
		path = newPath;
		
		setEnabled(true);
	}
	
	public void setEnabled(bool val)
	{
		isEnabled = val;
		activatePath(path,val);
	}
	
	float lastCheckTime;
	public float checkProgressDuration = 1.0f;
	int lastCheckPlace;
	
	private void checkScore()
	{
		// Reports at most once per checkProgressDuration seconds, covering the segments passed
		// since the last report.
		if(Time.time < lastCheckTime + checkProgressDuration)
			return;
		
		lastCheckTime = Time.time;
		
		wayPointsPath wpp = path.GetComponent<wayPointsPath>();
		Vector2 cScore = wpp.getPathScoreRange(lastCheckPlace, currentPlace);
		InitializeSystem InitS = GameObject.Find("MAIN").GetComponent<InitializeSystem>();
		
		if(InitS != null)
		{
			cScore.x *= 100;
			InitS.showCurrentScore(cScore);
		}
		
		
		
		lastCheckPlace = currentPlace;
	}
	
	private void pathCheck()
	{
		
		if(path == null)
		{
			if(lastPath)
			{
				lastPath.GetComponent<wayPointsPath>().currentPath = false;
				lastPath = null;
			}
			return;
		}
		
		wayPointsPath wpp = path.GetComponent<wayPointsPath>();
		
		if(lastPath != path)
		{
			if(lastPath)
				lastPath.GetComponent<wayPointsPath>().currentPath = false;
			
			lastPath = path;
			resetPPath(wpp);
		}
		
		if(isInsidePath)
		{
			// Timer and angle update every frame while inside the path, even when the step check
			// below returns early.
			duration = Time.time - startPathTime;
			playerAngle = wpp.getPanDiff(currentPlace, playerTransform);
			checkScore();
		}
		wpp.currentPath = true;
		
		// Positions closer than StepSize to the last sample are not rechecked.
		if(Vector3.Distance(lastPlayerPos,playerTransform.position) < StepSize)
			return;
		
		lastPlayerPos = playerTransform.position;
		
		Vector3 rpos = wpp.GetClosetLine(currentPlace,playerTransform);
		
		// Advances at most one segment per sample, only while two more waypoints remain and only
		// when the next segment's closest point is nearer.
		if(currentPlace + 2 < path.transform.childCount)
		{
			if(isInsidePath)
			{
				Vector3 rpos_next =  wpp.GetClosetLine(currentPlace + 1,playerTransform);
				
				if(Vector3.Distance(rpos_next, playerTransform.position) < Vector3.Distance(rpos, playerTransform.position))
				{
					currentPlace ++;
					rpos = rpos_next;
				}
			}
		}
		
		
		playerDist = Vector3.Distance(rpos, playerTransform.position);
		
		if(!isInsidePath)
		{
			if(playerDist <= pathMaxWidth)
			{
				isInsidePath = true;
				startPathTime = Time.time;
			}
			else
			{
				return;
			}
			
		}
		
		// Straying beyond failDistance clears isInsidePath, so the run must be re-entered and the
		// timer restarts.
		if(playerDist > failDistance)
		{
			resetPPath(wpp);
			return;
		}
		
		float score = 0;
		// This score is an error measure: 0 within pathMinWidth, rising linearly to 1 at
		// pathMaxWidth; with 0.5 and 1.5, a distance of 1.0 gives 0.5.
		if(playerDist > pathMinWidth)
		{
			score = Mathf.Min(1,(playerDist-pathMinWidth) /(pathMaxWidth - pathMinWidth));
		}
		
		wpp.setLineScore(currentPlace, score, this);
		
		if(nodeOnPath != null)
		{
			nodeOnPath.transform.position = rpos;
			
			MeshRenderer mr = nodeOnPath.GetComponent<MeshRenderer>();
			
			if(mr != null)
			{
				// The colour runs from blue at score 0 to red at score 1.
				mr.renderer.material.color = Color.Lerp(Color.blue, Color.red, score);
			}
			
		}
	}
	
	public GameObject nodeOnPath;
	
	bool isPathFinished = false;
	bool errorRaised = false;
	
	void Update () {
		if(!isEnabled)
			return;
		
		if(m_playerTransform == null)
		{
			return;
		}
		
		pathCheck();
	}
}
