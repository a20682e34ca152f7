/*
 * Fix copies name and state from the MultiplayerPlayerInformation on the same object into the
 * labels. It colours the local player's name red, shows the icon only for the server, and switches
 * the background to its _d variant for ready players.
 */
using UnityEngine;

public class MultiplayerUpdatePlayerIcon : MonoBehaviour
{
	public UITextureDynamic icon;
	public UITextureDynamic background;
	public UILabelDynamic nameLabel;
	public UILabelDynamic stateLabel;
	void Start()
	{
		
	}
	void Fix()
	{
		MultiplayerPlayerInformation mpi = gameObject.GetComponent<MultiplayerPlayerInformation>();
		nameLabel.TextKey = mpi.username;
		stateLabel.TextKey = mpi.state;
		if(mpi.player == Network.player)
		{
			nameLabel.color = Color.red;
		}
		else
		{
			
		}
		
		if(mpi.isServer == true)
		{
			icon.enabled = true;
		}
		else
		{
			icon.enabled = false;
		}
		
		if(mpi.readyToStart)
		{
			background.File = background.File+"_d";
		}
		
	}
}
