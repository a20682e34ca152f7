using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The host's part shared by the tests: a fresh engine, a fresh data folder (PlayerPrefs, SQLite), frames run on demand.
public abstract class HostTest : IDisposable
{
	protected readonly string dataPath;

	protected HostTest()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;
		Restart();
	}

	/// <summary>A new process on the same data folder: the engine and PlayerPrefs start again from disk, and so do the
	/// game's statics (English, no cached prefs keys, no config read, an empty command).</summary>
	protected static void Restart()
	{
		Player.Reset();
		PlayerPrefs.Reload();
		Language.SwitchLanguage(LanguageCode.EN);
		foreach (string profile in new System.Collections.Generic.List<string>(PlayerPrefsWrapper.allTypedKeyes.Keys)) PlayerPrefsWrapper.allTypedKeyes[profile] = null;
		ConfigManager.config = null;
		Command.Empty = new Command();
	}

	/// <summary>Loads a registered scene as Unity would and runs its first frames (Awake, Start).</summary>
	protected static void Load(string scene)
	{
		Application.LoadLevel(scene);
		Player.RunFrames(2);
	}

	protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	public virtual void Dispose()
	{
		Player.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
