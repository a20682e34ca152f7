/*
 * Starts loading the track saved under racingLevelToLoad, or defaultToLoad when empty, resets that
 * key to the default, and destroys itself once loading finishes.
 */
using UnityEngine;

public class RacingLoader : MonoBehaviour {
	
	public string defaultToLoad;
	private AsyncOperation loading;
	// Use this for initialization
	void Start () 
	{
		
		string track = PlayerPrefsWrapper.GetString("racingLevelToLoad");
		
		if (track == string.Empty)
			track = defaultToLoad;
		
		loading = Application.LoadLevelAsync(track);
		
		
		
		PlayerPrefsWrapper.SetString("racingLevelToLoad", defaultToLoad);
		PlayerPrefsWrapper.Save();
		
	}
	
	void Update()
	{
		if (loading.isDone)
		{
			Destroy(this.gameObject);
		}
	}
}
