/*
 * Treats the children of its object as a path of straight lines, where line i runs from child i to
 * child i+1. For each line it records the lowest and highest score that a playerFollowPath reports
 * through setLineScore. getLineScore averages those two values, and getPathScore turns the leading
 * run of scored lines into an accuracy and a completion fraction, which OnGUI prints. In the
 * editor it draws the path coloured by score or by the orientation curve, with orientation ticks
 * and the current player's width bands. resetLines must run, as Start does, before any score is
 * read or set.
 */
using UnityEngine;

public class wayPointsPath : MonoBehaviour {
	/// <summary>
	/// Starting with min above max marks a line as never scored; the first reported score sets both
	/// values.
	/// </summary>
	private class lineScore
	{
		public float minScore = 10000;
		public float maxScore = -1;
	}

	public bool currentPath = false;
	
	public float pathDuration = 1.0f;
	
	public bool enableOrientation = true;
	
	public AnimationCurve pathOrienationCurve = defaultCurve();
	
	[HideInInspector]
	public float pathOrienation = 0.0f;
	
	[HideInInspector]
	public AnimEvent[] pathEvents = new AnimEvent[1];
	
	[System.Serializable]
	public class AnimEvent
	{
		public string functionName;
		public string stringParameter;
		public float time;
	}
	
	public bool enableRender = true;
	public static bool sDrawSpeeds = true;
	public static bool sDrawRanges = true;
	public static bool sDrawPathDirecttion = true;
	public static bool sDrawPathOrientation = true;
	
	private Color lineColor = Color.white;
	private lineScore[] linesScores;
	
	public Vector2 score
	{
		get { return getPathScore(); }
	}
	
	// Use this for initialization
	void Start () {
		resetLines ();
		currentPath = false;
		// Stops the attached animation from playing on its own.
		if (animation) {
			animation.enabled = false;
			animation.playAutomatically = false;
		}
	}
	
	public void resetLines()
	{
		mScored = false;
		mLastEvalTime = 0;
		// Makes one entry per child, one more than the number of lines. It also clears the
		// finished flag so the path can report completion again.
		linesScores = new lineScore[transform.childCount];
		for (int i = 0; i < linesScores.Length;i++) {
			linesScores[i] = new lineScore();
		}
			
	}
	static AnimationCurve defaultCurve()
	{
		AnimationCurve ret = new AnimationCurve ();
		ret.AddKey (0, 0);
		ret.AddKey (10,0);
		return ret;
	}		
	
	void drawLine(Vector3 p1, Vector3 p2)
	{		
		// In play mode, lines go through Debug.DrawLine, which also works from ordinary frame code
		// such as drawLine(int). Otherwise Gizmos draws them.
		if (Application.isPlaying) {
			Debug.DrawLine (p1, p2, lineColor);
		} else {
			Gizmos.color = lineColor;
			Gizmos.DrawLine (p1, p2);
		}
	}
	
	void showMessage(string val)
	{
		print ("++++++++++++" + val);
	}
	
	private float mLastEvalTime = 0;
	
	float getLineCurveTime(int lineIndex)
	{
		if (pathOrienationCurve == null)
			return 0;
		float time = pathOrienationCurve.keys [pathOrienationCurve.length-1].time;
		return time * lineIndex / transform.childCount;
	}
	
	void executeLineEvent(int lineIndex)
	{
		float lineTime = getLineCurveTime (lineIndex);
		if (lineTime > mLastEvalTime) {
			if (executeEvent (mLastEvalTime, lineTime))
				mLastEvalTime = lineTime;
		}
	}
	
	bool executeEvent(float start,float end)
	{
		return false;
	}
	
	float getPanValue(int lineIndex)
	{
		if (pathOrienationCurve == null)
			return 0;
		float time = getLineCurveTime (lineIndex);
		return pathOrienationCurve.Evaluate (time);
	}
	
