using UnityEngine;

/// <summary>
/// The drive academy's fines and messages: each message has an Id and a name (for example
/// "RunOver" or "wrongway"), and for each message type (start, success, fail) a text key and a
/// voice. Loaded from Resources "FinesMessagesDataBase".
/// </summary>
public class FinesMessagesDataBase : ScriptableObject
{
	public enum eMessageType { start, success, fail }
	
	[System.Serializable]
	public class MessageIndecator
	{
		public int Id;
		public eMessageType type;
	}
	
	[System.Serializable]
	public class FineMessage
	{
		public int Id;
		public string name;
		// Indexed by eMessageType.
		public string[] texts = new string[0];
		public AudioClip[] voices = new AudioClip[0];
	}
	
	public FineMessage[] messages = new FineMessage[0];
	
	public static FinesMessagesDataBase loadInstance()
	{
		return (FinesMessagesDataBase)Resources.Load("FinesMessagesDataBase", typeof(FinesMessagesDataBase));
	}
	
	/// <summary>
	/// An unknown name gives Id 0, which has no message.
	/// </summary>
	public MessageIndecator GetMessageId(string name, eMessageType type)
	{
		MessageIndecator id = new MessageIndecator();
		id.type = type;
		foreach (FineMessage m in messages)
		{
			if (m.name == name)
				id.Id = m.Id;
		}
		return id;
	}
	
	public string GetMsgTrigger(MessageIndecator id)
	{
		FineMessage m = find(id.Id);
		return (m == null || (int)id.type >= m.texts.Length) ? string.Empty : m.texts[(int)id.type];
	}
	
	public AudioClip GetAudioTrigger(MessageIndecator id)
	{
		FineMessage m = find(id.Id);
		return (m == null || (int)id.type >= m.voices.Length) ? null : m.voices[(int)id.type];
	}
	
	FineMessage find(int id)
	{
		foreach (FineMessage m in messages)
		{
			if (m.Id == id)
				return m;
		}
		return null;
	}
}
