/*
 * Builds a small language screen, with a grid of language entries, dynamic and localized labels, a
 * localized flag and sign texture, and a next button, then switches from English to Arabic and
 * checks every element follows. It then loads a main menu scene to check that the stored choice is
 * applied again and that first-run defaults are written. A second test covers the other ways in:
 * the start-up detector, the PlayMaker actions, NGUI's own Localization, GUIAU's Arabic drawing
 * and the more-games list. Language is shared by the whole process, so each test sets it
 * explicitly before asserting.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using static MenuScenes;

// Language: choosing one in the language grid switches Language, stores "CurrentLanguage" in the profile and
// re-localizes labels and pictures; the main menu applies the stored language; the GUI helpers that shape Arabic.
public class LanguageTests : HostTest
{
	/// <summary>
	/// The Arabic text expected for the key "Options". It is compared with UILabel.text before
	/// shaping, because labels keep the logical text.
	/// </summary>
	const string OptionsAr = "الخيارات";

	// The language is process-wide: later tests start in English, as a fresh game does.

	static GameObject Item(GameObject items, string name, LanguageCode code, float x)
	{
		// Builds one grid entry. LanguageInformation tells the grid which language the entry
		// selects, and UIGridChangeAlphaOnSelect sets its label to alpha 1 when selected and 0.5
		// otherwise. The test reads those alphas back. x places the entries 100 apart, so the next
		// button can move from one to the other.
		GameObject item = Child(items, name);
		item.transform.localPosition = new Vector3(x, 0, 0);
		item.AddComponent<LanguageInformation>().language = code;
		UIGridChangeAlphaOnSelect alpha = item.AddComponent<UIGridChangeAlphaOnSelect>();
		alpha.selectedAlpha = 1f; alpha.unselectedAlpha = 0.5f;
		Child(item, "label", typeof(UILabel));
		return item;
	}

	[Fact]
	public void ChoosingArabicRelocalizesTheScreenAndTheMainMenuKeepsIt()
	{
		// Starts from English whatever an earlier test left behind, so the profile value read
		// after the first frames is "English".
		Language.SwitchLanguage(LanguageCode.EN);
		UILabelDynamic title = null;
		UITextureDynamic flag = null;
		Material sign = null;
		GameObject english = null, arabic = null;
		Player.Build(() =>
		{
			var panel = new GameObject("Panel");
			GameObject grid = Child(panel, "Camera", typeof(Camera));
			GameObject items = Child(panel, "items");
			english = Item(items, "English", LanguageCode.EN, 0);
			arabic = Item(items, "Arabic", LanguageCode.AR, 100);
			UIGridSelected selector = grid.AddComponent<UIGridSelected>();
			// The selector looks for entries under items. The next button set to Right moves the
			// selection from English at x 0 to Arabic at x 100.
			selector.nodesParent = items; selector.selectedScale = 0; selector.scrollStrength = 10;
			scrollerNextButton next = Child(panel, "next").AddComponent<scrollerNextButton>();
			next.grid = selector; next.type = scrollerNextButton.NextType.Right;

			title = Label(Child(panel, "title").AddComponent<UILabelDynamic>());
			// The flag field is private, so reflection sets it. With it on, the label passes the
			// flag to its UILabel once Arabic text arrives, which the test asserts after the
			// switch.
			typeof(UILabelDynamic).GetField("fixArabic", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(title, true);
			title.TextKey = "Options";
			// A second localization path on a plain UILabel. It must give the same text as the
			// dynamic title.
			Child(panel, "hint", typeof(UILabel)).AddComponent<UILocalize2>().key = "Options";
			flag = Child(panel, "flag").AddComponent<UITextureDynamic>();
			flag.localize = true;
			flag.File = "flag";
			// The texture name ends in the EN suffix. LocalizeTexture is expected to swap in the
			// texture named with the current language's suffix, so sign_AR is read back after the
			// switch.
			sign = new Material(Shader.Find("Diffuse")) { mainTexture = new Texture2D(1, 1) { name = "sign_EN" } };
			Child(panel, "sign").AddComponent<MeshRenderer>().sharedMaterials = new[] { sign };
			GameObject.Find("Panel/sign").AddComponent<LocalizeTexture>();
		});
		// Two frames let every component start, so the English texts and the profile value are in
		// place before they are read.
		Player.RunFrames(2);
		Assert.Equal("Options", title.GetComponent<UILabel>().text);
		Assert.Equal("English", PlayerPrefsWrapper.GetString("CurrentLanguage"));

		// Pressing next selects Arabic, which switches Language and stores the choice. The raw
		// PlayerPrefs key shows that the wrapper prefixes its keys with the profile name.
		Press("Panel/next");
		Assert.Equal(LanguageCode.AR, Language.CurrentLanguage());
		Assert.Equal("Arabic", PlayerPrefs.GetString("Profile1CurrentLanguage"));
		// Labels hold the logical text and their mFixArabic flag: shaping is the renderer's part.
		Assert.Equal(OptionsAr, title.GetComponent<UILabel>().text);
		Assert.True(title.GetComponent<UILabel>().mFixArabic);
		Assert.Equal(OptionsAr, GameObject.Find("Panel/hint").GetComponent<UILabel>().text);
		Assert.Equal("sign_AR", GameObject.Find("Panel/sign").renderer.sharedMaterials[0].mainTexture.name);
		Assert.Equal(1f, arabic.GetComponentInChildren<UILabel>().color.a);
		Assert.Equal(0.5f, english.GetComponentInChildren<UILabel>().color.a);
		// Turning the flag off and on again makes UITextureDynamic load its file again, this time
		// with the AR suffix.
		flag.gameObject.SetActive(false);
		flag.gameObject.SetActive(true);
		Assert.Equal("flag_AR", flag.GetComponent<UITexture>().material.mainTexture.name);

		// Next session: the main menu applies the stored language and writes its first-run defaults, keeping the money.
		Language.SwitchLanguage(LanguageCode.EN);
		// The main menu scene. Its init component applies the stored language and writes first-run
		// defaults, and the radio button and the localized caption show that both reached the UI.
		Player.RegisterScene(Main, () =>
		{
			new GameObject("init").AddComponent<telvabex_mainMenu_init>();
			new GameObject("Button(single)").AddComponent<UIRadioButton>();
			Child(new GameObject("menu"), "caption", typeof(UILabel)).AddComponent<UILocalize2>().key = "Yes";
		});
		PlayerPrefsWrapper.SetInt("Money", 250);                                  // earned in the last session
		Load(Main);
		// Money written before the load survives the defaults the menu writes.
		Assert.Equal(250, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Equal(LanguageCode.AR, Language.CurrentLanguage());
		Assert.Equal("نعم", GameObject.Find("menu/caption").GetComponent<UILabel>().text);
		Assert.True(Find<UIRadioButton>().isActive);
		Assert.Equal("LandCruiser", PlayerPrefsWrapper.GetString("car_body_model"));
		Assert.Equal("false", PlayerPrefsWrapper.GetString("LandCruiser_locked_status"));
		Assert.Equal("Joystick", PlayerPrefsWrapper.GetString("ControlType"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void LanguageActionsLookupsAndArabicShaping()
	{
		// The profile says Arabic while Language may still be English. DetectLanguageOnStart must
		// bring the two in line within its first frame.
		PlayerPrefsWrapper.SetString("CurrentLanguage", "Arabic");
		Player.Build(() => new GameObject("detect").AddComponent<DetectLanguageOnStart>());
		Player.RunFrames(1);
		Assert.Equal(LanguageCode.AR, Language.CurrentLanguage());

		// GetTranslate writes the translation of key into value on each OnEnter. It is entered
		// again after the switch to show that it reads the current language every time.
		var translate = new HutongGames.PlayMaker.Actions.GetTranslate { key = new HutongGames.PlayMaker.FsmString { Value = "Yes" }, value = new HutongGames.PlayMaker.FsmString() };
		translate.OnEnter();
		Assert.Equal("نعم", translate.value.Value);
		new HutongGames.PlayMaker.Actions.SetLanguage { language = LanguageCode.EN }.OnEnter();
		Assert.Equal(LanguageCode.EN, Language.CurrentLanguage());
		translate.OnEnter();
		Assert.Equal("Yes", translate.value.Value);
		// Harmless mistake: a key missing from the language file shows the key itself.
		Assert.Equal("No Such Key", Language.Get("No Such Key"));

		// NGUI's own Localization and UILocalize read the same files.
		UILabel ngui = null;
		Player.Build(() =>
		{
			Localization loc = new GameObject("loc").AddComponent<Localization>();
			loc.languages = new[] { (TextAsset)Resources.Load("Languages/EN", typeof(TextAsset)), (TextAsset)Resources.Load("Languages/AR", typeof(TextAsset)) };
			loc.startingLanguage = "EN";
			ngui = new GameObject("quit").AddComponent<UILabel>();
			ngui.gameObject.AddComponent<UILocalize>().key = "No";
		});
		Player.RunFrames(1);
		Assert.Equal("No", ngui.text);
		// Changing currentLanguage relabels an existing UILocalize label at once, with no frame
		// step.
		Localization.instance.currentLanguage = "AR";
		Assert.Equal("لا", ngui.text);

		// GUIAU's wrappers draw Arabic in its joined forms, in display order.
		Player.Build(() => new GameObject("gui").AddComponent<ArabicGui>());
		// One OnGUI pass records each string drawn in GUI.Texts.
		Player.Step();
		Assert.Contains("\uFEE2\uFECC\uFEE7", GUI.Texts);
		Assert.Contains("ﻕﺎﺒﺴﻟﺎﺑ Omar Ali ﺯﺎﻓ", GUI.Texts);      // a two-word Latin name keeps its order inside Arabic

		// The more-games list titles from the cached list, in Arabic.
		Language.SwitchLanguage(LanguageCode.AR);
		// The cached list holds one released game. Because Arabic is current, its Arabic title is
		// used.
		PlayerPrefs.SetString("more_games_data", "{\"data\":[{\"id\":1,\"eng_title\":\"Chess\",\"eng_description\":\"Play\",\"ar_title\":\"نعم\",\"ar_description\":\"لا\",\"link\":\"http://127.0.0.1/chess\",\"is_released\":\"1\"}]}");
		UtilityManager more = null;
		Player.Build(() =>
		{
			GameObject row = Player.Prefab(() =>
			{
				var r = new GameObject("row", typeof(UIDragCamera));
				Child(r, "image", typeof(UITexture)).GetComponent<UITexture>().material = new Material(Shader.Find("Unlit/Transparent Colored"));
				Child(r, "Label - Title", typeof(UILabel));
				Child(r, "Label - Value", typeof(UILabel));
				Child(r, "Install", typeof(UIButtonMessageParam));
				return r;
			});
			var about = new GameObject("about");
			more = about.AddComponent<UtilityManager>();
			more.gameGUIPrefab = row;
			// Rows are created under parentOffset and named by their index, which is why the title
			// is found under the path ending in Table/0.
			more.parentOffset = Child(about, "Panel/Table", typeof(UITable));
			Child(about, "Panel/View Camera", typeof(Camera), typeof(UIDraggableCamera));
			more.ErrorLabel = Child(about, "error");
			more.CommingSoonLabel = Child(about, "soon");
		});
		Player.RunFrames(1);
		// Unlike UILabelDynamic text, this title is stored already shaped: the same joined form
		// GUIAU drew above.
		Assert.Equal("\uFEE2\uFECC\uFEE7", GameObject.Find("about/Panel/Table/0/Label - Title").GetComponent<UILabel>().text);
		// A list with an entry keeps the coming-soon label hidden.
		Assert.False(more.CommingSoonLabel.activeSelf);
		Assert.Empty(Player.Exceptions);
	}

	/// <summary>
	/// Draws through GUIAU on every OnGUI pass: a plain Arabic word, and a sentence with two Latin
	/// words inside it.
	/// </summary>
	class ArabicGui : MonoBehaviour
	{
		void OnGUI() { GUIAU.Label("نعم"); GUIAU.Label("فاز Omar Ali بالسباق"); }
	}
}