	private void DrawLines()
	{
		if (transform.childCount <= 1)
			return;
		Transform lastPoint = transform.GetChild (0);		
		for (int i = 1; i < transform.childCount; i++) {
			Transform point = transform.GetChild (i);
			float panValue = getPanValue (i);
		
			lineColor = getLineColor(i-1);
			
			drawLine (lastPoint.position, point.position);
			Vector3 dir = lastPoint.position - point.position;
			Quaternion lookPoint = Quaternion.LookRotation (dir);
			// dir now holds the segment midpoint, where the ticks are drawn.
			dir = point.position + dir*0.5f;
		
			lineColor = Color.magenta;
			// Magenta ticks at plus and minus 45 degrees, turned by the pan value, show the
			// expected orientation. The green ticks below, without pan, show the travel direction.
			Quaternion q = lookPoint * Quaternion.AngleAxis (45 + panValue, Vector3.up);
			Vector3 end = dir + q * Vector3.forward * 0.5f;					
		
			if (sDrawPathOrientation) {					
				drawLine (dir, end);
			
				q = lookPoint * Quaternion.AngleAxis (-45 + panValue, Vector3.up);
				end = dir + q * Vector3.forward * 0.5f;
				drawLine (dir, end);		
			}			
			
			if (sDrawPathDirecttion) {
				lineColor = Color.green;					
				
				q = lookPoint * Quaternion.AngleAxis (45, Vector3.up);
				end = dir + q * Vector3.forward * 0.1f;
				drawLine (dir, end);
			
				q = lookPoint * Quaternion.AngleAxis (-45, Vector3.up);
				end = dir + q * Vector3.forward * 0.1f;
				drawLine (dir, end);					
			}
		
			// Bands for the current player are drawn on both sides: blue at its minimum width, red
			// at its maximum and black at its fail distance. The joint directions are blended as
			// in the flame mesh.
			if (playerFollowPath.currentPlayer && sDrawRanges) {
				lineColor = Color.blue;
				Quaternion pToDirq = lookPoint * Quaternion.AngleAxis (90, Vector3.up);
				Quaternion pToDirq1 = pToDirq;
				if (i < transform.childCount-1) {
					Vector3 dir1 = point.position - transform.GetChild (i+1).position;
					Quaternion lookToNextq = Quaternion.LookRotation (dir1);
					pToDirq1 = Quaternion.Lerp (lookPoint, lookToNextq, 0.5f) * Quaternion.AngleAxis (90, Vector3.up);
				}
				if (i > 1) {
					Vector3 dir1 = transform.GetChild (i - 2).position - lastPoint.position;
					Quaternion lookToLastq = Quaternion.LookRotation (dir1);
					pToDirq = Quaternion.Lerp (lookPoint, lookToLastq, 0.5f) * Quaternion.AngleAxis (90, Vector3.up);
				}
							
				end = pToDirq * Vector3.forward * playerFollowPath.currentPlayer.pathMinWidth;
				Vector3 end1 = pToDirq1 * Vector3.forward * playerFollowPath.currentPlayer.pathMinWidth;							
				drawLine (lastPoint.position + end, point.position + end1);
				drawLine (lastPoint.position - end, point.position - end1);
									
				lineColor = Color.red;
				end = pToDirq * Vector3.forward * playerFollowPath.currentPlayer.pathMaxWidth;
				end1 = pToDirq1 * Vector3.forward * playerFollowPath.currentPlayer.pathMaxWidth;							
				drawLine (lastPoint.position + end, point.position + end1);
				drawLine (lastPoint.position - end, point.position - end1);
				
				lineColor = Color.black;
				end = pToDirq * Vector3.forward * playerFollowPath.currentPlayer.failDistance;
				end1 = pToDirq1 * Vector3.forward * playerFollowPath.currentPlayer.failDistance;				
				drawLine (lastPoint.position + end, point.position + end1);
				drawLine (lastPoint.position - end, point.position - end1);
			}
		
		
			lastPoint = point;
		}		
	}
	
