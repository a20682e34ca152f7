/*
 * Implements a road obstacle that fines the player when the racing system's car hits it. Animated
 * obstacles slide at a constant local velocity and are removed after a time taken from the parent
 * area's street width. After a collision, static obstacles are knocked away and removed, while
 * alife ones stay in place.
 */
using UnityEngine;
[System.Serializable]
public class fineData
{
    public int fineMoney = 500;
    public int fineBlackPoints = 2;
    public fineData(int fineM,int fineBP)
    {
      
            fineMoney = fineM;
            fineBlackPoints=fineBP;
       
    }
}
public class carObstacles : MonoBehaviour {
    public bool animated;
    public bool alife;

    /// <summary>
    /// Field initializers run before the constructor body, so this instance holds 10 money and 1
    /// black point, not 500 and 2.
    /// </summary>
    public fineData trafficFine = new fineData(10,1);

    
    
    public Vector3 speed = Vector3.zero;

    Vector3 sposition = Vector3.zero;

    private float startTime;
    float streetWidth = 8;
	// Use this for initialization
	void Start () {
        
        if (animated)
        {
          
            // Animated obstacles need a parent transform. An obslaclesArea on that parent replaces
            // the default width of 8.
            obslaclesArea obAres = transform.parent.GetComponent<obslaclesArea>();
            if (obAres)
            {
                streetWidth = obAres.streetWidth;
            }
        }
	}

	// Update is called once per frame
	void Update () {
        if (animated)
        {
            // startTime is set on the first animated frame.
            if (startTime == 0)
            {
                startTime = Time.time;
            }

            
            
          
            gameObject.transform.localPosition += speed * Time.deltaTime;
            // streetWidth is compared against seconds. With the default 8 and a first frame at 3.0
            // s, each frame from 11.0 s on schedules destruction one second later.
            if (Time.time > startTime + streetWidth)
            {
                Object.DestroyObject(gameObject,1);
            }
            
        }
	}
    bool carObstacle(GameObject obj)
    {
        RacingSystem racingSystem = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
        if (obj != racingSystem.carObject)
            return false;
        // A hit on a moving or living obstacle is reported to the test time limit and fined 1000
        // cash and 12 black points. Any other hit costs 200 and 2.
        if(animated||alife)
        {
            testDriveTimeLimit tdtL = FindObjectOfType(typeof(testDriveTimeLimit)) as testDriveTimeLimit;
            tdtL.carHiteSomeOne();
            driveAcademyInterface.addNewFine("RunOver",1000,12);
            
        }
        else
        {
            driveAcademyInterface.addNewFine("Collision",200,2);
        }
        return true;

    }

       
    void OnCollisionEnter(Collision collision) {


        if (!carObstacle(collision.gameObject))
            return;
        
        if (alife)
            return;
        if (animated)
        {
            Destroy(gameObject);
        }
        else
        {
            // when a car hits it, move the object in the oppisite direction for 2 sec then delete

            Vector3 v = collision.relativeVelocity;
            rigidbody.AddForce(v);
            // With the collider off, later contacts during the two seconds cannot reach
            // carObstacle and charge another fine.
            collider.enabled = false;
            Object.DestroyObject(gameObject, 2);
        }
	
         }
}
