/*
 * Cycles a label through the aiPlayers values and saves the shown value as gameAIPlayers. On
 * enable, the saved value (0 when none) is shown if it is in the list; otherwise the first entry
 * is shown and saved. Each click moves to the next entry, wrapping to the first.
 */
using UnityEngine;


// Changes the number of AI player at time trail mode
public class telvabex_changeAIPlayerButton : MonoBehaviour {

    public int[] aiPlayers;
    public UILabel aiLabel;

    
	// Use this for initialization
	void Start () {
	}

    void OnEnable()
    {
        if (aiPlayers.Length > 0)
        {
            bool foundAIPlayer = false;
            int  aiPlayer = PlayerPrefsWrapper.GetInt("gameAIPlayers", 0);
            foreach (int n in aiPlayers)
            {
                if (n == aiPlayer)
                {
                    foundAIPlayer = true;
                    break;
                }
            }

            if (foundAIPlayer)
            {
                aiLabel.text = aiPlayer.ToString();
            }
            else
            {
                aiLabel.text = aiPlayers[0].ToString();
                PlayerPrefsWrapper.SetInt("gameAIPlayers", aiPlayers[0]);
            }

        }
    }

    void OnClick()
    {
        // The current entry is found by comparing text, so label text that matches no entry
        // changes nothing; with duplicates, the first match wins.
        for (int i = 0; i < aiPlayers.Length; i++)
        {
            if (aiPlayers[i].ToString() == aiLabel.text)
            {
                int j = i + 1;

                // With aiPlayers {1,3,5} and the label showing 5, j becomes 3 and wraps to 0, so 1
                // is shown.
                if (j >= aiPlayers.Length)
                {
                    j = 0;
                }

                aiLabel.text = aiPlayers[j].ToString();
                PlayerPrefsWrapper.SetInt("gameAIPlayers", aiPlayers[j]);
                break;
            }
        }

        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("aiplayercount: " + PlayerPrefsWrapper.GetInt("gameAIPlayers"));
    }
}
