/*
 * Keeps three local player profiles, each stored in its own SQLite file under the persistent data
 * path, and keeps them in sync with a server. PRMGR is a singleton that lives across scene loads.
 * It builds the profiles, offers getters and setters checked by slot index, and runs the register
 * and unregister requests whose replies find their slot through the shared registerProfileIndex.
 * Each Profile copies its fields into a one-row info table, appends per-level results to a scores
 * table, and keeps in a ".md5" sidecar file the server's hash from the last sync. Sync compares
 * the server hash, that stored hash and the hash of the current file, then downloads, uploads,
 * creates the server copy, or passes the conflict to a caller callback. Start also checks the
 * server version and retries every 10 seconds if the request fails.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Community.CsharpSqlite;
using LitJson;

public class PRMGR : MonoBehaviour
{
	#region Public :  Profile

	/// <summary>
	/// Shape of the JSON reply to the /view request, read by JsonMapper in OnSync; succeed false
	/// sends a create request instead, and md5 is compared against the stored and local hashes.
	/// </summary>
	public class ProfileReplay
	{
		public bool succeed;
		public string md5;
	}

	public class Profile
	{
		/// <summary>
		/// Given to the WhatToDo callback when both the server copy and the local file changed
		/// since the last sync; it holds the file bytes and their md5 as read in OnSync, so the
		/// caller can pick a side later.
		/// </summary>
		public class UserChoice
		{
			private Profile profile;
			string local_md5;
			byte[] data;

			public UserChoice(Profile profile, string local_md5, byte[] data)
			{
				this.profile = profile;
				this.local_md5 = local_md5;
				this.data = data;
			}

			public Profile Profile
			{
				get
				{
					return profile;
				}
			}

			/// <summary>
			/// Recomputes the aggregate score first so the uploaded score matches the scores table;
			/// sends the bytes captured in OnSync, not a fresh read, and the reply goes to
			/// OnUpdate, which uses the callbacks stored by the last Sync.
			/// </summary>
			public void UploadLocal()
			{
				profile.UpdateScore();

				string serverUrl = PlayerPrefsWrapper.GetString("ServerUrl");
				SDNet.Instance.NormalRequest(serverUrl + "/profiles/" + profile.UUID + "/update",
					profile.OnUpdate,
					new Dictionary<string, string> { { "md5", local_md5 }, { "name", profile.Name }, { "score", profile.Score.ToString() } },
					new Dictionary<string, byte[]> { { "sqlite", data } });
			}

			/// <summary>
			/// Overwrites the local file with the server copy through OnDownload, discarding local
			/// changes.
			/// </summary>
			public void DownloadFromServer()
			{
				string serverUrl = PlayerPrefsWrapper.GetString("ServerUrl");
				SDNet.Instance.NormalRequest(serverUrl + "/profiles/" + profile.UUID + "/download",
					profile.OnDownload);
			}
		}

		/// <summary>
		/// Schema version; the insert and update statements below hardcode the same number, so all
		/// three must change together.
		/// </summary>
		const int DBVER = 2;
		private const string versionInsert = "INSERT INTO version(version) VALUES (2);";
		private const string updateVersion = "UPDATE version SET version=2;";
		private const string versionQuery = "SELECT version FROM version;";
		private const string versionCreate = "CREATE TABLE version( version INT );";
		private const string infoCreate = "CREATE TABLE info( uuid VARCHAR(64), empty INT, score FLOAT, name VARCHAR(64), prefs TEXT, login VARCHAR(255) );";
		/// <summary>
		/// The single placeholder row; UpdateDB and UpdateScore update without a WHERE clause, so
		/// the table must hold exactly one row.
		/// </summary>
		private const string infoInsert = "INSERT INTO info( uuid, empty, score, name, prefs, login ) VALUES ('', 1, 0, '', '','');";
		private const string infoQuery = "SELECT * FROM info;";
		private const string scoreCreate = "CREATE TABLE scores( id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, level VARCHAR(256), score FLOAT );";

		string uuid = System.Guid.NewGuid().ToString();
		string name = string.Empty;
		bool empty = true;
		string login = string.Empty;
		/// <summary>
		/// Server-side hash of the file as of the last successful sync, mirrored in filename +
		/// ".md5"; empty when that sidecar is missing.
		/// </summary>
		string md5 = string.Empty;
		float score = 0;

		string filename = string.Empty;
		SQLiteDatabase db;
		string prefs = string.Empty;
		public delegate void WhatToDo(UserChoice userChoice);
		WhatToDo whatToDo;
		/// <summary>
		/// Set by Sync and used by every network reply handler, and by the empty-uuid exit paths in
		/// Login and OpenDatabase.
		/// </summary>
		CallbackParam succeed;
		CallbackParam failed;

		/// <summary>
		/// The fresh GUID and empty values are only defaults: OpenDatabase replaces them with the
		/// stored info row when the file already has a version row, and otherwise writes these
		/// defaults into a new schema.
		/// </summary>
		public Profile( string dbfilename )
		{
			uuid = System.Guid.NewGuid().ToString();
			empty = true;
			name = string.Empty;
			md5 = string.Empty;
			filename = dbfilename;
			login = string.Empty;
			prefs = string.Empty;

			OpenDatabase();
		}

		/// <summary>
		/// Each setter here writes the whole info row back at once through UpdateDB.
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				name = value;
				UpdateDB();
			}
		}
		public string UUID
		{
			get { return uuid; }
		}
		public bool Empty
		{
			get { return empty; }
		}
		public float Score
		{
			get { return score; }
			set
			{
				score = value;
				UpdateDB();
			}
		}
		public string Prefs
		{
			get { return prefs; }
			set
			{
				prefs = value;
				UpdateDB();
			}
		}
		public bool IsLogged
		{
			get { return !string.IsNullOrEmpty( login ); }
		}
		public string LoginStatus
		{
			get
			{
				if ( IsLogged )
				{
					return login;
				}
				else
				{
					return "not logged";
				}
			}
		}

		/// <summary>
		/// Marks the slot used and sets the name; the uuid from construction or the file is kept.
		/// </summary>
		public void InitializeBy( string name )
		{
			empty = false;
			this.name = name;

			UpdateDB();
		}

		/// <summary>
		/// Expects a reply of the form "login,uuid": for "user1,abc", login and name both become
		/// "user1" and uuid becomes "abc". An empty uuid field reports through failed, schedules an
		/// exit after one second and leaves login unchanged.
		/// </summary>
		public void Login( string replay )
		{
			var parts = replay.Split(new[]{','});
			
			uuid = parts[1];
			
			if ( string.IsNullOrEmpty( uuid ) )
			{
				Debug.LogError( "uuid is null" );
				
				if ( failed != null )
				{
					failed( "uuid is null" );
				}
				
				// Invoke finds the private quit method by name, so renaming quit breaks this call.
				PRMGR._instance.Invoke("quit", 1f);
				return;
			}
			
			login = parts[0];
			name = parts[0];
			UpdateDB();
		}
		public void UndoLogin()
		{
			login = string.Empty;
			UpdateDB();
		}

		/// <summary>
		/// Gives the slot a new identity: the handle is closed before both the database and its md5
		/// sidecar are deleted, then a new file gets the full schema, and UpdateDB writes the new
		/// uuid with empty=1. The next Sync therefore queries the server under the new uuid.
		/// </summary>
		public void Delete()
		{
			uuid = System.Guid.NewGuid().ToString();
			login = string.Empty;
			empty = true;
			name = string.Empty;
			md5 = string.Empty;
			score = 0;
			prefs = string.Empty;

			db.CloseDatabase();
			db = null;

			File.Delete( filename + ".md5" );
			File.Delete( filename );

			db = new SQLiteDatabase( filename );
			
			// The same five-statement batch that OpenDatabase runs for a file with no version row.
			db.ExecuteNonQuery(
				versionCreate + versionInsert +
				infoCreate + infoInsert +
				scoreCreate );

			UpdateDB();
		}

		/// <summary>
		/// Closes any open handle, then opens the file, retrying up to 1000 times. An existing
		/// version row means the file is migrated and its info row and md5 sidecar are loaded into
		/// the fields. Otherwise the schema is created from the current fields. Debug logging runs
		/// only when a Manager exists and is not in release mode.
		/// </summary>
		public void OpenDatabase()
		{
			if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
			{
				Debug.Log( "OpenDatabase start" );
			}

			if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
			{
				Debug.Log( "db nul == " + ( db == null ) );
			}
			if ( db != null )
			{
				if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
				{
					Debug.Log( "db.Connection() is null == " + ( db.Connection() == null ) );
				}
				if ( db.Connection() != null )
				{
					if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
					{
						Debug.Log( "Close start" );
					}
					db.CloseDatabase();
					if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
					{
						Debug.Log( "Close finished" );
					}
				}
				db = null;
			}

			if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
			{
				Debug.Log( "start creating db" );
			}

			// 1000 tries with a 100 ms sleep after each failure blocks the calling thread for up
			// to about 100 seconds.
			int tries = 1000;
			while ( ( tries > 0 ) && ( db == null ) )
			{
				try
				{
					if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
					{
						Debug.Log( "try number " + tries + "fileName is " + filename );
					}
					db = new SQLiteDatabase( filename );
				}
				catch ( System.Exception e )
				{
					Debug.LogWarning( "Exception in new SQLiteDatabase(" + filename + "); tries is " + tries + e.Message );
					--tries;
					System.Threading.Thread.Sleep( 100 );
				}
			}
			if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
			{
				Debug.Log( "finish creating db" );
			}

			SQLiteDatabaseReader dbreader = null;
			try
			{
				if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
				{
					Debug.Log( "start db.ExecuteQuery( SELECT version FROM version; ) ;" );
				}
				dbreader = db.ExecuteQuery( versionQuery );
				if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
				{
					Debug.Log( "finish db.ExecuteQuery( SELECT version FROM version; ) ;" );
				}
			}
			catch ( System.Exception e )
			{
				Debug.LogError( "Exception in db.ExecuteQuery( SELECT version FROM version; ) " + e.Message );
			}
			try
			{
				if ( dbreader.ReadNextRow() )
				{
					// Migration: a version 1 file only gains the scores table. Any version other
					// than DBVER gets its number set to 2.
					var version = (int)dbreader["version"];
					// The version reader is released before the next statements run on the same
					// connection.
					dbreader.Cleanup();
					if ( version != DBVER )
					{
						if ( version == 1 )
						{
							db.ExecuteNonQuery( scoreCreate );
						}
						db.ExecuteNonQuery( updateVersion );
					}

					SQLiteDatabaseReader info = db.ExecuteQuery( infoQuery );

					if ( info.ReadNextRow() )
					{
						// The stored uuid replaces the GUID made in the constructor, so a profile
						// keeps its server identity across runs.
						uuid = (string)info["uuid"];
						// check if uuid is NULL, exit in case of error
						if ( string.IsNullOrEmpty( uuid ) )
						{
							Debug.LogError( "uuid is null" );

							if ( failed != null )
							{
								failed( "uuid is null" );
							}

							PRMGR._instance.Invoke( "quit", 1f );
							return;
						}

						// empty is stored as INT 1 or 0. score comes back boxed as a double and
						// must be unboxed as double before narrowing to float.
						empty = ( (int)info["empty"] == 1 );
						score = (float)(double)info["score"];
						name = (string)info["name"];
						login = (string)info["login"];
						prefs = (string)info["prefs"];
					}
					info.Cleanup();

					try
					{
						// If the sidecar cannot be read, md5 keeps its current value and the
						// failure is only logged outside release mode.
						using ( FileStream fs = new FileStream( filename + ".md5", System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read ) )
						{
							Byte[] bytes = new Byte[fs.Length];
							fs.Read( bytes, 0, (int)fs.Length );
							md5 = new System.String( Encoding.ASCII.GetChars( bytes ) );
							fs.Close();
						}
					}
					catch ( System.Exception x )
					{
						if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
						{
							Debug.LogWarning( x.Message );
						}
					}
				}
				else
				{
					// Path for a file with no version row: build the schema, write the in-memory
					// defaults, and delete any leftover sidecar so no stale hash is paired with
					// the new file.
					dbreader.Cleanup();
					db.ExecuteNonQuery(
						versionCreate + versionInsert +
						infoCreate + infoInsert +
						scoreCreate );

					UpdateDB();

					File.Delete( filename + ".md5" );
				}
			}
			catch ( System.Exception e )
			{
				Debug.LogError( "Exception in if( dbreader.ReadNextRow() ) " + e.Message );
			}

			if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
			{
				Debug.Log( "OpenDatabase finish" );
			}
		}

		/// <summary>
		/// Rewrites the single info row from the fields. Values bind in the order of the ?
		/// placeholders (uuid, name, score, prefs, login), so reordering columns means reordering
		/// the Bind calls. empty is inlined as a literal 1 or 0. Errors are only logged.
		/// </summary>
		public void UpdateDB()
		{
			try
			{
				SQLiteDatabaseReader reader = db.ExecuteQuery( "UPDATE info SET " +
					"uuid=?" +
					", name=?" +
					", score=?" +
					", prefs=?" +
					", login=?" +
					", empty=" + ( empty ? 1 : 0 ) +
					";" );
				reader.BindText( uuid );
				reader.BindText( name );
				reader.BindDouble( score );
				reader.BindText( prefs );
				reader.BindText( login );
				reader.Execute();
				reader.Cleanup();
			}
			catch ( System.Exception e )
			{
				Debug.LogError( "Exception in UpdateDB : " + e.Message );
			}
		}
		/// <summary>
		/// Sets score to the average over levels of each level's best result, then stores it in
		/// info. Example: level A with 3 and 5 and level B with 4 gives maxima 5 and 4, so the
		/// score is 4.5.
		/// </summary>
		public void UpdateScore()
		{
			SQLiteDatabaseReader reader = null;
			try
			{
				reader = db.ExecuteQuery( "SELECT AVG(lscr) AS score FROM ( SELECT MAX(score) AS lscr FROM scores GROUP BY level );" );
				while ( reader.ReadNextRow() )
				{
					score = (float)(double)reader["score"];
				}
			}
			catch ( System.Exception e )
			{
				if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
				{
					Debug.LogWarning( "Exception in UpdateScore : " + e.Message );
				}
			}
			try
			{
				if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
				{
					Debug.Log( "UpdateScore clean" );
				}
				reader.Cleanup();
				SQLiteDatabaseReader dbreader = db.ExecuteQuery( "UPDATE info SET score=?;" );
				dbreader.BindDouble( score );
				dbreader.Execute();
				dbreader.Cleanup();
				if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
				{
					Debug.Log( "UpdateScore finish clean" );
				}
			}
			catch ( System.Exception e )
			{
				Debug.LogError( "Exception in cleaning UpdateScore : " + e.Message );
			}
		}
		/// <summary>
		/// Appends a row and never replaces one, so repeated plays of a level keep every result;
		/// the aggregate is recomputed afterwards. The parameter score shadows the field.
		/// </summary>
		public void PushScore( string level, float score )
		{
			try
			{
				SQLiteDatabaseReader dbreader = db.ExecuteQuery( "INSERT INTO scores (level,score) VALUES(?,?);" );
				dbreader.BindText( level );
				dbreader.BindDouble( score );
				dbreader.Execute();
				dbreader.Cleanup();
			}
			catch ( System.Exception e )
			{
				if ( ( Manager.Instance != null ) && ( !Manager.Instance.Release ) )
				{
					Debug.Log( "Exception in PushScore " + e.Message );
				}
			}

			UpdateScore();
		}

		/// <summary>
		/// Stores the callbacks in the profile, so a later Sync replaces those of one still in
		/// flight; the reply is handled in OnSync.
		/// </summary>
		public void Sync( CallbackParam succeed, CallbackParam failed, WhatToDo whattodo )
		{
			this.succeed = succeed;
			this.failed = failed;
			this.whatToDo = whattodo;

			string serverUrl = PlayerPrefsWrapper.GetString("ServerUrl");
			SDNet.Instance.NormalRequest(serverUrl + "/profiles/" + uuid + "/view", OnSync);
		}
		

		/// <summary>
		/// Compares three hashes: replay.md5 (server), md5 (stored at last sync) and local_md5
		/// (current file). Only the server changed: download. Both changed: call WhatToDo with a
		/// UserChoice, and if it is null no callback fires. Only the local file changed: upload.
		/// None changed: succeed. Server has no copy: create it.
		/// </summary>
		void OnSync(SDNet.ReturnCode code, string res, byte[] bytes)
		{
			if (code == SDNet.ReturnCode.OK)
			{
				try
				{
					byte[] data = null;
					string local_md5 = null;

					// Close database
					db.CloseDatabase();
					// The connection is closed while the raw file is read, then reopened directly
					// without OpenDatabase, so the fields are not reloaded.
					db = null;

					using (FileStream fs = new FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
					{
						data = new Byte[fs.Length];
						fs.Read(data, 0, (int)fs.Length);
						local_md5 = SDUtil.Md5Sum(data);
						fs.Close();
					}

					db = new SQLiteDatabase(filename);

					ProfileReplay replay = JsonMapper.ToObject<ProfileReplay>(res);

					if (replay.succeed)
					{
						// check md5
						if (replay.md5 != md5)
						{
							if (local_md5 == md5)
							{
								string serverUrl = PlayerPrefsWrapper.GetString("ServerUrl");
								SDNet.Instance.NormalRequest(serverUrl + "/profiles/" + uuid + "/download", OnDownload);
							}
							else
							{
								if (whatToDo != null)
								{
									UserChoice userChoice = new UserChoice(this, local_md5, data);
									whatToDo(userChoice);
								}
							}
						}
						else
						{
							if (local_md5 != md5)
							{
								string serverUrl = PlayerPrefsWrapper.GetString("ServerUrl");
								// Recomputes the score so the upload carries the value derived
								// from the current scores table.
								UpdateScore();
								SDNet.Instance.NormalRequest(serverUrl + "/profiles/" + uuid + "/update",
									OnUpdate,
									new Dictionary<string, string> { { "md5", local_md5 }, { "name", name }, { "score", score.ToString() } },
									new Dictionary<string, byte[]> { { "sqlite", data } });
							}
							else
							{
								succeed(string.Empty);
							}
						}
					}
					else
					{
						string serverUrl = PlayerPrefsWrapper.GetString("ServerUrl");
						SDNet.Instance.NormalRequest(serverUrl + "/profiles",
							OnCreate,
							new Dictionary<string, string> { { "uuid", uuid }, { "md5", local_md5 }, { "name", name }, { "score", score.ToString() } },
							new Dictionary<string, byte[]> { { "sqlite", data } });
					}
				}
				catch (Exception e)
				{
					Debug.LogError(e.Message);
					failed(e.Message);
				}
			}
			else
			{
				failed(res);
			}
		}

		/// <summary>
		/// The server's reply body is the new hash; keeping it in memory and in the sidecar gives
		/// the next Sync its baseline.
		/// </summary>
		void OnCreate(SDNet.ReturnCode code, string res, byte[] bytes)
		{
			if (code == SDNet.ReturnCode.OK)
			{
				md5 = res;

				using (FileStream fs = new FileStream(filename + ".md5", System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
				{
					Byte[] bytes2 = System.Text.Encoding.ASCII.GetBytes(md5);
					fs.Write(bytes2, 0, bytes2.Length);
					fs.Close();
				}

				succeed(string.Empty);
			}
			else
			{
				failed(res);
			}
		}

		/// <summary>
		/// Same bookkeeping as OnCreate, but the reply text is passed on to succeed.
		/// </summary>
		void OnUpdate(SDNet.ReturnCode code, string res, byte[] bytes)
		{
			if (code == SDNet.ReturnCode.OK)
			{
				md5 = res;

				using (FileStream fs = new FileStream(filename + ".md5", System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
				{
					Byte[] bytes2 = System.Text.Encoding.ASCII.GetBytes(md5);
					fs.Write(bytes2, 0, bytes2.Length);
					fs.Close();
				}

				succeed(res);
			}
			else
			{
				failed(res);
			}
		}

		/// <summary>
		/// bytes is the whole SQLite file: the connection is closed, the file and sidecar are
		/// overwritten with the local md5 of those bytes, and OpenDatabase reloads every field from
		/// the downloaded info row.
		/// </summary>
		void OnDownload(SDNet.ReturnCode code, string res, byte[] bytes)
		{
			if (code == SDNet.ReturnCode.OK)
			{
				db.CloseDatabase();
				db = null;

				md5 = SDUtil.Md5Sum(bytes);

				using (FileStream fs = new FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
				{
					fs.Write(bytes, 0, bytes.Length);
					fs.Close();
				}
				using (FileStream fs = new FileStream(filename + ".md5", System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
				{
					Byte[] bytes2 = System.Text.Encoding.ASCII.GetBytes(md5);
					fs.Write(bytes2, 0, bytes2.Length);
					fs.Close();
				}

				OpenDatabase();

				succeed(string.Empty);
			}
			else
			{
				failed(res);
			}
		}

		/// <summary>
		/// Writes the fields out and closes the connection; OnDestroy calls this for each profile.
		/// </summary>
		public void Release()
		{
			UpdateDB();
			db.CloseDatabase();
			db = null;
		}
	}

	#endregion


	#region private

	void quit()
	{
		Application.Quit();
	}


	/// <summary>
	/// Three slots, index 0 to 2, backed by profile_0.sqlite to profile_2.sqlite; set by Init.
	/// </summary>
	List<Profile> profileList;

	private bool _versionRequested = false;
	private bool _versionValid = false;
	private bool login_succeed = false;

	/// <summary>
	/// Slot whose register or unregister reply is pending; both flows share it, so a second request
	/// sent before a reply changes which slot that reply updates.
	/// </summary>
	private int registerProfileIndex = -1;
	private string registerProfileStatus = string.Empty;

	private OnUndoLoginProfile undoLoginProfileCallback = null;
	private CallbackParam succeed = null;
	private CallbackParam failed = null;

	/// <summary>
	/// Only the Instance getter calls this, and only when it creates the object itself. If one
	/// profile's constructor throws, the profiles added before it stay in the list.
	/// </summary>
	public void Init()
	{
		string path = Application.persistentDataPath + "/profile_";

		try
		{
			profileList = new List<Profile>();
			profileList.Add(new Profile( path + "0.sqlite" ));
			profileList.Add(new Profile( path + "1.sqlite" ));
			profileList.Add(new Profile( path + "2.sqlite" ));
		}
		catch ( Exception e )
		{
			Debug.LogError( "PRMGR Exception in Init : " + e.Message );
		}
	}

	#endregion

	#region Init

	// Use this for initialization
	public IEnumerator Start()
	{
		// Waits each frame until SDNet is free, then starts the version check, whose reply arrives
		// in OnNetVersionReply.
		DontDestroyOnLoad( gameObject );

		// Request server version.
		_versionRequested = true;

		while (SDNet.Instance.IsBussy)
		{
			yield return new WaitForEndOfFrame();
		}

		StartCoroutine(SDNet.Instance.VersionCheck(OnNetVersionReply));
	}

	#endregion

	#region Profile

	/// <summary>
	/// An invalid index reports at once through failed, with the list size in the message.
	/// </summary>
	public void ProfilesSync(int profileIndex, CallbackParam succeed, CallbackParam failed, Profile.WhatToDo whatToDo = null)
	{
		if (IsValidProfileIndex(profileIndex))
		{
			profileList[profileIndex].Sync( succeed, failed, whatToDo );
		}
		else
		{
			string error = "profile not valid : profile index is " + profileIndex;
			if ( profileList == null )
			{
				error += " profileList is null";
			}
			else
			{
				error += " profileList count is " + profileList.Count;
			}
			failed(error);
		}
	}


	/// <summary>
	/// Releases every profile, writing its fields out before closing its file.
	/// </summary>
	public void OnDestroy()
	{
		foreach ( var profile in profileList )
		{
			profile.Release();
		}
	}

	/// <summary>
	/// Valid range is 0 to Count - 1, which is 0 to 2 after Init.
	/// </summary>
	public bool IsValidProfileIndex( int profileIndex )
	{
		if ( profileIndex < 0 )
		{
			return false;
		}
		if ( profileIndex >= profileList.Count )
		{
			return false;
		}
		return true;
	}


	//
	//	PROFILE GETTERS
	//
	public bool IsProfileEmpty(int profileIndex)
	{
		if (IsValidProfileIndex(profileIndex))
		{
			return profileList[profileIndex].Empty;
		}

		// An invalid index counts as not empty, so callers that check emptiness skip it.
		return false;
	}

	public float GetProfileScore(int profileIndex)
	{
		if (IsValidProfileIndex(profileIndex))
		{
			return profileList[profileIndex].Score;
		}

		return 0;
	}

	/// <summary>
	/// Empty slots take no scores.
	/// </summary>
	public void PushProfileScore(int profileIndex, string level, float score)
	{
		if ( IsValidProfileIndex( profileIndex ) && !profileList[profileIndex].Empty )
		{
			profileList[profileIndex].PushScore( level, score );
		}
	}

	public string GetProfileName(int profileIndex)
	{
		if (IsValidProfileIndex(profileIndex))
		{
			return profileList[profileIndex].Name;
		}

		return string.Empty;
	}

	public string GetProfileUUID(int profileIndex)
	{
		if ( IsValidProfileIndex( profileIndex ) )
		{
			return profileList[profileIndex].UUID;
		}

		return string.Empty;
	}

	public void SetProfileName(int profileIndex, string name)
	{
		if ( IsValidProfileIndex( profileIndex ) && !profileList[profileIndex].Empty )
		{
			profileList[profileIndex].Name = name;
		}
	}

	public string GetProfileLoginStatus(int profileIndex)
	{
		if (IsValidProfileIndex(profileIndex))
		{
			return profileList[profileIndex].LoginStatus;
		}

		return string.Empty;
	}

	public bool IsProfileLogged(int profileIndex)
	{
		if (IsValidProfileIndex(profileIndex))
		{
			return profileList[profileIndex].IsLogged;
		}

		return false;
	}
	
	/// <summary>
	/// Only an empty slot can be created; a used slot must be deleted first.
	/// </summary>
	public void CreateProfile( int profileIndex, string name)
	{
		if ( IsValidProfileIndex( profileIndex ) && profileList[profileIndex].Empty )
		{
			profileList[profileIndex].InitializeBy( name );
		}
	}

	public void UpdateProfile(int profileIndex, string name)
	{
		if ( IsValidProfileIndex( profileIndex ) && !profileList[profileIndex].Empty )
		{
			profileList[profileIndex].Name = name;
		}
	}

	public void DeleteProfile(int profileIndex)
	{
		if ( IsValidProfileIndex( profileIndex ) && !profileList[profileIndex].Empty )
		{
			profileList[profileIndex].Delete();
		}
	}

	/// <summary>
	/// Clears the flag before a LoginProfile call so IsLoginProfileSucceed can be polled until
	/// OnRegister sets it.
	/// </summary>
	public void PrepareLoginProfile()
	{
		login_succeed = false;
	}

	public bool IsLoginProfileSucceed()
	{
		return login_succeed;
	}

	/// <summary>
	/// The callbacks are stored even when the index is invalid or the slot is empty; in that case
	/// no request is sent and neither callback fires.
	/// </summary>
	public void LoginProfile(int profileIndex, string login, string password, CallbackParam succeed, CallbackParam failed )
	{
		this.succeed = succeed;
		this.failed = failed;

		if ( IsValidProfileIndex( profileIndex ) && !profileList[profileIndex].Empty )
		{
			registerProfileIndex = profileIndex;
			var uuid = profileList[profileIndex].UUID;

			string serverUrl = PlayerPrefsWrapper.GetString("ServerUrl");
			SDNet.Instance.NormalRequest(serverUrl + "/profiles/"+uuid+"/register",
				OnRegister,
				new Dictionary<string, string> { { "uuid", uuid },{"login",login},{"password",password} },
				null);
		}
	}

	/// <summary>
	/// On success the reply is parsed by Profile.Login, and the status becomes the profile's new
	/// name; on failure it holds the reply text.
	/// </summary>
	void OnRegister(SDNet.ReturnCode code, string res, byte[] bytes)
	{
		if ( code == SDNet.ReturnCode.OK )
		{
			login_succeed = true;
			profileList[registerProfileIndex].Login( res );
			registerProfileStatus = profileList[registerProfileIndex].Name;

			if ( succeed != null )
			{
				succeed(res);
			}
		}
		else
		{
			registerProfileStatus = res;

			if ( failed != null )
			{
				failed(res);
			}
		}
	}

	/// <summary>
	/// The index is ignored; this returns the status of the most recent register attempt.
	/// </summary>
	public string GetProfileLoginProgressStatus(int profileIndex)
	{
		return registerProfileStatus;
	}

	public void UndoLoginProfile(int profileIndex, OnUndoLoginProfile undoLoginProfileCallback)
	{
		this.undoLoginProfileCallback = undoLoginProfileCallback;

		if ( IsValidProfileIndex( profileIndex ) && !profileList[profileIndex].Empty )
		{
			registerProfileIndex = profileIndex;
			var uuid = profileList[profileIndex].UUID;

			string serverUrl = PlayerPrefsWrapper.GetString("ServerUrl");
			SDNet.Instance.NormalRequest(serverUrl + "/profiles/"+uuid+"/unregister",
				OnUnregister);
		}
	}

	/// <summary>
	/// Login is cleared only on an OK reply. The callback gets the success flag in any case and is
	/// then cleared so it fires once.
	/// </summary>
	void OnUnregister(SDNet.ReturnCode code, string res, byte[] bytes)
	{
		if ( code == SDNet.ReturnCode.OK )
		{
			profileList[registerProfileIndex].UndoLogin();
		}

		if ( undoLoginProfileCallback != null )
		{
			undoLoginProfileCallback(code == SDNet.ReturnCode.OK);
			undoLoginProfileCallback = null;
		}
	}

	public string GetProfilePrefs(int profileIndex)
	{
		if (IsValidProfileIndex(profileIndex) && !profileList[profileIndex].Empty)
		{
			return profileList[profileIndex].Prefs;
		}

		return string.Empty;
	}

	public void SetProfilePrefs(int profileIndex, string prefs)
	{
		if (IsValidProfileIndex(profileIndex) && !profileList[profileIndex].Empty)
		{
			profileList[profileIndex].Prefs = prefs;
		}
	}



	#endregion

	// reply to the version request.
	void OnNetVersionReply(SDNet.ReturnCode code, string res, byte[] bytes)
	{
		// Version received.
		_versionRequested = false;

		if (code == SDNet.ReturnCode.OK)
		{
			// The version counts as valid only if the reply text equals SDNet.VER exactly.
			_versionValid = res == SDNet.VER;
			if (_versionValid)
			{
			}
		}
		else
		{
			// Only a failed request is retried, after 10 seconds; a mismatched version is not.
			StartCoroutine(DelayVersionCheck());
		}
	}

	// wait 10 sec and send version check again
	public IEnumerator DelayVersionCheck()
	{
		yield return new WaitForSeconds(10);
		StartCoroutine(SDNet.Instance.VersionCheck(OnNetVersionReply));
	}

	#region Singleton

	private static PRMGR _instance;
	/// <summary>
	/// Reuses a scene object named "PRMGR" if one exists, without calling Init; otherwise it
	/// creates that object and initializes the profiles.
	/// </summary>
	public static PRMGR Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject m = GameObject.Find("PRMGR");

				if (m)
				{
					_instance = m.GetComponent<PRMGR>();
				}
				else
				{
					m = new GameObject("PRMGR");
					_instance = m.AddComponent<PRMGR>();
					_instance.Init();
				}
			}

			return _instance;
		}
	}

	#endregion


	#region Callbacks
	public delegate void CallbackParam(string param);
	public delegate void OnUndoLoginProfile(bool succeeded);
	public delegate void Callback();
	#endregion
}
