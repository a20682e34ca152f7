/*
 * Shows an image from Resources through a UITexture on the same GameObject, adding one when it is
 * absent. Set builds the path from the saved theme and resolution plus the file, adding a language
 * suffix when localize is on. It reuses one material per file name from a static cache. In video
 * mode it instead takes the renderer's shared material and rescales the height to the movie's
 * aspect. OnDisable drops the stored UITexture reference, so the next OnEnable calls Set again.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UITextureDynamic : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    } 
    
    public bool localize;
    [SerializeField] private string file;
    
    private UITexture texture;
    private string oldFile;
    public Pivot pivot = Pivot.Center;
    [SerializeField] private Color color = Color.white;

    [SerializeField] private bool isVideo = false;
    
    /// <summary>
    /// Shared by every instance and keyed by the bare file name, not the full path, so widgets
    /// using one file share one material and all show the texture loaded last.
    /// </summary>
    private static Dictionary<string, Material> sharedMaterials= new Dictionary<string, Material>();
    
    public string File
    {
        get { return file; }
        set
        {
            if( file != value )
            {
                file = value;
                Set();
            }
        }
    }
    
    public Color TextureColor {
        get {
            return color;
        }
        set {
            if( color != value ) {
                color = value;
                if( texture == null ) {
                    texture = gameObject.GetComponent<UITexture>();
                    if( texture == null ) {
                        texture = gameObject.AddComponent<UITexture>();
                    }
                }
                texture.color = color;
            }
        }
    }
        
    /// <summary>
    /// Changing this does not reload the image; call Set afterwards.
    /// </summary>
    public bool IsVideo{
		get{return isVideo;}
		set{isVideo = value;}
	}

    // Use this for initialization
    void Awake()
    {
        
        if (texture == null)
            Set();
    }
    
    public void Set()
    {

        string theme = PlayerPrefs.GetString("gui_theme", "theme1");
        string reselution = PlayerPrefs.GetString("gui_theme_reselution", "HD");

        texture = gameObject.GetComponent<UITexture>();
        if (texture == null)
            texture = gameObject.AddComponent<UITexture>();
        
        texture.enabled = enabled;
        // The cast goes by underlying value, so this enum must keep the member order of
        // UIWidget.Pivot.
        texture.pivot = (UIWidget.Pivot)pivot;
        texture.color = color;
        // With the default prefs and file "menu/bg" this gives "theme1/HD/menu/bg"; localize
        // appends "_" and the current language.
        string fileName = theme + "/" + reselution + "/" + file;
        if (localize)
        {
            fileName = theme + "/" + reselution + "/" + file + "_" + Language.CurrentLanguage();
        }
        
        if (isVideo){
            texture.material = renderer.sharedMaterial;
            MobileMovieTexture m = gameObject.GetComponent<MobileMovieTexture>();
            if (m && m.width!=0){
                Vector3 h=transform.localScale;
                // Keeps the width and matches the movie aspect: x 200 on a 640 by 360 movie gives
                // y 112.5; a zero width leaves the scale alone.
                h.y = (h.x*m.height)/m.width;
                transform.localScale = h;
            }
        }else{
            
            Texture2D t2d = (Texture2D)Resources.Load(fileName, typeof(Texture2D));
            // A missing texture leaves the current material untouched.
            if (t2d != null)
            {
                // The null check catches cached materials that Unity has since destroyed.
                if (sharedMaterials.ContainsKey(file) && sharedMaterials[file] != null)
                {
                    texture.material = sharedMaterials[file];
                }
                else
                {
                    sharedMaterials[file] = new Material(Shader.Find("Unlit/Transparent Colored"));
                    texture.material = sharedMaterials[file];
                }
                texture.material.mainTexture = t2d;
            }
        }
        oldFile = file;
    }
    
    public void SetVideoSize(int width,int height){
        if (width!=0){
            Vector3 l = transform.localScale;
            l.y = (l.x*height)/width;
            transform.localScale=l;
        }
    }
    
    /// <summary>
    /// Needs texture to have been set by Set or SetTexture and not cleared by OnDisable.
    /// </summary>
    public void SetMaterial(Material m)
    {
        texture.material = m;
    }
    
    public void SetTexture(Texture t)
    {
        texture = gameObject.GetComponent<UITexture>();
        if( texture == null )    
            texture = gameObject.AddComponent<UITexture>();
        
        texture.enabled = enabled;
        texture.pivot = (UIWidget.Pivot)pivot;
        texture.color = color;
        if (t != null)
        {
            // Creates a fresh material only when none is assigned; this material is not put into
            // the shared cache.
            if (texture.material == null)
                texture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
            texture.material.mainTexture = t;
        }
        oldFile = file;
    }
    
    void Start()
    {
    }

    void OnEnable()
    {
        if (texture==null){
            Set();
        }
        texture.enabled = true;
		UITexture u = GetComponent<UITexture>();
		if (u){u.enabled = true;}
    }

    void OnDisable()
    {
        if (texture)
            texture.enabled = false;
        texture = null;
		UITexture u = GetComponent<UITexture>();
		if (u){u.enabled = false;}
    }

    void OnDestroy()
    {
        texture = null;
    }


}
