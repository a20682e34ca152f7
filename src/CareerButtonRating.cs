/*
 * Drives the look of one event button in the career list, and on Activate forwards its eventId to
 * whichever setup screen is present. The button is shown as locked, open or championship by
 * switching named child objects on and off, and its rating decides which star children show filled
 * or dark. CareerSetup creates these buttons, sets eventId, and calls SetRequiredStart, SetRating,
 * Lock and enableChampionButton by name through SendMessage. Stars are found by matching
 * GameObject names, so SetRating can only light stars named "1", "2" and so on.
 */
using UnityEngine;

public class CareerButtonRating : MonoBehaviour
{	
	private int _rating;
	
	/// <summary>
	/// Plain wrapper over _rating; SetRating is the path that clamps and redraws, while setting
	/// this property directly changes no visuals.
	/// </summary>
	public int rating{
		get{
			return _rating;
		}
		set{
			_rating = value;
		}
	}
		
	public GameObject[] stars;
    public int eventId;
	
	/// <summary>
	/// Reached by name through SendMessage, as CareerSetup.scrollToNextEvent does. CareerSetup is
	/// looked up first, so if both setup screens exist, only CareerSetup receives the id.
	/// </summary>
	private void Activate()
	{
        CareerSetup careerSetup = FindObjectOfType(typeof (CareerSetup)) as CareerSetup;
        if (careerSetup)
        {
            careerSetup.SetLevel(eventId);
            return;
        }

        DriveAcademySetup driveAcademySetup = FindObjectOfType(typeof (DriveAcademySetup)) as DriveAcademySetup;
        if (driveAcademySetup)
        {
            driveAcademySetup.SetLevel(eventId);
        }
    }

	void Start ()
	{
		
	}
	
	
	
	void OnSelectItem(){
	
	}
	
	
	void OnUnSelectItem(){
	
	}
	
	/// <summary>
	/// Shows the champion label and hides both track images. The loop then also hides the dark
	/// icons that DisableAllStars just turned on, so no star of any kind is visible.
	/// </summary>
	public void enableChampionButton(){
		
		DisableAllStars();
		UILabelDynamic label = transform.FindChild("championlabel").GetComponent<UILabelDynamic>();
		label.gameObject.SetActiveRecursively(true);
	
		UITextureDynamic trackimage = transform.FindChild("trackImage").GetComponent<UITextureDynamic>();
		trackimage.gameObject.SetActiveRecursively(false);
		
		UITextureDynamic trackimaged = transform.FindChild("trackImage_d").GetComponent<UITextureDynamic>();
		trackimaged.gameObject.SetActiveRecursively(false);
		
		
		foreach(GameObject star in stars){
			Transform iconfull = star.transform.FindChild("starIcon");
			Transform icondark = star.transform.FindChild("starIconDark");
			Transform iconstroke = star.transform.FindChild("starIconStroke");
			
			iconfull.gameObject.SetActiveRecursively(false);
			icondark.gameObject.SetActiveRecursively(false);
			iconstroke.gameObject.SetActiveRecursively(false);
			
			
		}
		
	}
	/// <summary>
	/// Disables the radio button so the event cannot be picked. SetRating(0) must run first: it
	/// hides requiredDesclabel and reqstarIcon, which the lines below show again.
	/// </summary>
	public void Lock(int requiredXP){
		
		UIRadioButton button = this.GetComponent<UIRadioButton>();
		button.enabled = false;
		SetRating(0);
		
		UILabel difficultyLabel = transform.FindChild("label").GetComponent<UILabel>();
		difficultyLabel.gameObject.SetActiveRecursively(false);
		
		
		UILabel label = transform.FindChild("requiredDesclabel").GetComponent<UILabel>();
		label.gameObject.SetActiveRecursively(true);
		
		
		UILabelDynamic starlabel = transform.FindChild("requiredStarslabel").GetComponent<UILabelDynamic>();
		
		// The required-count child can carry either label type: the dynamic one gets the value as
		// TextKey, otherwise the plain UILabel gets it as text.
		if(starlabel){
			starlabel.gameObject.SetActiveRecursively(true);
			starlabel.TextKey = requiredXP.ToString();
		}
		else{
			UILabel starnotdynlabel = transform.FindChild("requiredStarslabel").GetComponent<UILabel>();
			starnotdynlabel.gameObject.SetActiveRecursively(true);
			starnotdynlabel.text = requiredXP.ToString();
		}
		
		UITextureDynamic starIcon = transform.FindChild("reqstarIcon").GetComponent<UITextureDynamic>();
		starIcon.gameObject.SetActiveRecursively(true);
		
		
		
		UITextureDynamic trackimage = transform.FindChild("trackImage").GetComponent<UITextureDynamic>();
		trackimage.gameObject.SetActiveRecursively(false);
		
		UITextureDynamic trackimaged = transform.FindChild("trackImage_d").GetComponent<UITextureDynamic>();
		trackimaged.gameObject.SetActiveRecursively(true);
	
	
		
	
	}
	
