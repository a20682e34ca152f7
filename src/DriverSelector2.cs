/*
 * Lets the player cycle through named textures for four driver parts (body, face, helmet, flag)
 * and keeps each choice in preferences. Start reads the saved name for each part, falls back to
 * the first array entry when none is stored, and gives each part's SkinnedMeshRenderer a new
 * Diffuse material with that texture. Each Change method moves one part to the next name in its
 * array, wrapping to the first, rebuilds and assigns the material, and saves the new name. The
 * current_* fields carry each selection from Start into the Change methods.
 */
using UnityEngine;

public class DriverSelector2 : MonoBehaviour {

	//change texture for carbuilder

	public Transform body;
	public Transform face;
	public Transform helmet;
	public Transform flag;

	/// <summary>
	/// Resource paths of the selectable textures, in cycling order; each is loaded with
	/// Resources.Load as a Texture2D.
	/// </summary>
	public string[] body_textures;
	public string[] face_textures;
	public string[] helmet_textures;
	public string[] flag_textures;
	
	/// <summary>
	/// Names of the textures now shown, seeded in Start from preferences and advanced by the Change
	/// methods.
	/// </summary>
	private string current_body_texture;
	private string current_face_texture;
	private string current_helmet_texture;
	private string current_flag_texture;
	
	private SkinnedMeshRenderer bodyMesh;
	private SkinnedMeshRenderer faceMesh;
	private SkinnedMeshRenderer helmetMesh;
	private SkinnedMeshRenderer flagMesh;
	
	void Start () {

		current_body_texture = PlayerPrefsWrapper.GetString("driver_body_texture");
		// When nothing is stored, the first entry becomes the default and is saved at once; with
		// an empty array the stored value is kept as read.
		if( body_textures.Length > 0 && current_body_texture == string.Empty){
			PlayerPrefsWrapper.SetString("driver_body_texture",body_textures[0]);
			current_body_texture = body_textures[0];
		}
		
		current_face_texture = PlayerPrefsWrapper.GetString("driver_face_texture");
		if( face_textures.Length > 0 && current_face_texture == string.Empty ){
			PlayerPrefsWrapper.SetString("driver_face_texture",face_textures[0]);
			current_face_texture = face_textures[0];
		}

		current_helmet_texture = PlayerPrefsWrapper.GetString("driver_helmet_texture");
		if( helmet_textures.Length > 0 && current_helmet_texture == string.Empty ){
			PlayerPrefsWrapper.SetString("driver_helmet_texture",helmet_textures[0]);
			current_helmet_texture = helmet_textures[0];
		}

		current_flag_texture = PlayerPrefsWrapper.GetString("driver_flag_texture");
		if( flag_textures.Length > 0 && current_flag_texture == string.Empty ){
			PlayerPrefsWrapper.SetString("driver_flag_texture",flag_textures[0]);
			current_flag_texture = flag_textures[0];
		}
		

		// Each part gets its own new material instance, so changing one part's texture leaves the
		// others as they are.
		Material bodyMaterial = new Material( Shader.Find("Diffuse") );
		bodyMaterial.mainTexture = Resources.Load( current_body_texture, typeof(Texture2D) ) as Texture2D;
		Material faceMaterial = new Material( Shader.Find("Diffuse") );
		faceMaterial.mainTexture = Resources.Load( current_face_texture, typeof(Texture2D) ) as Texture2D;
		
		Material helmetMaterial = new Material( Shader.Find("Diffuse") );
		helmetMaterial.mainTexture = Resources.Load( current_helmet_texture, typeof(Texture2D) ) as Texture2D;
		
		Material flagMaterial = new Material( Shader.Find("Diffuse") );
		flagMaterial.mainTexture = Resources.Load( current_flag_texture, typeof(Texture2D) ) as Texture2D;
		
		
		
		// body, face and helmet are used without a null check, so all three must be assigned; the
		// flag is optional and flagMesh stays null without it.
		bodyMesh = body.GetComponent<SkinnedMeshRenderer>();
		faceMesh = face.GetComponent<SkinnedMeshRenderer>();
		helmetMesh = helmet.GetComponent<SkinnedMeshRenderer>();
		
		
		if(flag){
			flagMesh = flag.GetComponent<SkinnedMeshRenderer>();	
		}
		
		
		// Parts without a SkinnedMeshRenderer keep their current material.
		if(bodyMaterial != null && bodyMesh != null){
			bodyMesh.renderer.material = bodyMaterial ;
		}
		
		if(faceMaterial != null && faceMesh != null){
			faceMesh.renderer.material = faceMaterial;
		}
		
		if(helmetMaterial != null && helmetMesh != null){
			helmetMesh.renderer.material = helmetMaterial;
		}
		if(flagMaterial != null && flagMesh != null){
			flagMesh.renderer.material = flagMaterial;
		}
		
		
		
		
	}
	
