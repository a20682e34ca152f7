using UnityEngine;

// The host's part for scene 0, the CD key screen: its objects with the real classes and their inspector fields.
public static class CDKeyScene
{
	public static enterCDKey Build()
	{
		var screen = new GameObject("enterCDKey");
		var key = screen.AddComponent<enterCDKey>();
		var entry = new GameObject("cdkeylabel");
		entry.transform.parent = screen.transform;
		key.cdkeylabel = entry.AddComponent<UILabel>();
		entry.AddComponent<CDKeyLabel>();
		var wrong = new GameObject("wrongAnswer");
		wrong.transform.parent = screen.transform;
		key.wrongAnswer = wrong.AddComponent<UILabel>();
		wrong.AddComponent<UILabelDynamic>();
		var warning = wrong.AddComponent<Animation>();
		warning.playAutomatically = false;
		warning.clip = new AnimationClip { name = "wrongAnswer", length = 1f };
		warning.AddClip(warning.clip, warning.clip.name);
		return key;
	}

	public static void Register()
	{
		Player.RegisterScene(0, "cdkey", () => Build());
	}
}
