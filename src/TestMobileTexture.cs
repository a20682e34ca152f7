/*
 * Test harness that draws one on-screen button to toggle a MobileMovieTexture between playing and
 * paused, and logs when the movie finishes outside release builds.
 */
using UnityEngine;

[RequireComponent(typeof(MobileMovieTexture))]

public class TestMobileTexture : MonoBehaviour {

    private MobileMovieTexture m_movieTexture;
	// Use this for initialization
	void Awake () {
        m_movieTexture = GetComponent<MobileMovieTexture>();
        // RequireComponent makes this GetComponent find the texture, so the finished handler can
        // be subscribed here.
        m_movieTexture.onFinished += OnFinished;
	}

    void OnFinished(MobileMovieTexture sender)
    {
        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log(sender.Path + " has finished ");
    }

    void OnGUI()
    {
        // The label follows isPlaying, so a paused movie shows Play.
        if (GUI.Button(new Rect(0, 0, 100, 100), m_movieTexture.isPlaying ? "Pause" : "Play"))
        {
            if (m_movieTexture.isPlaying)
            {
                m_movieTexture.pause = true;
            }
            else
            {
                // Not playing with pause set means paused, so the movie is unpaused rather than
                // restarted.
                if (m_movieTexture.pause)
                {
                    m_movieTexture.pause = false;
                }
                else
                {
                    m_movieTexture.Play();
                }
            }
        }
    }
}
