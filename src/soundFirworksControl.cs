/*
 * Switches a fireworks display on whether controlValue is zero or not. A non-zero value activates
 * the fireworks, enables their sounds and shows the hiScoreObject set; zero hides them and shows
 * lowScoreObject instead. update applies this state. It runs when the controlValue setter receives
 * a new value, and from Update whenever the value differs from the one last seen, which also picks
 * up direct edits to m_controlValue.
 */
using UnityEngine;

public class soundFirworksControl : MonoBehaviour {
	
	[System.Serializable]
	public class goLevel
	{
		public int level ;
		public GameObject[] objects ;
	}
	
	public AnimTextureUV[] fireworks = new AnimTextureUV[0] ;
	
	public GameObject[] sounds = new GameObject[0] ;
	

	public GameObject[] lowScoreObject = new GameObject[0] ;

	public GameObject[] hiScoreObject = new GameObject[0] ;
	
	
	public goLevel[] rectionObjects ; 
	
	public int m_controlValue = 0;

	/// <summary>
	/// Starts at -1, so the first Update applies the state for any starting value other than -1.
	/// </summary>
	private int l_controlValue = -1;
	
	public int controlValue
	{
		get
		{
			return m_controlValue ;
		}
		
		set
		{
			if ( m_controlValue != value )
			{
				m_controlValue = value;
				update ();
			}
		}
	}
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	void update ()
	{
		
		bool active = m_controlValue == 0 ? false : true ;
		
		foreach ( AnimTextureUV t in fireworks )
		{
			t.gameObject.SetActiveRecursively( active );
			// Every firework's index is reset on each switch, whether the fireworks are being
			// turned on or off.
			t.index = -1 ;
		}
		
		foreach ( GameObject s in sounds )
		{
			s.audio.enabled = active ;
		}
		
		foreach ( GameObject obj in lowScoreObject )
		{
			obj.SetActiveRecursively( !active );
			// Low-score animations are reset only when they are being shown; high-score ones below
			// follow the same rule.
			if ( !active )
			{
				AnimTextureUV anim = obj.GetComponent<AnimTextureUV>();
				if ( anim )
				{
					anim.index = -1 ;
				}
			}
		}

		foreach ( GameObject obj in hiScoreObject )
		{
			obj.SetActiveRecursively( active );
			if ( active )
			{
				AnimTextureUV anim = obj.GetComponent<AnimTextureUV>();
				if ( anim )
				{
					anim.index = -1 ;
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		if ( l_controlValue != controlValue )
		{
			update();			
		}
		
		l_controlValue = controlValue;
	}
}
