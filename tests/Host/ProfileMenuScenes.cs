using UnityEngine;

// The host's part for the profile menu's lists and reward buttons: the objects and children the scripts look up.
public static class ProfileMenuScenes
{
	/// <summary>A list panel: a "View Camera" beside the table object that carries the list script T.</summary>
	public static T List<T>() where T : Component
	{
		T list = null;
		Player.Build(() =>
		{
			var panel = new GameObject("Panel");
			var camera = new GameObject("View Camera", typeof(Camera), typeof(UIDraggableCamera));
			camera.transform.parent = panel.transform;
			var table = new GameObject("Table", typeof(UITable));
			table.transform.parent = panel.transform;
			list = table.AddComponent<T>();
		});
		return list;
	}

	/// <summary>A reward button with its cash and star labels, icons and collider; configure sets the inspector fields.</summary>
	public static T RewardButton<T>(System.Action<T> configure) where T : Component
	{
		T button = null;
		Player.Build(() =>
		{
			var go = new GameObject("Button", typeof(BoxCollider));
			foreach (string child in new[] { "cashLabel", "starLabel", "icon", "icon_d", "Slider" })
				new GameObject(child).transform.parent = go.transform;
			go.transform.Find("cashLabel").gameObject.AddComponent<UILabelDynamic>();
			go.transform.Find("starLabel").gameObject.AddComponent<UILabelDynamic>();
			go.transform.Find("icon").gameObject.AddComponent<UITextureDynamic>();
			go.transform.Find("icon_d").gameObject.AddComponent<UITextureDynamic>();
			go.transform.Find("Slider").gameObject.AddComponent<UISlider>();
			button = go.AddComponent<T>();
			configure(button);
		});
		return button;
	}
}
