/*
 * Drives one menu button that can show a star rating, a locked state or a champion state by
 * switching named child objects on and off. Every state change first resets the stars and labels,
 * then turns on only what that state needs. Calling SetRating(0) before re-showing the lock labels
 * is what lets Lock and SetRating share the same children. When activated, the button passes
 * eventId to a CareerSetup if one exists, otherwise to a DriveAcademySetup.
 */
using UnityEngine;

public class AcademyButtonRating : MonoBehaviour
{	
	
	int _rating = 0;
	public int rating
	{
		get
		{
			return _rating;	
		}
		set
		{
			_rating = value;
		}
	}
	
	/// <summary>
	/// Each star object needs children named starIcon, starIconDark and starIconStroke, and
	/// ActivateStar finds stars by object name ("1", "2", ...).
	/// </summary>
	public GameObject[] stars;	
	
	/// <summary>
	/// Level id handed to SetLevel on whichever setup object Activate finds.
	/// </summary>
	public int eventId;
	
	void Activate()
	{
		// CareerSetup takes precedence; DriveAcademySetup is tried only when no CareerSetup
		// exists, and with neither nothing happens.
		CareerSetup cs = FindObjectOfType(typeof(CareerSetup)) as CareerSetup;
		if(cs)
		{
			cs.SetLevel(eventId);
			return;
		}
		
		DriveAcademySetup das = FindObjectOfType (typeof(DriveAcademySetup)) as DriveAcademySetup;
		if(das)
		{
			das.SetLevel(eventId);
			return;
		}
	}
	
	void Start ()
	{
	}

	void OnSelectItem()
	{
	}
	
	void OnUnSelectItem()
	{
	}
	
	public void enableChampionButton()
	{
		// Sets every star to the dark state first; the loop below then also hides the dark icons,
		// so no star variant stays visible.
		DisableAllStars();
		
		UILabelDynamic champLab = this.transform.FindChild("championlabel").GetComponent<UILabelDynamic>();
		champLab.gameObject.SetActiveRecursively(true);
		// Both the normal and the dark track images are hidden, leaving only the champion label
		// showing.
		UITextureDynamic trackImg = this.transform.FindChild("trackImage").GetComponent<UITextureDynamic>();
		trackImg.gameObject.SetActiveRecursively(false);		
		UITextureDynamic tImg_d = this.transform.FindChild("trackImage_d").GetComponent<UITextureDynamic>();
		tImg_d.gameObject.SetActiveRecursively(false);
				
		
		for(int i=0; i<this.stars.Length; i++)
		{
			GameObject o = this.stars[i];
			Transform st_bk = o.transform.FindChild("starIcon");
			Transform st_bk_d = o.transform.FindChild("starIconDark");
			Transform st_stroke = o.transform.FindChild("starIconStroke");
			
			st_bk.gameObject.SetActiveRecursively(false);
			st_bk_d.gameObject.SetActiveRecursively(false);
			st_stroke.gameObject.SetActiveRecursively(false);			
		}
	}
	
