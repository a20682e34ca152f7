using UnityEngine;

/// <summary>
/// One entry of the multiplayer host list: the master server's HostData, and the level, mode and
/// difficulty read from its comment ("started level mode difficulty", as NetworkLobby registers it).
/// </summary>
public class HostInformation : MonoBehaviour
{
	public HostData hostData;
	public UIGridSelected grid;
	// Checks in a row in which the host was missing from the lobby list.
	public int MissCount;
	
	public string level { get { return commentWord(1); } }
	public string mode { get { return commentWord(2); } }
	public string difficulty { get { return commentWord(3); } }
	
	string commentWord(int index)
	{
		if (hostData == null || hostData.comment == null)
			return string.Empty;
		string[] words = hostData.comment.Split(' ');
		return index < words.Length ? words[index] : string.Empty;
	}
}