	private void DrawSpeeds()
	{
		if (transform.childCount <= 1)
			return;
		
		Transform lastPoint = transform.GetChild (0);
		float dist = 0;
		for (int i = 1; i < transform.childCount; i++) {
			Transform point = transform.GetChild (i);
			dist += Vector3.Distance(lastPoint.position,point.position);			
			// Colour runs from red to blue as the orientation curve, sampled at the distance
			// travelled so far, goes from 0 to 100. Color.Lerp clamps values outside that range.
			lineColor = Color.Lerp(Color.red,Color.blue, pathOrienationCurve.Evaluate(dist) / 100);
			drawLine (lastPoint.position, point.position);
			lastPoint = point;
		}
	}
	
	void OnDrawGizmos () {		
		if (!enabled)
			return;
		// The current player can switch off editor path drawing, and speed colouring takes
		// precedence over score colouring.
		if (playerFollowPath.currentPlayer && !playerFollowPath.currentPlayer.inEditorDrawPaths)
			return;
		if (sDrawSpeeds) {
			DrawSpeeds ();
		}else if (enableRender) {
			DrawLines();	
		}
	}
	
	public float getPathLength() {
		if (transform.childCount < 2)
			return 0;	
		
		float length = 0;
		Transform point1 = transform.GetChild (0);
		for (int i = 1; i < transform.childCount; i++) {
			Transform point2 = transform.GetChild (i);
			
			length += (Vector3.Distance (point1.position, point2.position));
			// update last point
			point1 = point2;
		}		
		return length;				
	}
	
	Vector3 getPathCenter () {
		Vector3 center = Vector3.zero;
		for (int i = 0; i < transform.childCount; i++) {
			Transform point = transform.GetChild (i);
			center += point.position/transform.childCount;
		}
		return center;
	}
	
	Vector2 getPathScore()
	{
		Vector2 score = Vector2.zero;
		for (int i = 0; i < linesScores.Length -1; i++) {
			float s = getLineScore (i);			
			if (s >=0)
				score.x += s;
			else
				break;
			score.y ++;
		}
		// Skips the division when no line is scored, which includes a path with a single child.
		if (score.y > 0) {
			score.x /= score.y;
			score.x = 1 - score.x;
			score.y /= (linesScores.Length - 1);
		}
		return score;
	}
	
	public Vector2 getPathScoreRange(int start,int end)
	{
		// Applies the same run rule over lines start to end-1, but y stays a count of lines rather
		// than a fraction.
		start = Mathf.Max (0, start);
		Vector2 score = Vector2.zero;
		for (int i = start; i < end; i++) {
			float s = getLineScore (i);			
			if (s >=0)
				score.x += s;
			else
				break;
			score.y ++;
		}
		if (score.y > 0) {
			score.x /= score.y;
			score.x = 1 - score.x;
		}		
		return score;
	}
	
	public static Vector3 GetClosetPoint(Vector3 A, Vector3 B, Vector3 P, bool segmentClamp)
	{
	    var AP = P - A;       //Vector from A to P   
	    var AB = B - A;       //Vector from A to B  
	 
	    float magnitudeAB = AB.sqrMagnitude;     //Magnitude of AB vector (it's length squared)     
	    float ABAPproduct = Vector3.Dot(AP, AB);    //The DOT product of a_to_p and a_to_b     
	    // Projects P onto the line through A and B, where distance is 0 at A and 1 at B. For A
	    // (0,0,0), B (2,0,0) and P (3,1,0) it is 6/4 = 1.5, which is clamped to 1, so B is
	    // returned.
	    float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to your closest point  
	 
	    if (segmentClamp)
	    {
	        if (distance < 0)     
	        {
	            distance = 0;
	        }
	        else if (distance > 1)
	        {
	            distance = 1;
	        }
	    }
	     
	    return A + AB * distance;
	}
	
	public Vector3 GetClosetLine(int lineIndex, Transform player)	
	{
		Transform lastPoint = transform.GetChild (lineIndex);
		Transform point = transform.GetChild (lineIndex + 1);
		return GetClosetPoint(lastPoint.position,point.position,player.position,true);
	}
	
