using UnityEngine;

public class PlayerInformation : MonoBehaviour {

	/// <summary>
	/// Set to Network by OnNetworkInstantiate.
	/// </summary>
	private PlayerType type = PlayerType.MainPlayerType; // MainPlayer by default

	public enum PlayerType {
		MainPlayerType = 0,
		AIPlayerType = 1,
		NetworkPlayerType = 2
	};

	public PlayerType Type {
		get { return type; }
		set { type = value; }
	}
	
	public NetworkPlayer owner;
	public string name;

	/// <summary>
	/// Count of licences, loaded from prefs only in single player.
	/// </summary>
	public int licenseValid = 0;
	public int licenseInvalid = 0;

	// the others variables only used by AI player
	public string image;
	public int xp;
	public int level;
	public int handling;
	public int acceleration;
	public int topspeed;

	void Start () 
	{
		// With no server or client running, name and licences come from local prefs. On the
		// network they come from the owner's RPCs.
		if(!Network.isServer && !Network.isClient){//non-Network Player
			// let's asume this is going to be a single-player sesion
			name =PlayerPrefsWrapper.GetString("playerName");

			licenseValid = PlayerPrefsWrapper.GetInt("LicenseValid", 0);
			licenseInvalid = PlayerPrefsWrapper.GetInt("LicenseInvalid", 0);
		}


	}
	

	public void DisablePlayerInfo() {
		
		RacingSystem racingSystem = (RacingSystem)FindObjectOfType(typeof(RacingSystem));
		// Returns unless this object is the racing system's car; throws when no RacingSystem
		// exists.
		if(racingSystem.carObject.GetHashCode() != gameObject.GetHashCode()){
			return;
		}
		
		Transform infoBoard= this.transform.FindChild("InfoBoard");
		if(infoBoard){
			utiles.enableChildrenByName(infoBoard, false, "bg");
			utiles.enableChildrenByName(infoBoard, false, "Label(car)");
			utiles.enableChildrenByName(infoBoard, false, "thumb");
			
			Transform labelname = infoBoard.FindChild("Label(name)");
			if (labelname != null) {
				UILabelDynamic l = labelname.GetComponent<UILabelDynamic>();
				if (l != null) {
					l.enabled = false;
				}
			}
		}
		
	}
	
	//Network
	void OnNetworkInstantiate(NetworkMessageInfo info){
		PlayerInformation pi = gameObject.GetComponent<PlayerInformation>();
		if(pi != null){
			// In this script we know this is a network player (since this is a NetworkMessageInfo)
			// therefore we can set the player type to network player
			pi.Type = PlayerType.NetworkPlayerType;
		}
			
		// Only the owning peer sends its identity. OthersBuffered lets peers that join later get
		// it too.
		if(networkView.isMine){
			owner = Network.player;
			networkView.RPC("receiveOwner", RPCMode.OthersBuffered, Network.player);
			
			name =PlayerPrefsWrapper.GetString("playerName");
			networkView.RPC("receiveName", RPCMode.OthersBuffered, name);
		}
		
	}
	
	
	[RPC]
	void receiveOwner(NetworkPlayer owner){
		this.owner = owner;
	}
	
	[RPC]
	void receiveName(string name){
		this.name = name;
	}
	
}
