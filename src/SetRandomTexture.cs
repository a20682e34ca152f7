using UnityEngine;

/// <summary>
/// Gives this renderer a new material with one texture picked at random from Resources by name. The
/// new material keeps only the shader, so other properties of the old material are not carried
/// over.
/// </summary>
public class SetRandomTexture : MonoBehaviour
{
    public string[] textureNames;

    void Start()
    {
        SetTexture();
    }

    void OnEnable()
    {
    }

    public void SetTexture()
    {
        if (textureNames.Length == 0)
            return;

        int rand = UnityEngine.Random.Range(0, textureNames.Length);
        string name = textureNames[rand];
        
        Material m = new Material(this.renderer.material.shader);
        Texture2D tex = ((Texture2D)Resources.Load(name, typeof(Texture2D)));
        m.mainTexture = tex;
        this.renderer.material = m;
    }
}
