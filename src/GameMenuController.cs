/*
 * Builds a paged selection menu of scenes and levels, slides its pages in and out with animations,
 * and starts the chosen level. Start opens scene 0 through showLevels("0"). createLevelsPage or
 * createScenesPage then builds Page objects, each holding Rows of Buttons made from prefabs, and
 * pushes every entry into the first free slot. Every animation started through applyPlay is
 * recorded in playingStates, so Update can advance it by real time while Time.timeScale is zero.
 * Progress, lock state and the current page are read from and written to PlayerPrefsWrapper keys
 * prefixed with the scene set's or level set's appKey.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameMenuController : MonoBehaviour {

	/// <summary>
	/// showLevels replaces this with the chosen scene's sceneLevels before building the level
	/// pages.
	/// </summary>
	public GameLevels levels; // list, containing menu levels data...
	public GameScenes scenes; // list, containing menu scenes data...
	
	public Transform welcomePanel;
	public Transform levelsPanel;
	public Transform gameOverPanel;
	
	public UILabel gameOverMsg;
	
	// control navigation
	public Transform leftButton;
	public Transform rightButton;
	public Transform nextButton;
	public Transform backButton;

	public GameObject panelPrefab;
	public GameObject panelScenesPrefab;
	public GameObject[] buttonPrefabs; // levels = 0 ; scenes = 1 ;

	/// <summary>
	/// Holds only the pages of the depth built most recently; the pages of the other depth live on
	/// solely through pagesCollector.
	/// </summary>
	private Page[] pages;
	/// <summary>
	/// Index of the centred page; validateCurPage keeps it within range and stores it.
	/// </summary>
	private int curPage;
	/// <summary>
	/// Real-time stamp of the previous Update, used to advance animations while the game is paused.
	/// </summary>
	private float lastRealTime = 0.0f;
	/// <summary>
	/// Tracks every panel created, tagged with its depth, so clearPagesLevel can destroy one
	/// depth's panels at a time.
	/// </summary>
	private List<pageByDepth> pagesCollector = new List<pageByDepth>();
	private List<playingState> playingStates = new List<playingState>();
	
	/// <summary>
	/// Set in Start; the static animation helpers reach playingStates through it, so none of them
	/// may run before Start.
	/// </summary>
	private static GameMenuController currentObject;
	
	/// <summary>
	/// 1 while building or showing scenes and 2 for levels; the Page constructor and
	/// validateCurPage choose their layout from it.
	/// </summary>
	int 	guiDepthLevel = 0;
		
	private class pageByDepth {
		public GameObject go;
		public int guiDepth;
		public pageByDepth(GameObject Go, int GuiDepth){
			go = Go;
			guiDepth = GuiDepth;
		}
	}
		
	public class Page {
		
		private enum Sides {
			Left,
			Center,
			Right,
		}
		
		/// <summary>
		/// The constructor replaces these three default rows with one row for scenes or three for
		/// levels.
		/// </summary>
		private Row[] rows = {new Row(), new Row(), new Row()};

		private readonly int number;

		private GameObject panel;

		private Sides side;

		public Page(GameMenuController t, int number, Transform levelsPanel, GameObject panelPrefab, GameObject buttonPrefab)
		{
			this.number = number;
			this.side = Sides.Right;	// default.
			// A page holds rows times table.columns buttons; the page counts in createLevelsPage
			// (15) and createScenesPage (3) assume this capacity.
			this.panel = (GameObject)Instantiate(panelPrefab);
			this.panel.transform.parent = levelsPanel;
			UITable table = this.panel.GetComponentInChildren<UITable>();
			
			if(t.guiDepthLevel == 1) { // scenes
				table.columns = 3;
				rows = (new Row[1]).Populate(() => {return new Row();});
			}
			else { // levels
				rows = (new Row[3]).Populate(() => {return new Row();});
			}
			
			foreach(Row row in rows) {
				row.Create(table.transform, buttonPrefab);
			}
						
			this.panel.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
			table.repositionNow = true;
			
			// Snaps the new panel to the end of its hide-to-right clip so it rests off to the
			// right, matching side = Right.
			GoToEOA(this.panel, "PanelHideToRight");
			
			t.pagesCollector.Add(new pageByDepth(this.panel, t.guiDepthLevel));
		}

		public bool HasRoom 
		{
			get { // Linq is for nerds.
				foreach(var r in rows) {
					if(r.HasRoom) return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Fills the first row that has a free slot; when every row is full, the item is dropped
		/// silently.
		/// </summary>
		public void Push(GameMenuController t, System.Object l)
		{
			foreach(var r in rows) {
				if(r.HasRoom) {
					r.Push(t, l);
					break;
				}
			}
		}
		
		/// <summary>
		/// From either side, plays that side's hide clip backward from its end to bring the panel
		/// in; when already centred, nothing plays.
		/// </summary>
		public void GoCenter()
		{
			switch(this.side) {
			case Sides.Right:
				playFromEnd(this.panel, "PanelHideToRight");
				break;
			case Sides.Left:
				playFromEnd(this.panel, "PanelHideToLeft");
				break;
			}
			this.side = Sides.Center;
		}

		/// <summary>
		/// From the right, it jumps to the end of the hide-left clip instead of sweeping across;
		/// from the centre, it slides out; when already left, nothing plays.
		/// </summary>
		public void GoLeft()
		{
			switch(this.side) {
			case Sides.Right:
				GoToEOA(this.panel, "PanelHideToLeft");
				break;
			case Sides.Center:
				playFromStart(this.panel, "PanelHideToLeft");
				break;
			}
			this.side = Sides.Left;
		}

		public void GoRight()
		{
			switch(this.side) {
			case Sides.Left:
				GoToEOA(this.panel, "PanelHideToRight");
				break;
			case Sides.Center:
				playFromStart(this.panel, "PanelHideToRight");
				break;
			}
			this.side = Sides.Right;
		}
		
		public class Row {
			public Button[] buttons = {new Button(), new Button(), new Button(), new Button(), new Button()};

			public bool HasRoom 
			{
				get { // Linq is for nerds.
					foreach(var b in this.buttons) {
						if(!b.valid)
							return true;
					}
					return false;
				}
			}
			
			public void Create(Transform panel, GameObject buttonPrefab) {
				UITable table = panel.GetComponentInChildren<UITable>();
				// Replaces the five default buttons with one button per table column.
				this.buttons = (new Button[table.columns]).Populate(() => {return new Button();});
				foreach(var button in buttons) {
					button.Create(panel, buttonPrefab);
				}
			}

			public void Push(GameMenuController target, System.Object ll)
			{
				foreach(var b in buttons) {
					if(b.valid==false) {
						b.Push(target, ll);
						break;
					}
				}
			}
			
			public class Button {
				public bool valid; 
				public string label;
				public string levelName;
				public string levelOpts;
				
				private GameObject button;
				private GameMenuButton btnCmp; 
                /// <summary>
                /// Create always sets the component's lock off; Push then applies the entry's real
                /// lock state.
                /// </summary>
                public bool locked = true;

                public void Create(Transform panel, GameObject buttonPrefab)
                {
                    this.button = (GameObject)Instantiate(buttonPrefab);
                    this.button.transform.parent = panel;
                    btnCmp = this.button.GetComponent<GameMenuButton>();

                    btnCmp.Locked(false);
                    btnCmp.Pressent(false);
                }

                /// <summary>
                /// Accepts a GameLevels.Level or a GameScenes.Scene; any other object leaves the
                /// slot invalid and therefore free.
                /// </summary>
                public void Push(GameMenuController target, System.Object ll)
                {
                    if (ll is GameLevels.Level) {
                        GameLevels.Level l = ll as GameLevels.Level;
	
                        this.valid = true; 
                        this.levelName = l.levelName;
                        this.levelOpts = l.levelOpts;

                        btnCmp.label.text = l.levelNum;
                        btnCmp.Pressent(true);
                        btnCmp.Locked(l.locked);
                        // Thresholds are tested from highest to lowest: with firstStar 100,
                        // secondStart 200, thirdStart 300 and maxScore 250, the button shows 2
                        // stars.
                        if (l.maxScore >= l.thirdStart)
                        {
                            btnCmp.Stars(3);
                        }
                        else if (l.maxScore >= l.secondStart)
                        {
                            btnCmp.Stars(2);
                        }
                        else if (l.maxScore >= l.firstStar)
                        {
                            btnCmp.Stars(1);
                        }
                        else
                        {
                            btnCmp.Stars(0);
                        }

                        UIButtonMessageParam btn = this.button.GetComponent<UIButtonMessageParam>();
                        if (l.locked)
                        {
                            // send a wrong param so the message is not sent
                            btn.target = null;
                            btn.parameter = string.Empty;
                        }
                        else
                        {
                            btn.target = target.gameObject;
                            // Sent to the target with the prefab's own function name;
                            // LoadLevel-style handlers parse it back with int.TryParse.
                            btn.parameter = l.levelIndex.ToString();
                        }
                        
                        return;
                    }

                    if (ll is GameScenes.Scene)
                    {
                        GameScenes.Scene s = ll as GameScenes.Scene;		    
                        this.valid = true;
                        this.levelName = s.sceneName;
                        this.levelOpts = "showLevels";
                        btnCmp.label.text = s.sceneNum;
                        btnCmp.Pressent(true);
                        btnCmp.Locked(s.locked);                        
                        btnCmp.Stars(0);
                        // The scene's name also serves as its thumbnail sprite name.
                        btnCmp.backImage.spriteName = s.sceneName;

                        UIButtonMessageParam btn = this.button.GetComponent<UIButtonMessageParam>();
                        if (s.locked)
                        {
                            // send a wrong param so the message is not sent
                            btn.target = null;
                            btn.parameter = string.Empty;
                        }
                        else
                        {
                            btn.target = target.gameObject;
                            // Routes the press to showLevels, which parses sceneIndex to open that
                            // scene's levels.
                            btn.functionName = "showLevels";
                            btn.parameter = s.sceneIndex.ToString();
                        }
                        return;
                    }
                }
            }
		}
	};

	private class playingState
	{
		public GameObject go;
		public AnimationState animState;
		public playingState(GameObject Go, AnimationState AnimState)
		{
			go = Go;
			animState = AnimState;
		}
	}

	static void GoToEOA(GameObject go, string animName)
	{
		// Parks the clip at its end with forward speed, so isPlaying reports it finished at once
		// and it stays in the end pose.
		go.animation[animName].time = go.animation[animName].length;
		go.animation[animName].speed = 1;
		applyPlay(go, animName);
	}

	static void GoToSOA(GameObject go, string animName)
	{
		// Parks the clip at its start with reverse speed, the mirror of GoToEOA.
		go.animation[animName].time = 0;
		go.animation[animName].speed = -1;
		applyPlay(go, animName);
	}

	static void playFromEnd(GameObject go, string animName)
	{
		// Plays backward from the end, undoing a hide clip.
		go.animation[animName].time = go.animation[animName].length;
		go.animation[animName].speed = -1;
		applyPlay(go, animName);
	}
	
	static void playFromStart(GameObject go, string animName)
	{
		go.animation[animName].time = 0;
		go.animation[animName].speed = 1;
		applyPlay(go, animName);
	}
	
	static void playForward(GameObject go, string animName)
	{
		// Keeps the clip's current time and only forces a forward direction.
		go.animation[animName].speed = 1;
		applyPlay(go, animName);
	}

	static void applyPlay(GameObject go, string animName) {
		go.animation.Play(animName);
		// Each call appends an entry even for a clip already tracked; Update prunes entries once
		// their clips finish.
		currentObject.playingStates.Add(new playingState(go, go.animation[animName]));
	}
	
	static bool isPlaying(GameObject go, string animName) {
		// not all animations are played as we expect, so check for "real" animation end.
		if(go.animation.IsPlaying(animName)) {
			// For WrapMode.Default, a clip past its end while moving forward, or at or below zero
			// while moving backward, counts as finished even if Unity still reports it playing.
			if(go.animation[animName].wrapMode == WrapMode.Default) {
				if(go.animation[animName].time >= go.animation[animName].length && go.animation[animName].speed>0) {
					return false;
				}
				if(go.animation[animName].time <= 0 && go.animation[animName].speed<0) {
					return false;
				}
			}
			return true;
		}
		return false;
	}
	
	static bool isPlaying(playingState animState) {
		return isPlaying(animState.go, animState.animState.name);
	}

	// Use this for initialization
	void Start () {
		// capture realtine for animations updates... we need this cause unity's realtimeanimations dosen't work when paused:P
		lastRealTime = Time.realtimeSinceStartup;
		
		// autoload scenes if not setted by Unity GUI
		if (scenes == null) scenes = (GameScenes) FindObjectOfType(typeof(GameScenes));
        
		// Must be set before showLevels below, because building pages calls applyPlay.
		currentObject = this;	// static instance variable needed to return info from static functions

		gameOverPanel.gameObject.SetActiveRecursively(false);
		welcomePanel.gameObject.SetActiveRecursively(false);

		showLevels("0");
	}

	private void clearPagesLevel(int level)
	{
		// The i-- after RemoveAt keeps the element that shifts into slot i from being skipped.
		for(int i=0; i<pagesCollector.Count ; i++) {
			if(pagesCollector[i].guiDepth == level) {
				DestroyObject(pagesCollector[i].go);
				pagesCollector.RemoveAt(i);				
				i--;
			}
		}
	}

	/* creates GUI elements */
	private void createScenesPage()
	{
		// Slides the current page away before this depth's old panels are destroyed.
		if (pages != null) {
			pages[curPage].GoLeft(); // probbably never happens with scenes menu.
			pages = null;
		}
		
		guiDepthLevel = 1;
		
		clearPagesLevel (guiDepthLevel);
		pages = null;
		
		if (scenes == null) {
			return;
		}
			
		if (scenes.scenes.Length == 0) {
			return;
		}
	
		if (buttonPrefabs.Length == 0) {
			return;
		}
		
		// Ceiling of count / 3, for example 7 scenes give 6 / 3 + 1 = 3 pages.
		pages = new Page[(scenes.scenes.Length - 1) / 3 + 1]; // each page have max 3 elements

		for (int i = 0; i < pages.Length; i++) {
			// Requires at least two prefabs; the guard above only rejects an empty array.
			GameObject button = buttonPrefabs[1]; // first scene selector.
			pages [i] = new Page(this, i, levelsPanel, panelScenesPrefab, button);
			if (curPage == i) { // if we reached the current page number
				pages[i].GoCenter();	
			} else if (i < curPage) {
				pages[i].GoLeft();
			} else {
				pages[i].GoRight();
			}
		}

		int page = 0;
		int levelnumber = 1;
		foreach (GameScenes.Scene s in scenes.scenes) {
			// Moves on once a page fills, which relies on the page count matching page capacity.
			if (!pages[page].HasRoom) page++;
			s.sceneIndex = levelnumber - 1;
			if (s.sceneNum == null || s.sceneNum == string.Empty) s.sceneNum = levelnumber.ToString();
			// The first scene is always unlocked; each other scene opens only when its saved
			// SceneLock value is non-zero.
			s.locked = (levelnumber != 1 && PlayerPrefsWrapper.GetInt (scenes.appKey + "_" + s.sceneName + "_SceneLock", 0)==0); // if level (score) = 0, its considered locked.
			levelnumber++;
			pages[page].Push(this, s);
		}

		backButton.gameObject.SetActiveRecursively( false );
		validateCurPage ();
	}
	
	/* creates GUI elements */
	private void createLevelsPage()
	{
		if (pages != null) {
			pages[curPage].GoLeft();
			pages = null;
		}
		guiDepthLevel = 2;
		
		clearPagesLevel (guiDepthLevel);
		
		if (levels == null) {
			return;
		}
			
		if (levels.levels.Length == 0) {
			return;
		}
	
		if (buttonPrefabs.Length == 0) {
			return;
		}
		
		// Ceiling of count / 15, for example 16 levels give 15 / 15 + 1 = 2 pages; curPage is then
		// clamped so that one page is centred.
		pages = new Page[(levels.levels.Length - 1) / 15 + 1]; // each page have max 15 elements
		if (curPage > pages.Length - 1) curPage = pages.Length - 1;

		for (int i = 0; i < pages.Length; i++) {
			GameObject button = buttonPrefabs[0]; // regular level number
			pages [i] = new Page(this, i, levelsPanel, panelPrefab, button);
			if (curPage == i) { // if we reached the current page number
				pages[i].GoCenter();	
			} else if (i < curPage) {
				pages[i].GoLeft();
			} else {
				pages[i].GoRight();
			}
		}

		int page = 0;
		bool unlocked = true;
		int levelnumber = 1;
		foreach (GameLevels.Level l in levels.levels) {
			if (!pages[page].HasRoom) page++;
			l.levelIndex = levelnumber - 1;
			if (l.levelNum == null || l.levelNum == string.Empty) l.levelNum = levelnumber.ToString();
			l.maxScore = PlayerPrefsWrapper.GetInt (levels.appKey + "_LevelScore_Max_" + l.levelIndex, 0);
			// Each level's lock depends on the previous level's score: with saved scores 120, 0,
			// 0, levels 1 and 2 are open and level 3 is locked.
			l.locked = !unlocked;
			unlocked = l.maxScore > 0;
			levelnumber++;
			pages[page].Push(this, l);
		}

		backButton.gameObject.SetActiveRecursively( true );
		validateCurPage ();
	}
	
	private void Update () {
		// update animation state times manually, we cant use unitys built-in 
		// functions cause time will be paused...
		float diff = Time.realtimeSinceStartup-lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;
		// Pruning runs whatever the time scale, so finished or destroyed entries do not pile up.
		for(int i=0; i<playingStates.Count; i++) {
			playingState p = playingStates[i];

			if(p.go == null || p.animState == null) {
				playingStates.RemoveAt(i);
				i--;
				continue;
			}
			if(!isPlaying(p)) { // animation hit the end
				playingStates.RemoveAt(i);
				i--;
				continue;
			}
		}
		if(Time.timeScale != 0) { // if timescale is != 0 then the other script will update the anims.
			return;
		}

		foreach (playingState p in playingStates) {
			// For example, speed -1 and 0.02 s of real time move the clip 0.02 s toward its start.
			p.animState.time += p.animState.speed*diff; // someone tell me why unitys play dosent work :S
		}
	}
	
	private void OnNext()
	{
		// Without a saved index, -1 + 1 gives level 0.
		int levelIndex = PlayerPrefsWrapper.GetInt(levels.appKey+"_LevelIndex", -1);
		levelIndex++;
		LoadLevel(levelIndex.ToString ());
	}
	
	private void OnReplay()
	{
		playForward(gameOverPanel.gameObject, "GameOverPanelHide");		
		// A missing saved index yields -1, which LoadLevel's range check rejects.
		LoadLevel(PlayerPrefsWrapper.GetInt(levels.appKey+"_LevelIndex", -1).ToString ());
	}

	private void OnPlay()
	{
		playForward(welcomePanel.gameObject, "WelcomePanelHide");
		// Reversing the levels panel's hide clip brings that panel into view.
		playFromEnd(levelsPanel.gameObject, "LevelsPanelHide");
		
		playForward(gameOverPanel.gameObject, "GameOverPanelHide");
		welcomePanel.animation.Play ();
	}
	
	private void OnGameOver()
	{
		playFromEnd(gameOverPanel.gameObject, "GameOverPanelHide");

		int currentLevel = PlayerPrefsWrapper.GetInt(levels.appKey+"_LevelIndex", 0);
		int currentScore = PlayerPrefsWrapper.GetInt(levels.appKey+"_LevelScore_"+currentLevel, 0);
		// Clears the game-over flag so the state is not handled again.
		PlayerPrefsWrapper.SetInt(levels.appKey+"_GameOver", 0);

		gameOverMsg.text = "Your score is " + currentScore;
		GameLevels.Level l = levels.levels[currentLevel];
		// Uses the same highest-first thresholds as the level buttons to choose the star
		// animation.
		if(currentScore >= l.thirdStart) {
			gameOverPanel.animation.Play("GameOverThreeStars");			
		}
		else if(currentScore >= l.secondStart) {
			gameOverPanel.animation.Play("GameOverTwoStars");			
		}
		else if(currentScore >= l.firstStar) {
			gameOverPanel.animation.Play("GameOverOneStar");			
		}
		else {
			gameOverPanel.animation.Play("GameOverNoStars");			
		}
		
		if (currentLevel >= levels.levels.Length - 1) {	// gameover while on the last level, so wont show next button !
			nextButton.gameObject.SetActiveRecursively(false);
		} else {
			nextButton.gameObject.SetActiveRecursively(true);
		}
	}
	
	/* update curPage to a valid value */
	private void validateCurPage()
	{
		// Recomputes the page count with the same formulas used to build the pages of the current
		// depth.
		int totalPages = guiDepthLevel==1 ? (scenes.scenes.Length - 1) / 3 + 1 : (levels.levels.Length - 1) / 15 + 1;
		if (curPage <= 0) {
			curPage = 0; // will be the first page.
			leftButton.gameObject.SetActiveRecursively(false);
		} else {
			leftButton.gameObject.SetActiveRecursively(true);
		}
		
		// With a single page, both this branch and the one above run, so both arrows are hidden.
		if (curPage >= totalPages-1) {
			curPage = totalPages-1; // will be the last page.
			rightButton.gameObject.SetActiveRecursively(false);
		} else {
			rightButton.gameObject.SetActiveRecursively(true);
		}
		
		// Remembers the page under the active depth's appKey plus "_Page".
		PlayerPrefsWrapper.SetInt ( (guiDepthLevel==1 ? scenes.appKey : levels.appKey) + "_Page", curPage);
	}

	/* moves current page to the left */
	private void GoLeft()
	{
		// On page 0, the clamp returns curPage to 0, so the same page slides right and then back
		// to the centre.
		this.pages[this.curPage].GoRight();
		this.curPage--;
		validateCurPage();
		this.pages[this.curPage].GoCenter();
	}

	/* moves current page to the right */
	private void GoRight()
	{
		this.pages[this.curPage].GoLeft();
		this.curPage++;
		validateCurPage();
		this.pages[this.curPage].GoCenter();
	}
	
	private void GoBack()
	{
		// Does nothing unless a levelDAManager is currently active.
		if(levelDAManager.currentLevelMan) { // if running from level man
			levelDAManager.hideGameMenu();
			levelDAManager.restartCurrentLevel();
		}
	}
	
	private void showLevels(string arg) {
		int sIndex = -1; if(int.TryParse (arg, out sIndex)) {
			// Indexes outside the scene array are ignored, as is text that does not parse.
			if(sIndex<0 || sIndex >= scenes.scenes.Length ) return;
			levels = scenes.scenes[sIndex].sceneLevels;
			createLevelsPage();
		}
	}

	private void LoadLevel(string arg){
		// set levels level! 

		int lIndex = -1; if(int.TryParse (arg, out lIndex)) {
			if(lIndex<0 || lIndex >= levels.levels.Length ) return;				
			
			string levelName = levels.levels[lIndex].levelName;
			
			// Resets the stored score for this level before it starts; maxScore is kept under a
			// separate key.
			PlayerPrefsWrapper.SetInt ( levels.appKey + "_LevelScore_" + lIndex, 0 );
			PlayerPrefsWrapper.SetInt (levels.appKey + "_LevelIndex", lIndex);
			PlayerPrefsWrapper.SetInt (levels.appKey + "_GameOver", 0);
			PlayerPrefsWrapper.SetString (levels.appKey + "_LevelOpts", levels.levels[lIndex].levelOpts);
			
			int levelOptsInt = 0;
			// Level options that are not numeric are stored as 0 in the integer copy.
			int.TryParse(levels.levels[lIndex].levelOpts, out levelOptsInt);
			PlayerPrefsWrapper.SetInt (levels.appKey + "_LevelOptsInt", levelOptsInt);
					
			// Only "inSceneCalling" levels stay in the current scene, and only while a
			// levelDAManager is active; everything else loads the Unity scene named levelName.
			if(levelDAManager.currentLevelMan && levels.levels[lIndex].levelOpts == "inSceneCalling") {
				levelDAManager.hideGameMenu();
				levelDAManager.gotoLevel(lIndex);				
			}
			else {
				Application.LoadLevel(levelName);
			}
		}
	}
	
	 
}
