using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

// The host's part for dialogs, story and commentary: the scenes' objects as the game's scenes hold them, and
// PlayMaker's part (running an action, and the FSM graphs' calls back into the game on their events).
public static class StoryScenes
{
	/// <summary>Runs an action as its state would: fields set by the caller, then OnEnter on the owner's FSM.</summary>
	public static T Enter<T>(GameObject owner, T action) where T : FsmStateAction
	{
		PlayMakerFSM fsm = owner.GetComponent<PlayMakerFSM>() ?? owner.AddComponent<PlayMakerFSM>();
		action.Fsm = fsm.Fsm;
		action.OnEnter();
		return action;
	}

	public static FsmOwnerDefault Use(GameObject go)
	{
		return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = new FsmGameObject { Value = go } };
	}

	public static FsmOwnerDefault Owner() { return new FsmOwnerDefault(); }

	/// <summary>The menu Manager the game keeps across scenes (with its music and listener), made before a story scene.</summary>
	public static GameObject Manager()
	{
		var go = new GameObject("manager");
		var panel = new GameObject("Panel");
		panel.transform.parent = new GameObject("Anchor").transform;
		panel.transform.parent.parent = new GameObject("Loading", typeof(Camera)).transform;
		panel.transform.parent.parent.parent = go.transform;
		new GameObject("loadingProgress").transform.parent = panel.transform;
		new GameObject("syncingProgress").transform.parent = panel.transform;
		go.AddComponent<Manager>().Release = true;
		go.AddComponent<MusicManager>();
		go.AddComponent<AudioListener>();
		go.AddComponent<AudioSource>();
		return go;
	}

	static UILabelDynamic Label(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		var l = go.AddComponent<UILabelDynamic>();
		l.type = UILabelDynamic.Type.Localization;
		l.language = LanguageCode.Auto;
		l.fonts = new[] { new UILabelDynamic.FontsAtlas { language = LanguageCode.EN, font = "Arial" } };
		return l;
	}

	static PlayMakerFSM Fsm(GameObject go, string name, Action<string> graph)
	{
		var fsm = go.AddComponent<PlayMakerFSM>();
		fsm.FsmName = name;
		fsm.Fsm.EventReceived = graph;
		return fsm;
	}

	/// <summary>The shared dialog scene of the career ("dialog"): a DialogsManager panel reading dialogInfoList by "DialogID".
	/// Its dialogFSM shows the panel on "Show Dialog" and, on "Hide Dialog", calls ChangeScene once the panel is away.</summary>
	public static void RegisterDialogScene()
	{
		Player.RegisterScene("dialog", () =>
		{
			Manager();
			var panel = new GameObject("Dialog Panel");
			var dm = panel.AddComponent<DialogsManager>();
			dm.waitTime = 0.1f;
			Fsm(panel, "dialogFSM", e => { if (e == "Hide Dialog") panel.SendMessage("ChangeScene"); });
			Label(panel, "Label (name)");
			Label(panel, "Label (dialog)");
			var image = new GameObject("Sprite (char)");
			image.transform.parent = panel.transform;
			image.AddComponent<UITextureDynamic>();
		});
	}

	/// <summary>A story scene of its own: a DialogManager over child DialogInfo nodes named "0", "1"...</summary>
	public static void RegisterStoryDialogScene(string name, params DialogInfo[] nodes)
	{
		Player.RegisterScene(name, () =>
		{
			Manager();
			var root = new GameObject("Dialogs");
			root.AddComponent<AudioSource>();
			var dm = root.AddComponent<DialogManager>();
			dm.waitTime = 0.1f;
			dm.dialogPanel = new GameObject("Panel");
			dm.dialogName = Label(dm.dialogPanel, "Label (name)");
			dm.dialogDesc = Label(dm.dialogPanel, "Label (dialog)");
			dm.dialogImage = new GameObject("Sprite (char)").AddComponent<UITextureDynamic>();
			Fsm(root, "dialogFSM", e => { if (e == "Hide Dialog") root.SendMessage("ChangeScene"); });
			for (int i = 0; i < nodes.Length; i++)
			{
				var go = new GameObject(i.ToString());
				go.transform.parent = root.transform;
				DialogInfo info = go.AddComponent<DialogInfo>();
				info.desc = nodes[i].desc; info.player = nodes[i].player; info.image = "story/" + info.player.ToLower();
				info.nextDialogID = nodes[i].nextDialogID; info.nextScene = nodes[i].nextScene;
			}
		});
	}

	public static DialogInfo Node(string player, string desc, string next = "", string scene = "")
	{
		return new DialogInfo { player = player, desc = desc, nextDialogID = next, nextScene = scene };
	}

	/// <summary>The comic story scene: a StoryManager over panels "0", "1"... each with a StoryInfo and its bubbles; the
	/// camera-fly FSM ("FSM") flies to each panel on "NextCar" and, on "StopFlyby", hands back to StopFlyByCall.</summary>
	public static StoryManager RegisterComicScene(string name, List<string> events, params int[] bubbles)
	{
		StoryManager story = null;
		Player.RegisterScene(name, () =>
		{
			Manager();
			new GameObject("Main Camera").AddComponent<Camera>().orthographicSize = 6f;
			var ui = new GameObject("UI");
			new GameObject("Panel").transform.parent = ui.transform;
			var root = new GameObject("Story");
			root.transform.parent = ui.transform;
			story = root.AddComponent<StoryManager>();
			story.waitTime = 0.1f;
			Fsm(root, "FSM", e => { events.Add(e); if (e == "StopFlyby") root.SendMessage("StopFlyByCall"); });
			for (int i = bubbles.Length - 1; i >= 0; i--)
			{
				var panel = new GameObject(i.ToString());
				panel.transform.parent = root.transform;
				StoryInfo info = panel.AddComponent<StoryInfo>();
				info.requireZoom = 2f;
				info.waitBetweenBubbles = 1.5f;
				info.bubbles = new GameObject[bubbles[i]];
				for (int b = 0; b < bubbles[i]; b++)
				{
					info.bubbles[b] = new GameObject("bubble" + i + b);
					info.bubbles[b].transform.parent = panel.transform;
				}
			}
		});
		return story;
	}

	/// <summary>The race's commentary object, found by name by RacingSystem, CheckPoint, CheckpointMode and SetGameMode.</summary>
	public static CommentaryManager Commentary()
	{
		CommentaryManager cm = null;
		Player.Build(() =>
		{
			var go = new GameObject("CommentaryManager");
			go.AddComponent<AudioSource>();
			cm = go.AddComponent<CommentaryManager>();
		});
		return cm;
	}
}
