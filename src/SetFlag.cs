/*
 * Resolves a flag texture name, either the one passed in or a random pick from one of two name
 * lists, and shows it on the skinned mesh of the car's flag pole. setFlagTextureTo resolves the
 * name, then either sends it to all players as an RPC to receiveFlag or calls receiveFlag
 * directly. receiveFlag loads the texture, wraps it in a new unlit material, assigns it and starts
 * the wave animation. Both Start and receiveFlag look up the "pole" child when carflag is unset,
 * so a flag that arrives before Start still finds its pole. selectedFlag is written by both
 * methods and holds the last resolved name.
 */
using UnityEngine;

/// <summary>
/// Sets the car flag's texture, and in multiplayer sends it to every player.
/// </summary>
public class SetFlag : MonoBehaviour {
	
	/// <summary>
	/// Set in the inspector or found as the child named "pole"; its parent must carry an animation
	/// with a "wave" clip.
	/// </summary>
	public Transform carflag = null;
	
	/// <summary>
	/// When true, random picks come from gccFlags instead of allFlags.
	/// </summary>
	public bool randomGCC = false;
	/// <summary>
	/// Used only when the resolved name has no texture; it must itself exist under "theme1/HD/", or
	/// the material ends up with no texture.
	/// </summary>
	public string defaultFlagTexture = "flag_Uae";
		
	/// <summary>
	/// Each name doubles as a texture file name under "theme1/HD/", so spelling and case must match
	/// the asset.
	/// </summary>
	private string[] gccFlags = 
	{
		"flag_Uae",        "flag_Qatar",  "flag_Oman",   "flag_Bahrain",   "flag_Kuwait",   "flag_Saudi"
	};
		