	public void Change() {

		// The lookup below indexes the array even when nothing matches, so an empty array must be
		// stopped here.
		if(body_textures.Length == 0)
			return;
		
		current_body_texture = getBodyTextureNextTo(current_body_texture);

		Material material = new Material( Shader.Find("Diffuse") );
		material.mainTexture = Resources.Load( current_body_texture, typeof(Texture2D) ) as Texture2D;
		
		// The renderer is fetched again rather than relying on the field cached in Start.
		bodyMesh = body.GetComponent<SkinnedMeshRenderer>();
		
		if(material != null && bodyMesh != null){
			bodyMesh.renderer.material = material;
		}
		// Saving after the swap lets the next Start restore this texture.
		PlayerPrefsWrapper.SetString("driver_body_texture", current_body_texture);
	
	}
	
	public void ChangeFace(){
		
		if(face_textures.Length == 0)
			return;
		
		current_face_texture = getFaceTextureNextTo(current_face_texture);
		
		Material material = new Material( Shader.Find("Diffuse") );
		material.mainTexture = Resources.Load( current_face_texture, typeof(Texture2D) ) as Texture2D;
		
		faceMesh = face.GetComponent<SkinnedMeshRenderer>();
		
		if(material != null && faceMesh != null){
			faceMesh.renderer.material = material;
		}
		PlayerPrefsWrapper.SetString("driver_face_texture",current_face_texture);
	
	}

	public void ChangeHelmet(){
		
		if(helmet_textures.Length == 0)
			return;
		
		current_helmet_texture = getHelmetTextureNextTo(current_helmet_texture);
		
		Material material = new Material( Shader.Find("Diffuse") );
		material.mainTexture = Resources.Load( current_helmet_texture, typeof(Texture2D) ) as Texture2D;
		
		helmetMesh = helmet.GetComponent<SkinnedMeshRenderer>();
		
		if(material != null && helmetMesh != null){
			helmetMesh.renderer.material = material;
		}
		PlayerPrefsWrapper.SetString("driver_helmet_texture",current_helmet_texture);
		PlayerPrefsWrapper.SetInt("A35",1);
	}

	public void ChangeFlag(){
		
		if(flag_textures.Length == 0)
			return;
		
		current_flag_texture = getFlagTextureNextTo(current_flag_texture);
		
		Material material = new Material( Shader.Find("Diffuse") );
		material.mainTexture = Resources.Load( current_flag_texture, typeof(Texture2D) ) as Texture2D;
		
		// With no flag assigned, flagMesh stays null, so only the new name is saved.
		if(flag){
			flagMesh = flag.GetComponent<SkinnedMeshRenderer>();	
		}
		
		if(material != null && flagMesh != null){
			flagMesh.renderer.material = material;
		}
		PlayerPrefsWrapper.SetString("driver_flag_texture",current_flag_texture);
	
	}

	/// <summary>
	/// Returns the entry after the current body texture, wrapping around. With {A, B, C}: current B
	/// gives index 2, C; current C is last, so index stays 0, A; a name not in the array also gives
	/// A. The first match wins if names repeat.
	/// </summary>
	string getBodyTextureNextTo(string name){
	
		int index = 0;
		 
		for(int i = 0 ; i < body_textures.Length;i++){
			if( body_textures[i] == current_body_texture ){
				if(i < (body_textures.Length-1))
					index = i+1;
				break;
			}
		}
		
		return body_textures[index];
	}

	/// <summary>
	/// Same lookup as getBodyTextureNextTo, over the helmet array and current_helmet_texture.
	/// </summary>
	string getHelmetTextureNextTo(string name){
	
		int index = 0;
		
		for(int i = 0 ; i < helmet_textures.Length;i++){
			if( helmet_textures[i] == current_helmet_texture ){
				if(i < (helmet_textures.Length-1))
					index = i+1;
				break;
			}
		}
		
		return helmet_textures[index];
	}
	
	/// <summary>
	/// Same lookup over the face array.
	/// </summary>
	string getFaceTextureNextTo(string name){
	
		int index = 0;
		
		for(int i = 0 ; i < face_textures.Length;i++){
			if( face_textures[i] == current_face_texture ){
				if(i < (face_textures.Length-1))
					index = i+1;
				break;
			}
		}
		
		return face_textures[index];
	}

	/// <summary>
	/// Same lookup over the flag array.
	/// </summary>
	string getFlagTextureNextTo(string name){
	
		int index = 0;
		
		for(int i = 0 ; i < flag_textures.Length;i++){
			if( flag_textures[i] == current_flag_texture ){
				if(i < (flag_textures.Length-1))
					index = i+1;
				break;
			}
		}
		
		return flag_textures[index];
	}
}
