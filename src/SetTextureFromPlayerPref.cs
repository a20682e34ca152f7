/*
 * Applies a texture to one material slot of this renderer. The texture is named by a
 * PlayerPrefsWrapper key and loaded from Resources. This runs on Start and on each enable, but
 * only when no network session is active; doSet can also be called directly with a texture name.
 */
using UnityEngine;

public class SetTextureFromPlayerPref : MonoBehaviour {

    public string key;
    public int materialIndex;
    public string tex;

	// Use this for initialization
	void Start () {
        if (!Network.isServer && !Network.isClient)
        {
            doSet(PlayerPrefsWrapper.GetString(key, string.Empty));
        }
	}

    void OnEnable()
    {
        if (!Network.isServer && !Network.isClient)
        {
            doSet(PlayerPrefsWrapper.GetString(key, string.Empty));
        }
    }

    public void doSet(string texName)
    {
        tex = texName;

        //seems not there's no material.
        if (renderer.material == null)
        {
            renderer.material = new Material(Shader.Find("Diffuse"));
        }

        // An empty name, or a materialIndex past the last material, leaves the material unchanged.
        if (tex != string.Empty && renderer && renderer.materials != null && renderer.materials.Length > materialIndex)
        {
            Texture2D newThumb = (Texture2D)Resources.Load(tex, typeof(Texture2D));
            renderer.materials[materialIndex].mainTexture = newThumb;
        }

    }
 }
