/*
 * Count(c) sets every renderer's vertical texture offset to 0, then sets renderer c's to 0.5. A c
 * at or past the array length leaves all at 0. disableAllLights has no yield, so it runs at once
 * when called.
 */
using UnityEngine;
using System.Collections;

public class RacingLightsController : MonoBehaviour {
	
	public MeshRenderer[] mRender;
	
	void Start () {
		mRender[0].material.mainTextureOffset = new Vector2(mRender[0].material.mainTextureOffset.x, 0.5f);
	}
	
	IEnumerator disableAllLights(int secs) {
		foreach(MeshRenderer r in mRender) {
			r.material.mainTextureOffset = new Vector2(r.material.mainTextureOffset.x, 0f);
		}
		return null;
	}
	
	public void Count(int c) {
		disableAllLights(0);
		if(c < mRender.Length) {
			mRender[c].material.mainTextureOffset = new Vector2(mRender[c].material.mainTextureOffset.x, 0.5f);
		}
	}
}
