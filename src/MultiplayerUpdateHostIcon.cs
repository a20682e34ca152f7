/*
 * Fills a host list entry's labels from the HostInformation component on the same object: game
 * name, readable track name, difficulty and player count. The track list is loaded from resources
 * once, in Awake. Fix shows only the mode icon matching the host's mode and deactivates the whole
 * entry when none matches.
 */
using UnityEngine;

public class MultiplayerUpdateHostIcon : MonoBehaviour
{
	public UILabelDynamic hostLabel;
	public UILabelDynamic levelLabel;
	public UILabelDynamic difficultyLabel;
	public UILabelDynamic playersLabel;
	
	TrackListData tracksData;
	public string trackFile = "tracksList";

	public ModeIcon[] modessIcon;
	[System.Serializable]
	public class ModeIcon
	{
		public string mode;
		public UITextureDynamic icon;
	}
	void Awake()
	{
		tracksData = (TrackListData)Resources.Load(trackFile, typeof(TrackListData));
	}
	void Start()
	{
	}
	public void Fix()
	{
		HostInformation hi = gameObject.GetComponent<HostInformation>();
		// Without host data the labels keep whatever text they had.
		if(hi.hostData == null)
			return;
        hostLabel.TextKey = hi.hostData.gameName;

		levelLabel.TextKey = tracksData.getTrackReadableName(hi.level);
        difficultyLabel.TextKey = hi.difficulty;
        // For example, 3 connected players with a limit of 8 show as 3/8.
        playersLabel.TextKey = hi.hostData.connectedPlayers + "/" + hi.hostData.playerLimit;
		
		bool foundMode = false;
		
		foreach (ModeIcon modeIco in modessIcon) 
		{
			if (modeIco.mode == hi.mode) {
				modeIco.icon.enabled = true;
				foundMode = true;
            } else {
				modeIco.icon.enabled = false;
			}
		}
		if(foundMode == false)
		{
			if(Manager.Instance != null&&!Manager.Instance.Release)
				Debug.Log("info of host is not ready yet");
			gameObject.SetActiveRecursively(false);
		}
	}
	void OnSelectItem()
	{
		gameObject.SendMessage("Activate");
    }
    void OnUnSelectItem()
    {
    }
}