	/// <summary>
	/// Order matters only for random picks; a name added without a matching texture shows the
	/// default flag instead.
	/// </summary>
	private string[] allFlags = 
	{	
		"flag_Afghanistan", 		"flag_Albania", 		"flag_Alderney", 
		"flag_Algeria", 			"flag_AmericanSamoa", 	"flag_Andorra", 
		"flag_Angola", 				"flag_Antigua", 		"flag_Argentina", 
		"flag_Armenia", 			"flag_Aruba", 			"flag_Asean", 
		"flag_Auguilla", 			"flag_Australia", 		"flag_Austria", 
		"flag_Azerbaijan", 			"flag_Bahamas", 		"flag_Bahrain", 
		"flag_Bangladesh", 			"flag_Barbados", 		"flag_Belarus", 
		"flag_Belguim", 			"flag_Belize", 			"flag_Benin", 
		"flag_Bermuda", 			"flag_Bhutan", 			"flag_Bolivia", 
		"flag_Bosnia", 				"flag_Botswana", 		"flag_Brazil", 
		"flag_Brunei", 				"flag_Bulgaria", 		"flag_Burkina Faso", 
		"flag_Burma", 				"flag_Burundi", 		"flag_CAfricanRepublic", 
		"flag_Caledonia", 			"flag_Cambodia", 		"flag_Cameroon", 
		"flag_Canada", 				"flag_CapeVerdeGrunge", "flag_Caricom", 
		"flag_Cayman", 				"flag_Chad", 			"flag_Chile", 
		"flag_China", 				"flag_ChristmasIsland", "flag_Cocos", 
		"flag_Colombia", 			"flag_Comoros", 		"flag_costa", 
		"flag_Croatia", 			"flag_Cuba", 			"flag_Curacao", 
		"flag_Cyprus", 				"flag_Czech_Republic", 	"flag_Denmark", 
		"flag_Djibouti", 			"flag_Dominica", 		"flag_DominicanRepublic", 
		"flag_Ecuator", 			"flag_EGuinea", 		"flag_Egypt", 
		"flag_Elsalvador", 			"flag_Enezuela", 		"flag_England", 
		"flag_Eritrea", 			"flag_Estonian", 		"flag_Ethiopia", 
		"flag_Falkland", 			"flag_Faroes", 			"flag_Fiji", 
		"flag_Finland", 			"flag_France", 			"flag_Frenchplysia", 
		"flag_FSAntarctic", 		"flag_Gabon", 			"flag_Gambia", 
		"flag_Georgia", 			"flag_Germany", 		"flag_Ghana", 
		"flag_Gibraltar", 			"flag_Greece", 			"flag_Greenland", 
		"flag_Grenada", 			"flag_Guadeloupe", 		"flag_Guam", 
		"flag_Guatemala", 			"flag_Guernsey", 		"flag_Guinea", 
		"flag_Guyana", 				"flag_Haiti", 			"flag_Helena", 
		"flag_Holland", 			"flag_Honduras", 		"flag_hong-kong", 
		"flag_Hungary", 			"flag_Iceland", 		"flag_India", 
		"flag_Indonesia", 			"flag_Iran", 			"flag_Iraq", 
		"flag_Ireland", 			"flag_Italy", 			"flag_IvoryCoast", 
		"flag_Jamaica", 			"flag_Japan", 			"flag_Jersey", 
		"flag_Jordan", 				"flag_Kazakhstan", 		"flag_Kenya", 
		"flag_kiribati", 			"flag_Kosovo", 			"flag_Kuwait", 
		"flag_Kyrgyzstan", 			"flag_Laos", 			"flag_Latvia", 
		"flag_lebanon", 			"flag_Lesotho", 		"flag_Liberia", 
		"flag_Libya", 				"flag_Liechtenstein", 	"flag_Lithuania", 
		"flag_Luxembourg", 			"flag_Maarten", 		"flag_Macedonia", 
		"flag_Madagascar", 			"flag_Malawi", 			"flag_Malaysia", 
		"flag_Maldives", 			"flag_Mali", 			"flag_Malta", 
		"flag_Marshall", 			"flag_Mauritanian", 	"flag_Mauritius", 
		"flag_Mayotte", 			"flag_Mexico", 			"flag_Micronesia", 
		"flag_Midway", 				"flag_Moldova", 		"flag_Monaco", 
		"flag_Mongolia", 			"flag_Montenegro", 		"flag_Montserrat", 
		"flag_Morocco", 			"flag_Mozambique", 		"flag_Myanmar", 
		"flag_Namibia", 			"flag_Nauru", 			"flag_NCyprus", 
		"flag_Netherlands", 		"flag_New-zealand", 	"flag_Nicaragua", 
		"flag_Niger", 				"flag_Nigeria", 		"flag_NIreland", 
		"flag_Niue", 				"flag_Nkorea", 			"flag_Norfolk", 
		"flag_Norway", 				"flag_Oman", 			"flag_Pakistan", 
		"flag_Palau", 				"flag_Palestine", 		"flag_Panama", 
		"flag_PapuaGuinea", 		"flag_Peru", 			"flag_Philippines", 
		"flag_Pitcairn", 			"flag_Poland", 			"flag_Portugal", 
		"flag_PuertoRico", 			"flag_Qatar", 			"flag_Romania", 
		"flag_Russia", 				"flag_Rwanda", 			"flag_SaintLucia", 
		"flag_SaintPierre", 		"flag_Sami", 			"flag_Samoa", 
		"flag_Sanmarino", 			"flag_SaoTome", 		"flag_Sark", 
		"flag_Saudi", 				"flag_Scotland", 		"flag_Seborga", 
		"flag_Senegal", 			"flag_Serbia", 			"flag_Seychelles",
		"flag_SierraLeone", 		"flag_Singapore", 		"flag_Skorea", 
		"flag_Slovakia", 			"flag_Slovenia", 		"flag_Solomon", 
		"flag_Somalia", 			"flag_Somaliland", 		"flag_SouthAfrica", 
		"flag_SouthGeorgia", 		"flag_SouthKorea", 		"flag_SouthSudan",
		"flag_Spain", 				"flag_Srilanka", 		"flag_StVincent", 
		"flag_Sudan", 				"flag_Suriname", 		"flag_Swaziland", 
		"flag_Sweden", 				"flag_Switzerland", 	"flag_Syria", 
		"flag_Taiwan", 				"flag_Tajikistan", 		"flag_Tanzania", 
		"flag_Thailand", 			"flag_Tibet", 			"flag_TimorLeste", 
		"flag_Togo", 				"flag_Tonga", 			"flag_Trinidad", 
		"flag_Tunisia", 			"flag_Turkey", 			"flag_Turkmenistan", 
		"flag_TurksCaicos", 		"flag_Tuvalu", 			"flag_Uae", 
		"flag_Uganda", 				"flag_Uk", 				"flag_Ukraine", 
		"flag_Uruguay", 			"flag_US", 				"flag_Usa", 
		"flag_Uzbekistan", 			"flag_Vanuatu", 		"flag_Venezuela", 
		"flag_vietnam", 			"flag_Wales", 			"flag_Yemen", 
		"flag_Yugoslavia", 			"flag_Zaire", 			"flag_Zambia", 
		"flag_Zimbabwe"
	};	
	
