/*
 * Wraps a MobileMovieTexture on the same object with play, pause, resume and stop calls. LoadMovie
 * must run first. It adds the texture component if it is absent, makes sure the renderer uses a
 * YCrCbtoRGB material, hands over the path and material, and sets loaded. Each control method
 * looks the component up on every call, and logs a warning and returns when it is absent.
 */
using UnityEngine;

[AddComponentMenu("Video/MovieTextureProxy")]
public class MovieTextureProxy : MonoBehaviour
{

	public string 	moviePath;
	public bool 	loop ;
	public bool 	playOnStart ;
	
	public bool loaded;
	
	Texture loadedMovie ;
	
	// Use this for initialization
	void Start () {
		loaded = false ;
	}
	
	public void LoadMovie(){
		if( renderer == null){
			Debug.LogError("Missing Renderer!" );
			return ;
		}
		if( !Manager.Instance.Release ) 
			Debug.Log("We are in mobile device") ;
		
		// Only an exactly empty path is rejected here; a null path passes this check.
		if( moviePath == string.Empty ){
			Debug.LogWarning("Video Path is missing") ;
			return ;
		}
		else{
		
		MobileMovieTexture mobileTexture = gameObject.GetComponent<MobileMovieTexture>();
		
		if( mobileTexture == null )
			mobileTexture = gameObject.AddComponent<MobileMovieTexture>() ;
		
        // The Movie material is loaded from Resources unless the current material already uses the
        // YCrCbtoRGB shader, so a material set up with that shader is kept.
        if (renderer.material == null ||
            renderer.material.shader.name != "Color Space/YCrCbtoRGB")
		{
				renderer.material = Resources.Load( "Movie" , typeof(Material) ) as Material ;
		}
		
		
		mobileTexture.Path = moviePath;
		
		
			
			
		// The material is read back after any swap, so the texture gets the material the renderer
		// actually holds.
		mobileTexture.MovieMaterial = renderer.material ;
		
		mobileTexture.playAutomatically = playOnStart ;
		
		if( !Manager.Instance.Release ) 
		    Debug.Log("file "+moviePath + " is setted") ;
		
		loaded = true;
		
		// Both branches start playback. Without playOnStart the movie is started and then paused
		// at once, so a later Play or Resume continues it.
		if(playOnStart){
			Play();
		}
		else {
			Play();
			Pause();
		}
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void Reset() {
		
		MobileMovieTexture mobileTexture = gameObject.GetComponent<MobileMovieTexture>();
		
		if( mobileTexture == null ){
			Debug.LogWarning("There is no MobileMovieTexture component");
			return ;
		}
		
		// Uses the same resume-or-start logic as Play, then calls Play a second time when
		// playOnStart is set.
		if( mobileTexture.isPlaying == false) {
			if( mobileTexture.pause == true ) {
				mobileTexture.pause = false;
			}
			else {
				mobileTexture.Play();
			}
		}
		else{
				if(mobileTexture.pause == true )
					mobileTexture.pause = false ;
		}
		
		if(playOnStart)
			Play();
	}
	
	public void Play() {
		MobileMovieTexture mobileTexture = gameObject.GetComponent<MobileMovieTexture>();
		
		if( mobileTexture == null ){
			Debug.LogWarning("There is no MobileMovieTexture component");
			return ;
		}
		
		// A paused movie is resumed by clearing pause rather than by calling Play again. Play is
		// called only when the movie is neither playing nor paused.
		if( mobileTexture.isPlaying == false)
		{
			if( mobileTexture.pause == true ) {
				mobileTexture.pause = false;
			}
			else {
				mobileTexture.Play();
			}
		}
		else{
			if(mobileTexture.pause == true )
				mobileTexture.pause = false ;
		}
		
		
	}
	
	public void Pause(){
		MobileMovieTexture mobileTexture = gameObject.GetComponent<MobileMovieTexture>();
		
		if( mobileTexture == null ){
			Debug.LogWarning("There is no MobileMovieTexture component");
			return ;
		}
		
		// Play is left to clear this flag later.
		mobileTexture.pause = true;
	}
	
	public void Resume() {
		MobileMovieTexture mobileTexture = gameObject.gameObject.GetComponent<MobileMovieTexture>();
		
		if( mobileTexture == null ){
			Debug.LogWarning("There is no MobileMovieTexture component");
			return ;
		}
		
		mobileTexture.pause = false;
	}
	
	public void Stop()
	{
		MobileMovieTexture mobileTexture = gameObject.GetComponent<MobileMovieTexture>();
		
		if( mobileTexture == null ){
			Debug.LogWarning("There is no MobileMovieTexture component");
			return ;
		}
		
		// Stopping is handed straight to the texture, without touching pause.
		mobileTexture.Stop();
	}
}
