/*
 * Chooses a landing point for a jump and moves the source transform there. While Space or the
 * joystick's "Jump" value is held, jumpStepSize grows up to 3 and findJumpPlace places this object
 * ahead of the source, testing each child as a candidate. A sideways sphere cast stops at walls, a
 * downward cast finds the ground, and checkJumpPlace chooses among the grounded hits, moving a
 * hidden sphere marker to the winner. When jumpAnimation is false, Jumping is set, and Update
 * moves the source toward the marker at 10 units per second until it arrives or, on the collision
 * path, is blocked at the sides.
 */
using UnityEngine;

public class jumpLocater : MonoBehaviour {

    public Transform source;
    public Transform suitableToJump;
    public float stepSize;
    public bool jumpAnimation;
    public bool showJumpLocations;
    
    
	// Use this for initialization
	void Start () {
        foreach (Transform t in transform)
        {
            // The children are the candidate landing points; they are shown only when
            // showJumpLocations is set.
            t.renderer.enabled = showJumpLocations;
        }
        suitableToJump = GameObject.CreatePrimitive(PrimitiveType.Sphere).transform;
        suitableToJump.hideFlags = HideFlags.HideInHierarchy;
        // The marker's collider is disabled so the sphere casts and the character controller
        // ignore it.
        suitableToJump.collider.enabled = false;
        suitableToJump.renderer.enabled = showJumpLocations;
        suitableToJump.parent = transform.parent;
        controller = source.GetComponent<CharacterController>();
	}

    
    /// <summary>
    /// Probes by moving the controller one unit down and then restoring the position. A drop of
    /// more than 0.1 means the source is in the air, reported as 100; otherwise the result is 0.
    /// </summary>
    public float playerInSpace()
    {
        Vector3 tPos = source.position;
        controller.Move(Vector3.down);
        if (Vector3.Distance(tPos, source.position) > 0.1)
        {
            source.position = tPos;
            return 100;
        }
        source.position = tPos;
        return 0;

    }
    /// <summary>
    /// Returns whether nPos should replace cPos. A candidate below the source beats one above it,
    /// one above never replaces one below, and otherwise the candidate nearer to the source
    /// horizontally wins.
    /// </summary>
    private bool checkJumpPlace(Vector3 cPos,Vector3 nPos)
    {
        float cHigh = cPos.y - source.position.y;
        float nHigh = nPos.y - source.position.y;
        if (cHigh > 0 && nHigh < 0)
            return true;
        if (cHigh < 0 && nHigh > 0)
            return false;
        Vector3 cDir = source.position - cPos; cDir.y = 0;
        cHigh = cDir.magnitude;
        cDir = source.position - nPos; cDir.y = 0;
        nHigh = cDir.magnitude;
        return cHigh > nHigh;

        
    }
    public float SphereRadius = 0.5f;
    public float JumpHeight = 1;
    
    
    private bool findJumpPlace()
    {
        if (playerInSpace() > 0.5)
        {
            return false;
        }

        inPlaceJump = false;
        // During the search the step is at least 1, although Update resets it to 0.5.
        jumpStepSize = Mathf.Max(jumpStepSize, 1);

        transform.rotation = source.rotation;
        // A negative stepSize places the probe behind the source instead of ahead.
        transform.position = source.position + source.forward * ((stepSize < 0) ? -jumpStepSize : jumpStepSize);
        if (suitableToJump)
            suitableToJump.renderer.material.color = Color.white;
        bool first = true;
        // Inverted below, this mask makes the casts ignore the source's own layer.
        int layerMask = 1 << source.gameObject.layer;
        
        
        foreach (Transform t in transform)
        {
            Vector3 pos = t.position;
            pos.y = transform.position.y + JumpHeight;
            
            
            Vector3 dir = t.position - source.position;
            dir.y = 0;
            dir.Normalize();
            RaycastHit hit1;
            // The horizontal cast from the source toward the candidate covers jumpStepSize. On a
            // hit, the ground probe starts at the hit point, so a wall shortens the jump.
            if (Physics.SphereCast(source.position + Vector3.up * SphereRadius, SphereRadius, dir, out hit1, jumpStepSize, ~layerMask))
            {//check if jump location location is suitable to jump , checking if there is a wall in the way
               
                pos = hit1.point ;
                pos.y = transform.position.y + JumpHeight;
               
            } 
            RaycastHit hit;
            // The downward cast covers twice JumpHeight. Candidates with no ground beneath them
            // never move the marker.
            if (Physics.SphereCast(pos, SphereRadius, Vector3.down, out hit, JumpHeight*2, ~layerMask))
            {//get the position of jump location a raycast straight to the ground

                pos.y = hit.point.y;
                
               
                // The first grounded candidate sets the marker; later ones replace it through
                // checkJumpPlace.
                if(first)
                {
                    suitableToJump.position = pos;
                    suitableToJump.rotation = t.rotation;
                    first = false;
                }
                else if (checkJumpPlace(suitableToJump.position,pos))
                {
                    suitableToJump.position = pos;
                    suitableToJump.rotation = t.rotation;
                }
            }
            else
            {
                pos.y = transform.position.y ;
            } 
        }
        // For a landing within about 0.6 units, the marker is set 0.1 above the source and the
        // start position is recorded for an in-place jump. Otherwise the marker is pulled back 0.5
        // units toward the source, so a distance of 2 becomes 1.5.
        if (Mathf.Abs(source.position.y - suitableToJump.position.y) < 0.1)
        {// if the difference is small do jump with collision otherwise use straigth jump
            Vector3 dir1 = suitableToJump.position - source.position;
            if (dir1.magnitude < 0.6f)
            {// if the suitableToJump is near source just reset source position and jump in place
                suitableToJump.position = source.position + Vector3.up * 0.1f;
                suitableToJump.rotation = source.rotation;
                
                inPlaceJump = true;
                oldPlayerPos = source.position;
            }
            else
            {
                suitableToJump.position = source.position + dir1.normalized * Mathf.Max(dir1.magnitude - 0.5f, 0);
            }

        }
        suitableToJump.renderer.material.color = Color.red;
     
         return true;
    }
    public float jumpStepSize = 0.5f;
    private CharacterController controller;
    private bool spaceDown;
    public bool Jumping = false;
   
