/*
 * Cycles timeLabel through the times values as a lap count stored under LapNumber. On enable, the
 * saved count (1 when none) is kept if it is listed; otherwise the first entry replaces it. Each
 * click moves to the next entry, wrapping at the end.
 */
using UnityEngine;

// Change number of lap at path and time trail mode
public class telvabex_changeLapButton : MonoBehaviour {

    public int[] times;
    public UILabel timeLabel;

	// Use this for initialization
	void Start () {
	}


    void OnEnable()
    {
        // An empty list leaves both the label and the saved value untouched.
        if (times.Length > 0)
        {
            bool foundLap = false;
            int lap = PlayerPrefsWrapper.GetInt("LapNumber", 1);
            foreach (int n in times)
            {
                if (n == lap)
                {
                    foundLap = true;
                    break;
                }
            }

            if (foundLap)
            {
                timeLabel.text = lap.ToString();
            }
            else
            {
                timeLabel.text = times[0].ToString();
                PlayerPrefsWrapper.SetInt("LapNumber", times[0]);
            }

        }
    }

    void OnClick()
    {
        for (int i = 0; i < times.Length; i++)
        {
            // The position in the list comes from the label text, so clicks change nothing unless
            // the label shows a listed value.
            if (times[i].ToString() == timeLabel.text)
            {
                int j = i + 1;

                if (j >= times.Length)
                {
                    j = 0;
                }

                timeLabel.text = times[j].ToString();
                PlayerPrefsWrapper.SetInt("LapNumber", times[j]);
                break;
            }
        }
    }
}
