/*
 * A PlayMaker action that moves a GameObject with iTween along a path built from the children of
 * rootPathObject. OnEnter keeps only the children whose OtherCarSpawner has hasCar set and sorts
 * them by id into trChildList. It can also rewrite vectors from their positions, then calls
 * DoiTween. DoiTween fills an iTween option hashtable and starts iTween.MoveTo. DoiTween reads the
 * trChildList that OnEnter fills, so it depends on OnEnter running first. OnDrawGizmos previews a
 * path from transforms and vectors rather than from trChildList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Changes a GameObject's position over time to a supplied destination.
	/// </summary>
	[ActionCategory("iTween")]
	[Tooltip("Changes a GameObject's position over time to a supplied destination.")]
	public class iTweenMoveToPath : iTweenFsmAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;

		[Tooltip("iTween ID. If set you can use iTween Stop action to stop it by its id.")]
		public FsmString id;

		[Tooltip("Move To a transform position.")]
		public FsmGameObject transformPosition;

		[Tooltip("Position the GameObject will animate to. If Transform Position is defined this is used as a local offset.")]
		public FsmVector3 vectorPosition;
		
		[Tooltip("The time in seconds the animation will take to complete.")]
		public FsmFloat time;
		
		[Tooltip("The time in seconds the animation will wait before beginning.")]
		public FsmFloat delay;
		
		[Tooltip("Can be used instead of time to allow animation based on speed. When you define speed the time variable is ignored.")]
		public FsmFloat speed;
		
		[Tooltip("The shape of the easing curve applied to the animation.")]		
		public iTween.EaseType easeType = iTween.EaseType.linear;
		
		[Tooltip("Whether to animate in local or world space.")]				
		public Space space;
		
		[Tooltip("The type of loop to apply once the animation has completed.")]
		public iTween.LoopType loopType;
		
		[Tooltip("Whether or not the GameObject will orient to its direction of travel. False by default.")]
		[ActionSection("LookAt")]		
		public FsmBool orientToPath;

		[Tooltip("A target object the GameObject will look at.")]
		public FsmGameObject lookAtObject;

		[Tooltip("A target position the GameObject will look at.")]	
		public FsmVector3 lookAtVector;
		
		[Tooltip("The time in seconds the object will take to look at either the Look Target or Orient To Path. 0 by default")]		
		public FsmFloat lookTime;
		
		[Tooltip("Restricts rotation to the supplied axis only.")]
		public AxisRestriction axis;

		[ActionSection("Path")]
		public FsmOwnerDefault rootPathObject;
		/// <summary>
		/// Rebuilt and sorted by OnEnter on every entry; DoiTween turns these objects into the
		/// waypoint path.
		/// </summary>
		private List<GameObject> trChildList;

		[Tooltip("Whether to automatically generate a curve from the GameObject's current position to the beginning of the path. True by default.")]
		public FsmBool moveToPath;
		
		[Tooltip("How much of a percentage (from 0 to 1) to look ahead on a path to influence how strict Orient To Path is and how much the object will anticipate each curve.")]
		public FsmFloat lookAhead;

		[Tooltip("A list of objects to draw a Catmull-Rom spline through for a curved animation path.")]
		public FsmGameObject[] transforms;

		[Tooltip("A list of positions to draw a Catmull-Rom through for a curved animation path. If Transform is defined, this value is added as a local offset.")]
		public FsmVector3[] vectors;
		
		[Tooltip("Reverse the path so object moves from End to Start node.")]
		public FsmBool reverse;
		/// <summary>
		/// Scratch buffer for computed waypoint positions, reallocated by OnDrawGizmos and DoiTween
		/// each time they build a path.
		/// </summary>
		private Vector3[] tempVct3;

		/// <summary>
		/// When true, OnEnter replaces vectors with one entry per collected child. DoiTween's
		/// reverse branch then adds a fixed 0.5 upward offset instead of reading vectors.
		/// </summary>
		[Tooltip("Reverse the path so object moves from End to Start node.")]
		public FsmBool loadVectorsFromRootObject;

		public override void OnDrawGizmos()
		{
			// A path needs at least two points, so with fewer nothing is drawn. Each point is the
			// transform's world position plus the matching vector, or the vector alone when the
			// transform is None or null. For example, a transform at (2,0,0) with vector (0,1,0)
			// gives (2,1,0). vectors is indexed in step with transforms.
			if (transforms.Length >= 2) 
			{
				tempVct3 = new Vector3[transforms.Length];
				for (var i = 0; i < transforms.Length; i++) 
				{
					if (transforms[i].IsNone)
					{
						tempVct3[i] = vectors[i].IsNone ? Vector3.zero : vectors[i].Value;
					}
					else
					{
						if (transforms[i].Value == null) {
							tempVct3[i] = vectors[i].IsNone ? Vector3.zero : vectors[i].Value;
						} else {
							tempVct3[i] = transforms[i].Value.transform.position + (vectors[i].IsNone ? Vector3.zero : vectors[i].Value);
						}
					}
				}
				iTween.DrawPathGizmos(tempVct3, Color.yellow);
			}
		}
		
		/// <summary>
		/// UseVariable fields start as None, so DoiTween falls back to its own defaults: speed None
		/// means time is used, and lookAhead None means 1. The path arrays start empty.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			
			id = new FsmString{UseVariable = true};
			transformPosition = new FsmGameObject {UseVariable = true};
			vectorPosition = new FsmVector3 {UseVariable = true};
			time = 1f;
			delay = 0f;
			loopType = iTween.LoopType.none;
			speed = new FsmFloat {UseVariable = true};
			space = Space.World;
			// orientToPath starts as a set value of true rather than None, so DoiTween sends
			// orienttopath unless it is switched to None.
			orientToPath = new FsmBool {Value = true};
			lookAtObject = new FsmGameObject { UseVariable = true };
			lookAtVector = new FsmVector3 { UseVariable = true };
			lookTime = new FsmFloat { UseVariable = true };
			moveToPath = true;
			lookAhead = new FsmFloat { UseVariable = true };
			transforms = new FsmGameObject[0];
			vectors = new FsmVector3[0];
			tempVct3 = new Vector3[0];
			axis = AxisRestriction.none;
			reverse = false;
			loadVectorsFromRootObject = false;
		}
		
		public override void OnEnter()
		{
			OnEnteriTween(gameObject);

			// Any loop type other than none is reported to the base class through IsLoop(true).
			if (loopType != iTween.LoopType.none)
			{
				IsLoop(true);
			}
			
			
            // Every direct child of the root is read for an OtherCarSpawner, and only those whose
            // hasCar is set become waypoints.
            GameObject thisObj = Fsm.GetOwnerDefaultTarget(rootPathObject);
            int count = thisObj.transform.GetChildCount();

            List<OtherCarSpawner> childrenList = new List<OtherCarSpawner>();

            foreach (Transform child in thisObj.transform)
            {
                OtherCarSpawner cSpawn = child.gameObject.GetComponent<OtherCarSpawner>();
                if (cSpawn.hasCar)
                {
                    childrenList.Add(cSpawn);
                }
            }

            // sort...
            childrenList.Sort(delegate(OtherCarSpawner ocs1, OtherCarSpawner ocs2) { return ocs1.id.CompareTo(ocs2.id); });


            // sorted list...
            trChildList = new List<GameObject>();
            // After the sort by id, waypoint order follows ascending spawner id rather than
            // hierarchy order. For example, children with ids 3, 1, 2 become waypoints 1, 2, 3.
            foreach (OtherCarSpawner obj in childrenList)
            {
                trChildList.Add(obj.gameObject);
            }
        
            if (Manager.Instance != null && !Manager.Instance.Release)
            {
                Debug.Log("I have " + trChildList.Count + " children.");
            }

       
            // Rebuilds vectors to match trChildList one to one, each holding the child's world
            // position raised 0.5 units. For example, a child at (4,0,7) gives (4,0.5,7). This
            // replaces whatever vectors held before.
            if (loadVectorsFromRootObject.Value == true)
            {
                // reset the waypoints array...
                vectors = new FsmVector3[trChildList.Count];

                for (int i = 0; i < trChildList.Count; i++)
                {
                    vectors[i] = new FsmVector3();
                }

                for (int i = 0; i < trChildList.Count; i++)
                {
                    vectors[i].Value = new Vector3(trChildList[i].transform.position.x,
                                                    trChildList[i].transform.position.y+.5f,
                                                    trChildList[i].transform.position.z);
                }
            }
     
			DoiTween();
		}
		
		public override void OnExit()
		{
			OnExitiTween(gameObject);
		}

		private Vector3 GetVectorOffset(int i)
		{
			// Returns the offset for waypoint i, or zero when vectors has no entry i or that entry
			// is None, so trChildList may be longer than vectors.
			return (i < vectors.Length && !vectors[i].IsNone) ? vectors[i].Value : Vector3.zero;
		}
		
		private void DoiTween ()
		{
			// null check
			
			var goTarget = Fsm.GetOwnerDefaultTarget(gameObject);
			// Without a resolved target there is nothing to move, so no tween starts.
			if (goTarget == null)
			{
				return;
			}

            // init
			var vPos = vectorPosition.IsNone ? Vector3.zero : vectorPosition.Value;

			// local or global
			if (!transformPosition.IsNone && transformPosition.Value)
			{
				// In world space, or when the target has no parent, the destination is the
				// transform's world position plus vPos. Otherwise it is converted into the
				// parent's local space to match islocal. For example, a transform at (10,0,0) and
				// an unrotated, unscaled parent at (4,0,0) with vPos (0,1,0) give (6,1,0).
				if (space == Space.World || goTarget.transform.parent == null)
				{
					vPos = transformPosition.Value.transform.position + vPos;
				}
				else
				{
					vPos = goTarget.transform.parent.InverseTransformPoint(transformPosition.Value.transform.position) + vPos;
				}
			}

            // iTween reads its options from this hashtable by key name. A set speed replaces time;
            // otherwise time is used, or 1 second when time is None.
            var hash = new Hashtable();
			
			// vector
			hash.Add("position",vPos);
			
			// speed or time
			hash.Add(speed.IsNone ? "time" : "speed", speed.IsNone ? (time.IsNone ? 1.0f : time.Value) : speed.Value );
			
			// delay
			hash.Add("delay", delay.IsNone ? 0.0f : delay.Value);
			
			// easetype
			hash.Add("easetype", easeType);
			
			// looptype
			hash.Add("looptype", loopType);
			
			// callback
			hash.Add("oncomplete", "iTweenOnComplete");
			hash.Add("oncompleteparams", itweenID);
			
			// callback
			hash.Add("onstart", "iTweenOnStart");
			hash.Add("onstartparams", itweenID);	
			
			// ignore timescale
			hash.Add("ignoretimescale", realTime.IsNone ? false : realTime.Value);
			
			// id
			hash.Add("name", id.IsNone ? string.Empty : id.Value);
			
			//local or global
			hash.Add("islocal", space == Space.Self);
			
			// axis restrictions
			
			hash.Add("axis", (axis == AxisRestriction.none)?string.Empty:Enum.GetName(typeof(AxisRestriction), axis));
			
			// optional if set
			if (!orientToPath.IsNone)
			{
				// orienttopath is sent only when orientToPath is not None.
				hash.Add("orienttopath", orientToPath.Value);
			}
			
			if (!lookAtObject.IsNone)
			{
				// A look-at object takes precedence, and lookAtVector then acts as an offset from
				// it. For example, an object at (0,0,5) with vector (0,2,0) gives the target
				// (0,2,5). Without an object, lookAtVector alone is the target.
				hash.Add("looktarget", lookAtVector.IsNone ? lookAtObject.Value.transform.position : lookAtObject.Value.transform.position + lookAtVector.Value);
			} 
			else if (!lookAtVector.IsNone)
			{
				hash.Add("looktarget", lookAtVector.Value);
			}

			// looktime is added only when some look target was set, and defaults to 0.
			if (!lookAtObject.IsNone || !lookAtVector.IsNone)
			{
				hash.Add("looktime", (lookTime.IsNone ? 0f : lookTime.Value) );
			}

			// set path if available
			if (trChildList.Count >= 2)
			{
				// Waypoints are built only when trChildList holds two or more objects. With fewer,
				// the tween is a plain move to vPos without path, movetopath or lookahead.
				tempVct3 = new Vector3[trChildList.Count];
				// The reverse branch fills tempVct3 from the end, so child i lands at index
				// Length-1-i; with three children, child 0 becomes the last waypoint. Points use
				// world or local position according to space. They add 0.5 up when vectors were
				// loaded from the root object, and the vector offset otherwise.
				if(!reverse.IsNone && reverse.Value)
				{  
					for (var i = 0; i < trChildList.Count; i++) 
					{
						if (trChildList[i] == null)
						{
							tempVct3[tempVct3.Length - 1 - i] = GetVectorOffset(i);
						}
						else
						{
							if (trChildList[i] == null) {
								tempVct3[tempVct3.Length - 1 - i] = GetVectorOffset(i);
							} else {
								tempVct3[tempVct3.Length - 1 - i] = (space == Space.World ? trChildList[i].transform.position : trChildList[i].transform.localPosition) + (loadVectorsFromRootObject.Value ? new Vector3(0f, .5f, 0f) : GetVectorOffset(i));
							}
						}
					}
				}
				else
				{
					for (var i = 0; i < trChildList.Count; i++) 
					{
						if (trChildList[i] == null)
						{
							tempVct3[i] = GetVectorOffset(i);
						}
						else
						{
							if (trChildList[i] == null) {
								tempVct3[i] = GetVectorOffset(i);
							} else {
								// World-space waypoints use the child position raised 0.5 units
								// and ignore vectors; local space uses world coordinates when the
								// target has no parent.
								if (space == Space.World)
								{
                                    tempVct3[i] = new Vector3(trChildList[i].transform.position.x,
                                                                trChildList[i].transform.position.y + .5f,
                                                                trChildList[i].transform.position.z);
								}
								else
								{
									var vector3 = GetVectorOffset(i);
									// With a parent, the child's world position is moved into the
									// parent's coordinates before the offset is added, matching
									// how vPos is handled for islocal.
									tempVct3[i] = goTarget.transform.parent == null ? trChildList[i].transform.position + vector3 : goTarget.transform.parent.InverseTransformPoint(trChildList[i].transform.position) + vector3;
								}
							}
						}
					}
				}

				
				// movetopath defaults to true and lookahead to 1 when those fields are None.
				hash.Add("path",tempVct3);
	            hash.Add("movetopath", moveToPath.IsNone ? true : moveToPath.Value);
	            hash.Add("lookahead", lookAhead.IsNone ? 1f : lookAhead.Value);
			}
			
			itweenType = "move";
			iTween.MoveTo(goTarget, hash);
		}
	}
}
