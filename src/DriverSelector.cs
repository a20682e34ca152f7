/*
 * Loads driver body textures from asset bundles in the streaming assets folder, and clicks on this
 * object cycle the texture shown on bodyMesh, storing the choice under "driver_body_texture". The
 * loadDrivers coroutine first reads a bundle whose main asset lists the texture names. It then
 * loads one bundle per name into body_textures at the matching index, and only after that applies
 * the stored or first texture. body_textures_names and body_textures are parallel arrays, which
 * getBodyTexture relies on. Progress is written to loadingLabel.
 */
using UnityEngine;
using System.Collections;

public class DriverSelector : MonoBehaviour {
	
	public Texture2D[] body_textures;
	public string[] body_textures_names;
	
	private string current_body_texture;
	
	public GameObject bodyMesh;
	
	public UILabel loadingLabel;
	// Use this for initialization
	void Start () {
		
		StartCoroutine(loadDrivers());
	}
	
	private string extension;
	
	IEnumerator loadDrivers() {
		loadingLabel.text = "start Loading Driver";
		//load bundle drivers texture names
		extension = "assetBundle";
		extension = "assetBundle_android";
		
		string streamingAssetsPath = Application.streamingAssetsPath + "/";
		if (! streamingAssetsPath.Contains("://")) 
			streamingAssetsPath =  "file://" + streamingAssetsPath;
		loadingLabel.text = "befor get files of drivers " + streamingAssetsPath;
		WWW www = new WWW(streamingAssetsPath + "drivers/allBodyTextures." + extension);
		while (!www.isDone) {
			yield return www;
			
			GameObject allBodyTextures = (GameObject) www.assetBundle.mainAsset;
			
			if(allBodyTextures == null)
			{
				loadingLabel.text = "all driver body textures is null";
				yield break;
			}
			
			
			body_textures_names = allBodyTextures.GetComponent<DriverBodyTextures>().textures;
		}
		loadingLabel.text = "after get files of drivers";
		// An empty name list stops here, before any texture or preference is touched.
		if (body_textures_names.Length == 0){
			loadingLabel.text = "no drivers found";
			yield break;
		}
		
		//check the length of loaded textures
		loadingLabel.text = body_textures_names.Length + " files found";
		body_textures = new Texture2D[body_textures_names.Length];
		
		
		float startTime = Time.realtimeSinceStartup;				
		for (int i = 0; i < body_textures_names.Length; i++) {
			string file = streamingAssetsPath + body_textures_names[i] + "." + extension;
			
			loadingLabel.text = "loading " + file;
			www = new WWW(file);
			
			while (!www.isDone) {
				yield return www;
				body_textures[i] = (Texture2D)(www.assetBundle.mainAsset);
			}
		}
		
		//body
		current_body_texture = PlayerPrefsWrapper.GetString("driver_body_texture");
		
		// An empty preference means nothing was chosen yet, so the first name is stored and used.
		if (current_body_texture == string.Empty) {
			PlayerPrefsWrapper.SetString("driver_body_texture", body_textures_names[0]);
			current_body_texture = body_textures_names[0];
		}
		
		Texture2D texture = getBodyTexture(current_body_texture);
		
		// A stored name missing from the loaded list falls back to the first texture, and the
		// preference is not rewritten.
		if (texture != null) {
			bodyMesh.renderer.material.mainTexture = texture;
		}
		else {
			//body not found in streamingAssets
			loadingLabel.text = "stored Driver is null";
			
			current_body_texture = body_textures_names[0];
			texture = getBodyTexture(current_body_texture);
			
			bodyMesh.renderer.material.mainTexture = texture;
			
		}
		
		loadingLabel.text = "loading done";
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	private void OnMouseDown(){
		
		//body
		current_body_texture = getBodyTextureNextTo(current_body_texture);
		bodyMesh.renderer.material.mainTexture = getBodyTexture(current_body_texture);
		
		// The new choice is stored on every click, so the next load restores it.
		PlayerPrefsWrapper.SetString("driver_body_texture", current_body_texture);
	}
	
	private Texture2D getBodyTexture(string name) {
		for (int i = 0; i < body_textures_names.Length; i++) {
			if (body_textures_names[i] == name) {
				return body_textures[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the next name in array order and wraps to index 0 after the last or when the name is
	/// not found. With names x and y, x gives y, y gives x, and an unknown name gives x.
	/// </summary>
	private string getBodyTextureNextTo(string name) {
		int body_texture_index = 0;
		
		for (int i = 0; i < body_textures_names.Length; i++) {
			if (body_textures_names[i] == name) {
				if (i < body_textures_names.Length - 1) {
					body_texture_index = i+1;
				}
				
				break;
			}
		}
		
		return body_textures_names[body_texture_index];
	}
}
