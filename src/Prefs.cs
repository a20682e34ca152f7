/*
 * Keeps local race scores in a SQLite file under the persistent data path and sends each new score
 * to a web server. The single instance comes from Manager, whose constructor opens prefs.db and
 * creates the version and scores tables when no version row can be read. PushScore inserts a row,
 * raises Changed and posts a form; Scores and LevelMax read the best scores back. One statement
 * handle, vm, serves every query, and each method prepares and finalizes it before returning.
 */
using System;
using System.Collections.Generic;

using Community.CsharpSqlite;

using LitJson;
using UnityEngine;

public class Prefs
{
	/// <summary>
	/// Schema version written into a new file; a different stored version leaves the tables as they
	/// are.
	/// </summary>
	private const int Version = 1;
	private const string VersionQuery = "SELECT * FROM version LIMIT 1;";
	private const string PushScoreQuery = "INSERT INTO scores (name,level,score,laps) VALUES(?,?,?,?);";
	private const string GetScoresQuery = "SELECT name, level, score FROM scores ORDER BY score ASC LIMIT 10;";
	private const string GetNamesQuery = "SELECT DISTINCT name FROM scores;";
	private const string LevelCountQuery = "SELECT COUNT(DISTINCT level) FROM scores WHERE name=?;";
	private const string LevelScoreQuery = "SELECT DISTINCT level, MAX(score) FROM scores WHERE name=?;";
	private const string ScoreByLevelQuery = "SELECT DISTINCT level, MAX(score) FROM scores WHERE name=? GROUP BY level;";
	private const string LevelMaxQuery = "SELECT MAX(score) FROM scores WHERE level=?;";

	int version = -1;
	string filename = null;

	Sqlite3.sqlite3 db = null;
	
	Sqlite3.Vdbe vm;
	
	/// <summary>
	/// Private, so Manager builds the only instance. version stays -1 when the version table is
	/// missing, its prepare fails or it has no row, and only that case creates both tables.
	/// </summary>
	private Prefs ()
	{
		ApplicationKey = "Racing";
		Level = string.Empty;
		posts = new List<WWW>();
		// prefs db:
		db = null;
		version = - 1;
		filename = Application.persistentDataPath + "/prefs.db";
		if ( Sqlite3.sqlite3_open( filename, ref db ) == Sqlite3.SQLITE_OK )
		{
			if ( Sqlite3.sqlite3_prepare_v2( db, VersionQuery, VersionQuery.Length, ref vm, 0 ) == Sqlite3.SQLITE_OK )
			{
				if ( Sqlite3.sqlite3_step( vm ) == Sqlite3.SQLITE_ROW )
				{
					version = Sqlite3.sqlite3_column_int( vm, 0 );
				}
				Sqlite3.sqlite3_finalize( vm );
			}

			if ( version != Version )
			{
				if ( version == - 1 )
				{
					Sqlite3.sqlite3_exec( db, "CREATE TABLE version( version INT );", 0, 0, 0 );
					Sqlite3.sqlite3_exec( db, "INSERT INTO version( version ) VALUES (" + Version + ");", 0, 0, 0 );
					Sqlite3.sqlite3_exec( db, "CREATE TABLE scores( id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, " +
						"name VARCHAR(256), level VARCHAR(256), score FLOAT , laps INTEGER );", 0, 0, 0 );
				}
			}
		}
	}
	
	public delegate void ChangedEventHandler();
	public event ChangedEventHandler Changed;
	public string ApplicationKey;
	public string Level;
	
	static Prefs prefs = null;

	/// <summary>
	/// Built on first use; the ApplicationKey from PlayerPrefsWrapper then replaces the
	/// constructor's default.
	/// </summary>
	public static Prefs Manager
	{
		get {
			if ( prefs == null )
			{
				prefs = new Prefs();
				prefs.ApplicationKey = PlayerPrefsWrapper.GetString("ApplicationKey");
			}
			
			return prefs;
		}
	}


	/// <summary>
	/// Values bind by position to the four ? marks: name, level, score as a double, laps. Changed
	/// fires only when the insert statement prepared, while the server post is sent regardless.
	/// </summary>
	public void PushScore( string name, string level, float score, int laps )
	{
		if ( Sqlite3.sqlite3_prepare_v2( db, PushScoreQuery, PushScoreQuery.Length, ref vm, 0 ) == Sqlite3.SQLITE_OK )
		{
			Sqlite3.sqlite3_bind_text( vm, 1, name, - 1, null );
			Sqlite3.sqlite3_bind_text( vm, 2, level, - 1, null );
			Sqlite3.sqlite3_bind_double( vm, 3, score );
			Sqlite3.sqlite3_bind_int( vm, 4, laps );
			Sqlite3.sqlite3_step( vm );
			Sqlite3.sqlite3_finalize( vm );
			if ( Changed != null )
				Changed();
		}
		
		// fb_id is the Facebook id from FacebookUIManager, or empty when no such object exists.
		FacebookUIManager fbm = UnityEngine.Object.FindObjectOfType(typeof(FacebookUIManager)) as FacebookUIManager;

		WWWForm submit = new WWWForm();
		submit.AddField( "name", name );
		submit.AddField("application", ApplicationKey);
		submit.AddField( "level", level );
		submit.AddField( "score", score.ToString() );
		submit.AddField( "laps", laps.ToString() );
		submit.AddField( "fb_id", fbm != null ? fbm.UserID : string.Empty );

		string serverUrl = PlayerPrefsWrapper.GetString("ServerUrl");
		// The request runs in the background; each one is also kept in posts.
		WWW post = new WWW( serverUrl + "/newscore.php", submit );
		posts.Add( post );
	}

