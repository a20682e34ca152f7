using UnityEngine;
#if !(UNITY_IPHONE || UNITY_ANDROID)
using System.Security.Cryptography;
#endif
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.IO;
using System.Text;

public class LeaderboardManager : MonoBehaviour
{
    public GameObject dataRowParent;

    public List<Transform> allDataRows;

    private WWW www;
    public class ScoreRecord
    {
        public string name;
        public float score;
        public string mode;
        public string arena;
        public string levels;
        public string time;
    }
    public class ScoreReplay
    {
        public bool succeed;
        public ScoreRecord[] scores;
    }

	public class ScoreRecord2
	{
		public string name;
		public double score;
		public bool self;
	}
	public class ScoreReplay2
	{
		public bool succeed;
		public ScoreRecord2[] scores;
	}

	public class RankRecord{
		public string name;
		public int rank;
		public double score;
	}
	public class RankReplay{
		public bool succeed;
		public RankRecord[] scores;
	}

	private bool progress;

    private Manager manager;
    private GuiManager gui;

    void Start()
    {
		FlurryAndroid.logEvent ("Profile-LeaderBoard");
		AppEngineUtility.logEvent ("Profile-LeaderBoard");
        manager = FindObjectOfType(typeof(Manager)) as Manager;
        gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		
        allDataRows = new List<Transform>();
		foreach (Transform tr in dataRowParent.transform)
        {
            allDataRows.Add(tr);
        }
        allDataRows.Sort(delegate(Transform tr1, Transform tr2)
        {
            int index1 = int.Parse(tr1.gameObject.name);
            int index2 = int.Parse(tr2.gameObject.name);
            return index1.CompareTo(index2);
        }
        );
		
		int t=PlayerPrefsWrapper.GetInt("TotalXP",0);
		int m = PlayerPrefsWrapper.GetInt ("HighScore", 0);
		StatisticsManager.Instance.UpdateStatistic ("S19", t);

		PRMGR.Instance.PushProfileScore (PlayerPrefsWrapper.GetCurrentProfileIndex (), string.Empty, t);
		PlayerPrefsWrapper.Save ();

		ProfileManager profile = FindObjectOfType (typeof(ProfileManager)) as ProfileManager;

		profile.ProfileViewIndex = PlayerPrefsWrapper.GetCurrentProfileIndex ();

		profile.OnSyncSucceedCommand.Clear ();
		profile.OnSyncFaildCommand.Clear ();

		CommandsRoot com = FindObjectOfType (typeof(CommandsRoot)) as CommandsRoot;
		if (com == null) {
			GameObject go = new GameObject () { name = "commandsRoot" };
			com = go.AddComponent<CommandsRoot> ();
		}
		
		GameObject obj = new GameObject ();
		obj.name = "commandClone";
		obj.transform.parent = com.transform;
		SendMessageCommand command = obj.AddComponent<SendMessageCommand> ();
		command.ObjectName = this.gameObject.name;
		command.Function = "OnSyncSucceed";
				
		obj = new GameObject ();
		obj.name = "commandClone";
		obj.transform.parent = com.transform;
		SendMessageCommand command1 = obj.AddComponent<SendMessageCommand> ();
		command1.ObjectName = this.gameObject.name;
		command1.Function = "OnSyncFailed";

		profile.OnSyncSucceedCommand.Add (command);
		profile.OnSyncFaildCommand.Add (command1);

		profile.DoProfileSync ();
    }

	void OnSyncSucceed(){
		StartCoroutine ("DoRequest");
	}

	void OnSyncFailed(){
	}

    void OnEnable()
    {
    }

