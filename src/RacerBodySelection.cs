/*
 * Applies the saved driver body texture on start. When nothing is stored, it saves and uses the
 * first material's name. Only the matching material's main texture is copied onto the body mesh.
 */
using UnityEngine;

public class RacerBodySelection : MonoBehaviour {
	
	public Material[] body_textures;	
	public GameObject bodyMesh;
	
	private string  current_body_texture;
		
	// Use this for initialization
	void Start () {		
		current_body_texture = PlayerPrefsWrapper.GetString("driver_body_texture");	
		if(current_body_texture == "") {
			PlayerPrefsWrapper.SetString("driver_body_texture", body_textures[0].name);
			current_body_texture = body_textures[0].name;			
		}
				
		Material m = getBodyMaterial(current_body_texture);
		if(m!= null) {
			bodyMesh.renderer.material.mainTexture = m.mainTexture;
		}
		
	}
	
	Material getBodyMaterial(string name) {
		for(int i=0; i < body_textures.Length; i++) {
			if(body_textures[i].name == name) {
				return body_textures[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Looks up current_body_texture and returns the following name, e.g. with three materials and
	/// the current at index 2 it returns index 0's name; no match also gives index 0.
	/// </summary>
	string getBodyTextureNextTo(string name) {
		int posIndex = 0;
		for(int i=0; i < body_textures.Length; i++) {
			if(body_textures[i].name == current_body_texture) {
				if(i < (body_textures.Length-1))
					posIndex = i+1;
				
				break;
			}
		}
		
		return body_textures[posIndex].name;
	}
}