	/// <summary>
	/// Reverses the input and track-image parts of Lock only; stars and required labels are left as
	/// they are.
	/// </summary>
	public void UnLock(int requiredXP){
	
		UIRadioButton button = this.GetComponent<UIRadioButton>();
		button.enabled = true;
		
		
		UITextureDynamic trackimage = transform.FindChild("trackImage").GetComponent<UITextureDynamic>();
		trackimage.gameObject.SetActiveRecursively(true);
		
		
		UITextureDynamic trackimaged = transform.FindChild("trackImage_d").GetComponent<UITextureDynamic>();
		trackimaged.gameObject.SetActiveRecursively(false);
		
		
		
		
	}
	
	/// <summary>
	/// CareerSetup sends 1 for the first event and the event's xp for the others.
	/// </summary>
	public void SetRequiredStart(int star){
		UILabel requiredlabel = transform.FindChild("requiredStarslabel").GetComponent<UILabel>();
		requiredlabel.text = star.ToString();
	}
	

	
	/// <summary>
	/// The stored rating is clamped to 0..stars.Length, so 5 with three stars is kept as 3 and -1
	/// as 0. The method then resets every star to dark, hides the lock and champion elements, and
	/// lights stars by name; SetRating(2) lights the stars named "1" and "2".
	/// </summary>
	public void SetRating(int r){
		
		rating = r;
		
		if(rating < 0){
			rating = 0;
		}
		if(rating > stars.Length){
			rating = stars.Length;
		}
		
		
		DisableAllStars();
		
		
		
		UILabel label = transform.FindChild("requiredDesclabel").GetComponent<UILabel>();
		label.gameObject.SetActiveRecursively(false);
	
		UITextureDynamic starIcon = transform.FindChild("reqstarIcon").GetComponent<UITextureDynamic>();
		starIcon.gameObject.SetActiveRecursively(false);
		
		UILabel championlabel = transform.FindChild("championlabel").GetComponent<UILabel>();
		championlabel.gameObject.SetActiveRecursively(false);
		
		for(int i=0; i < r; i++){
			
		
			ActivateStar((i+1).ToString());
			
			
		}
	}
	
	
	/// <summary>
	/// The name comparison ignores case. A name that matches no star changes nothing, and every
	/// star with a matching name is lit.
	/// </summary>
	public void ActivateStar(string r){
	
		
		foreach(GameObject star in stars){
			
			if(r.ToLower() == star.name.ToLower()){
	
				Transform iconfull = star.transform.FindChild("starIcon");
				Transform icondark = star.transform.FindChild("starIconDark");
				Transform iconstroke = star.transform.FindChild("starIconStroke");
				
				iconfull.gameObject.SetActiveRecursively(true);
				icondark.gameObject.SetActiveRecursively(false);
				iconstroke.gameObject.SetActiveRecursively(false);
				
			}
		}
		
	}
	
	
	
	/// <summary>
	/// The empty-star look: dark icon on, full and stroke icons off. SetRating and
	/// enableChampionButton both start from this state.
	/// </summary>
	public void DisableAllStars(){
		
		foreach(GameObject star in stars){
			
			
			
			Transform iconfull = star.transform.FindChild("starIcon");
			Transform icondark = star.transform.FindChild("starIconDark");
			Transform iconstroke = star.transform.FindChild("starIconStroke");
			
			iconfull.gameObject.SetActiveRecursively(false);
			icondark.gameObject.SetActiveRecursively(true);
			iconstroke.gameObject.SetActiveRecursively(false);
			
		}
		
		
		
		
	}
	
	
	
}
