/*
 * Drives a follow camera around player, choosing one active viewpoint from its non-hidden children
 * and then its cameraTargets list. The newest entry in camTriggers overrides cameraId. Start
 * creates two helper transforms, cameraPlacer as the desired spot and followerChild as the
 * smoothed one, and attaches rotateTowardObject to followerChild so it swings around the player
 * toward cameraPlacer. Each externally driven iUpdate either uses cameraPlaces or re-centres on
 * the player, applies scroll-wheel zoom and elevation, and places cameraPlacer, pulled in by a
 * raycast if needed. rto then moves followerChild, whose pose is copied onto camera.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class cameraMan : MonoBehaviour
{
	public Transform player;
	//current camera
	[HideInInspector]
	public int cameraId = 0;
	public float angleSmooth = 10.0f;
	public bool cameraAvoidWall = true;
	/// <summary>
	/// Multiplier on the camera's offset from its parent; inputControlCamera keeps it in 0.5 to 3.
	/// </summary>
	[HideInInspector]
	public float zoomvalue=1.0f;
	/// <summary>
	/// Multiplier on the camera's height above its parent; kept in 0 to 3.
	/// </summary>
	public float elevationvalue=1.0f;
	
	/// <summary>
	/// Maintained by cameraTrigger; the last entry's cameraId takes priority over cameraId.
	/// </summary>
	[HideInInspector]
	public List<cameraTrigger> camTriggers = new List<cameraTrigger>();
	
	/// <summary>
	/// When both place and target are set, iUpdate skips input and following and aims from place at
	/// target.
	/// </summary>
	public CameraPlace cameraPlaces;
	public List<GameObject> cameraTargets;
	public Transform camera;
	public Renderer playerRenderer;
	
	private Transform currentCamera;
	private Transform cameraPlacer;
	private Transform followerChild;
	
	public rotateTowardObject rto;
	
	private bool fpsCam;
	
	public Transform suitableCamera;
	private Transform lastCamera;
	
	/// <summary>
	/// swicthCamera skips children carrying exactly this flag when counting viewpoints.
	/// </summary>
	public static HideFlags hidObjectsFlag = HideFlags.HideInHierarchy;

	private bool sourceMoved=false;
	public bool initPlaced = false;

	[Serializable]
	public class CameraPlace
	{
		public Transform place;
		public Transform target;
	}

	void  Start(){
		// Must run first: both helpers copy currentCamera's pose.
		swicthCamera();
		followerChild = (new GameObject("camTempObject")).transform;
		followerChild.position = currentCamera.position;
		followerChild.rotation = currentCamera.rotation;
		followerChild.parent = transform.parent;
		//place
		cameraPlacer = (new GameObject("camTempObject")).transform;
		cameraPlacer.gameObject.hideFlags = cameraMan.hidObjectsFlag;
		cameraPlacer.position = currentCamera.position;
		cameraPlacer.rotation = currentCamera.rotation;
		cameraPlacer.parent = transform.parent;
		
		//target
		rto=followerChild.gameObject.AddComponent<rotateTowardObject>();
		rto.targetObject=player;
		rto.followerObject=cameraPlacer;
		
		sourceMoved=true;
		initPlaced=false;
	}
	
	/// <summary>
	/// Indices count non-hidden children first, then cameraTargets. With three children, an index
	/// of 4 selects cameraTargets[1]. Every candidate is deactivated and only the chosen one is
	/// reactivated.
	/// </summary>
	public void swicthCamera () {
		int useCameraId = cameraId;
		if (camTriggers.Count > 0) {
			useCameraId = camTriggers[camTriggers.Count-1].cameraId;
		}
		int childCount = 0;
		currentCamera = null;
		foreach(Transform camera in transform) {
			if (camera.hideFlags == cameraMan.hidObjectsFlag)
				continue;
			camera.gameObject.SetActiveRecursively(false);
			if (childCount == useCameraId) {
				currentCamera = camera;
			}
			childCount++;
		}
		for(int i=0; i < cameraTargets.Count; i++){
			cameraTargets[i].SetActiveRecursively(false);
		}
		// An index past both lists makes this lookup throw.
		if (currentCamera == null) {
			int targetsId = useCameraId - childCount;
			currentCamera = cameraTargets[targetsId].transform;
		}
		currentCamera.gameObject.SetActiveRecursively(true);
	}

    void OnDrawGizmos(){
		Gizmos.color = new Color(.2f,.3f,3f, 0.35F);
		Gizmos.DrawSphere(transform.position+Vector3.up, 0.5f);
        Gizmos.DrawCube(transform.position,Vector3.one);
    }
	
	/// <summary>
	/// Selects nTarget by child index, else by its cameraTargets index offset by the child count,
	/// else appends it to cameraTargets and selects the new last index.
	/// </summary>
	public void switchToTarget (GameObject nTarget){
		for(int i=0; i<transform.GetChildCount(); i++) {
			if (transform.GetChild(i).gameObject == nTarget) {
				cameraId = i;
				swicthCamera();
				return;
			}
		}
		for(int i=0; i<cameraTargets.Count; i++) {
			if (cameraTargets[i]==nTarget) {
				cameraId = i + transform.GetChildCount();
				swicthCamera();
				return;
			}
		}
		cameraId = cameraTargets.Count + transform.GetChildCount();
		cameraTargets.Add(nTarget);
		swicthCamera();
	}
	
	/// <summary>
	/// Scales height, then the whole offset, relative to the parent. Parent at origin, cam at
	/// (0,2,-4), elevation 1.5, zoom 2: y becomes 3, then (0,3,-4) doubles to (0,6,-8). A camera
	/// named "FPS" is left unscaled.
	/// </summary>
	private Vector3 getCameraZoomVal (Transform cam){
        if(cam.name=="FPS")return cam.position;

        Vector3 pos=cam.position;
		//normal
		pos.y=cam.parent.position.y+(((cam.position.y-cam.parent.position.y))*elevationvalue);
		return cam.parent.position+((pos-cam.parent.position)*zoomvalue);
	}

	
	private float avoidWall(Transform cam){
		cameraPlacer.rotation=cam.rotation;

		Vector3 targetPos=getCameraZoomVal(cam);

		if (cameraAvoidWall){
			RaycastHit hit;
			Vector3 del=targetPos-player.position;

			// The ray ignores colliders on the layer of the player's parent object; on a hit,
			// cameraPlacer stops at the hit point instead of the zoomed position.
			int playerLayerMask=1<<player.parent.gameObject.layer;
			if (Physics.Raycast (player.position, del, out hit, del.magnitude,~playerLayerMask)){
				cameraPlacer.position=hit.point;
				return hit.distance;
			}
			cameraPlacer.position=targetPos;
		}else cameraPlacer.position=targetPos;
		return 1.0f;
	}

	private bool getFixedPlaces(){
		//patch
		rto.targetObject=player;
		if(cameraPlaces.place==null || cameraPlaces.target==null)return false;
		cameraPlacer.position=cameraPlaces.place.position;
		rto.targetObject=cameraPlaces.target;
		return true;
	}
	
	public void nextCamera(){
		cameraId++;
		// Wraps around the combined count: with 2 children and 1 target, index 2 becomes 3, which
		// is not below 3, so it returns to 0.
		if(cameraId>=transform.GetChildCount()+cameraTargets.Count)cameraId=0;
		swicthCamera();
		initPlaced=false;
	}

	void inputControlCamera(){
		float controlVal=Input.GetAxis ("Mouse ScrollWheel");
		// LeftControl turns the wheel into an elevation control. Any wheel movement or End forces
		// a fresh snap on the next update.
		if(Input.GetKey(KeyCode.LeftControl)){
			elevationvalue=Mathf.Clamp(elevationvalue+controlVal,0.0f,3.0f);
		}
		else {
			zoomvalue=Mathf.Clamp(zoomvalue+controlVal,0.5f,3.0f);
		}
		if(controlVal!=0)initPlaced=false;
		if(Input.GetKeyDown(KeyCode.PageDown)){
			nextCamera();
		}
		if(Input.GetKeyDown(KeyCode.End)){
			initPlaced=false;
		}
	}

	#region MainLoop
	public void iUpdate (float stepSize){
		if (player == null) {
			// Player was destroyed, 
			Destroy(this);
			return;
		}

		if(getFixedPlaces()){
			rto.iUpdate(false,0.1f);
		}
		else {
			inputControlCamera();

			Vector3 lastCamPos=transform.position-player.position; // ThdPsn
			lastCamPos.y=0;

			bool justPlaced=false;

			// The rig snaps to the player's pose when time advances, when a snap is pending, or in
			// FPS mode; otherwise cameraPlacer is not moved.
			if(stepSize!=0.0f || !initPlaced || fpsCam){
				if(!initPlaced) justPlaced=true;			
				initPlaced=true;
				transform.rotation=player.rotation;
				transform.position = player.position; // ThdPsn
				sourceMoved=true;
			}
			else {
				sourceMoved=false;
			}
			
				
			if(sourceMoved){
				avoidWall(currentCamera);
				suitableCamera=currentCamera;//select camera
			}
				
			// The first frame after a snap uses iStick to jump straight to the target; later
			// frames smooth through rto.iUpdate.
			if(!justPlaced){
				fpsCam=suitableCamera.name=="FPS";
				rto.iUpdate(lastCamera!=suitableCamera,stepSize);
				lastCamera=suitableCamera;

				if (fpsCam){//patch
					// In FPS mode the smoothed camera locks onto cameraPlacer once within 0.5
					// units.
					if (Vector3.Distance(followerChild.position,cameraPlacer.position)<0.5){
						followerChild.position=cameraPlacer.position;//to set fps mode
						followerChild.rotation=cameraPlacer.rotation;//to set fps mode
					}
				}
			}else{
				justPlaced=false;
				rto.iStick();
				if (fpsCam){//patch
					followerChild.position=cameraPlacer.position;//to set fps mode
					followerChild.rotation=cameraPlacer.rotation;//to set fps mode
				}
			}
		}

			// Runs in both branches, fixed places included.
			camera.position=followerChild.position;
			camera.rotation=followerChild.rotation;

            // Hides the player mesh when the camera is within 0.5 units of the player, as in an
            // FPS view.
            playerRenderer.enabled = Vector3.Distance(camera.position,player.position)>0.5;
	}
	#endregion

	void OnGUI(){
	}
}
