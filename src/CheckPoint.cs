/*
 * A track trigger that records cars passing it. Start loads this level's checkpoint time bonus
 * from the tracksList resource, finds the racing system, ensures a trigger BoxCollider and looks
 * up the optional mark child. One second later it asks the main car AI for this point's track
 * fraction. On entry it finds the car's CheckPointChecker up the hierarchy, notifies the
 * forwardHit objects and MAIN when the car is the player's, and hands itself to PassCheckPoint. In
 * checkpoint mode it also queues checkpoint commentary.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// Check point for the race.
/// </summary>
public class CheckPoint : MonoBehaviour
{
	RacingSystem system;
	public float trackPercentage = 0f;
	
	GameObject mark;
    public GameObject[] forwardHit;
	
	GameObject main;
    CommentaryManager commentaryManager = null;
    public float timeBonus = 20.0f;

	void Awake()
	{
        // -1 means not yet computed. CheckPointChecker.Update subtracts the first checkpoint's
        // value to make it the track's zero point.
        trackPercentage = -1;
    }
	
	void Start()
	{
        TrackListData trackListData = (TrackListData)Resources.Load("tracksList", typeof(TrackListData));
        TrackData trackData = null;
        if (trackListData != null)
        {
            trackData = trackListData.GetDataOf(Application.loadedLevelName);
        }

        if (trackData != null)
        {
            // Track data, when present, overrides the value set in the inspector.
            timeBonus = trackData.checkpointTime;
        }


        main = GameObject.Find("MAIN");
		system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
        
        BoxCollider c = base.gameObject.GetComponent<BoxCollider>();
        if (c == null)
        {
            c = base.gameObject.AddComponent<BoxCollider>();
        }
        c.isTrigger = true;
		Transform tMark = transform.FindChild("mark");
		if (tMark)
		{
			mark = tMark.gameObject;
		}

        GameObject cmObj = GameObject.Find("CommentaryManager");
        if (cmObj != null)
        {
            commentaryManager = cmObj.GetComponent<CommentaryManager>();
        }

        StartCoroutine("calculateTrackPercentage");
	}

    IEnumerator calculateTrackPercentage()
    {
        // The value stays -1 until this wait ends.
        yield return new WaitForSeconds(1);
         
        trackPercentage = system.mainCarAi.CustomCalculateTrackPercentage(transform.position);
         
    }

	public void Activate()
	{
		if (mark)
		{
			mark.SetActiveRecursively(true);
		}
	}
	public void DeActivate()
	{
		if (mark)
		{
			mark.SetActiveRecursively(false);
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		GameObject o = other.gameObject;
		CheckPointChecker check = other.gameObject.GetComponent<CheckPointChecker>();
		while(check == null && o.transform.parent != null)
		{
			o = o.transform.parent.gameObject;
			check = o.GetComponent<CheckPointChecker>();
		}
		if (check != null)
		{
            // Drops any entry within 0.3 s of this car's last PassCheckPoint call, whichever
            // checkpoint that was. For example, after a pass at 10.0 s, an entry at 10.2 s is
            // ignored.
            if (check.lastPassedTime > Time.time - 0.3f)
            {
                return;
            }
			// Only the player's car, and only after its first checkpoint, sends these messages.
			if (check.gameObject == system.carObject && check.firstcheckisPassed)
			{
                foreach (GameObject hit in forwardHit)
                {
			        if(hit != null)
                    {
                        hit.SendMessage("CheckPointPassed", this, SendMessageOptions.DontRequireReceiver);
                    }
                }
			    if(main)
                {
                    main.SendMessage("CheckPointPassed", this, SendMessageOptions.DontRequireReceiver);
                }
            }
			{
			 	check.PassCheckPoint(this);
			}
            // Runs after PassCheckPoint has counted this pass, so the pass that completes every
            // checkpoint gets no commentary.
            if (system.mode == RacingSystem.GameMode.CheckPoint && check.gameObject == system.carObject && !check.HasPassedAllCheckpoints() && commentaryManager != null)
            {
                commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Checkpoint);
            }
		}
	}
}
