/*
 * Drives a profile management screen built from seven panels, and each Show method leaves exactly
 * one of them visible by calling ShowPanel on every panel with its own shown flag. Public event
 * methods store the index of the profile being created or viewed. They pass create, rename,
 * delete, login and logout requests to the PRMGR singleton, then return to the list or the profile
 * view. A single confirm panel is reused for yes/no questions by storing a callback that Confirm
 * and Cancel invoke. Registration runs through SDNet as a coroutine, and on success the same
 * credentials are copied into the login form and submitted, while Update polls PRMGR for login
 * progress.
 */
using UnityEngine;

/// <summary>
/// Initialize should run before the panels are used, so every panel's animation is snapped to a
/// pose that matches its shown flag.
/// </summary>
public class ProfilesUI : MonoBehaviour {

    /// <summary>
    /// Each non-null panel needs an Animation component with a default clip, since ShowPanel reads
    /// panel.animation.clip whenever the panel is set.
    /// </summary>
    public Transform profileList;
    public Transform createProfile;
    public Transform viewProfile;
    public Transform deleteProfile;
    public Transform loginWindow;
    public Transform registerWindow;
    public Transform confirmWindow;

    public UIInput createProfileNameInput;

    public UIInput viewProfileNameInput;
    public UIButton viewProfileLoginButton;
    public UILabel viewProfileLoginLabel;

    public UIInput loginWindowLoginInput;
    public UIInput loginWindowPasswordInput;
    public UILabel loginWindowStatusLabel;

    public UIInput registerWindowLoginInput;
    public UIInput registerWindowPasswordInput;
    public UIInput registerWindowNameInput;
    public UILabel registerWindowStatusLabel;

    public UILabel confirmWindowMessageLabel;
    public UIButton confirmWindowYesButton;
    public UIButton confirmWindowNoButton;

    /// <summary>
    /// Index passed to PRMGR.CreateProfile; it stays -1 until CreateProfileAt sets it.
    /// </summary>
    int createProfileIndex = -1;
    /// <summary>
    /// The profile that the view, rename, delete, login and logout actions all act on; only
    /// ViewProfileAt sets it, and it stays -1 until then.
    /// </summary>
    int viewProfileIndex = -1;

    /// <summary>
    /// These flags hold each panel's last requested visibility, so a faded ShowPanel call can skip
    /// panels already in the wanted state. They start true, so a faded show of any panel does
    /// nothing until Initialize or a hide has run.
    /// </summary>
    bool profileListShown = true;
    bool createProfileShown = true;
    bool viewProfileShown = true;
    bool deleteProfileShown = true;
    bool loginWindowShown = true;
    bool registerWindowShown= true;
    bool confirmWindowShown = true;

    /// <summary>
    /// Receives true from Confirm and false from Cancel.
    /// </summary>
    public delegate void OnConfirmResult(bool positive);
    /// <summary>
    /// Set by ShowConfirmWindow and not cleared after use, so it stays in place until the next
    /// ShowConfirmWindow call replaces it.
    /// </summary>
    OnConfirmResult confirmCallback;
    
    /// <summary>
    /// Kept between WhatToDo and OnWhatToDo so the answer from the confirm panel can be applied to
    /// it.
    /// </summary>
    PRMGR.Profile.UserChoice userChoice;

    // UI Navigation

    void ShowProfileList( bool fade = true ) {
        // Every Show method sets all seven panels, so exactly one ends up visible whichever panel
        // was open before.
        ShowPanel(profileList, ref profileListShown, true, fade);
        ShowPanel(createProfile, ref createProfileShown, false, fade);
        ShowPanel(viewProfile, ref viewProfileShown, false, fade);
        ShowPanel(deleteProfile, ref deleteProfileShown, false, fade);
        ShowPanel(loginWindow, ref loginWindowShown, false, fade);
        ShowPanel(registerWindow, ref registerWindowShown, false, fade);
        ShowPanel(confirmWindow, ref confirmWindowShown, false, fade);
    }
    
    void ShowCreateProfile( bool fade = true ) {
        ShowPanel(profileList, ref profileListShown, false, fade);
        ShowPanel(createProfile, ref createProfileShown, true, fade);
        ShowPanel(viewProfile, ref viewProfileShown, false, fade);
        ShowPanel(deleteProfile, ref deleteProfileShown, false, fade);
        ShowPanel(loginWindow, ref loginWindowShown, false, fade);
        ShowPanel(registerWindow, ref registerWindowShown, false, fade);
        ShowPanel(confirmWindow, ref confirmWindowShown, false, fade);
    }

