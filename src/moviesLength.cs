/*
 * Keeps a list of movie names and their lengths in a ScriptableObject singleton. The Instance
 * getter creates the object on first use and copies in the entries from a "movies" asset loaded
 * through Resources. The static getMovieLength and setMovieLength forward to instance methods that
 * scan the list in order by exact, case-sensitive name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class moviesLength : ScriptableObject
{
	private static moviesLength mInstance;
	[Serializable]
	public class movieLength {
		public string name;
		public double length;
		
		public movieLength(string Name, double Length) {
			name = Name;
			length = Length;
		}
		
	}
	
	public List<movieLength> movies = new List<movieLength>();
	private static string mlPath = "Assets/Resources";
	private static string mlFileName = "movies";
	private static string mlFullFileName = mlPath + "/" + mlFileName + ".asset";
	
	public static double getMovieLength(string fName) {
		return Instance.iGetMovieLength(fName);
	}
	/// <summary>
	/// This returns the length of the first entry whose name matches, or -1 when no entry matches.
	/// </summary>
	public double iGetMovieLength(string fName) {
		for (int i=0; i < movies.Count; ++i) {
			if (fName.Equals(movies[i].name)) {
				return movies[i].length;
			}
		}
		
		return -1;
	}
	
	public static void setMovieLength(string fName, double fLength) {
		Instance.iSetMovieLength(fName, fLength);
	}
	/// <summary>
	/// An existing name is updated in place at its first match, and an unknown name is appended as
	/// a new entry.
	/// </summary>
	public void iSetMovieLength(string fName, double fLength) {
		for (int i=0; i < movies.Count; ++i) {
			if (fName.Equals(movies[i].name)) {
				if (movies[i].length != fLength) //changed length
				{
					movies[i].length = fLength;
					return;
				}
				return;
			}
		}
		//new movie
		movies.Add(new movieLength(fName, fLength));
	}
	
	public static moviesLength Instance {
		get {
			if (mInstance == null) {
				// A new instance gets its own list, but AddRange copies references, so its entries
				// are the same movieLength objects held by the loaded asset.
				mInstance = ScriptableObject.CreateInstance<moviesLength>();
				
				moviesLength loaded = Resources.Load(mlFileName, typeof (moviesLength)) as moviesLength;
				
				// If the asset does not load, the list starts empty and every lookup returns -1.
				if (loaded) {
					mInstance.movies.AddRange(loaded.movies);
					
				}
			}
			return mInstance;
		}
	}

}
