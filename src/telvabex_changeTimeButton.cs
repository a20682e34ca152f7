/*
 * Cycles timeLabel through the times values, shown in minutes but saved in seconds under gameTime.
 * On enable, the saved time is shown if its minute value is listed; otherwise the first entry is
 * shown and saved. Each click moves to the next entry, wrapping at the end.
 */
using UnityEngine;

// Change time of time trail mode between (5,10,15,20 ,25, 30) min
public class telvabex_changeTimeButton : MonoBehaviour {

    public int[] times;
    public UILabel timeLabel;

	// Use this for initialization
	void Start () {
	}


    void OnEnable()
    {
        if (times.Length > 0)
        {
            bool foundTime = false;
            int time = PlayerPrefsWrapper.GetInt("gameTime", 5 * 60);
            // Integer division drops any remainder: 330 seconds gives 5, so it matches a listed 5
            // even though 300 is not what is stored.
            int timeInPlayerPref = (time / 60); // converting seconds to minutes
            foreach (int n in times)
            {
                if (n == timeInPlayerPref)
                {
                    foundTime = true;
                    break;
                }
            }

            if (foundTime)
            {
                timeLabel.text = (time / 60).ToString();
            }
            else
            {
                timeLabel.text = times[0].ToString();
                PlayerPrefsWrapper.SetInt("gameTime", times[0] * 60);
            }

        }
    }

    void OnClick()
    {
        for (int i = 0; i < times.Length; i++)
        {
            if (times[i].ToString() == timeLabel.text)
            {
                int j = i + 1;

                if (j >= times.Length)
                {
                    j = 0;
                }

                timeLabel.text = times[j].ToString();
                // Saved in seconds: choosing 10 stores 600.
                PlayerPrefsWrapper.SetInt("gameTime", times[j] * 60);
                break;
            }
        }
    }
}