    void ShowViewProfile( bool fade = true ) {

        // profile name
        if (viewProfileNameInput != null) {
            // The name and login status are read fresh from PRMGR each time the view opens, which
            // is why ViewProfileAt is called again after a logout to refresh them.
            viewProfileNameInput.text = PRMGR.Instance.GetProfileName(viewProfileIndex);
        }

        // login label
        if (viewProfileLoginLabel != null) {
            viewProfileLoginLabel.text = PRMGR.Instance.GetProfileLoginStatus(viewProfileIndex);
        }     

        // login button
        if (viewProfileLoginButton != null) {
            var btnText = viewProfileLoginButton.GetComponentInChildren<UILabel>();
            var loginButtonMessage = viewProfileLoginButton.GetComponent<UIButtonMessage>();
            if( loginButtonMessage != null && btnText != null ) {
                // The login button is rewired on every visit by method name: its UIButtonMessage
                // targets this object and calls UndoLoginProfile when the profile is logged in and
                // LoginProfile otherwise, so renaming either method breaks the button.
                loginButtonMessage.target = gameObject;
                if (PRMGR.Instance.IsProfileLogged(viewProfileIndex)) {
                    btnText.text = "Forget";
                    loginButtonMessage.functionName = "UndoLoginProfile";
                } else {
                    btnText.text = "Login";
                    loginButtonMessage.functionName = "LoginProfile";
                }
            }
        }

        ShowPanel(profileList, ref profileListShown, false, fade);
        ShowPanel(createProfile, ref createProfileShown, false, fade);
        ShowPanel(viewProfile, ref viewProfileShown, true, fade);
        ShowPanel(deleteProfile, ref deleteProfileShown, false, fade);
        ShowPanel(loginWindow, ref loginWindowShown, false, fade);
        ShowPanel(registerWindow, ref registerWindowShown, false, fade);
        ShowPanel(confirmWindow, ref confirmWindowShown, false, fade);
    }
    
    void ShowDeleteProfile( bool fade = true ) {
        ShowPanel(profileList, ref profileListShown, false, fade);
        ShowPanel(createProfile, ref createProfileShown, false, fade);
        ShowPanel(viewProfile, ref viewProfileShown, false, fade);
        ShowPanel(deleteProfile, ref deleteProfileShown, true, fade);
        ShowPanel(loginWindow, ref loginWindowShown, false, fade);
        ShowPanel(registerWindow, ref registerWindowShown, false, fade);
        ShowPanel(confirmWindow, ref confirmWindowShown, false, fade);
    }
    
    void ShowLoginWindowProfile( bool fade = true ) {
        // prepare login
        PRMGR.Instance.PrepareLoginProfile();

        ShowPanel(profileList, ref profileListShown, false, fade);
        ShowPanel(createProfile, ref createProfileShown, false, fade);
        ShowPanel(viewProfile, ref viewProfileShown, false, fade);
        ShowPanel(deleteProfile, ref deleteProfileShown, false, fade);
        ShowPanel(loginWindow, ref loginWindowShown, true, fade);
        ShowPanel(registerWindow, ref registerWindowShown, false, fade);
        ShowPanel(confirmWindow, ref confirmWindowShown, false, fade);
    }
    
    void ShowRegisterWindowProfile( bool fade = true ) {
        ShowPanel(profileList, ref profileListShown, false, fade);
        ShowPanel(createProfile, ref createProfileShown, false, fade);
        ShowPanel(viewProfile, ref viewProfileShown, false, fade);
        ShowPanel(deleteProfile, ref deleteProfileShown, false, fade);
        ShowPanel(loginWindow, ref loginWindowShown, false, fade);
        ShowPanel(registerWindow, ref registerWindowShown, true, fade);
        ShowPanel(confirmWindow, ref confirmWindowShown, false, fade);
    }
    