	public void drawLine(int lineIndex)
	{
		lineColor = Color.green;
		Transform lastPoint = transform.GetChild (lineIndex);
		Transform point = transform.GetChild (lineIndex + 1);	
		drawLine (lastPoint.position, point.position);		
	}
	
	float getNextLineScore(int lineIndex)
	{
		if (lineIndex < (transform.childCount - 2))
			return getLineScore (lineIndex + 1);
		return getLineScore (0);
	}
	
	public float getPanDiff(int lineIndex, Transform player)
	{		
		float panValue = getPanValue (lineIndex);
		Transform lastPoint = transform.GetChild (lineIndex);
		Transform point = transform.GetChild (lineIndex + 1);
		Vector3 dir = lastPoint.position - point.position;
		// LookRotation faces from point back toward lastPoint, and the extra 180 degrees plus pan
		// turns it to face along the line. The result is the angle in degrees to the player's
		// rotation.
		Quaternion lookPoint = Quaternion.LookRotation (dir) * Quaternion.AngleAxis (180 + panValue, Vector3.up);
		return Quaternion.Angle(lookPoint, player.rotation);
	}
	
	public void setLineScore(int lineIndex, float score,playerFollowPath player)
	{
		if (enableOrientation) {
			float panDiff =  getPanDiff (lineIndex, player.playerTransform);
			// Beyond 30 degrees, the score is averaged with (panDiff - 30) / 150, which reaches 1
			// at 180 degrees. For example, score 0.2 at 90 degrees becomes (0.2 + 0.4) / 2 = 0.3.
			if (panDiff > 30) {
				// dimenish effect of the score
				score = (score + (panDiff - 30) / 150) / 2;
			}
		}
		
		if (linesScores [lineIndex].minScore > score) {			
			linesScores [lineIndex].minScore = score; 
		}
		if (linesScores [lineIndex].maxScore < score)
			linesScores [lineIndex].maxScore = score;
		
		executeLineEvent (lineIndex);
		if (!mScored && getNextLineScore(lineIndex) != -1)
		{
			mScored = true;																
			player.pathFinished (gameObject);
		}
	}	
	
	public Color getLineColor(int lineIndex)
	{
		if (linesScores == null || lineIndex >= linesScores.Length)
			return Color.white;
		float minScore = linesScores [lineIndex].minScore;  
		float maxScore = linesScores [lineIndex].maxScore;  
		// Unscored lines show yellow on the current path and white elsewhere. Scored lines shade
		// from blue at 0 to red at 1 by their average.
		if (minScore > maxScore) {
			if (currentPath)
				return Color.yellow;
			else
				return Color.white;
		}
		return Color.Lerp (Color.blue, Color.red, (minScore + maxScore) * 0.5f);
	}
	
	public float getLineScore(int lineIndex)
	{
		float minScore = linesScores [lineIndex].minScore;  
		float maxScore = linesScores [lineIndex].maxScore;  
		// Returns -1 for a line never scored, which callers treat as the end of the scored run.
		if (minScore > maxScore)
			return -1;
		return (minScore + maxScore)*0.5f;
	}
	
	bool mScored = false;
	
	void OnGUI()
	{
		if (!guiText)
			return;
		if (!enableRender) {
			guiText.text = string.Empty;
			return;
		}
		// The current path's text sits at a fixed offset, while other paths place their label at
		// the screen position of their centre.
		if (currentPath) {
			guiText.pixelOffset = new Vector2 (100, Screen.height - 50);
		} else {
			Vector3 center = getPathCenter ();
			center = Camera.main.WorldToScreenPoint (center);
			guiText.pixelOffset = new Vector2 (center.x, center.y);
		}
		Vector2 score = getPathScore ();
		guiText.text = string.Format ("accuracy : {0:F2}% done : {1:F2}%", score.x * 100, score.y * 100);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