	/// <summary>
	/// Public and overwritten on each call; it keeps the requested name even when the texture fell
	/// back to the default.
	/// </summary>
	public string selectedFlag = "";
	
	// Use this for initialization
	void Start () {
		// The lookup runs only when nothing was assigned in the inspector.
		if(carflag == null) {
			carflag = transform.FindChild("pole");	
		}
	}
	
	/// <summary>
	/// An empty string means pick at random; any other string is used as given, without checking it
	/// against either list.
	/// </summary>
	public void setFlagTextureTo(string f) {
		if(f == "") {
			if(randomGCC) {
				selectedFlag = gccFlags[Random.Range(0,gccFlags.Length-1)];
			} else {
				selectedFlag = allFlags[Random.Range(0, allFlags.Length-1)];	
			}			
		} else {
			selectedFlag = f;
		}
		
		// Only the owner sends the flag, buffered so players who join later also get it. Without
		// multiplayer it is applied here.
		if(networkView!=null && NetworkLobby.IsMultiplayer() && networkView.isMine) {
			// The resolved name is sent, never the empty string, so every receiver loads the same
			// flag rather than picking its own.
			networkView.RPC("receiveFlag", RPCMode.AllBuffered, selectedFlag);	
		} else {
			// Reached offline, without a network view, and on copies not owned here, which apply
			// the flag only locally.
			receiveFlag(selectedFlag);
		}		
	}
	
	[RPC]
	void receiveFlag(string f) {
		// code for setting a default texture
		if(carflag == null) {
			carflag = transform.FindChild("pole");	
		}
        // Both branches below set path, so it is never used empty.
        string path = "";
		// An empty name picks a flag at random on each receiver, so in that case receivers may
		// show different flags.
		if(f == "") {
				// random!!!
			if(randomGCC) {
				selectedFlag = gccFlags[Random.Range(0,gccFlags.Length-1)];
			} else {
				selectedFlag = allFlags[Random.Range(0, allFlags.Length-1)];	
			}			
                path = "theme1/HD/" + selectedFlag;
		} else {
				// load by usual params
			selectedFlag = f;
                // For example, "flag_Oman" gives the path "theme1/HD/flag_Oman".
                path = "theme1/HD/" + f;
		}
				
		// Textures load from "theme1/HD/<flag name>". A name with no texture falls back to
		// defaultFlagTexture.
		Material flagMaterial = new Material(Shader.Find("Unlit/Texture"));
		// Resources.Load returns null when no Texture2D exists at that path, which triggers the
		// fallback below.
		Texture2D flagTex2d = (Texture2D)Resources.Load(path, typeof(Texture2D));				
			// if we didnt find any flag, set to default one
		if(flagTex2d == null) {
            path = "theme1/HD/" + defaultFlagTexture;
            flagTex2d = (Texture2D)Resources.Load(path, typeof(Texture2D));				
		}
		// Each call builds its own material, so the flags on different cars never share one.
		flagMaterial.mainTexture = flagTex2d;
		// The pole itself must hold the SkinnedMeshRenderer; without one the texture is loaded but
		// never shown.
		SkinnedMeshRenderer smr_flag = carflag.GetComponent<SkinnedMeshRenderer>();
		if(flagMaterial != null && smr_flag != null) {
			smr_flag.renderer.material = flagMaterial;			
		}
		
			// flag animation
		if(carflag) {
			// The wave animation plays on the pole's parent.
			carflag.parent.gameObject.animation.CrossFade("wave");
		}
	}
	
}
