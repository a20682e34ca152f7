using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Requests to the game's web server. Each request runs as a coroutine on this object and ends
/// with one OnNetResult call: OK with the reply text and bytes, ServerError with the server's
/// message when it answered with an error status, NetworkError when no answer came.
/// </summary>
public class SDNet : MonoBehaviour
{
	/// <summary>
	/// The version the server must answer to VersionCheck for this build to be valid.
	/// </summary>
	public const string VER = "1.0";

	public enum ReturnCode
	{
		OK,
		ServerError,
		NetworkError
	}

	public delegate void OnNetResult(ReturnCode code, string res, byte[] bytes);

	int pending = 0;

	/// <summary>
	/// True while any request is waiting for its answer.
	/// </summary>
	public bool IsBussy
	{
		get { return pending > 0; }
	}

	static string ServerUrl
	{
		get { return PlayerPrefsWrapper.GetString("ServerUrl"); }
	}

	/// <summary>
	/// A GET without fields and files, a POST otherwise; files go as form files named by their key.
	/// </summary>
	public void NormalRequest(string url, OnNetResult callback, Dictionary<string, string> fields = null, Dictionary<string, byte[]> files = null)
	{
		StartCoroutine(Send(url, callback, fields, files));
	}

	public IEnumerator Register(OnNetResult callback, string login, string password, string name)
	{
		return Send(ServerUrl + "/register", callback,
			new Dictionary<string, string> { { "login", login }, { "password", password }, { "name", name } }, null);
	}

	/// <summary>
	/// Asks the server to send a new password to the account's email (its login).
	/// </summary>
	public IEnumerator RecoverPW(OnNetResult callback, string login)
	{
		return Send(ServerUrl + "/recoverpw", callback, new Dictionary<string, string> { { "login", login } }, null);
	}

	/// <summary>
	/// The reply text is the server's current version, to be compared with VER.
	/// </summary>
	public IEnumerator VersionCheck(OnNetResult callback)
	{
		return Send(ServerUrl + "/version", callback, new Dictionary<string, string> { { "version", VER } }, null);
	}

	IEnumerator Send(string url, OnNetResult callback, Dictionary<string, string> fields, Dictionary<string, byte[]> files)
	{
		pending++;
		WWW www;
		if (fields == null && files == null)
		{
			www = new WWW(url);
		}
		else
		{
			WWWForm form = new WWWForm();
			if (fields != null)
			{
				foreach (KeyValuePair<string, string> field in fields)
					form.AddField(field.Key, field.Value);
			}
			if (files != null)
			{
				foreach (KeyValuePair<string, byte[]> file in files)
					form.AddBinaryData(file.Key, file.Value, file.Key);
			}
			www = new WWW(url, form);
		}
		yield return www;
		pending--;

		if (string.IsNullOrEmpty(www.error))
		{
			callback(ReturnCode.OK, www.text, www.bytes);
		}
		else if (www.error.Length > 3 && char.IsDigit(www.error[0]) && www.error[3] == ' ')
		{
			// An HTTP status: the server's message is in the body.
			string text = www.text;
			callback(ReturnCode.ServerError, string.IsNullOrEmpty(text) ? www.error : text, www.bytes);
		}
		else
		{
			callback(ReturnCode.NetworkError, www.error, null);
		}
	}

	#region Singleton

	private static SDNet _instance;
	public static SDNet Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject m = GameObject.Find("SDNet");

				if (m)
				{
					_instance = m.GetComponent<SDNet>();
				}
				if (_instance == null)
				{
					m = new GameObject("SDNet");
					DontDestroyOnLoad(m);
					_instance = m.AddComponent<SDNet>();
				}
			}

			return _instance;
		}
	}

	#endregion
}
