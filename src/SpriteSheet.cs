using UnityEngine;

public class SpriteSheet : MonoBehaviour {
			
	//UV Tiling
	public int _uvTieX = 1;
    public int _uvTieY = 1;
	public int _fps = 10;
	
	private Vector2 _size;
	private Renderer _myRenderer;
	private int _lastIndex = -1;
	
	//Use this for initialization
	void Start () 
	{
		// Cell size in UV space; with 4×2 tiles each cell is 0.25 by 0.5.
		_size = new Vector2(1.0f / _uvTieX, 1.0f / _uvTieY);
		_myRenderer = renderer;
		if (_myRenderer == null) {
			this.enabled = false;
		}
	}
	
	//Update is called once per frame
	void Update () 
	{
		//Calculate index
        int index = (int)(Time.timeSinceLevelLoad * _fps) % (_uvTieX * _uvTieY);
		// repeat when exhausting all cells
		
		//Split into x and y indexes
		if(index != _lastIndex)
		{
            // Frames run left to right, then row by row; with 4 columns, frame 5 is u = 1, v = 1.
            int u = index % _uvTieX;
            int v = index / _uvTieX;
			
			//Build offset
			//v coordinate is the bottom of the image in opengl so we need to invert.
            Vector2 offset = new Vector2(u * _size.x, 1.0f - _size.y - v * _size.y);

			// Material and scale are set only when the frame changes, not every update.
			_myRenderer.material.SetTextureOffset("_MainTex", offset);
			_myRenderer.material.SetTextureScale("_MainTex", _size);
			
			//update last index
			_lastIndex = index;
		}
	}
}