    public bool inPlaceJump;
    private Vector3 oldPlayerPos;
    
    
    
   
	void Update () {
        if (source != null)
        {
            if (!Jumping)
            {
                if (Input.GetKey(KeyCode.Space) || JoyStick.getForceInput("Jump").z != 0)
                {
                    spaceDown = true;
                    // Holding the key adds the frame time to the step, capped at 3. The search
                    // runs each frame until it succeeds.
                    jumpStepSize = Mathf.Min(3, jumpStepSize + Time.deltaTime);
                    Jumping = findJumpPlace() && !jumpAnimation;
                }
                else
                {
                    if (spaceDown)
                    {
                        spaceDown = false;
                    }




                    jumpStepSize = 0.5f;

                }
            }
            else
            {

                if (suitableToJump)
                {
					// m is this frame's move toward the marker, at most 10 units per second.
					Vector3 m = Vector3.MoveTowards(source.position,suitableToJump.position,10 * Time.deltaTime) - source.position;
					
                    // A landing at about the same height moves through the controller, so walls
                    // stop it. Other jumps set the position directly and are not stopped by
                    // collisions.
                    jumpWithCollision = Mathf.Abs(source.position.y - suitableToJump.position.y) < 0.1;
                    if (jumpWithCollision)
                    {
                        
                        CollisionFlags flags = controller.Move(m);
                        flags &= CollisionFlags.Sides;
                        // The jump ends when the move is blocked at the sides.
                        if (flags == CollisionFlags.Sides)
                        {
                            
                            Jumping = false;
                        }
                    }
                    else
                    {
                        source.position += m;
                       
						
                    }
                    // Arrival means being within 0.1 units of the marker. For an in-place jump,
                    // the marker is put back at the position recorded at takeoff.
                    if (Vector3.Distance(source.position, suitableToJump.position) < 0.1)
                    {
                        
                        if (inPlaceJump)
                        {
                            
                            inPlaceJump = false;
                            suitableToJump.position = oldPlayerPos;
                           
                        }

                        Jumping = false;
                       
                    }
                }
                else
                {
                    Jumping = false;
                }
            }
        }
	}
    public bool jumpWithCollision = false;
   
}
