/*
 * Turns a vehicle into an invisible, gravity-free follower that flies along the AI racing line at
 * a fixed height. Start hides its meshes, colliders and labels, raises the race lap limit and
 * turns off cameras that do not draw the HUD layer. Each frame counts laps, eases toward the
 * current node, steps toward the destination and faces it, stopping once lapsCount is passed.
 */
using UnityEngine;

public class moveOnRacingLine : MonoBehaviour
{
	AI4EdyVehiclePhysics edyAi;
	
	public float speed = 30;
	public float height = 5f;
	
	int currentLap;
	float currentTime;
	float lastTrackPercentage;
	
	public int lapsCount;
	
	// Use this for initialization
	void Start ()
	{
		edyAi = gameObject.GetComponent<AI4EdyVehiclePhysics>();
		
		RacingSystem rs = FindObjectOfType( typeof( RacingSystem ) ) as RacingSystem;
		rs.LapNumber = 9999;
		
		MeshRenderer[] meshes = GetComponentsInChildren<MeshRenderer>();
		foreach( MeshRenderer mr in meshes )
			mr.enabled = false;
		SkinnedMeshRenderer[] skin = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach( SkinnedMeshRenderer smr in skin )
			smr.enabled = false;
		
		rigidbody.useGravity = false;
		
		MeshCollider[] colliders = GetComponentsInChildren<MeshCollider>();
		foreach( MeshCollider mc in colliders )
			mc.enabled = false;
		
		UILabelDynamic[] dlabels = GetComponentsInChildren<UILabelDynamic>();
		foreach( UILabelDynamic lbl in dlabels )
			lbl.enabled = false;
		
		Camera[] cams = FindObjectsOfType( typeof( Camera ) ) as Camera[];
		// If HUD were layer 8 the mask would be 256: a camera with mask 1 is disabled, one
		// including 256 stays on.
		int hudLayerMask = 1 << LayerMask.NameToLayer( "HUD" );
		foreach( Camera cam in cams )
		{
			if( cam.cullingMask == -1 )
				continue;
			if( ( cam.cullingMask & hudLayerMask ) == 0 )
				cam.enabled = false;
		}
	}
	
	void Update ()
	{
		// With lapsCount 2, updates stop once the third lap crossing is counted.
		if( currentLap > lapsCount )
		{
			enabled = false;
			return;
		}
		
		float a = edyAi.proRacingAI.CalculateTrackPercentage( transform.position );
		// Crossing from above 80% to below 20% of the loop counts a lap, as in CheckPointChecker.
		if( lastTrackPercentage > 0.8f && a < 0.2f )
			currentLap++;
		lastTrackPercentage = a;
		
		Vector3 position = edyAi.proRacingAI.VehicleInfo.currentNodePosition;
		position.y += height;
		
		Vector3 dest = edyAi.proRacingAI.VehicleInfo.destinationPosition;
		dest.y += height;
		
		Vector3 latpos = transform.position;
		// Closes deltaTime's share of the x/z gap each frame, about a sixtieth at 60 fps, while
		// height snaps at once.
		latpos.x += ( position.x - latpos.x ) * Time.deltaTime;
		latpos.z += ( position.z - latpos.z ) * Time.deltaTime;
		latpos.y = position.y;
		transform.position = latpos;
		
		Vector3 dir = dest - transform.position;
		dir.Normalize();
		
		// The vertical part is set aside so the step stays horizontal while the facing still
		// pitches toward the destination.
		float r2 = dir.y;
		dir.y = 0;
		
		transform.position += dir * Time.deltaTime * speed;
		
		dir.y = r2;
		transform.forward = dir;
		
		currentTime += Time.deltaTime;
	}
}
