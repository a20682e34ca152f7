/*
 * Sends the player to social, support and contact actions. Most actions fetch a JSON list of links
 * from the server stored under "ServerUrl" and open one link at random. On Android, following and
 * tweeting go through the Twitter plugin, and the image and video coroutines post through the
 * Facebook plugin. When a login is needed, handlers are subscribed before the login starts and
 * each handler removes its whole set again. Fields carry the tweet text or chosen link from the
 * request to the login callback that finishes it. SMS and email composing are handed to
 * UtilityManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class Share : MonoBehaviour
{
    /// <summary>
    /// Looked up in Start. DoTweet looks it up again if it is still null, but the other paths use
    /// it as is.
    /// </summary>
    private GuiManager gui;
    private string tweetMsg = string.Empty;
    private string imageUrl = string.Empty;
    private string videoUrl = string.Empty;

    /// <summary>
    /// Requested only by the image and video coroutines, and only when FacebookAndroid reports no
    /// valid session.
    /// </summary>
    public string[] facebookPermissions = new string[]
    {
            "publish_stream",
            "email",
            "user_birthday",
            "friends_likes",
            "user_likes",
            "read_stream"
    };

    public string defaulTweetText = "default tweet message";

    /// <summary>
    /// LitJson fills these public fields by name from the server reply, for example
    /// {"succeed":true,"reply":["a","b"]}. The succeed flag is parsed but never checked.
    /// </summary>
    public class URLs2
    {
        public bool succeed;
        public string[] reply;
    }

    void Start()
    {
        gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
        // Both plugins are set up once here, before any share method can use them.
        FacebookAndroid.init("YOUR_FACEBOOK_APP_ID");
        TwitterAndroid.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
    }

    private void DoLike()
    {
        StartCoroutine(GetURls2(PlayerPrefsWrapper.GetString("ServerUrl") + "/links/getby/facebook/like/all"));
    }

    private void DoAddFriend()
    {
        StartCoroutine(GetURls2(PlayerPrefsWrapper.GetString("ServerUrl") + "/links/getby/facebook/friend/all"));
    }

    private void DoFollow()
    {
        // On Android the follow goes through the Twitter API. Every other platform just opens a
        // follow link picked from the server list.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                Debug.Log("DoFollow");
                if (!TwitterAndroid.isLoggedIn())
                {
                    // The handlers are attached before the dialog opens, so the login result is
                    // not missed. Each handler detaches all three again.
                    TwitterAndroidManager.loginDidSucceedEvent += TwitterLoginDidSucceedEvent;
                    TwitterAndroidManager.loginDidFailEvent += TwitterLoginDidFailEvent;
                    TwitterAndroidManager.requestSucceededEvent += TwitterRequestSucceededEvent;
                    TwitterAndroid.showLoginDialog();
                }
                ExecuteFollow();
                break;
            default:
                StartCoroutine(GetURls2(PlayerPrefsWrapper.GetString("ServerUrl") + "/links/getby/tweet/follow/all"));
                break;
        }
    }

    private void TwitterRequestSucceededEvent(object response)
    {
    }

    private void TwitterLoginDidFailEvent(string error)
    {
        // Removing all three means a later DoFollow subscribes afresh and each handler fires once
        // per attempt.
        TwitterAndroidManager.loginDidSucceedEvent -= TwitterLoginDidSucceedEvent;
        TwitterAndroidManager.loginDidFailEvent -= TwitterLoginDidFailEvent;
        TwitterAndroidManager.requestSucceededEvent -= TwitterRequestSucceededEvent;
        gui.ShowMessage(" twitter login failed \n" + error, 3f, Color.red);
    }

    private void TwitterLoginDidSucceedEvent(string username)
    {
        TwitterAndroidManager.loginDidSucceedEvent -= TwitterLoginDidSucceedEvent;
        TwitterAndroidManager.loginDidFailEvent -= TwitterLoginDidFailEvent;
        TwitterAndroidManager.requestSucceededEvent -= TwitterRequestSucceededEvent;

        ExecuteFollow();
    }

    private void ExecuteFollow()
    {
        Debug.Log("ExecuteFollow");
        Dictionary<string, string> twitParams = new Dictionary<string, string>();
        // This follows one fixed account through Twitter's friendships/create endpoint with follow
        // set to true.
        twitParams.Add("user_id", "YOUR_TWITTER_USER_ID");
        twitParams.Add("follow", "true");

        TwitterAndroid.performRequest("post", "/1/friendships/create.json", twitParams);
    }

    private void DoTweet()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                if (gui == null) gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
                // The submit and cancel handlers are passed as method-name strings together with
                // this gameObject, so these strings must keep matching the method names below. The
                // default text is localised by Language.Get before it is shown in the input box.
                gui.ShowMessageInputTwoButtons(gameObject, "Tweet", "Submit", "Cancel", 
                    "OnTweetSumbit", "OnTweetCancel", Language.Get(defaulTweetText), string.Empty);
                break;
            default:
                StartCoroutine(GetURls2(PlayerPrefsWrapper.GetString("ServerUrl") +"/links/getby/tweet/retweet/all")); 
                    break;
        }
    }

    private void OnTweetSumbit(string iText)
    {
        // The text is kept in a field because ExecuteTweet may run later from
        // TwitterTweetLoginDidSucceedEvent rather than from here.
        tweetMsg = iText;
        Debug.Log("inputText: " + iText);
        if (!TwitterAndroid.isLoggedIn())
        {
            TwitterAndroidManager.loginDidSucceedEvent += TwitterTweetLoginDidSucceedEvent;
            TwitterAndroidManager.loginDidFailEvent += TwitterTweetLoginDidFailEvent;
            TwitterAndroidManager.requestSucceededEvent += TwitterTweetRequestSucceededEvent;
            TwitterAndroid.showLoginDialog();
        }

        ExecuteTweet();
    }

    private void TwitterTweetRequestSucceededEvent(object response)
    {
    }

    private void TwitterTweetLoginDidFailEvent(string error)
    {
        // This is the same unsubscribe pattern as the follow flow, but with the tweet-specific
        // handlers. The raw error text is shown in red for 3 seconds.
        TwitterAndroidManager.loginDidSucceedEvent -= TwitterTweetLoginDidSucceedEvent;
        TwitterAndroidManager.loginDidFailEvent -= TwitterTweetLoginDidFailEvent;
        TwitterAndroidManager.requestSucceededEvent -= TwitterTweetRequestSucceededEvent;
        gui.ShowMessage(error, 3f, Color.red);
    }

    private void TwitterTweetLoginDidSucceedEvent(string username)
    {
        TwitterAndroidManager.loginDidSucceedEvent -= TwitterTweetLoginDidSucceedEvent;
        TwitterAndroidManager.loginDidFailEvent -= TwitterTweetLoginDidFailEvent;
        TwitterAndroidManager.requestSucceededEvent -= TwitterTweetRequestSucceededEvent;

        ExecuteTweet();
    }

    private void ExecuteTweet()
    {
        Debug.Log("ExecuteTweet");
        Dictionary<string, string> twitParams = new Dictionary<string, string>();
        // The status text is whatever tweetMsg holds when this runs, which is the last text
        // submitted.
        twitParams.Add("status", tweetMsg);

        TwitterAndroid.performRequest("post", "/1/statuses/update.json", twitParams);
    }

    private void OnTweetCancel(string iText)
    {
        Debug.Log("inputText: " + iText);
    }

    private void DoImage()
    {
        StartCoroutine(GetURls2(PlayerPrefsWrapper.GetString("ServerUrl")+ "/links/getby/facebook/image/all"));
    }

    private void DoVideo()
    {
        StartCoroutine(GetURls2(PlayerPrefsWrapper.GetString("ServerUrl") + "/links/getby/facebook/video/all"));
    }

    /// <summary>
    /// Downloads the link list at url, parses it into URLs2 and opens one entry in the system
    /// browser. A network error shows a red message and stops. A reply with an empty list opens
    /// nothing.
    /// </summary>
    IEnumerator GetURls2(String url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            gui.ShowMessage("error in getting urls \n" + www.error, 3f, Color.red);
            yield break;
        }
        if (www.text != null)
        {
            try
            {
                URLs2 urls = JsonMapper.ToObject<URLs2>(www.text);
                if (urls.reply.Length > 0)
                {
                    // Random.Range with int arguments excludes the maximum. With 3 links the index
                    // is 0, 1 or 2, so every entry can be chosen and the index stays in range.
                    Application.OpenURL(urls.reply[UnityEngine.Random.Range(0, urls.reply.Length)]);
                }
            }
            catch (JsonException e)
            {
                e.ToString();
            }
        }
    }


    IEnumerator GetVideoURls()
    {
        WWW www = new WWW(PlayerPrefsWrapper.GetString("ServerUrl") + "/links/getby/facebook/video/all");
        yield return www;
        if (www.error != null)
        {
            gui.ShowMessage("error in getting video url \n" + www.error, 4f, Color.red);
            yield break;
        }
        if (www.text != null)
        {
            try
            {
                URLs2 urls = JsonMapper.ToObject<URLs2>(www.text);
                // The link is chosen and stored before any login so that VideoLoginSucceed can
                // post it once the session exists.
                videoUrl = urls.reply[
                    UnityEngine.Random.Range(0, urls.reply.Length)];

                Debug.Log("PostVideo");
                // With a valid session the post dialog opens at once. Otherwise Facebook login
                // runs with facebookPermissions and VideoLoginSucceed finishes the post.
                if (!FacebookAndroid.isSessionValid())
                {
                    FacebookManager.loginSucceededEvent += VideoLoginSucceed;
                    FacebookManager.loginFailedEvent += VideoLoginFailed;
                    FacebookAndroid.loginWithRequestedPermissions(facebookPermissions);
                }
                else
                {
                    ExecuteVideo();
                }
            }
            catch (JsonException e)
            {
                e.ToString();
            }
        }
    }

    private void ExecuteVideo()
    {
        // videoUrl is passed as the first argument, and the third argument is left empty.
        // ExecuteImage passes imageUrl in both places instead.
        FacebookAndroid.showPostMessageDialogWithOptions(videoUrl, "ObtarenGames", string.Empty, "ObtarenGames Video");
    }

    private void VideoLoginSucceed()
    {
        // Both handlers are removed before posting, so a later login does not post this video
        // again.
        FacebookManager.loginSucceededEvent -= VideoLoginSucceed;
        FacebookManager.loginFailedEvent -= VideoLoginFailed;
        ExecuteVideo();
    }

    private void VideoLoginFailed(string error)
    {
        FacebookManager.loginSucceededEvent -= VideoLoginSucceed;
        FacebookManager.loginFailedEvent -= VideoLoginFailed;
        gui.ShowMessage("video login failed" + error, 4f, Color.red);
    }

    IEnumerator GetImageURls()
    {            
        WWW www = new WWW(PlayerPrefsWrapper.GetString("ServerUrl") + "/links/getby/facebook/image/all");
        yield return www;
        if (www.error != null)
        {
            gui.ShowMessage("get image urls failed \n" + www.error, 3f, Color.red);
            yield break;
        }
        if (www.text != null)
        {
            try
            {
                URLs2 urls = JsonMapper.ToObject<URLs2>(www.text);
                // This uses the same selection as the video flow, with the link kept in imageUrl
                // for ImageLoginSucceed.
                imageUrl = urls.reply[
                        UnityEngine.Random.Range(0, urls.reply.Length)];
                Debug.Log("PostImage");
                if (!FacebookAndroid.isSessionValid())
                {
                    FacebookManager.loginSucceededEvent += ImageLoginSucceed;
                    FacebookManager.loginFailedEvent += ImageLoginFailed;
                    FacebookAndroid.loginWithRequestedPermissions(facebookPermissions);
                }
                else
                {
                    ExecuteImage();
                }
            }
            catch (JsonException e)
            {
                e.ToString();
            }
        }
    }

    private void ExecuteImage()
    {
        FacebookAndroid.showPostMessageDialogWithOptions(imageUrl, "ObtarenGames", imageUrl, "ObtarenGames Video");
    }

    private void ImageLoginSucceed()
    {
        // Both handlers are removed before posting, so a later login does not post this image
        // again.
        FacebookManager.loginSucceededEvent -= ImageLoginSucceed;
        FacebookManager.loginFailedEvent -= ImageLoginFailed;
        ExecuteImage();
    }

    private void ImageLoginFailed(string error)
    {
        FacebookManager.loginSucceededEvent -= ImageLoginSucceed;
        FacebookManager.loginFailedEvent -= ImageLoginFailed;
        gui.ShowMessage("image login failed \n " + error, 4f, Color.red);
    }

    private void DoYoutube()
    {
        StartCoroutine(GetURls2(PlayerPrefsWrapper.GetString("ServerUrl") + "/links/getby/youtube/channel/all"));
    }

    private void DoSupportPage()
    {
        // This address is built from the "Website" preference, not "ServerUrl".
        Application.OpenURL(PlayerPrefsWrapper.GetString("Website") + "/p/support.html");
    }

    /// <summary>
    /// Reaches the Android phone system service through UnityPlayer.currentActivity and reads
    /// getSimState. It returns true only when that call yields 5. Each using block releases its
    /// Java reference on exit. This works only on Android.
    /// </summary>
    bool ReadyToSendSMS()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (
                    AndroidJavaObject aj = jo.Call<AndroidJavaObject>("getSystemService", "phone"))
                {
                    int simState = aj.Call<int>("getSimState");
                    return (simState == 5);
                }
            }
        }
    }

    void ComposeSMS()
    {
        // ReadyToSendSMS uses Android Java classes, so it is only called on Android.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer || ReadyToSendSMS())
            {
                // SendMessage with DontRequireReceiver does not fail if the object named "SMS" has
                // no StartTimer method.
                GameObject.Find("SMS").SendMessage("StartTimer", SendMessageOptions.DontRequireReceiver);
                UtilityManager.ComposeSMS();
            }
            else
            {
                // Only the Email button has a handler name, ComposeEmailEvent. Cancel just closes
                // the dialog.
                gui.ShowMessageTwoButtons(gameObject, "SMS Not Supported", "Cancel", "Email", 
                    string.Empty, "ComposeEmailEvent", string.Empty);                
            }
        }
        else
        {
            // Platforms other than Android and iPhone always get the email fallback dialog.
            gui.ShowMessageTwoButtons(gameObject, "SMS Not Supported", "Cancel", "Email", 
                string.Empty, "ComposeEmailEvent", string.Empty);
        }
    }

    private void ComposeEmailEvent()
    {
        // This is the email counterpart of the SMS timer call and likewise tolerates a missing
        // StartTimer receiver.
        GameObject.Find("Email").SendMessage("StartTimer", SendMessageOptions.DontRequireReceiver);
        ComposeEmail();        
    }

    private void ComposeEmail()
    {
        UtilityManager.ComposeEmail();
    }

    private void ComposeSupportEmail()
    {
        UtilityManager.ComposeSupportEmail();
    }

    private void AskForReview()
    {
        UtilityManager.AskForReview();        
    }
}
