/*
 * Makes a pickup that rotates in place, is collected when a car touches it, and is then hidden and
 * removed. An empty itemName gets a random catalog entry at start. Cars are recognised by a
 * CarControl on the colliding object, or two levels above a trigger collider, and collection goes
 * through ItemsDesc.captureObject, which calls back into hideOrDestroy.
 */
using UnityEngine;

public class pickableObject : MonoBehaviour
{
	[HideInInspector]
	public string itemName;
	public float hideDuration;
	
	private float timeToShow;
		
	RacingSystem system;
	
	public Vector3 rotateSpeed = Vector3.zero;
	
	public Vector2 boostForce = new Vector2( 20f, 2f );
	
	CommentaryManager commentaryManager;
	
	void Start ()
	{
		if( itemName == string.Empty )
			ItemsDesc.assignRandItem( this );
		
		system = FindObjectOfType( typeof( RacingSystem ) ) as RacingSystem;
		
		GameObject cm = GameObject.Find( "CommentaryManager" );
		if( cm != null )
			commentaryManager = cm.GetComponent<CommentaryManager>();
	}
	
	void OnCollisionEnter ( Collision collision )
	{
		print( "OnCollisionEnter  " + collision );
		CarControl player = collision.gameObject.GetComponent<CarControl>();
		if( player != null )
			ItemsDesc.captureObject( this );
	}
	
	void OnTriggerEnter ( Collider collision )
	{
		// A hidden pickup has its collider disabled by the visible setter, so it is ignored here.
		if( !collider.enabled )
			return;
		
		Transform parent = collision.transform.parent;
		if( parent == null )
			return;
		
		Transform body = parent.parent;
		if( body == null )
			return;
		
		CarControl player = body.GetComponent<CarControl>();
		if( player != null )
			ItemsDesc.captureObject( this );
		
		if( player != null && itemName == "Boost" )
		{
			ApplyBoost ac = body.GetComponent<ApplyBoost>();
			if( ac == null )
			{
				// A newly added booster starts disabled and is initialised before use.
				ac = body.gameObject.AddComponent<ApplyBoost>();
				ac.enabled = false;
			}
			if( ac.system == null )
				ac.Init();
			
			ac.Boost( 4 );
		}
		else if( itemName == "Food" )
		{
			gameObject.SendMessage( "ProcessFoodFor", body, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	void Update ()
	{
		//if not visible, count down to showing again
		if( !visible )
		{
			timeToShow -= Time.deltaTime;
			if( timeToShow <= 0f )
				visible = true;
			return;
		}
		
		//rotate it
		transform.rotation *= Quaternion.Euler( rotateSpeed * Time.deltaTime );
	}
	
	bool visible
	{
		get
		{
			// Without a Renderer, visibility falls back to a UITextureDynamic's enabled flag, and
			// is false when neither exists.
			if( renderer == null )
			{
				UITextureDynamic dt = GetComponent<UITextureDynamic>();
				if( dt != null )
					return dt.enabled;
				else
					return false;
			}
			else
				return renderer.enabled;
		}
		
		set
		{
			if( renderer == null )
			{
				UITextureDynamic dt = GetComponent<UITextureDynamic>();
				if( dt != null )
					dt.enabled = value;
			}
			else
				renderer.enabled = value;
			
			collider.enabled = value;
		}
	}
	
	public void hideOrDestroy ()
	{
		visible = false;
		
		timeToShow = hideDuration;
		
		if( Network.isClient || Network.isServer )
		{
			if( gameObject.networkView )
			{
				// Buffered RPCs for this view are cleared so peers that join later do not replay
				// them for a removed object.
				Network.RemoveRPCs( gameObject.networkView.viewID );
				Network.Destroy( gameObject );
			}
		}
		else
			Destroy( gameObject );
	}
}
