/*
 * Holds one lobby player's name, network identity, score, readiness, connection state and texture
 * names as a component, so icon scripts on the same object can read them.
 */
using UnityEngine;

public class MultiplayerPlayerInformation : MonoBehaviour {
    public string username;
	public NetworkPlayer player;
	public int score;
	public GameObject playerObject;
	public bool readyToStart = false;
    public Vector3 startPosition;
    public string current_body_texture;
    public string current_face_texture;
    public string current_helmet_texture;
    public string current_flag_texture;
    public string current_bodycolor_texture;
	public bool disconnected = false;
	public bool isServer = false;
	public string state = string.Empty;
	// Use this for initialization
	void Start () {
		
	}
    /// <summary>
    /// Copies the lobby fields across; the start position and the five texture names keep their
    /// current values.
    /// </summary>
    public void Set(NetworkLobby.PlayerInfo info)
	{
		username = info.username;
		player = info.player;
		score = info.score;
		playerObject = info.playerObject;
		readyToStart = info.readyToStart;
		disconnected = info.disconnected;
		state = info.state;
		isServer = info.isServer;
	}
	void OnSelectItem()
	{
		
	}
	void OnUnSelectItem()
	{
		
	}
}
