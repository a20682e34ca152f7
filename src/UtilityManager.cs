/*
 * Builds a scrollable list of other games from a JSON catalogue and also offers share, support
 * email, SMS and review actions. Start reads the theme settings and calls LoadLocally. LoadLocally
 * builds rows from the catalogue text cached in PlayerPrefs and from icon PNGs saved on disk, or
 * starts GetGames when nothing is cached. GetGames parses the server reply and caches it, then
 * downloads icons one at a time through GetImage and saves them for later loads. GetImage hands
 * each icon back through a shared field, and the parsed catalogue stays in a field so
 * OnGameClicked can turn a row name back into a link.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using LitJson;

public class UtilityManager : MonoBehaviour
{
	/// <summary>
	/// ErrorLabel is shown only after a failed catalogue download, and CommingSoonLabel is hidden
	/// as soon as any game row is built. EnableFeatures toggles SMS.
	/// </summary>
	public GameObject Email, SMS, ErrorLabel, CommingSoonLabel;
	/// <summary>
	/// Holds a UITable that gets one child row per listed game, named by that game's index in the
	/// catalogue. The table's parent must contain a "View Camera" child.
	/// </summary>
	public GameObject parentOffset;
	public GameObject gameGUIPrefab;
	
	/// <summary>
	/// These font resource names are joined with theme and resolution into Resources paths such as
	/// "theme1/HD/kacst_font_82".
	/// </summary>
	public string ArFont = "kacst_font_82";
	public string EngFont = "911_porscha_regular_50";
	
	string theme = string.Empty;
	string reselution = string.Empty;

	void Start()
	{
		// These defaults apply when nothing is saved, so fonts then load from "theme1/HD/".
		theme = PlayerPrefs.GetString("gui_theme", "theme1");
		reselution = PlayerPrefs.GetString("gui_theme_reselution", "HD");
		
		// Hidden before any loading starts, so only a failed download in GetGames makes it
		// visible.
		ErrorLabel.active = false;
		LoadLocally();
	}
	
	public void GetMoreGames()
	{
		// Only re-lays out the rows that already exist. It does not fetch anything.
		parentOffset.GetComponent<UITable>().Reposition();	
		FlurryAndroid.logEvent("About-MoreGames");	
	}
	
	public IEnumerator GetGames()
	{
		string ServerUrl = PlayerPrefsWrapper.GetString("MoreGamesUrl");
		// The base address comes from the stored "MoreGamesUrl" setting.
		WWW www = new WWW(ServerUrl + "/more_games/getmoregames");
		if(Manager.Instance != null && !Manager.Instance.Release)		
			Debug.Log("URL : " + www.url);
		yield return www;
		
		if (string.IsNullOrEmpty(www.error))
		{
			if(Manager.Instance != null && !Manager.Instance.Release)		
				Debug.Log(www.text);
			
			Manager m = FindObjectOfType(typeof(Manager)) as Manager;
			if(m)
				m.ShowLoading("Get Games", false, false, false);
			
			// Stored after parsing, so a reply that fails to parse is not cached for LoadLocally.
			reader = JsonMapper.ToObject<MoreGames>(www.text);
			PlayerPrefs.SetString("more_games_data", www.text);
			
			string currentGameKey = PlayerPrefsWrapper.GetString("ApplicationKey");
			// Entries whose English title matches the current app key (ignoring case), or whose
			// is_released is "0", get no row. The index still advances, so row names keep
			// catalogue positions: if entry 1 is skipped, the rows are named "0" and "2".
			for (int i = 0; i < reader.data.Count; i++)
			{
				if (currentGameKey.ToLower() == reader.data[i].eng_title.ToLower() || reader.data[i].is_released == "0")
					continue;
				if (CommingSoonLabel.active)
					CommingSoonLabel.SetActiveRecursively(false);
				// GetImage returns its texture by writing currentIcon, which is read on the next
				// line. Keep these two steps together, and start no other GetImage in between.
				yield return StartCoroutine(GetImage(reader.data[i].id.ToString()));
				Texture2D icon = currentIcon;
				reader.data[i].icon = icon;
				// IconPath gives null for a title that resolves outside the data folder. The icon
				// is still shown in that case but is not saved.
				string pathToImage = IconPath(reader.data[i].eng_title);
				if (icon != null && pathToImage != null)
				{
					byte[] byteArray = icon.EncodeToPNG();
					if (File.Exists(pathToImage))
						File.Delete(pathToImage);	
					File.WriteAllBytes(pathToImage, byteArray);
					// The size is stored under the title plus "_w" and "_h" so RetrieveTexture can
					// create the texture later.
					PlayerPrefs.SetInt(reader.data[i].eng_title + "_w" , icon.width);
					PlayerPrefs.SetInt(reader.data[i].eng_title + "_h" , icon.height);
				}
				
				// Create GUI And put the image in it.
				GameObject g = utiles.findChildByName(parentOffset, i.ToString());
				// A row that already has this index as its name is reused, so loading a second
				// time updates rows instead of adding duplicates.
				if(g == null)
				{
					g = Instantiate(gameGUIPrefab) as GameObject;
				}
				
				g.name = i.ToString();
				g.transform.parent = parentOffset.transform;
				g.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
				g.transform.localPosition = Vector3.zero;
				
				UIDragCamera dragCamera = g.GetComponent<UIDragCamera>();
				
				// Every row's UIDragCamera is pointed at the one shared view camera found under
				// the table's parent.
				GameObject vc = utiles.findChildByName(parentOffset.transform.parent.gameObject, "View Camera");
				UIDraggableCamera viewCamera = vc.GetComponent<UIDraggableCamera>();	
				dragCamera.draggableCamera = viewCamera;
				
				GameObject img = utiles.findChildByName(g, "image");
				// The material is copied first. Setting the texture on the prefab's shared
				// material would make every row show the last icon.
				img.GetComponent<UITexture>().material = new Material(img.GetComponent<UITexture>().material);
				
				img.GetComponent<UITexture>().material.mainTexture = icon;
				
				// Only English and Arabic are handled. Under any other language the row keeps the
				// prefab's fonts and label text.
				if(Language.CurrentLanguage() == LanguageCode.EN)
				{
					UIFont f = Resources.Load(theme + "/" + reselution + "/" + EngFont, typeof(UIFont)) as UIFont;
					// If the font fails to load, the labels keep the prefab's font but still get
					// the text below.
					if(f != null)
					{
						utiles.findChildByName(g, "Label - Title").GetComponent<UILabel>().font = f;
						utiles.findChildByName(g, "Label - Value").GetComponent<UILabel>().font = f;
					}
						
					utiles.findChildByName(g, "Label - Title").GetComponent<UILabel>().text = reader.data[i].eng_title;
					utiles.findChildByName(g, "Label - Value").GetComponent<UILabel>().text = reader.data[i].eng_description;
				}
				else if(Language.CurrentLanguage() == LanguageCode.AR)
				{
					UIFont f = Resources.Load(theme + "/" + reselution + "/" + ArFont, typeof(UIFont)) as UIFont;		
					if(f != null)
					{
						utiles.findChildByName(g, "Label - Title").GetComponent<UILabel>().font = f;
						utiles.findChildByName(g, "Label - Value").GetComponent<UILabel>().font = f;
					}
					
					
					string title = reader.data[i].ar_title;
					string description = reader.data[i].ar_description;
						
					// The converted text is written back into the same variable through the ref
					// parameter.
					CharSetControl.fixArabicSymbols(title, ref title);
					CharSetControl.fixArabicSymbols(description, ref description);
					
					utiles.findChildByName(g, "Label - Title").GetComponent<UILabel>().text = title;
					utiles.findChildByName(g, "Label - Value").GetComponent<UILabel>().text = description;
				}
				
				// The Install button sends its message to this object, with the row name as
				// parameter. OnGameClicked parses that name back into the catalogue index.
				utiles.findChildByName(g, "Install").GetComponent<UIButtonMessageParam>().target = gameObject;
				utiles.findChildByName(g, "Install").GetComponent<UIButtonMessageParam>().parameter = g.name;
				
				// Re-laid out after each row, so rows appear as their icons arrive rather than
				// only at the end.
				parentOffset.GetComponent<UITable>().Reposition();
			}	
			// Writes the cached catalogue and the stored icon sizes to disk.
			PlayerPrefs.Save();
			parentOffset.GetComponent<UITable>().Reposition();	
			if(m)
				m.HideLoading("Get Games");
		}
		else
		{
			if(Manager.Instance != null && !Manager.Instance.Release)	
				Debug.Log("Error: " + www.error);
			// Nothing is cached on failure, so the next LoadLocally with an empty cache tries the
			// server again.
			ErrorLabel.active = true;
		}
	}
	
	/// <summary>
	/// Returns null for an empty title, a path outside the data folder or a missing file. Otherwise
	/// it loads the saved PNG. Missing sizes default to 0, and LoadImage resizes the texture to the
	/// image's own dimensions.
	/// </summary>
	public Texture2D RetrieveTexture(string title)
	{
		if (!string.IsNullOrEmpty(title))
		{
			string path = IconPath(title);
			if (path == null || !File.Exists(path))
			{
				return null;
			}
	
			byte[] bytes = File.ReadAllBytes(path);	
			int width = PlayerPrefs.GetInt(title + "_w", 0);
			int height = PlayerPrefs.GetInt(title + "_h", 0);
			Texture2D result = new Texture2D(width,height, TextureFormat.RGBA32, false);
			result.LoadImage(bytes);
							
			return result;
		}

		return null;
	}
	
	
	/// <summary>
	/// Both paths are made absolute, and the prefix gets a trailing separator so a sibling folder
	/// whose name starts the same way does not match. A title of "../x" resolves above the data
	/// folder and gets null. The comparison is case-sensitive.
	/// </summary>
	private static string IconPath(string name)
	{
		string baseDir = Path.GetFullPath(Application.persistentDataPath);
		string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
		string path = Path.GetFullPath(Application.persistentDataPath + "/" + name + ".png");
		return path.StartsWith(prefix, StringComparison.Ordinal) ? path : null;
	}
	
	public void LoadLocally()
	{
		string strReaderData = PlayerPrefs.GetString("more_games_data", string.Empty);
		
		// Any cached text containing "error" in any letter case ends the load here. No rows are
		// built and no download is started, and this check runs before the empty check.
		if (strReaderData.ToLower().Contains("error")) {
			return;
		}
		
		if (!string.IsNullOrEmpty(strReaderData))
		{
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log("MoreGames : Load Locally");
			
			reader = JsonMapper.ToObject<MoreGames>(strReaderData);
			
			string currentGameKey = PlayerPrefsWrapper.GetString("ApplicationKey");
			for (int i = 0; i < reader.data.Count; i++)
			{
				if (currentGameKey.ToLower() == reader.data[i].eng_title.ToLower() || reader.data[i].is_released == "0")
					continue;
				if (CommingSoonLabel.active)
					CommingSoonLabel.SetActiveRecursively(false);
				
				// Icons come only from disk here, so a game whose file is missing gets a row with
				// a null texture.
				reader.data[i].icon = RetrieveTexture(reader.data[i].eng_title);
				
				// Create GUI And put the image in it.
				GameObject g = utiles.findChildByName(parentOffset, i.ToString());
				if(g == null)
				{
					g = Instantiate(gameGUIPrefab) as GameObject;
				}
				
				g.name = i.ToString();
				g.transform.parent = parentOffset.transform;
				g.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
				g.transform.localPosition = Vector3.zero;
				
				UIDragCamera dragCamera = g.GetComponent<UIDragCamera>();
				
				
				GameObject vc = utiles.findChildByName(parentOffset.transform.parent.gameObject, "View Camera");
				UIDraggableCamera viewCamera = vc.GetComponent<UIDraggableCamera>();	
				dragCamera.draggableCamera = viewCamera;
				
				GameObject img = utiles.findChildByName(g, "image");
				img.GetComponent<UITexture>().material = new Material(img.GetComponent<UITexture>().material);
				img.GetComponent<UITexture>().material.mainTexture = reader.data[i].icon;
				
				if(Language.CurrentLanguage() == LanguageCode.EN)
				{
					UIFont f = Resources.Load(theme + "/" + reselution + "/" + EngFont, typeof(UIFont)) as UIFont;
					if(f != null)
					{
						utiles.findChildByName(g, "Label - Title").GetComponent<UILabel>().font = f;
						utiles.findChildByName(g, "Label - Value").GetComponent<UILabel>().font = f;
					}
					utiles.findChildByName(g, "Label - Title").GetComponent<UILabel>().text = reader.data[i].eng_title;
					utiles.findChildByName(g, "Label - Value").GetComponent<UILabel>().text = reader.data[i].eng_description;
				}
				else if(Language.CurrentLanguage() == LanguageCode.AR)
				{
					UIFont f = Resources.Load(theme + "/" + reselution + "/" + ArFont, typeof(UIFont)) as UIFont;
					if(f != null)
					{
						utiles.findChildByName(g, "Label - Title").GetComponent<UILabel>().font = f;
						utiles.findChildByName(g, "Label - Value").GetComponent<UILabel>().font = f;
					}
					
					string title = reader.data[i].ar_title;
					string description = reader.data[i].ar_description;
						
					CharSetControl.fixArabicSymbols(title, ref title);
					CharSetControl.fixArabicSymbols(description, ref description);
					
					utiles.findChildByName(g, "Label - Title").GetComponent<UILabel>().text = title;
					utiles.findChildByName(g, "Label - Value").GetComponent<UILabel>().text = description;
				}
				
				utiles.findChildByName(g, "Install").GetComponent<UIButtonMessageParam>().target = gameObject;
				utiles.findChildByName(g, "Install").GetComponent<UIButtonMessageParam>().parameter = g.name;
			}	
			// Laid out once at the end, because this loop never waits.
			parentOffset.GetComponent<UITable>().Reposition();	
			
			Manager m = FindObjectOfType(typeof(Manager)) as Manager;
			if(m)
				m.HideLoading("Get Games");
		}
		else
			StartCoroutine(GetGames());
	}
	
	/// <summary>
	/// Shared with GetGames as GetImage's result. It is reset at the start of each call, so a
	/// failed download leaves null rather than the previous game's icon.
	/// </summary>
	Texture2D currentIcon = null;
	public IEnumerator GetImage(string game_id)
	{
		currentIcon = null;
	
		WWWForm form = new WWWForm();
		// Passing a form makes this a POST request, with the game id as a form field.
		form.AddField("game_id", game_id);
	
		string ServerUrl = PlayerPrefsWrapper.GetString("MoreGamesUrl");
		WWW www = new WWW(ServerUrl + "/more_games/getimage", form);
		if(Manager.Instance != null && !Manager.Instance.Release)	
			Debug.Log("URL : " + www.url);
		yield return www;
	
		// A failure while reading the texture is only logged, and only outside release builds,
		// which leaves currentIcon null.
		try
		{
			if (string.IsNullOrEmpty(www.error))
			{
				if(Manager.Instance != null && !Manager.Instance.Release)	
					Debug.Log(www.text);
	
				currentIcon = www.texture;			
			}
			else
			{
				if(Manager.Instance != null && !Manager.Instance.Release)	
					Debug.Log("Error: " + www.error);
			}
				
		}
		catch (Exception e)
		{
			if(Manager.Instance != null && !Manager.Instance.Release)	
				Debug.Log(e.Message);
			if(Manager.Instance != null && !Manager.Instance.Release)	
				Debug.Log(e.StackTrace);
		}
	}
	
	/// <summary>
	/// index is the row name set on the Install button. It is looked up in the catalogue from the
	/// most recent load, and that game's link is opened.
	/// </summary>
	public void OnGameClicked(string index)
	{
		int i = int.Parse(index);
		if(Manager.Instance != null && !Manager.Instance.Release)	
			Debug.Log(i);
		Application.OpenURL(reader.data[i].link);
	}
	
	/// <summary>
	/// SMS is hidden first and shown again only when the platform reports an SMS composer, so on
	/// any other platform it stays hidden.
	/// </summary>
	void EnableFeatures()
	{
		if(SMS != null)
			SMS.SetActiveRecursively(false);
		
		// mobile implementaion
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			EtceteraBinding.setPopoverPoint(500, 200);
			
			//if we support sms, turn it on
			if (EtceteraBinding.isSMSAvailable())
			{
				if(SMS != null)
					SMS.SetActiveRecursively(true);
			}
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			
			if (EtceteraAndroid.isSMSComposerAvailable())
			{
				if(SMS != null)
					SMS.SetActiveRecursively(true);
			}
			
			FlurryAndroid.logEvent("About-TellFriend");
		}
	}
	
	/// <summary>
	/// On iOS and Android the localized subject and body are used. Elsewhere a mailto link is built
	/// from default text, which stored settings can override, followed by four stored link lines.
	/// </summary>
	public static void ComposeEmail()
	{
		// fetch the localized text and subject
		string body = CharSetControl.getUnfixed(Language.Get("Fenlatra_Email_Text"));
		string noEmailsSetup = CharSetControl.getUnfixed(Language.Get("Fenlatra_Email_Setup"));
		string subject = CharSetControl.getUnfixed(Language.Get("Fenlatra_Email_Title"));
		
		// mobile implementation
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log("Compose Email");
			
			if (EtceteraBinding.isEmailAvailable())
			{			
				EtceteraBinding.showMailComposer( string.Empty, subject, body, false );
			}
			else
			{
				string[] buttons =  {"OK"};					
				EtceteraBinding.showAlertWithTitleMessageAndButtons( subject, noEmailsSetup, buttons );						
			}
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			FlurryAndroid.logEvent("About-TellFriendEmail");
			EtceteraAndroid.showEmailComposer ( string.Empty, subject, body, false );
		}
		// web implementation
		else {
			subject = "Your friend invited you to try Fenlatra Racing Game (iPhone/iPad and Android)";
			
		    subject = PlayerPrefsWrapper.GetString("emailTitle", subject);
			
			body = "Race your dream car in exceptionally realistic 3D desert track race against your friends over the " +
	                "Internet or against some of the toughest opponents. Car race combines great 3D graphics with " +
	                "tough opponents. There are many other tracks to choose from and different cars to ride. Start your " +
	                "cars and win races!\nTry it now!"; 
			
			
			body = PlayerPrefsWrapper.GetString("emailText", body);
			body = body + "\n" + PlayerPrefsWrapper.GetString("FaceboolUrl");
			body = body + "\n" + PlayerPrefsWrapper.GetString("TwitterUrl");
			body = body + "\n" + PlayerPrefsWrapper.GetString("Youtube");
			body = body + "\n" + PlayerPrefsWrapper.GetString("Website");
			
			// %0A is a percent-encoded line feed, which keeps the line breaks inside the mailto
			// body.
			body = body.Replace("\n", "%0A"); //replace en character with weird characters for url
			
			// With no address before the question mark, the recipient is left for the user to fill
			// in.
			string url = @"mailto:?subject=" + subject + "&body=" + body;
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log(url);
			Application.OpenURL(url);
		}
	}
		
	/// <summary>
	/// The recipient comes from stored settings. On iOS it shows an alert and stops when no mail
	/// account is set up. The web link adds a cc only when a second address is stored.
	/// </summary>
	public static void ComposeSupportEmail()
	{
		// fetch the localized text and subject
		string emailToSend = PlayerPrefsWrapper.GetString("SupportEmail");
		string emailToSend2 = PlayerPrefsWrapper.GetString("SupportEmail2");
		string body =  string.Empty;
		string noEmailsSetup = CharSetControl.getUnfixed(Language.Get("Support_Email_Setup"));
		string subject = CharSetControl.getUnfixed(Language.Get("Support_Email_Title"));
		
		// mobile implementation
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{			
			if (!EtceteraBinding.isEmailAvailable())
			{
				string[] buttons =  {"OK"};					
				EtceteraBinding.showAlertWithTitleMessageAndButtons( subject, noEmailsSetup, buttons );						
				return;
			}			
			EtceteraBinding.showMailComposer ( emailToSend, subject , body, false );
		}
		// mobile implementation
		else if ( Application.platform == RuntimePlatform.Android ) {
			FlurryAndroid.logEvent("About-TellFriendEmail");
			EtceteraAndroid.showEmailComposer ( emailToSend, subject, body, false );			
		}
		// web implementation
		else {
			subject = "I have a problem";
			body = string.Empty;
			body = body.Replace("\n", "%0A"); //replace en character with weird characters for url
			
			// With SupportEmail2 empty, no cc part is added. With an address set, "&cc=" plus that
			// address goes on the end of the link.
			string cc = string.IsNullOrEmpty(emailToSend2) ? string.Empty : "&cc=" + emailToSend2;
			
			string url = "mailto: " + emailToSend + "?subject=" + subject + "&body=" + body + cc;
			Application.OpenURL(url);
		}
	}
	
	/// <summary>
	/// Works only on iOS and Android. On other platforms this does nothing.
	/// </summary>
	public static void ComposeSMS()
	{
		// fetch the localized text 
		string body = CharSetControl.getUnfixed(Language.Get("Fenlatra_SMS_Text"));
		
		// mobile implementation
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log("Compose SMS");
			
			if (EtceteraBinding.isSMSAvailable())
			{				
				EtceteraBinding.showSMSComposer (body);
				return;		
			}
			else
			{
				// no sms available
				string[] buttons =  {"OK"};					
				EtceteraBinding.showAlertWithTitleMessageAndButtons ( "SMS not supported!", 
																"This device doesn't support SMS. Please use Email instead", 
																buttons );					
			}			
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			FlurryAndroid.logEvent("About-TellFriendSMS");
			EtceteraAndroid.showSMSComposer (body);
		}
	}
	
	/// <summary>
	/// The event is logged before the platform check, so it is logged on every platform. Android
	/// and desktop open the same stored review link.
	/// </summary>
	public static void AskForReview()
	{
		FlurryAndroid.logEvent("About-WriteReview");
		
		// mobile implementation
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			EtceteraBinding.askForReview("Review Fenlatra Racing", "Please rate our application", PlayerPrefsWrapper.GetString("AppStoreUrl"));
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			Application.OpenURL(PlayerPrefsWrapper.GetString("ReviewLinkDesktop"));
		}
		// desktop implementation
		else
		{
			Application.OpenURL(PlayerPrefsWrapper.GetString("ReviewLinkDesktop"));
		}
	}
	
	public void Credits()
	{
		FlurryAndroid.logEvent("About-Credits");
	}
	
	/// <summary>
	/// Destroying the object stops its coroutines, so the loading indicator is hidden here in case
	/// a download was still running.
	/// </summary>
	void OnDestroy()
	{
		if(Manager.Instance)
			Manager.Instance.HideLoading("Get Games");
	}
	
	/// <summary>
	/// JsonMapper fills these by field name, so the names must match the reply's keys. icon is not
	/// read from the JSON and is set after parsing.
	/// </summary>
	public class MoreGames
	{
		public List<Game> data = new List<Game>();
		
		public class Game
		{
			public int id;
			public string eng_title;
			public string eng_description;	
			public string ar_title;
			public string ar_description;
			public string link;
			public string is_released;
			public Texture2D icon;
					
		}
	}
	
	/// <summary>
	/// Stays null until a load has parsed the catalogue, and OnGameClicked reads it.
	/// </summary>
	MoreGames reader;
}
