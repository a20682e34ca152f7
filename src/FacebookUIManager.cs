/*
 * Drives the social-sharing UI: Facebook and Twitter login buttons with profile pictures, a grid
 * of friend faces, and a flow that captures the screen and posts it. Events registered in Start
 * call the login and logout handlers, which set flags that Update polls each frame to request the
 * Facebook "me" record and to copy finished picture downloads into fbIcon and twIcon. PostScore
 * pauses play and starts DoScreenShot, which captures the frame and opens the submit dialog.
 * SubmitScore then encodes the capture as JPEG, posts it to both services and hides the dialog,
 * which clears the submit flag. UserID exposes the Facebook id that Prefs.PushScore sends to the
 * score server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookUIManager : MonoBehaviour
{
	// items.
	public GameObject msgDlg;				// Message dialog.
	public UILabel msgLabel;				// Report label.
	public GameObject sbmDlg;				// Submit dialog.
	public UITexture sbmImage;				// Screenshot image holder.
	public UILabel sbmLabel;				// Submit label.
	public UIInput msgInput;				// Message.
	public GameObject cnfDlg;				// Confirmation dialog.	
	public UITexture fbIcon;				// FB user icon.
	public UITexture twIcon;				// TW user icon.
	public UIGrid fbGrid;					// FB Friend icon grid.		
	public GameObject fbPrefab;				// Drag and drop container for face.
	public Camera scrShtCam;				// Screenshot camera
	public Material waitMaterial;			// Waiting material for fb face
	public UILabelDynamic fbBtnLabel;		// FB Button label.
	public UILabelDynamic twBtnLabel;		// TW Button label.
	// object.
	private WWW www;						// FB face image.
	/// <summary>
	/// Twitter picture download started by twitterRequestSucceededEvent and finished the same way
	/// in Update.
	/// </summary>
	private WWW www2;						// TW face image
	// variable.
	private bool loggedIn = false;			// Hold FB logged in state.
	/// <summary>
	/// True while a "me" request is in flight, so Update sends at most one at a time.
	/// </summary>
	private bool requestMe = false;			// Hold request me state.
	/// <summary>
	/// Set when a "me" reply without error arrives; cleared by facebookLogin so that each login
	/// fetches the record again.
	/// </summary>
	private bool completedMe = false;		// Hold request me completion state.
	/// <summary>
	/// Filled from the "me" reply; Update sets it back to null on any frame without a login and a
	/// valid session.
	/// </summary>
	private string userId = null;			// Hold FB user id.
	private string screenshotFilename = "someScreenshot.png";	// Screenshot filename
	/// <summary>
	/// Capture made by DoScreenShot, held until SubmitScore encodes and destroys it.
	/// </summary>
	private Texture2D screen = null;		// Screenshot for export
	/// <summary>
	/// Set by PostScore and cleared only by hideSbmDialog, so repeated PostScore calls do nothing
	/// while a capture or the dialog is pending.
	/// </summary>
	private bool submit = false;			// Block submit
	/// <summary>
	/// Lets Update run its session check on the first frame only.
	/// </summary>
	private bool once = true;				// Run once.

	public string UserID { get { return userId; } }
	
	//-------------------------------------------------------------------------
	// Callback functions.
	// 
	private void completionHandler(string error, object result)
	{
		if (error != null) {
			if (Manager.Instance != null && Manager.Instance.Release == false) Debug.Log(error);
		} else {
			ResultLogger.logObject(result);
		}
	}
	
	/// <summary>
	/// Expects a Hashtable whose "data" list holds Hashtables with an "id" string; each id is
	/// passed to the new face's FacebookFriendFace.
	/// </summary>
	private void getFriendsHandler(string error, object result)
	{
		if (Manager.Instance != null && Manager.Instance.Release == false) Debug.Log("0");
		if (error != null) {
			if (Manager.Instance != null && Manager.Instance.Release == false) Debug.Log(error);
		} else {
			ResultLogger.logObject (result);
		}

		// An error brings a null result, which adds no face. Each entry of "data" adds one face
		// under fbGrid; nothing is removed first, so a second reply adds a second set of faces.
		if (result != null && result.GetType() == typeof(Hashtable)) {
			if (Manager.Instance != null && Manager.Instance.Release == false) Debug.Log("1");
			ArrayList data = (ArrayList)((Hashtable)result)["data"];
			if (data != null) {
				foreach (object obj in data) {
					if (Manager.Instance != null && Manager.Instance.Release == false) Debug.Log("2");
					string userId = ((Hashtable)obj)["id"] as string;
					GameObject go = Instantiate(fbPrefab) as GameObject;
					UIDragObject dob = go.GetComponent<UIDragObject>();
					// The drag target is the grid, so dragging one face moves the whole grid.
					dob.target = fbGrid.transform;
					go.transform.parent = fbGrid.transform;
					go.transform.position = Vector3.zero;
					go.transform.rotation = Quaternion.identity;
					go.transform.localScale = new Vector3(40f, 40f, 0f);
					FacebookFriendFace ffc = go.GetComponent<FacebookFriendFace>();
					if (ffc != null) {
						if (Manager.Instance != null && Manager.Instance.Release == false) Debug.Log("3");
						ffc.setUserID(userId);
					}
				}
				// Lays out all the new children in the grid once the loop has added them.
				fbGrid.Reposition();
			}
		}
	}

	private void getMeHandler(string error, object result)
	{
		// requestMe is cleared before the error check, so a failed request leaves completedMe
		// false and Update sends a new "me" request on the next frame while the user is still
		// logged in.
		requestMe = false;
		if (error != null) {
			if (Manager.Instance != null && Manager.Instance.Release == false) Debug.Log(error);
		} else {
			completedMe = true;
			Hashtable userInfo = result as Hashtable;
			if (userInfo != null) {
				userId = userInfo["id"].ToString ();
				string userImageUrl = "https://graph.facebook.com/" + userInfo["id"] + "/picture";
				if (Manager.Instance != null && Manager.Instance.Release == false) Debug.Log(userImageUrl);
				www = new WWW(userImageUrl);
			}
		}
	}
	// User new level notification.
	public void newLevel() {
		// Calls updateScore on every child of fbGrid; each child must carry FacebookFriendFace, or
		// GetComponent yields null and the call throws.
		if (fbGrid != null) {
			for (int i = 0; i < fbGrid.transform.childCount; i ++) {
				Transform tr = fbGrid.transform.GetChild(i);
				tr.GetComponent<FacebookFriendFace>().updateScore();
			}
		}
	}
	//-------------------------------------------------------------------------
	// Internal functions.
	//
	private void hideSbmDialog()
	{
		// Clearing submit here lets PostScore run again. With a CarMain in the scene, PauseGame is
		// called while time is stopped; without one, the time scale is set back to 1 directly.
		submit = false;
		if (sbmDlg != null) {
            sbmDlg.SetActiveRecursively(false);
		}
		CarMain carMain = FindObjectOfType(typeof(CarMain)) as CarMain;
		if(carMain)
		{
			if (Time.timeScale == 0f) carMain.PauseGame();
		}
		else Time.timeScale = 1f;
	}
	
	private void hideMsgDialog(){
		if (msgDlg != null) {
			msgDlg.SetActiveRecursively(false);
		}
	}
	
	private void hideCnfDialog()
	{
		if (cnfDlg != null) {
			cnfDlg.SetActiveRecursively(false);
		}
	}
	
	private void showMsgDialog(string msg)
	{
		if (msgDlg != null) {
			if (msgLabel != null) {
				msgLabel.text = msg;
			}
			msgDlg.SetActiveRecursively(true);
		}
	}
	
	private void showSubmitDialog(string msg, Texture2D screen)
	{
		// Returns early while the dialog is already open, so a second capture does not replace the
		// image or text being shown.
		if (sbmDlg.active == true) return;
		if (sbmDlg != null) {
			if (sbmLabel != null) {
				sbmLabel.text = msg;
			}
			if (sbmImage != null && screen != null) {
				// The capture is set on the material, so the dialog shows the Texture2D that
				// DoScreenShot made last.
				sbmImage.material.mainTexture = screen;
			}
			sbmDlg.SetActiveRecursively(true);
		}
	}

	private void showCnfDialog()
	{
		if (cnfDlg != null) {
			if (Manager.Instance != null && Manager.Instance.Release == false) Debug.Log("-------------------- showCnfDialog --------------------");
			cnfDlg.SetActiveRecursively(true);
		}
	}

	//-------------------------------------------------------------------------
	// Built in functions.
	//
	void Update () {
		// On the first frame only: show both buttons as Login, hide both icons, then restore a
		// Facebook session or fetch the Twitter picture if the plugins report one.
		if (once == true) {
			once = false;
			fbBtnLabel.TextKey = "Login";
			twBtnLabel.TextKey = "Login";
			fbIcon.enabled = false;
			twIcon.enabled = false;
			if (FacebookAndroid.isSessionValid()) {
				facebookLogin();
			}
			if (TwitterAndroid.isLoggedIn()) {
				StartCoroutine(GetTwitterFace());
			}
		}
		// A finished download is used only if it has a texture and no error; either way www is
		// cleared, so the second error check only catches a failure that is reported before
		// isDone.
		if (www != null) {
			if (www.isDone) {
				if (fbIcon != null && www.texture != null && www.error == null) {
					// A new unlit transparent material replaces waitMaterial, so the downloaded
					// picture is drawn as is.
					fbIcon.material = new Material(Shader.Find("Unlit/Transparent Colored"));
					fbIcon.material.mainTexture = www.texture;
					fbIcon.enabled = true;
					fbBtnLabel.TextKey = "Logout";
				}
				www = null;
			}
			if (www != null && www.error != null) {
				if (Manager.Instance.Release == false) Debug.Log(www.error);
				www = null;
			}
		}
		// Each frame with a login and a valid session either sends the "me" request once, guarded
		// by requestMe, or, after it has completed, keeps the icon and the Logout label shown.
		if (loggedIn && FacebookAndroid.isSessionValid()) {
			if (completedMe == false) {
				if (requestMe == false) {
					requestMe = true;
					Facebook.instance.graphRequest("me", getMeHandler);
				}
			} else {
				if (fbIcon != null) fbIcon.enabled = true;
				fbBtnLabel.TextKey = "Logout";
			}
		} else
		{
			// Without a login or a valid session, every frame resets userId, hides the icon and
			// shows Login.
			userId = null;
			if (fbIcon != null) fbIcon.enabled = false;
			fbBtnLabel.TextKey = "Login";
		}

		// Same handling as the Facebook picture, applied to twIcon and the Twitter button.
		if (www2 != null) {
			if (www2.isDone) {
				if (twIcon != null && www2.texture != null) {
					twIcon.material = new Material(Shader.Find("Unlit/Transparent Colored"));
					twIcon.material.mainTexture = www2.texture;
					twIcon.enabled = true;
					twBtnLabel.TextKey = "Logout";
				}
				www2 = null;
			}
			if (www2 != null && www2.error != null) {
				if (Manager.Instance.Release == false) Debug.Log(www2.error);
				www2 = null;
			}
		}
	}

	void facebookLogin()
	{
		// Runs on loginSucceededEvent and also from the first-frame session check; clearing
		// completedMe and requestMe makes Update fetch the "me" record again, and waitMaterial
		// shows until the picture arrives.
		loggedIn = true;
		completedMe = false;
		requestMe = false;
        fbIcon.material = waitMaterial;
        fbIcon.enabled = true;
		fbBtnLabel.TextKey = "Logout";
	}

	void facebookLoginFailed(string error)
	{
		// Runs on loginFailedEvent; the error text is not used.
		fbIcon.enabled = false;
		fbBtnLabel.TextKey = "Login";
	}

	void facebookDidLogoutEvent()
	{
		// Runs on loggedOutEvent; Update also resets userId once the session is no longer valid.
		hideCnfDialog();
		if (fbIcon != null) {
			fbIcon.enabled = false;
		}
		fbBtnLabel.TextKey = "Login";
	}

	void twitterLoginDidSucceedEvent(string username)
	{
		// Runs on Twitter login: shows waitMaterial, then requests the account record whose reply
		// sets www2.
		if (Manager.Instance.Release == false) Debug.Log(username);
		twIcon.material = waitMaterial;
		twIcon.enabled = true;
		twBtnLabel.TextKey = "Logout";
		StartCoroutine(GetTwitterFace());
	}
	//-------------------------------------------------------------------------
	// Built in functions.
	//
	// Use this for initialization
	void Start () {
		// Starts with both services shown as logged out and all three dialogs hidden, fills the
		// message box with the localized text, then hooks the plugin events and initializes both
		// plugins.
		fbIcon.enabled = false;
		twIcon.enabled = false;
		fbBtnLabel.TextKey = "Login";
		twBtnLabel.TextKey = "Login";
		hideSbmDialog();
		hideMsgDialog();
		hideCnfDialog();
		msgInput.text = Language.Get("BragMsg");
		// These handlers are added only here and removed in OnDestroy, so they outlive a disable.
		FacebookManager.loginSucceededEvent += facebookLogin;
		FacebookManager.loggedOutEvent += facebookDidLogoutEvent;
		FacebookManager.loginFailedEvent += facebookLoginFailed;
		TwitterAndroidManager.loginDidSucceedEvent += twitterLoginDidSucceedEvent;
        TwitterAndroidManager.requestSucceededEvent += twitterRequestSucceededEvent;
		FacebookAndroid.init("YOUR_FACEBOOK_APP_ID");
        TwitterAndroid.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
    }

	void OnDestroy()
	{
		// Removes the five handlers added in Start; the events belong to static types and would
		// otherwise keep calling this destroyed object.
		FacebookManager.loginSucceededEvent -= facebookLogin;
		FacebookManager.loginFailedEvent -= facebookLoginFailed;
		FacebookManager.loggedOutEvent -= facebookDidLogoutEvent;
		TwitterAndroidManager.loginDidSucceedEvent -= twitterLoginDidSucceedEvent;
        TwitterAndroidManager.requestSucceededEvent -= twitterRequestSucceededEvent;
    }

	IEnumerator GetTwitterFace()
	{
		// Only sends the account request and ends; the reply arrives through requestSucceededEvent
		// at twitterRequestSucceededEvent.
		TwitterAndroid.performRequest("get", "/1/account/verify_credentials.json", null);
		yield break;
    }

    void twitterRequestSucceededEvent(object response)
    {
        if (Manager.Instance != null && Manager.Instance.Release == false) Debug.Log("-------------------- twitterRequestSucceededEvent --------------------");
        // Scans the reply Hashtable for "profile_image_url" and starts www2 on the first match; a
        // reply of any other type is ignored.
        if (response.GetType() == typeof(Hashtable))
        {
            Hashtable result = (Hashtable)response;
            foreach (DictionaryEntry item in result)
            {
                if (item.Key.Equals("profile_image_url"))
                {
                    if (Manager.Instance != null && Manager.Instance.Release == false) Debug.Log("-------------------- Twitter face :" + (string)item.Value);
                    www2 = new WWW((string)item.Value);
                    break;
                }
            }
        }
    }
	
	private IEnumerator DoScreenShot()
	{
		yield return new WaitForEndOfFrame(); // Need this one since it is a coroutine (IEnumerator) that finishes after each frame...
		
		// Create a texture the size of the screen (could also be made a fixed size if wanted and resize it a bit later for smaller size).
		screen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		
		// Put the pixels of the screen (rendered scene) into the texture (FullScreen = whole texture, position 0,0)
		screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
		
		// Apply uploads the read pixels so the texture can be shown in sbmImage.
		screen.Apply();
		// The image keeps its height scale and takes its width from the screen aspect: an 800x480
		// screen gives 1.667, so a y scale of 300 makes x 500; the two-argument Vector3 sets z to
		// 0.
		float aspect = (float)Screen.width / (float)Screen.height;
		float width = sbmImage.transform.localScale.y * aspect;
		sbmImage.transform.localScale = new Vector3(width, sbmImage.transform.localScale.y);
        
        showSubmitDialog("test", screen);
	}

	void PostScore () {
		if (submit == true) return;
		// submit is set before the dialog check, so if the dialog is already open the flag stays
		// set until hideSbmDialog clears it.
		submit = true;
		if (sbmDlg.active == true) return;
		if (Manager.Instance != null && Manager.Instance.Release == false) Debug.Log("-------------------- PostScore --------------------");
		CarMain carMain = FindObjectOfType(typeof(CarMain)) as CarMain;
		if(carMain)
		{
			// Pauses through CarMain only while time runs at normal speed or faster; without a
			// CarMain the time scale is set to 0 directly.
			if (Time.timeScale >= 1f) carMain.PauseGame();
		}
		else Time.timeScale = 0f;
		// DoScreenShot waits for the end of the frame before reading the screen.
		StartCoroutine(DoScreenShot());
	}
	
	void SubmitScore () {
		// Needs screen from DoScreenShot. The message is the input text plus a newline, then a
		// fixed credit line; with no msgInput only the credit line is sent.
		string message = string.Empty;
		if(msgInput != null) {
			message = msgInput.text;
			message += '\n';
		}
		message += "Play Sample Games, developed by Example Studio (games@studio.example)";
		hideSbmDialog();
		// The capture is encoded once at quality 75, the same bytes go to Facebook and Twitter,
		// and the texture is then destroyed.
		JPGEncoder jPGEncoder = new JPGEncoder(screen, 75);
		jPGEncoder.doEncoding();
		byte[] jpg = jPGEncoder.GetBytes();
		Facebook.instance.postImage(jpg, message, completionHandler);
		TwitterAndroid.postUpdateWithImage(message, jpg);
		Destroy(screen);
		screen = null;
		// Logs one analytics event per share, plus one for each service with a live session.
		FlurryAndroid.logEvent("Take Photo");
		if (FacebookAndroid.isSessionValid()) FlurryAndroid.logEvent ("Share Facebook");
		if (TwitterAndroid.isLoggedIn()) FlurryAndroid.logEvent ("Share Twitter");
	}

	void LoginToFB () {
		// Works as a toggle: with a valid session it logs out and shows Login at once; otherwise
		// it asks for login with publish, email and birthday permissions, and loginSucceededEvent
		// later calls facebookLogin.
		if (FacebookAndroid.isSessionValid() == true) {
			FacebookAndroid.logout();
			fbIcon.enabled = false;
			fbBtnLabel.TextKey = "Login";
		} else {
			FacebookAndroid.loginWithRequestedPermissions(new string[] {"publish_stream", "email", "user_birthday"});
		}
	}

	void LoginToTw () {
        // Toggles like LoginToFB; after logout, init is called again with the same arguments as in
        // Start.
        if (TwitterAndroid.isLoggedIn() == true) {
            TwitterAndroid.logout();
            TwitterAndroid.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
            twIcon.enabled = false;
            twBtnLabel.TextKey = "Login";
        } else {
            TwitterAndroid.showLoginDialog();
        }
	}

    void userDataRequestReceived(string key, object value)
	{
		if(Manager.Instance != null && Manager.Instance.Release == false) Debug.Log(key);
		if(Manager.Instance != null && Manager.Instance.Release == false) Debug.Log(value.ToString());
	}
}
