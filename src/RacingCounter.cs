/*
 * Shows a countdown overlay and a final-lap banner. Start looks up the 3, 2, 1 and go sprites,
 * plus an optional finalLap sprite, under fixed child paths and hides them. Count(c) shows only
 * the sprite for c and plays that number's clip; the go sprite hides itself after a second.
 * ShowFinalLap shows the banner for a given time.
 */
using UnityEngine;
using System.Collections;


public class RacingCounter : MonoBehaviour {

    private UISprite one;
    private UISprite two;
    private UISprite three;
    private UISprite go;
    private UISprite finalLap;

    public AudioClip count_1;
    public AudioClip count_2;
    public AudioClip count_3;

    public AudioClip finalLap_audio;

	// Use this for initialization
	void Start () {

        // These four child paths are required; only the finalLap path below is checked before use.
        one = transform.FindChild("Camera/Anchor/Panel/Sprite (1s)").GetComponent<UISprite>();
        two = transform.FindChild("Camera/Anchor/Panel/Sprite (2s)").GetComponent<UISprite>();
        three = transform.FindChild("Camera/Anchor/Panel/Sprite (3s)").GetComponent<UISprite>();
        go = transform.FindChild("Camera/Anchor/Panel/Sprite (0s)").GetComponent<UISprite>();
        Transform trFinalLap = transform.FindChild("Camera/Anchor/Panel/finalLap");
        if (trFinalLap)
        {
            finalLap = trFinalLap.GetComponent<UISprite>();
            finalLap.enabled = false;
        }
        one.enabled = false;
        two.enabled = false;
        three.enabled = false;
        go.enabled = false;
	}

    /// <summary>
    /// Hides all four sprites first, so at most one is visible; any value outside 0 to 3 leaves
    /// them all hidden. The number cases play their clip only when an AudioSource is attached, and
    /// 0 plays no sound.
    /// </summary>
    void Count(int c)
    {

        one.enabled = false;
        two.enabled = false;
        three.enabled = false;
        go.enabled = false;
        switch (c)
        {
            case 0:
                go.enabled = true;
                // disableGO hides the go sprite again one second later.
                StartCoroutine(disableGO());
                break;
            case 1:

                if (audio)
                {
                    audio.clip = count_1;
                    audio.Play();
                }
                one.enabled = true;
                break;
            case 2:

                if (audio)
                {
                    audio.clip = count_2;
                    audio.Play();
                }
                two.enabled = true;
                break;
            case 3:

                if (audio)
                {
                    audio.clip = count_3;
                    audio.Play();
                }
                three.enabled = true;
                break;
        }
    }

    IEnumerator disableGO()
    {

        yield return new WaitForSeconds(1);
        go.enabled = false;

    }


    public void ShowFinalLap(float time)
    {
        // As in Count, the sound plays only if an AudioSource is attached.
        if (finalLap_audio != null && audio)
        {
            audio.clip = finalLap_audio;
            audio.Play();
        }
        if (finalLap)
        {
            finalLap.enabled = true;
            // hideFinalLap is called by name after time seconds.
            Invoke("hideFinalLap", time);
        }
    }
    private void hideFinalLap()
    {
        finalLap.enabled = false;
     }
}
