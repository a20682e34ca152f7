/*
 * On start it hides the sign sprite. If the current scene's track data has a post-process image,
 * it enables every Color3Grading in the scene with that lookup texture and blend amount. ShowSign
 * activates the sprite's object and swaps in the image of the sign whose name matches, ignoring
 * case. HideSign deactivates the object; Navigator triggers call both.
 */
using System;
using UnityEngine;

public class NavigationManager : MonoBehaviour {
	
	[Serializable]
	public class NavigationSign {
		public string name;
		public string image;
	}

	public NavigationSign[] navSigns;
	
	public UITextureDynamic navigationSprite;
	private float startTime = 0;
	private float lastTime = 0;
	private bool showSign = false;
	
	// Use this for initialization
	void Start () {
		if(navigationSprite) navigationSprite.enabled = false;
		
        TrackListData tid = Resources.Load("tracksList", typeof(TrackListData)) as TrackListData;
        TrackData td = tid.GetDataOf(Application.loadedLevelName);
        if (td != null && td.postProcessImage != null)
        {
            Color3Grading[] objects;
            
            objects = FindObjectsOfType(typeof(Color3Grading)) as Color3Grading[];


            foreach (Color3Grading C3G in objects)
            {
                C3G.enabled = true;
                C3G.LutTexture = td.postProcessImage;
                C3G.BlendAmount = td.postProcessImageBlend;
            }
        }
	}
	
	public void ShowSign(string signName) {
		// turn on the object received from the user trigger
		navigationSprite.gameObject.SetActiveRecursively(true);
		
		// If no sign matches, the object is still activated and keeps the image it last had.
		foreach(NavigationSign s in navSigns) {
			if(s.name.ToLower() == signName.ToLower()) {
				navigationSprite.enabled = false;
				navigationSprite.File = s.image;
				navigationSprite.enabled = true;
				
				break;				
			}
		}
	}
	
	public void HideSign() {
		// turn off the object received from the user trigger
		navigationSprite.gameObject.SetActiveRecursively(false);

	}
}