	List<WWW> posts;

	/// <summary>
	/// Builds one Score per distinct name, holding that name's best score for each level, then
	/// sorts the list with Score.Compare.
	/// </summary>
	public List<Score> Scores
	{
		get {
			List<Score> s = new List<Score>();
			List<string> names = new List<string>();
			
			if ( Sqlite3.sqlite3_prepare_v2( db, GetNamesQuery, GetNamesQuery.Length, ref vm, 0 ) == Sqlite3.SQLITE_OK )
			{
				while ( Sqlite3.sqlite3_step( vm ) == Sqlite3.SQLITE_ROW )
					names.Add( Sqlite3.sqlite3_column_text( vm, 0 ) );
				Sqlite3.sqlite3_finalize( vm );
			}

			foreach (string name in names)
			{
				Score sc = new Score(name);
				
				if ( Sqlite3.sqlite3_prepare_v2( db, ScoreByLevelQuery, ScoreByLevelQuery.Length, ref vm, 0 ) == Sqlite3.SQLITE_OK )
				{
					Sqlite3.sqlite3_bind_text( vm, 1, name, - 1, null );
					while ( Sqlite3.sqlite3_step( vm ) == Sqlite3.SQLITE_ROW )
					{
						string lev = Sqlite3.sqlite3_column_text( vm, 0 );
						float s2 = ( float )Sqlite3.sqlite3_column_double( vm, 1 );
						int laps = Sqlite3.sqlite3_column_int( vm, 2 );
						sc.Levels.Add( new Score.Level( lev, s2, laps ) );
					}
					Sqlite3.sqlite3_finalize( vm );
				}
				
				s.Add(sc);
			}

			// For example, a name with 2 levels sorts before one with 3; with equal counts the
			// higher average comes first.
			s.Sort(Score.Compare );
			return s;
		}
	}

	/// <summary>
	/// Best score for a level across all names. MAX returns one NULL row when no score matches, and
	/// reading it as a double gives 0, the same as a failed prepare.
	/// </summary>
	public float LevelMax(string level)
	{
		float max = 0f;
		// prefs db:
		if ( Sqlite3.sqlite3_prepare_v2( db, LevelMaxQuery, LevelMaxQuery.Length, ref vm, 0 ) == Sqlite3.SQLITE_OK )
		{
			Sqlite3.sqlite3_bind_text( vm, 1, level, - 1, null );
			while ( Sqlite3.sqlite3_step( vm ) == Sqlite3.SQLITE_ROW )
			{
				max = ( float )Sqlite3.sqlite3_column_double( vm, 0 );
			}
			Sqlite3.sqlite3_finalize( vm );
		}
		return max;
	}

	public List<Score.User> LevelTop(string level)
	{
		List<Score.User> result = new List<Score.User>();
		return result;
	}
	
	public class Score
	{
		/// <summary>
		/// Null sorts before non-null; otherwise fewer levels come first, then the higher AvrScore
		/// first, since x and y are swapped in the last comparison.
		/// </summary>
		public static int Compare( Score x, Score y )
		{
			if ( x == null )
			{
				if ( y == null )
				{
					return 0;
				} else
				{
					return - 1;
				}
			} else
			{
				if ( y == null )
				{
					return 1;
				} else
				{
					int retval = x.LevelCount.CompareTo( y.LevelCount );
					
					if ( retval != 0 )
					{
						return retval;
					} else
					{
						return y.AvrScore.CompareTo( x.AvrScore );
					}
				}
			}
		}

		public readonly string Name = string.Empty;

		public int LevelCount
		{
			get {
				return Levels.Count;
			}
		}

		/// <summary>
		/// Mean of the level scores; with no levels this is 0.0 divided by 0, which is NaN.
		/// </summary>
		public double AvrScore
		{
			get {
				double ret = 0.0;
				foreach ( Level l in Levels )
				{
					ret += l.score;
				}
				return ret / Levels.Count;
			}
		}

		public Score( string name )
		{
			Name = name;
		}
		public List<Level> Levels = new List<Level>();
		
		/// <summary>
		/// One level's best score for a name, as read in Scores.
		/// </summary>
		public class Level
		{
			public readonly string level = string.Empty;
			public readonly double score;
			public readonly int laps;
			
			public Level( string level, double score, int laps )
			{
				this.level = level;
				this.score = score;
				this.laps = laps;
			}
		}

		public class User
		{
			public readonly string user = string.Empty;
			public readonly double score;
			public readonly int laps;
		}
	}
}
