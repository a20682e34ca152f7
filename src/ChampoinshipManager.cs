/*
 * Holds the career event list, where each Game carries its unlock and completion state, a prefs
 * key and value, rewards, race settings, AI tuning, weather and win conditions. Start resets the
 * button index, hides the first control button and shows the second.
 */
using UnityEngine;

public class ChampoinshipManager : MonoBehaviour {

    public bool careerFinished;

    [System.Serializable]
    public class Game{
        public string name;
        public bool isCompleted;
        public bool isUnlocked;
        public string key;
        public string val;
        public GameObject obj;
        public int points=100;
        public int cash=10;
        public int xp=10;
        public int laps=1;
        public int time=60;
        public string track;
        public string difficulty="easy";
        public int aiTopSpeed;
        public int aiAcceleration;
        public int aiHandling;
        public int requiredPosition=1;
        public int requiredTime=180;

        public Weather._Weather weather;
        public Participant[] participants;
    }
    public GameObject[] buttons;
    public GameObject[] controlButtons;

    private int currentButton;


    public Game[] eventList;    

    void Start () 
    {

        currentButton=0;
        // controlButtons needs at least two entries.
        controlButtons[0].SetActiveRecursively(false);
        controlButtons[1].SetActiveRecursively(true);
	}
	
	
	
}
