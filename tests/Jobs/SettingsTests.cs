/*
 * Drives the settings screens through the test host. On the controls screen, radio buttons,
 * checkboxes and sliders write PlayerPrefs keys and reach the HUD and the sound sources.
 * QualityManager rates the device for each platform and may store a GUI theme, and ConfigManager
 * writes default config values into the prefs. Widgets are wired as in a scene, each sending a
 * named function to telvabex_controllerDetector or ActivateControl, so a Press or a slider change
 * runs the same path as a tap. The quality test changes Application.platform and the config test
 * changes the current culture; each puts it back in a finally block.
 */
using System.Globalization;
using UnityEngine;
using Xunit;
using static MenuScenes;

// Settings: the controls and sound screen (telvabex_controllerDetector), the volumes applied to sound sources, the
// device rating and the config data's defaults.
public class SettingsTests : HostTest
{
	// The loaded config is process-wide: later tests start without it, as a fresh game does before ConfigManager wakes.

	static UIRadioButton Scheme(GameObject screen, string name, ActivateControl hud, string activate)
	{
		// One control-scheme button: a press stores its name under ControlType and sends the
		// activate function to the HUD. As a radio button in group 2, it clears the other scheme
		// buttons.
		GameObject button = Child(screen, name);
		UIButtonSetPlayerPref pref = button.AddComponent<UIButtonSetPlayerPref>();
		pref.key = "ControlType"; pref.val = name;
		UIButtonMessageObject message = button.AddComponent<UIButtonMessageObject>();
		message.target = hud.gameObject; message.functionName = activate;
		UIRadioButton radio = button.AddComponent<UIRadioButton>();
		radio.myGroup = 2;
		return radio;
	}

	/// <summary>
	/// Only sliders and checkboxes get a receiver and function. Checkboxes start unchecked, so the
	/// later single Press stores "true".
	/// </summary>
	static T Widget<T>(GameObject screen, string name, telvabex_controllerDetector receiver, string function) where T : Component
	{
		T w = Child(screen, name).AddComponent<T>();
		if (w is UISlider s) { s.eventReceiver = receiver.gameObject; s.functionName = function; }
		if (w is UICheckbox c) { c.eventReceiver = receiver.gameObject; c.functionName = function; c.startsChecked = false; }
		return w;
	}

	/// <summary>
	/// The source's base volume is later scaled by the stored volume for its type: 0.8 x 0.25 = 0.2
	/// for the music source below.
	/// </summary>
	static AudioSource Source(string name, float volume, ControlAudioVolume.AudioType type)
	{
		var go = new GameObject(name);
		AudioSource source = go.AddComponent<AudioSource>();
		source.volume = volume;
		go.AddComponent<ControlAudioVolume>().audioType = type;
		return source;
	}

