/*
 * Shows one message panel at a time: an enter animation, a hold, then an exit animation, with
 * further requests queued. showMessage starts playExitAnimation, which then starts
 * hideMessageAfter; that hides the panel and shows the next queued message. The static ShowMessage
 * finds the scene's instance and takes the text and voice from fmDB.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class messageShowSystem : MonoBehaviour 
{
	public AnimationClip enterAnim;
	public AnimationClip exitAnim;
	public UITextureDynamic textItem;
	public float inSpeed = 1;
	/// <summary>
	/// A negative speed makes playExitAnimation run the exit clip backwards from its end.
	/// </summary>
	public float outSpeed = -1;
	public float currentSpeed = 1;
	
	public string ___________;
	public Texture msgText;
	public float msgSpeed = 1;
	public float readTime = 1;
	public AudioClip msg_Voice;
	public bool msgInScreen = false;
	GameObject panel;
	UILabelDynamic text;
	UISprite icon;
	public FinesMessagesDataBase fmDB;
	
	[System.Serializable]
	public  class  pendingMsg
	{
		public Texture msgText;
		public float msgSpeed = 1;
		public float readTime = 1;
		public AudioClip msgVoice;
		public string text;
		
		public pendingMsg(Texture MsgText,float MsgSpeed, float ReadTime, AudioClip MsgVoice, string Text)
		{
			msgText = MsgText;
			msgSpeed = MsgSpeed;
			readTime = ReadTime;
			msgVoice = MsgVoice;
			text = Text;
		}
	}
	
	/// <summary>
	/// FIFO queue of messages that arrived while one was on screen.
	/// </summary>
	public List <pendingMsg> pendingMsgs = new List <pendingMsg>();
	
	
	void Awake()
	{
		// The panel is textItem's parent, and the panel's parent holds the AudioSource used for
		// voices.
		panel = (textItem.transform.parent.gameObject);
        AudioSource fineSoundSource = panel.transform.parent.GetComponent<AudioSource>();
        if (fineSoundSource == null)
        {
            fineSoundSource = panel.transform.parent.gameObject.AddComponent<AudioSource>();
        }
        fineSoundSource.playOnAwake = false;
		ControlAudioVolume cav = panel.transform.parent.gameObject.AddComponent<ControlAudioVolume>();
		cav.audioType = ControlAudioVolume.AudioType.SFX;
	}
	
	// Use this for initialization
	void Start () 
	{
		text = utiles.findChildByName<UILabelDynamic>(panel.transform,"msgText");
		icon = utiles.findChildByName<UISprite>(panel.transform,"iconImage");
		panel.SetActiveRecursively(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void OnGUI ()
	{
	}
	
	IEnumerator playExitAnimation(float waitFor)
	{
		yield return new WaitForSeconds(waitFor);
		// The exit clip is already on the Animation here, because showMessage adds it right after
		// starting this coroutine and the coroutine waits first.
		AnimationState AnimState = panel.animation[exitAnim.name];
		panel.animation.Play(exitAnim.name);
		AnimState.speed = outSpeed * currentSpeed;
		if (AnimState.speed < 0)
			AnimState.time = AnimState.length;
		else
			AnimState.time = 0;
		// Waits for clip length / |speed|. For example, length 0.5 at speed -2 waits 0.25 s.
		StartCoroutine(hideMessageAfter(Mathf.Abs(1*AnimState.length/AnimState.speed)));
	}
	
	IEnumerator hideMessageAfter(float waitFor)
	{
		yield return new WaitForSeconds(waitFor);
		panel.SetActiveRecursively(false);
		msgInScreen = false;
		if (pendingMsgs.Count > 0)
		{
			showMessage (pendingMsgs[0].msgSpeed,pendingMsgs[0].readTime,pendingMsgs[0].msgText,pendingMsgs[0].msgVoice,pendingMsgs[0].text);
			// The head entry is shown and then removed. With msgInScreen now false, showMessage
			// displays it at once instead of queuing it.
			pendingMsgs.RemoveAt(0);
		}
	}
	
	public void showMessage( float speed, float stayTime, Texture msgTexture, AudioClip msgVoice, string t)
	{
		// While a message is visible, the request is queued with its arguments and nothing else
		// changes.
		if (msgInScreen)
		{
			pendingMsgs.Add(new pendingMsg(msgTexture,speed,stayTime,msgVoice,t));
			return;
		}
		panel.SetActiveRecursively(true);
		currentSpeed = speed;
		textItem.SetTexture(msgTexture);
		text.TextKey = t;
		Animation anim = panel.GetComponent<Animation>();
		if (anim == null)
		{
			anim = panel.AddComponent<Animation>();
		}
		AnimationState AnimState;
		
		AnimState = anim[enterAnim.name];
		if (AnimState == null)
		{
			anim.AddClip(enterAnim, enterAnim.name);
			AnimState = anim[enterAnim.name];
		}
		AnimState.speed = inSpeed * currentSpeed;
		if (AnimState.speed < 0)
			AnimState.time = AnimState.length;
		else
			AnimState.time = 0;
		anim.Play(enterAnim.name);
		// The enter time counts toward the hold. For example, length 1, speed 2 and stayTime 3
		// give 3.5 s; a 5 s voice clip raises this to 5 s.
		float waitFor = Mathf.Abs(1*AnimState.length/AnimState.speed)+stayTime;
        if (msgVoice)
        {
			AudioSource fineSoundSource = panel.transform.parent.gameObject.GetComponent<AudioSource>();
			if (fineSoundSource == null)
			{
				fineSoundSource = panel.transform.parent.gameObject.AddComponent<AudioSource>();
			}
            fineSoundSource.PlayOneShot(msgVoice);
			waitFor = Mathf.Max(waitFor, msgVoice.length);
        }
		StartCoroutine(playExitAnimation(waitFor));
		AnimState = anim[exitAnim.name];
		if (AnimState == null)
		{
			anim.AddClip(exitAnim, exitAnim.name);
			AnimState = anim[exitAnim.name];
		}
		msgInScreen = true;
		if (msgTexture)
		{
			// Sizes the text quad to the texture's pixel dimensions.
			textItem.transform.localScale = new Vector3(msgTexture.width, msgTexture.height, 1);
		}
	}
	
	
	
	static messageShowSystem mCurrentMsgSystem;
	
	static public messageShowSystem currentMsgSystem
	{
		get
		{
			// Looked up once and cached until the object is destroyed.
			if (mCurrentMsgSystem == null)
			{
				mCurrentMsgSystem = FindObjectOfType(typeof(messageShowSystem)) as messageShowSystem;
			}
			return mCurrentMsgSystem;
		}
	}

	
	
	static public void ShowMessage( float speed, float stayTime, Texture msgTexture, AudioClip msgVoice, FinesMessagesDataBase.MessageIndecator t)
	{
		// The stay time is at least readTime. The voice and text come from fmDB by t, not from the
		// msgVoice argument.
		currentMsgSystem.showMessage( speed, Mathf.Max(currentMsgSystem.readTime, stayTime), msgTexture, currentMsgSystem.fmDB.GetAudioTrigger(t), currentMsgSystem.fmDB.GetMsgTrigger(t));
	}
}