    void ShowConfirmWindow( OnConfirmResult callback, string message, string buttonYes = "Yes", string buttonNo = "No", bool fade = true ) {

        // The callback is stored before the panel is shown, and Confirm and Cancel read it later.
        // The button captions default to Yes and No.
        confirmCallback = callback;

        if (confirmWindowYesButton != null) {
            var btnText = confirmWindowYesButton.GetComponentInChildren<UILabel>();
            if (btnText != null) {
                btnText.text = buttonYes;
            }
        }

        if (confirmWindowNoButton != null) {
            var btnText = confirmWindowNoButton.GetComponentInChildren<UILabel>();
            if (btnText != null) {
                btnText.text = buttonNo;
            }
        }

        if (confirmWindowMessageLabel != null) {
            confirmWindowMessageLabel.text = message;
        }

        ShowPanel(profileList, ref profileListShown, false, fade);
        ShowPanel(createProfile, ref createProfileShown, false, fade);
        ShowPanel(viewProfile, ref viewProfileShown, false, fade);
        ShowPanel(deleteProfile, ref deleteProfileShown, false, fade);
        ShowPanel(loginWindow, ref loginWindowShown, false, fade);
        ShowPanel(registerWindow, ref registerWindowShown, false, fade);
        ShowPanel(confirmWindow, ref confirmWindowShown, true, fade);
    }
    
    /// <summary>
    /// Moves a panel between shown and hidden with its default clip, treating the clip's first
    /// frame as the shown pose and its last frame as the hidden pose. With fade, showing plays the
    /// clip backwards from its end and hiding plays it forwards from the start, and nothing happens
    /// if state already equals visible. Without fade, the clip starts at its target end so the
    /// panel jumps there, and this runs even when the state is unchanged.
    /// </summary>
    void ShowPanel(Transform panel, ref bool state, bool visible, bool fade = true) {

        // A null panel is skipped entirely, and its shown flag is left as it was.
        if (panel != null) {
            // animate
            if (fade) {
                if (visible != state) {
                    state = visible;
                    if (state) {
                        var clip = panel.animation.clip;
                        panel.animation[clip.name].speed = -1;
                        panel.animation[clip.name].time = panel.animation[clip.name].length;
                        panel.animation.Play(clip.name);
                    }
                    else {
                        var clip = panel.animation.clip;
                        panel.animation[clip.name].speed = 1;
                        panel.animation[clip.name].time = 0;
                        panel.animation.Play(clip.name);
                    }
                }
            }
            else {
                state = visible;
                if (state) {
                    var clip = panel.animation.clip;
                    panel.animation[clip.name].speed = -1;
                    panel.animation[clip.name].time = 0;
                    panel.animation.Play(clip.name);
                }
                else {
                    var clip = panel.animation.clip;
                    panel.animation[clip.name].speed = 1;
                    panel.animation[clip.name].time = panel.animation[clip.name].length;
                    panel.animation.Play(clip.name);
                }
            }
        }
    }

    // Script Instance

    void Start() {
    }
    
    /// <summary>
    /// Polling ends once ShowViewProfile hides the login panel and sets loginWindowShown to false.
    /// </summary>
    void Update() {
        // Login process
        if ( loginWindowShown ) {
            if (loginWindowStatusLabel != null) {
                // The status for viewProfileIndex is fetched every frame while the login panel is
                // shown.
                loginWindowStatusLabel.text = PRMGR.Instance.GetProfileLoginProgressStatus(viewProfileIndex);
            }

            if (PRMGR.Instance.IsLoginProfileSucceed()) {
                ShowViewProfile();
            }

        }

    }

    void WhatToDo( PRMGR.Profile.UserChoice userChoice ) {
        this.userChoice = userChoice;
        // Server answers true through Confirm and Mine answers false through Cancel, so true means
        // taking the server copy.
        ShowConfirmWindow(new OnConfirmResult(OnWhatToDo), "Different versions!\nWhich to take?", "Server", "Mine", true);
    }
    public void OnWhatToDo ( bool download ) {
        if (download) {
            userChoice.DownloadFromServer();
        } else {
            userChoice.UploadLocal();
        }
        // The choice is dropped once it has been applied, and the list is shown whichever answer
        // was picked.
        userChoice = null;
        ShowProfileList();
    }

    // Script Events

    public void Confirm() {
        // Does nothing when no confirm window has been opened yet.
        if (confirmCallback != null) {
            confirmCallback(true);
        }
    }

    public void Cancel() {
        if (confirmCallback != null) {
            confirmCallback(false);
        }
    }

    public void Initialize() {
        // Uses no fade so every panel is snapped to its pose even though all shown flags start
        // true; a faded call would leave the list's animation untouched.
        ShowProfileList(false);
    }

    public void CreateProfileAt( int profileIndex ) {
        createProfileIndex = profileIndex;
        if (createProfileNameInput != null) {
            // Clears any name left from an earlier attempt before the panel opens.
            createProfileNameInput.text = string.Empty;
        }
        ShowCreateProfile();
    }

    public void OpenProfileList() {
        ShowProfileList();
    }

