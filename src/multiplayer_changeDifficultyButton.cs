/*
 * Cycles a label through a list of named difficulties, activating only the selected entry's
 * GameObject and saving the chosen name under the pref key through PlayerPrefsWrapper. Once a
 * network session is running, the server sends the configured function message to the forward
 * object, both after enabling and after each click.
 */
using UnityEngine;
using System.Collections;

public class multiplayer_changeDifficultyButton : MonoBehaviour 
{
	public  multiplayer_changeDifficultyButton.Difficulty[]	difficulties;
	public UILabel			label;
	
	public string pref;
	
	public GameObject forward;
	
	public string function;

	[System.Serializable]
	public class Difficulty
	{
		public string name;
		public GameObject activate;
	}

	void Start () 
	{	
		
	}

	private Difficulty lastSelected = null;
    void OnEnable()
    {
        foreach (Difficulty d in difficulties)
        {
            if (d.activate)
            {
                d.activate.SetActiveRecursively(false);
            }
        }


        if (difficulties.Length > 0)
        {
            bool found = false;

            //from save
            string playerPrefsString = PlayerPrefsWrapper.GetString(pref, "difficultyPref");

            // The saved name must equal an entry's name exactly; if none matches, the first
            // difficulty is shown, activated and saved below.
            foreach (Difficulty d in difficulties)
            {
                if (d.name == playerPrefsString)
                {
                    found = true;

                    if (d.activate)
                    {
                        d.activate.SetActiveRecursively(true);
                        lastSelected = d;
                    }
                    break;
                }
            }

            if (found)
            {
                label.text = playerPrefsString;
            }
            else
            {
                label.text = difficulties[0].name;

                if (difficulties[0].activate)
                {
                    difficulties[0].activate.SetActiveRecursively(true);
                    lastSelected = difficulties[0];
                }

                PlayerPrefsWrapper.SetString(pref, difficulties[0].name);
            }
        }


		this.StartCoroutine(init());
    }

	IEnumerator init()
	{
		// Polls every 0.1 s until this peer is a client or server; only a server then forwards the
		// message.
		while(!Network.isClient && !Network.isServer)
		{
			yield return new WaitForSeconds(0.1f);
		}

		if(forward)
		if(Network.isServer)
		{
			forward.SendMessage(function);
		}
	}

	void OnClick()
	{
		// Only the server may change the difficulty.
		if(!Network.isServer)
		{
			return;
		}

		for(int i = 0; i < difficulties.Length; i++)
		{
			Difficulty d = difficulties[i];
			
			if(d.name == label.text)
			{
				// Advances cyclically from the entry matching the label, so with three entries the
				// third wraps to the first. If no entry matches, nothing changes, but the forward
				// message is still sent.
				int j = i+1;
				
				if(j >= difficulties.Length)
				{
					j = 0;
				}
				
				if(lastSelected != null)
				if(lastSelected.activate != null)
				{
					lastSelected.activate.SetActiveRecursively(false);
				}
				
				label.text = difficulties[j].name;
				

				if(difficulties[j].activate)
				{
					difficulties[j].activate.SetActiveRecursively(true);
				}
				
				lastSelected = difficulties[j];

                PlayerPrefsWrapper.SetString(pref, difficulties[j].name);
				break;
			}
		}

		if(forward)
		{
			forward.SendMessage(function);
		}

	}

    /// <summary>
    /// Selects by exact name; an unknown name changes nothing and sends no message.
    /// </summary>
    public void SelectDifficulty(string name)
    {
        for (int i = 0; i < difficulties.Length; i++)
        {
            Difficulty d = difficulties[i];

            if (d.name == name)
            {


                if (lastSelected != null)
                    if (lastSelected.activate != null)
                    {
                        lastSelected.activate.SetActiveRecursively(false);
                    }

                label.text = name;


                if (difficulties[i].activate)
                {
                    difficulties[i].activate.SetActiveRecursively(true);
                }

                lastSelected = difficulties[i];

                PlayerPrefsWrapper.SetString(pref, difficulties[i].name);
                break;
            }
        }
    }



}
