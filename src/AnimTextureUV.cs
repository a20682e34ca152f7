using UnityEngine;


public class AnimTextureUV : MonoBehaviour
{
	public int index = -1;
	public int uvAnimationTileX = 24; //Here you can place the number of columns of your sheet. The above sheet has 24
	public int uvAnimationTileY = 1; //Here you can place the number of rows of your sheet. The above sheet has 1.
	public float framesPerSecond = 10.0f;
	
	 private float lastTime;
	 public int totalFrames;
	 
	void Start()
	{
		totalFrames = uvAnimationTileX* uvAnimationTileY;
		lastTime= Time.time;
	}
	
	void Update ()
	{
	    float currTime= Time. time;
	    float gap= currTime- lastTime;
	    // At most one frame is advanced per Update, so the game's frame rate also caps the
	    // animation.
	    if (gap < (1.0f/framesPerSecond))
	    {
		        return;
	    }
	    lastTime= currTime;
	   	
		if (index < totalFrames - 1)
		{
			index++;
		}
		else
		{
			index = 0; 
		}
		
	    // For example, a 24x1 sheet gives a size of (1/24, 1), and frame 5 gives an offset of
	    // (5/24, 0). Rows count down from the top because UV y starts at the bottom.
	    Vector2 size= new Vector2(1.0f /uvAnimationTileX, 1.0f / uvAnimationTileY);
	    float u = index % uvAnimationTileX;
	    float v = index / uvAnimationTileX;
	    
	    Vector2 offset = new Vector2(u * size.x, 1.0f - size.y - v * size.y);
	
	    renderer.material.SetTextureOffset ("_MainTex", offset);
	    renderer.material.SetTextureScale ("_MainTex", size); 
	}
	
	void reset()
	{
		index = 0;
		lastTime= Time. time;
		
		if (Manager.Instance != null && Manager.Instance.Release == false)
			Debug.Log("reset tex");
	}
	
	void OnBecameVisible() 
	{
		enabled = true;
	}
	 
	/// <summary>
	/// Stops animating while no camera sees the object, and OnBecameVisible turns it back on.
	/// </summary>
	void OnBecameInvisible() 
	{
		enabled = false;
	}
}