    IEnumerator DoRequest()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        StopAllCoroutines();
        StartCoroutine("Request");
    }

    void populateLeaderboardList(List<ScoreRecord2> scoreList)
    {

        while (dataRowParent.transform.childCount > 0)
        {
            Transform child = dataRowParent.transform.GetChild(0);
            child.parent = null;
            DestroyObject(child.gameObject);
        }
		List<ScoreRecord2> removeList = new List<ScoreRecord2>();
        foreach (ScoreRecord2 rec in scoreList)
        {
			if(rec.name == string.Empty)
				removeList.Add(rec);
        }
		foreach (ScoreRecord2 rec in removeList)
        {
			scoreList.Remove(rec);
        }
		for (int index = 0; index < scoreList.Count; index++){
			ScoreRecord2 rec = scoreList[index];
			GameObject prefab =(GameObject) Resources.Load("leaderboardItem");
			GameObject go = (GameObject)Instantiate(prefab);
			Vector3 s = go.transform.localScale;
			go.transform.parent = dataRowParent.transform;
			go.transform.localScale = s;
			go.transform.localPosition = Vector3.zero;
			UIDragCamera dragCamera = go.GetComponent<UIDragCamera>();
			UIDraggableCamera dragg = dataRowParent.transform.parent.FindChild("View Camera").GetComponent<UIDraggableCamera>();
			dragCamera.draggableCamera = dragg;
			
			UILabelDynamic label1 = go.transform.FindChild("Label - Title").GetComponent<UILabelDynamic>();
			UILabelDynamic label2 = go.transform.FindChild("Label - Value").GetComponent<UILabelDynamic>();
			UITextureDynamic rowTexture = go.transform.FindChild("Texture - Row").GetComponent<UITextureDynamic>();
			Color color = new Color(1,1,1,1);
			if (index % 2 == 0)
				color = new Color (60 / 64.0f, 165 / 256.0f, 26 / 256.0f, 1);
			if (rec.self)
				color = new Color (60 / 64.0f, 37 / 256.0f, 26 / 256.0f, 1);
			rowTexture.enabled = false;
			if (index == 0 || index == scoreList.Count - 1)
				rowTexture.File="ListBoardRound";
			else
				rowTexture.File="ListBoardStraight";
			if (index == scoreList.Count - 1) {
				rowTexture.gameObject.transform.localRotation = new Quaternion(0,0,0,0);
			}
			rowTexture.enabled = true;
			
			label1.enabled = false;
			label1.color = color;
			if (rec.name == string.Empty){
				label1.type = UILabelDynamic.Type.Localization;
				label1.TextKey = "Anonymous";
			}else{
				label1.type = UILabelDynamic.Type.None;
				label1.TextKey = rec.name;
			}
			label1.enabled = true;
			
			label2.enabled = false;
			color = new Color (1, 1, 1, 1);
			label2.color = color;
			label2.type = UILabelDynamic.Type.None;
			label2.TextKey = ((int)(rec.score+0.5)).ToString();
			label2.enabled = true;
			
			if (rec.name == null){
				label1.color = new Color (1, 1, 1, 1);
				label1.type = UILabelDynamic.Type.Localization;
				label1.TextKey = "Your position";
				label2.enabled = false;
				rowTexture.enabled = false;
			}
			allDataRows.Add(go.transform);
            
        }
		UITable table = dataRowParent.GetComponent<UITable>();
		table.Reposition();
    }

    int recordsCount;

    void ClearRecords()
    {
        for (int i = 0; i < allDataRows.Count; i++)
        {
            GameObject lt = allDataRows[i].FindChild("Label - Title").gameObject;
            GameObject lv = allDataRows[i].FindChild("Label - Value").gameObject;

            UILabel uilt = lt.GetComponent<UILabel>();
            UILabel uilv = lv.GetComponent<UILabel>();

            uilt.text = string.Empty;
            uilv.text = string.Empty;
        }
        recordsCount = 0;
    }

    public float cellHeight;

    public static int Compare(ScoreRecord x, ScoreRecord y)  //sorting delegate
    {

        return y.score.CompareTo(x.score);
    }

	IEnumerator Request () {
		if (progress)
			yield return null;
		progress = true;

		List<ScoreRecord2> all = new List<ScoreRecord2>();

		string levelName = string.Empty;
		
		string arena = "all";
		string level = "all";
		string mode = "all";
		string difficulty = "all";

		if (manager)
			manager.ShowLoading("Request LeaderBoard", true, false, false);
		
		WWWForm form = new WWWForm();
		form.AddField("application", Prefs.Manager.ApplicationKey);
		form.AddField("limit", 10);
		string ServerUrl = PlayerPrefsWrapper.GetString("ServerUrl");
		string url = ServerUrl + PlayerPrefsWrapper.GetString ("LeaderboardUrl");
		www = new WWW(url, form);
		
		yield return www;
		
		string mText = "Score    Name";
		bool mChanged = true;
		if (www == null) {
			gui.ShowMessage("strange www is null", 3, Color.red);
			if (Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log ("strange www is null");
		}
		if (!string.IsNullOrEmpty(www.error)) {
			gui.ShowMessage("error " + www.error, 3, Color.red);
			if (Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log ("Leaderboard error " + www.error);
		}
		else if (string.IsNullOrEmpty(www.text)) {
			gui.ShowMessage("Unexpected unswer from server" + www.error, 3, Color.red);
			if (Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log ("Leaderboard error Unexpected unswer from server!");
		}
		else {
			
			try {
				
				string[] lines = www.text.Split ('\n');
				if (Manager.Instance != null && !Manager.Instance.Release)
					Debug.Log(lines[0]);
				ScoreReplay2 replay = JsonMapper.ToObject<ScoreReplay2> (lines[0]);
				for (int i = 0; i < replay.scores.Length; i++) {
					replay.scores [i].name = (1 + i) + " - " + replay.scores [i].name;
				}
				all.AddRange (replay.scores);
			}catch (System.Exception e) {
				Debug.LogError (e.Message);
			}
			
			
			
		}
		
		//request 2nd url and get self position data.
		
		www = null;
        url = ServerUrl + "/profiles/" + PRMGR.Instance.GetProfileUUID(PlayerPrefsWrapper.GetCurrentProfileIndex()) + "/leaders";
		
		www = new WWW(url);
		yield return www;

        manager.HideLoading("Request LeaderBoard");
		if(www.error == null){
			try{
				RankReplay reply = JsonMapper.ToObject<RankReplay>(www.text);
				if(reply.succeed && reply.scores.Length > 0){
					all.Add(new ScoreRecord2());
					
					int index=0;
					foreach(RankRecord rec in reply.scores){
						string name=rec.rank+" - "+rec.name;
						bool SelfFlag=false;						
						if(reply.scores.Length==3 && index==1){ SelfFlag=true; }
						else if(reply.scores.Length==2 && index==0 && rec.rank==1){ SelfFlag=true; }
						else if(reply.scores.Length==2 && index==1 && reply.scores[0].rank!=1){ SelfFlag=true; }
						else if(reply.scores.Length==1){ SelfFlag=true; }
						
						all.Add(new ScoreRecord2(){name=name,score=rec.score,self=SelfFlag});
						index++;
					}
				}
				
			}catch(JsonException e){
				e.ToString();
			}
		}
		
		
		populateLeaderboardList (all);
		
		progress = false;
	}

    void OnDestroy()
    {
        if (Manager.Instance)
            Manager.Instance.HideLoading("Request LeaderBoard");
    }
}
