/*
 * Swaps each material's main texture for a per-language version loaded from Resources, at Start
 * and again on OnLocalize. Awake first gives the renderer its own copies of the shared materials,
 * so the swap does not change other objects that use them.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LocalizeTexture : MonoBehaviour
{
	bool applyTexture = false;
	public bool localize = true;

	void Awake()
	{
		applyTexture = false;
	
		//hack to get unique material in mesh.
		Material[] materials = renderer.sharedMaterials;
		for(int i=0; i< materials.Length;i++)
			materials[i] = new Material(materials[i]);
		renderer.sharedMaterials = materials;
	}

	public void SetTexture()
	{
		foreach(Material m in renderer.sharedMaterials)
		{
			string textureName = m.mainTexture.name;
			if (localize)
			{
				string[] texLoc = textureName.Split('_');
				// Only the part before the first underscore is kept, e.g. "door_en_big" becomes
				// "door_" plus the current language.
				textureName = texLoc[0] + "_" + Language.CurrentLanguage();
			}


			Texture2D tex = (Texture2D) Resources.Load(textureName, typeof(Texture2D));
	
			// When no texture with that name exists, the material keeps its current texture.
			if(tex != null)
			{
				m.mainTexture = tex;
			}
		}
		applyTexture = true;
	}
	
	// Use this for initialization
	void Start ()
	{
		SetTexture();
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
		applyTexture = false;
	}

	void OnDestroy()
	{
		applyTexture = false;
	}
	
	public void OnLocalize()
	{
		SetTexture();
	}
}
