/*
 * Packs the textures array into one new texture when the component starts. It draws the result at
 * 400 by 400 in the GUI, with its final width and height printed over it.
 */
using UnityEngine;

public class atlasmaker : MonoBehaviour {
    public Texture2D[] textures = new Texture2D[0];
    public Texture2D texture;

    void Start() {
        // The texture is created here, so only this one gets packed.
        texture = new Texture2D(4096, 4096);
        if (Manager.Instance != null && !Manager.Instance.Release) {
            Debug.Log(texture.name);
        }
        // PackTextures resizes the texture to fit, at most 3000 pixels per side, with 1 pixel of
        // padding.
        texture.PackTextures(textures, 1, 3000);
    }

    void Update() {
        
    }

    void OnGUI() {
        if(texture == null) Start();
        GUI.DrawTexture(new Rect(0, 0,400, 400), texture);
        GUI.Box(new Rect(0, 0,400, 400), "" + texture.width + "  " + texture.height);
    
    }
}
