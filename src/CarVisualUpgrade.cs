/*
 * Inspector data listing upgrades by category, each one changing either a texture or a model and
 * naming its textures and parts.
 */
using UnityEngine;

[System.Serializable]
public class CarVisualUpgrade : MonoBehaviour {

	public enum ChangeMode{
		TextureChange,
		ModelChange
	}

	[System.Serializable]
	public class Upgrade{
		public string category;
		public ChangeMode mode;
		public string[] textures;
		public string[] partName;

	}

	public Upgrade[] upgradeList;

	// Use this for initialization
	void Start () {
	
	}
	

}
