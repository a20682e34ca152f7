/*
 * Scrolls a texture on one of the renderer's materials by accumulating uvAnimationRate per second
 * into an offset.
 */
using UnityEngine;

public class AnimatedUVs : MonoBehaviour {
	
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	public string textureName = "_MainTex";
	
	Vector2 uvOffset = Vector2.zero;
	
	void LateUpdate() 
	{
		// The offset keeps growing even while the renderer is disabled, so the scroll resumes
		// where it would have been and doesn't jump back.
		uvOffset += ( uvAnimationRate * Time.deltaTime );
		if(renderer.enabled)
		{
			renderer.materials[materialIndex].SetTextureOffset( textureName, uvOffset );
		}
	}
	
	public int materialIndex = 0;
}
