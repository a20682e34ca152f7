/*
 * Shrinks this camera's viewport to a size.x by size.y rectangle placed in the screen corner set
 * by alighnment; this is computed once in Start.
 */
using UnityEngine;

public class SpeedoHUD : MonoBehaviour {
	
	public enum SpeedoMeterAlighn {
		
		TopLeft,
		
		TopRight,
		
		BottomLeft,
		
		BottomRight,
		
	}
	
	public Vector2 size;
	
	Vector2 offset;
	
	public SpeedoMeterAlighn alighnment = SpeedoMeterAlighn.BottomRight;
	
	// Use this for initialization
	void Start () {
		
		// Viewport coordinates run from 0 to 1 starting at the bottom left; for example, size
		// (0.25, 0.3) with TopRight gives offset (0.75, 0.7).
		switch(alighnment)
		{
			
			case SpeedoMeterAlighn.TopLeft :
				
				offset.x = 0.0f;
				offset.y = 1.0f - size.y;
				
				break;
				
			case SpeedoMeterAlighn.TopRight :
				
				offset.x = 1.0f - size.x;
				offset.y = 1.0f - size.y;

				break;
				
			case SpeedoMeterAlighn.BottomLeft :
				
				offset.x = 0.0f;
				offset.y = 0.0f;
				
				break;
				
			case SpeedoMeterAlighn.BottomRight :
				
				offset.x = 1.0f - size.x;
				offset.y = 0.0f;

				break;
				
		}
		
		camera.rect = new Rect(offset.x, offset.y, size.x, size.y);
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