	[Fact]
	public void ControlsScreenStoresTheChoicesAndVolumesReachTheSources()
	{
		telvabex_controllerDetector screen = null;
		ActivateControl hud = null;
		AudioSource music = null, sfx = null;
		Player.Build(() =>
		{
			hud = new GameObject("hud").AddComponent<ActivateControl>();
			// Reflection fills the HUD's public scheme fields with child objects, so the activate
			// calls have something to show and hide.
			foreach (string c in new[] { "keyboard", "joypad", "joystick", "accelerometer" }) hud.GetType().GetField(c).SetValue(hud, Child(hud.gameObject, c));
			var go = new GameObject("controls");
			screen = go.AddComponent<telvabex_controllerDetector>();
			screen.keyboardButton = Scheme(go, "Keyboard", hud, "activateKeyboard");
			screen.joystickButton = Scheme(go, "Joystick", hud, "activateJoystick");
			screen.steeringButton = Scheme(go, "Steering", hud, "activateJoypad");
			screen.acceleratingButton = Scheme(go, "Accelerometer", hud, "activateAccelerometer");
			screen.autoAccelerate = Widget<UICheckboxDynamic>(go, "auto", screen, "OnAutoAccelerate");
			screen.flipControl = Widget<UICheckboxDynamic>(go, "flip", screen, "OnFlipControl");
			screen.steeringSensitivity = Widget<UISlider>(go, "steer", screen, "OnSteeringSensitivityChange");
			screen.tiltSensitivity = Widget<UISlider>(go, "tilt", screen, "OnTiltSensitivityChange");
			screen.musicVolume = Widget<UISlider>(go, "music", screen, "OnMusicVolumeChange");
			screen.sfxVolume = Widget<UISlider>(go, "sfx", screen, "OnSFXVolumeChange");
			// The screen's status icons are set the same way, by field name.
			foreach (string t in new[] { "accelerate", "brake", "steering", "joystick", "keyboard" })
				screen.GetType().GetField(t).SetValue(screen, Child(go, "icon_" + t).AddComponent<UITextureDynamic>());
			music = Source("music", 0.8f, ControlAudioVolume.AudioType.Music);
			sfx = Source("engine", 1f, ControlAudioVolume.AudioType.SFX);
		});
		// A few frames let the components start and read the stored prefs.
		Player.RunFrames(3);
		// Nothing stored yet: the desktop default scheme is shown.
		Assert.True(screen.keyboardButton.isActive && !screen.joystickButton.isActive);

		// Press runs the button's components: the pref is written, the HUD switches to the
		// joystick and the radio group clears Keyboard.
		Press("controls/Joystick");
		Assert.Equal("Joystick", PlayerPrefsWrapper.GetString("ControlType"));
		Assert.Equal("Joystick", RelayGUIInput.GetControllerType());
		Assert.True(screen.joystickButton.isActive && !screen.keyboardButton.isActive);
		Assert.True(hud.joystick.activeSelf && !hud.keyboard.activeSelf);

		Press("controls/auto");
		Press("controls/flip");
		Assert.Equal("true", PlayerPrefsWrapper.GetString("AutoAccelerate"));
		Assert.Equal("true", PlayerPrefsWrapper.GetString("ControlFlip"));
		// With auto-accelerate on, the accelerate icon is turned off.
		Assert.False(screen.accelerate.enabled);

		// Sensitivities are stored with a floor of 0.1.
		screen.steeringSensitivity.sliderValue = 0.05f;
		screen.tiltSensitivity.sliderValue = 0.75f;
		// 0.05 is raised to 0.1; the tilt slider writes under the AccelerometerSensitivity key.
		Assert.Equal(0.1f, PlayerPrefsWrapper.GetFloat("SteeringSensitivity"));
		Assert.Equal(0.75f, PlayerPrefsWrapper.GetFloat("AccelerometerSensitivity"));

		screen.musicVolume.sliderValue = 0.25f;
		screen.sfxVolume.sliderValue = 1f;
		Assert.Equal(0.25f, PlayerPrefsWrapper.GetFloat("MusicVolume"));
		// Existing sources follow at once: music 0.8 x 0.25 = 0.2, the engine 1 x 1 = 1.
		Assert.Equal(0.2f, music.volume, 3);
		Assert.Equal(1f, sfx.volume, 3);

		// A new scene: AdjustAudioOnStart applies the stored volumes to its sources.
		AudioSource later = null;
		Player.Build(() =>
		{
			later = Source("menuMusic", 1f, ControlAudioVolume.AudioType.Music);
			new GameObject("adjust").AddComponent<AdjustAudioOnStart>();
		});
		// Reset to 1 after Build, so the 0.25 seen next comes from AdjustAudioOnStart's start.
		later.volume = 1f;
		Player.RunFrames(2);
		Assert.Equal(0.25f, later.volume, 3);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void QualityRatingPicksTheSDThemeOnWeakDevices()
	{
		RuntimePlatform platform = Application.platform;
		try
		{
			// On an iPhone the rating is 50 and the SD theme is stored.
			Application.platform = RuntimePlatform.IPhonePlayer;
			Player.Build(() => new GameObject("quality").AddComponent<QualityManager>());
			Assert.Equal(50, PlayerPrefs.GetInt("DeviceCPUQuality"));
			Assert.Equal("SD", PlayerPrefs.GetString("gui_theme_reselution"));
			UILabelDynamic label = null;                       // a label then takes its font from the SD theme
			Player.Build(() => label = MenuScenes.Label(new GameObject("title", typeof(UILabel)).AddComponent<UILabelDynamic>()));
			label.TextKey = "Garage";
			Assert.Equal("Garage", label.GetComponent<UILabel>().text);
			// The SD theme's level command: no "DesertSD" in the build, so the plain scene loads.
			Register();
			Load(Career);
			Press("career/race");
			Assert.Equal(Race, Application.loadedLevelName);

			// The prefs are cleared between platforms so each rating starts from nothing; this
			// Android model rates 60 and gets no theme key.
			PlayerPrefs.DeleteAll();
			Application.platform = RuntimePlatform.Android;
			SystemInfo.deviceModel = "samsung GT-N8013";
			Player.Build(() => new GameObject("quality").AddComponent<QualityManager>());
			Assert.Equal(60, PlayerPrefs.GetInt("DeviceCPUQuality"));
			Assert.False(PlayerPrefs.HasKey("gui_theme_reselution"));

			PlayerPrefs.DeleteAll();
			// A desktop player rates 100 and stores no theme either.
			Application.platform = RuntimePlatform.WindowsPlayer;
			Player.Build(() => new GameObject("quality").AddComponent<QualityManager>());
			Assert.Equal(100, PlayerPrefs.GetInt("DeviceCPUQuality"));
			Assert.False(PlayerPrefs.HasKey("gui_theme_reselution"));
		}
		finally { Application.platform = platform; }
	}

	[Fact]
	public void ConfigWritesItsDefaultsAndKeepsStoredOnes()
	{
		// Harmless mistake to keep: a server address already stored stays (IfNotFound); raw keys are overridden.
		PlayerPrefsWrapper.SetString("Website", "http://127.0.0.1:1/site");
		// The raw version key holds an old value, which the config replaces with 1.0.
		PlayerPrefs.SetString("version", "0.9");
		CultureInfo was = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		// The float defaults, such as 0.5, must still read back as 0.5 under this culture. The
		// culture is restored in finally so other tests do not inherit it.
		comma.NumberFormat.NumberDecimalSeparator = ","; comma.NumberFormat.NumberGroupSeparator = ".";   // a device whose decimal mark is a comma
		CultureInfo.CurrentCulture = comma;
		try { Player.Build(() => new GameObject("config").AddComponent<ConfigManager>()); }
		finally { CultureInfo.CurrentCulture = was; }

		// Only the start of the default server address is checked.
		Assert.StartsWith("http://127.0.0.1:", PlayerPrefsWrapper.GetString("ServerUrl"));
		Assert.Equal("Racing", PlayerPrefsWrapper.GetString("ApplicationKey"));
		Assert.Equal(0.5f, PlayerPrefsWrapper.GetFloat("MusicVolume"));
		Assert.Equal("http://127.0.0.1:1/site", PlayerPrefsWrapper.GetString("Website"));
		Assert.Equal("1.0", PlayerPrefs.GetString("version"));
		Assert.Equal("Racing", PlayerPrefs.GetString("application"));

		// A profile made later gets the same defaults.
		ConfigManager.DoConfig("Profile2");
		// DoConfig writes the same defaults into a named profile, which GetStringFromProfile reads
		// back.
		Assert.Equal(PlayerPrefsWrapper.GetString("ServerUrl"), PlayerPrefsWrapper.GetStringFromProfile("Profile2", "ServerUrl"));
		Assert.Empty(Player.Exceptions);
	}
}
