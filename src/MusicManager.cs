/*
 * Plays background music from one of three clip sets, choosing tracks at random in an endless
 * coroutine. Awake ensures an AudioSource exists at half volume, and 0.1 seconds later Init starts
 * the menu set. Play switches sets by stopping and restarting the playSchedule coroutine.
 * OnLevelWasLoaded resumes a loaded clip that isn't playing.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour {
	public enum MusicType {None, LevelMusic, MenuMusic, StoryMusic};

	private MusicType currentType = MusicType.None;

	[HideInInspector]
	public string[] menueMusics;
	[HideInInspector]
	public string[] levelMusics;
	[HideInInspector]
	public string[] storyMusic;
	
	public AudioClip[] menueMusicsClip;
	public AudioClip[] levelMusicsClip;
	public AudioClip[] storyMusicClip;

	public int currentClip;

	// Use this for initialization
	private void Init () {
		
		Play(MusicType.MenuMusic);
	}
	
	private void Awake() {

		if (audio == null)
		{
			gameObject.AddComponent<AudioSource>();
		}
		audio.volume = 0.5f;

		//Start the music with a short delay
		Invoke("Init", 0.1f);
		
	}
	
	//mamagements of the songs to be played
	IEnumerator playSchedule(MusicType type)
	{
		currentClip = 0;
		audio.Stop();
		switch (type) {
			case MusicType.LevelMusic:
			if (levelMusics != null && levelMusics.Length > 0) {
				//endless loop
				while (true) {
					// The range comes from the name array, but the index is used on the clip
					// array, so each clip array must be at least as long as its name array;
					// Random.Range excludes the upper bound.
					int random = UnityEngine.Random.Range(0, levelMusics.GetLength(0));
					AudioClip f = levelMusicsClip[random];
					// A missing clip ends the schedule. Calling Play again with the same type
					// won't restart it, because currentType already matches.
					if (f == null) {
						yield break;
					}
					audio.clip = f;
					audio.loop = false;
					audio.Play ();
					// Polled every 5 seconds, so the next track can start up to 5 seconds after
					// the last one ends.
					while(audio.isPlaying) {
						yield return new WaitForSeconds(5);
					}
				}
			}
			break;
			case MusicType.MenuMusic:
			if (menueMusics != null && menueMusics.Length > 0) {
				while(true) {
					int random = UnityEngine.Random.Range(0, menueMusics.GetLength(0));
					AudioClip f = menueMusicsClip[random];
					if (f == null) {
						yield break;
					}

					audio.clip = f;
					audio.loop = false;
					audio.Play ();
					while(audio.isPlaying) {
						yield return new WaitForSeconds(5);
					}
				}
			}
			break;
			case MusicType.StoryMusic:
			if (storyMusic != null && storyMusic.Length > 0) {
				while(true) {
					int random = UnityEngine.Random.Range(0, storyMusic.GetLength(0));
					AudioClip f = storyMusicClip[random];
					if (f == null) {
						yield break;
					}
					audio.clip = f;
					audio.loop = false;
					audio.Play ();
					while(audio.isPlaying) {
						yield return new WaitForSeconds(5);
					}
				} 
			}
			break;
		}
		
	}

	// Use this for initialization
	private void Start () {
			
	}


	public void Play (MusicType type) {
		// Asking again for the current type is ignored, so the track that is playing isn't cut
		// off.
		if (currentType == type) {
			return;
		}
		currentType = type;
		// Stopping by name works here because the coroutine is also started by name.
		StopCoroutine("playSchedule");
		StartCoroutine("playSchedule", type);
	}

	
	void OnLevelWasLoaded() {
		if (audio.clip != null && !audio.isPlaying)
		{
			audio.Play();
		}
	}

}