    public void CreateProfile() {

        // An empty name skips creation, but the list is shown either way.
        if ( createProfileNameInput != null && createProfileNameInput.text.Length > 0 ) {
            PRMGR.Instance.CreateProfile(createProfileIndex, createProfileNameInput.text);
        }
        OpenProfileList();
    }

    public void ViewProfileAt(int profileIndex) {
        viewProfileIndex = profileIndex;
        ShowViewProfile();
    }

    public void UpdateProfile() {

        // An empty name leaves the profile unchanged, and the list is still shown.
        if ( viewProfileNameInput != null && viewProfileNameInput.text.Length > 0 ) {
            PRMGR.Instance.UpdateProfile(viewProfileIndex, viewProfileNameInput.text);
        }
        OpenProfileList();
    }

    public void ConfirmDeleteProfile() {
        // Only shows the delete panel; nothing is removed until DeleteProfile runs.
        ShowDeleteProfile();
    }

    public void DeleteProfile() {
        // Deletes the profile last opened with ViewProfileAt.
        PRMGR.Instance.DeleteProfile(viewProfileIndex);
        OpenProfileList();
    }

    public void LoginProfile() {
        ShowLoginWindowProfile();
    }

    public void UndoLoginProfile() {
        // On confirm, OnUndoConfirm gets true and starts the logout; on cancel it gets false and
        // reopens the profile view.
        ShowConfirmWindow(new OnConfirmResult(OnUndoConfirm), "Sure?", "Yes", "No", true);
    }
    
    public void OnUndoConfirm(bool delete) {
        if (!delete) {
            ViewProfileAt( viewProfileIndex );
            return;
        }
        // The view is refreshed only when PRMGR calls back OnUndoLoginProfile, which reopens it
        // whether or not the undo succeeded.
        PRMGR.Instance.UndoLoginProfile(viewProfileIndex, new PRMGR.OnUndoLoginProfile(OnUndoLoginProfile));
    }

    public void OnUndoLoginProfile(bool succeeded) {
        ViewProfileAt( viewProfileIndex );
    }

    public void DoLogin() {

        // Both inputs are required, and when either is missing nothing is sent. Progress and
        // success are then picked up by Update.
        if ( loginWindowLoginInput == null || loginWindowPasswordInput == null ) {
            return;
        }

        var login = loginWindowLoginInput.text.ToString();
        var password = loginWindowPasswordInput.text.ToString();
        PRMGR.Instance.LoginProfile(viewProfileIndex, login, password, null, null);
    }

    public void Register() {
        if ( registerWindowStatusLabel != null ) {
            // Clears an earlier error message before the register panel opens.
            registerWindowStatusLabel.text = string.Empty;
        }
        ShowRegisterWindowProfile();
    }

    public void DoRegister() {

        string login = null, password = null, name = null;
        if (registerWindowLoginInput != null) {
            login = registerWindowLoginInput.text.ToString();
        }

        if (registerWindowPasswordInput != null) {
            password = registerWindowPasswordInput.text.ToString();
        }

        if (registerWindowNameInput != null) {
            name = registerWindowNameInput.text;
        }

        if ( login != null && loginWindowPasswordInput != null && name != null ) {
            // The request runs as a coroutine on this object, and its outcome arrives in
            // OnRegister.
            StartCoroutine(SDNet.Instance.Register(new SDNet.OnNetResult(OnRegister), login, password, name));
        }
    }

    public void OnRegister( SDNet.ReturnCode code, string result, byte[] bytes ) {
        // On success the register fields are copied into the login form and a login starts at
        // once; on failure the returned text is shown as the error.
        if (code == SDNet.ReturnCode.OK) {

            string login = null, password = null;
            if (registerWindowLoginInput != null) {
                login = registerWindowLoginInput.text.ToString();
            }

            if (registerWindowPasswordInput != null) {
                password = registerWindowPasswordInput.text.ToString();
            }

            // Without both login inputs there is nowhere to copy the credentials, so the handler
            // stops and the register panel stays open.
            if ( loginWindowLoginInput == null || loginWindowPasswordInput == null ) {
                return;
            }
            loginWindowLoginInput.text = login;
            loginWindowPasswordInput.text = password;

            // The login panel is shown before DoLogin, so PrepareLoginProfile runs first and
            // Update starts polling this login attempt.
            ShowLoginWindowProfile();
            DoLogin();
        }
        else {
            if (registerWindowStatusLabel != null) {
                registerWindowStatusLabel.text = result;
            }
        }
    }
}
