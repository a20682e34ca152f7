/*
 * Feeds the material's _BumpAmt from the distance moved since the last frame, scaled by 25 and
 * eased toward that target with SmoothStep.
 */
using UnityEngine;

public class cameraWaterPower : MonoBehaviour {

	Vector3 lastPos;
	float Distortion;
	// Use this for initialization
	void Start () {
      lastPos = transform.position;
    }
	
	// Update is called once per frame
	void Update () {
      Distortion = Mathf.SmoothStep(Distortion,
                                    Vector3.Distance(lastPos,
                                                     transform.position)*
                                    25f,
                                    Time.deltaTime*10f);
      
      renderer.material.SetFloat("_BumpAmt", Distortion);

      lastPos = transform.position;
	
	}
}
