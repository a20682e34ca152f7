/*
 * Once the race has started, moves this object along the child waypoints of its path, then on to
 * the next path in paths. Speed eases toward maxSpeed. A turning factor, read from the path's
 * orientation curve at the distance travelled, scales both turning and speed.
 */
using UnityEngine;

public class moveOnPath : MonoBehaviour {
	
	public GameObject[] paths;
	public GameObject path;
	public float maxSpeed = 50;
	float moveSpeed;
	int pointId;
	float movementDistance;
	GameObject lastPath;
	RacingSystem racingSystem;
	Vector3 lastAngle;
	
	float angleSpeed;
	float sangle = 1;
	
	float coffset;
	
	void Start () {
		if(path == null)
			path = nextPath();
		
		
		racingSystem = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		lastAngle = transform.forward;
	}
	
	/// <summary>
	/// Returns the entry after path, or paths[0] when path is null, is the last entry or isn't in
	/// the array.
	/// </summary>
	GameObject nextPath()
	{
		if(path != null)
		{
			for (int i = 0; i < paths.Length-1; i++) 
			{
				if(paths[i] == path)
				{
					return paths[i+1];
				}
			}
			
			
		}
		
		return paths[0];
	}
	
	void Update () {
		if(!racingSystem.raceStarted)
		{
			return;
		}
		
		if(path != lastPath){
			pointId = 0;
			lastPath = path;
			Transform tp = path.transform.GetChild(0);
			
			transform.position = tp.position;
			movementDistance = 0;
		}
		moveSpeed = Mathf.MoveTowards(moveSpeed,maxSpeed, Time.deltaTime * 5);
		
		Transform t = path.transform.GetChild(pointId);
		
		// A waypoint counts as reached within speed/40 units, never less than 0.6; at speed 50
		// that is 1.25.
		if(Vector3.Distance(t.position, transform.position) < Mathf.Max(moveSpeed/40,0.6f))
		{
			pointId ++;
			
			if(pointId > 0 && pointId < path.transform.childCount)
				movementDistance += Vector3.Distance(t.position, path.transform.GetChild(pointId).position);
		}
		
		
		if(pointId >= path.transform.childCount)
		{
			
			pointId = 0;
			movementDistance = 0;
			if(paths != null && paths.Length > 0)
			{
				path = nextPath();
				return;
			}
		}
		
		angleSpeed = 0;
		if(pointId > 0)
		{
			coffset = movementDistance + Vector3.Distance(path.transform.GetChild(pointId-1).position,transform.position);
			
			angleSpeed = path.GetComponent<wayPointsPath>().pathOrienationCurve.Evaluate(coffset);
			
			// The factor moves by at most 0.1 per frame toward 1% of the curve value, floored at
			// 0.1.
			sangle = Mathf.MoveTowards(sangle,Mathf.Max(angleSpeed * 0.01f,0.1f),0.1f);
		}
		else
		{
			sangle = 1f;	
		}
		
		transform.forward = Vector3.MoveTowards(transform.forward, t.position - transform.position, Mathf.Max(moveSpeed * sangle,0.32f) *Time.deltaTime);
		lastAngle = transform.forward;
		transform.position += lastAngle * moveSpeed * Time.deltaTime *sangle;
		
	}
	
	void OnGUI()
	{
	}
}