	public void Lock(int requiredXP)
	{		
		UIRadioButton r = this.GetComponent<UIRadioButton>();
		r.enabled = false;	
		// Resets stars to dark and hides the lock and champion labels; the lines below must come
		// after this so the lock labels end up visible.
		SetRating(0);
		
		UILabel lab = this.transform.FindChild("label").GetComponent<UILabel>();
		
		UILabel descLab = this.transform.FindChild("requiredDesclabel").GetComponent<UILabel>();		
		descLab.gameObject.SetActiveRecursively(true);
		
		// The required label may carry either a UILabelDynamic or a plain UILabel; the dynamic one
		// is tried first and gets the number as its TextKey.
		UILabelDynamic dreqLab = this.transform.FindChild("requiredStarslabel").GetComponent<UILabelDynamic>();
		if(dreqLab)
		{
			dreqLab.gameObject.SetActiveRecursively(true);
			dreqLab.TextKey = requiredXP.ToString();
		}
		else
		{
			UILabel reqLab = this.transform.FindChild("requiredStarslabel").GetComponent<UILabel>();
			reqLab.gameObject.SetActiveRecursively(true);
			reqLab.text = requiredXP.ToString();
		}
		
		UITextureDynamic reqSIcon = this.transform.FindChild("reqstarIcon").GetComponent<UITextureDynamic>();
		reqSIcon.gameObject.SetActiveRecursively(true);
		
		UITextureDynamic trackImg = this.transform.FindChild("trackImage").GetComponent<UITextureDynamic>();
		trackImg.gameObject.SetActiveRecursively(false);
				
		UITextureDynamic tImg_d = this.transform.FindChild("trackImage_d").GetComponent<UITextureDynamic>();
		// A locked button shows the dark track image in place of the normal one.
		tImg_d.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Re-enables selection and swaps the track images back, but leaves any lock labels and stars
	/// as they are.
	/// </summary>
	public void UnLock(int requiredXP)
	{
		UIRadioButton r = this.GetComponent<UIRadioButton>();
		r.enabled = true;
		
		UITextureDynamic trackImg = this.transform.FindChild("trackImage").GetComponent<UITextureDynamic>();
		trackImg.gameObject.SetActiveRecursively(true);
				
		UITextureDynamic tImg_d = this.transform.FindChild("trackImage_d").GetComponent<UITextureDynamic>();
		tImg_d.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Cast to int, these map to star counts: none is 0 and Gold is 3.
	/// </summary>
	public enum RatingLevel { none, Classic, Silver, Gold }
	public void SetRating(RatingLevel r) { SetRating((int)r); }
	public void SetRating(int r)
	{
		rating = r;
		
		// Clamps the stored rating to between 0 and the number of stars.
		if(rating < 0)
			rating = 0;
		if(rating > this.stars.Length)
			rating = this.stars.Length;
		
		DisableAllStars();
		
		UILabel descLab = this.transform.FindChild("requiredDesclabel").GetComponent<UILabel>();		
		descLab.gameObject.SetActiveRecursively(false);
		
		UILabel reqLab = this.transform.FindChild("requiredStarslabel").GetComponent<UILabel>();
		reqLab.gameObject.SetActiveRecursively(false);
		
		UITextureDynamic reqSIcon = this.transform.FindChild("reqstarIcon").GetComponent<UITextureDynamic>();
		reqSIcon.gameObject.SetActiveRecursively(false);
		
		UILabel champLab = this.transform.FindChild("championlabel").GetComponent<UILabel>();
		champLab.gameObject.SetActiveRecursively(false);
		
		// Lights stars by name in order; for example r = 2 calls ActivateStar("1") and
		// ActivateStar("2").
		for(int i=0; i < r; i ++)
		{
			ActivateStar((i+1).ToString());
		}
	}
	
	public void ActivateStar(string r)
	{
		foreach(GameObject o in stars)
		{
			// The name match ignores case, and every star whose name matches is lit.
			if(r.ToLower() == o.name.ToLower())
			{
				Transform st_bk = o.transform.FindChild("starIcon");
				Transform st_bk_d = o.transform.FindChild("starIconDark");
				Transform st_stroke = o.transform.FindChild("starIconStroke");
				
				st_bk.gameObject.SetActiveRecursively(true);
				st_bk_d.gameObject.SetActiveRecursively(false);
				st_stroke.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	public void DisableAllStars()
	{
		foreach(GameObject o in stars)
		{
			// Dark state: only starIconDark is active.
			Transform st_bk = o.transform.FindChild("starIcon");
			Transform st_bk_d = o.transform.FindChild("starIconDark");
			Transform st_stroke = o.transform.FindChild("starIconStroke");
			
			st_bk.gameObject.SetActiveRecursively(false);	
			st_bk_d.gameObject.SetActiveRecursively(true);
			st_stroke.gameObject.SetActiveRecursively(false);
		}
	}
}
