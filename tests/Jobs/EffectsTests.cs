/*
 * Each test builds its objects inside Player.Build, with any saved prefs or render settings set
 * first. It then advances frames with Step, RunFrames or RunSeconds, or fires script messages
 * directly with SendMessage. Last it reads back what the scripts wrote: texture offsets and
 * scales, material slots, layers, active flags and RenderSettings. Every test ends by checking
 * that Player.Exceptions is empty, so an exception thrown in any script's frame fails the test
 * even when the values are right.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static MediaScenes;

// Visual effects as the values the scripts set over frames: sprite sheet and scrolling offsets (AnimTextureUV,
// SpriteSheet, AnimatedUVs), brake lights (BrakeLight, BrakeLight2), render layers in a zone (ChangeLayer), parts shown
// from the saved tuning (SetVisualFromPlayerPrefs), the day and night cycle (DayNightController) and a level's fog (localFog).
public class EffectsTests : HostTest
{
	/// <summary>
	/// Reads the _MainTex offset of the renderer's shared material, which is where the sheet and
	/// brake light scripts are expected to write.
	/// </summary>
	static Vector2 Offset(GameObject go) { return go.renderer.sharedMaterial.GetTextureOffset("_MainTex"); }

	[Fact]
	public void SheetAnimationsStepThroughEveryCellAndScrollsKeepTheirRate()
	{
		GameObject sheet = null, sprite = null, water = null;
		Player.Build(() =>
		{
			var uv = (sheet = Drawn("explosion")).AddComponent<AnimTextureUV>();
			uv.uvAnimationTileX = 4; uv.uvAnimationTileY = 2;
			var ss = (sprite = Drawn("flag")).AddComponent<SpriteSheet>();
			ss._uvTieX = 4; ss._uvTieY = 2;
			(water = Drawn("water", null, "foam", "waves")).AddComponent<AnimatedUVs>().materialIndex = 1;
			water.GetComponent<AnimatedUVs>().uvAnimationRate = new Vector2(0.5f, 0.25f);
		});
		// A cell is recorded only when the offset changes, so a cell held over several frames
		// counts once. The loop stops after nine changes or sixty frames, whichever comes first.
		var cells = new List<Vector2>();
		for (int i = 0; i < 60 && cells.Count < 9; i++)
		{
			Vector2 before = Offset(sheet);
			Player.Step();
			if (Offset(sheet) != before) cells.Add(Offset(sheet));
		}
		// Eight cells left to right from the top row, then the first again.
		Assert.Equal(new[] { new Vector2(0, .5f), new Vector2(.25f, .5f), new Vector2(.5f, .5f), new Vector2(.75f, .5f),
			new Vector2(0, 0), new Vector2(.25f, 0), new Vector2(.5f, 0), new Vector2(.75f, 0), new Vector2(0, .5f) }, cells);
		// The scale is one over the tile counts: 4 across gives 0.25, 2 down gives 0.5.
		Assert.Equal(new Vector2(.25f, .5f), sheet.renderer.sharedMaterial.GetTextureScale("_MainTex"));
		sheet.SendMessage("OnBecameInvisible");
		Assert.False(sheet.GetComponent<AnimTextureUV>().enabled);

		// Subtracting Time.time makes 1.55 s an absolute target, whatever time the loop above used
		// up.
		Player.RunSeconds(1.55f - Time.time);            // 15 cells at 10 a second: cell 7 of the second round
		Assert.Equal(new Vector2(.75f, 0), Offset(sprite));

		// Only material slot 1 is animated: its offset is the rate times elapsed time, checked to
		// two decimals, while slot 0 stays at zero.
		Material waves = water.renderer.sharedMaterials[1];
		Assert.Equal(0.5f * Time.time, waves.GetTextureOffset("_MainTex").x, 2);
		Assert.Equal(0.25f * Time.time, waves.GetTextureOffset("_MainTex").y, 2);
		Assert.Equal(Vector2.zero, water.renderer.sharedMaterials[0].GetTextureOffset("_MainTex"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void BrakeLightsTunnelLayersAndSavedPartsFollowTheCar()
	{
		// The part flag is saved before Build, so SetVisualFromPlayerPrefs reads 1 on its first
		// run and the spoiler starts shown.
		PlayerPrefsWrapper.SetInt("car1_spoiler", 1);
		GameObject car = null, body = null, backlight = null, flare = null, wheel = null, spoiler = null, tunnel = null, other = null;
		Material off = new Material(Shader.Find("Diffuse")) { name = "lightsOff" }, on = new Material(Shader.Find("Diffuse")) { name = "lightsOn" };
		Player.Build(() =>
		{
			car = Car("car1", typeof(BrakeLight), typeof(BrakeLight2));
			body = Drawn("body", car.transform, "paint", "lightsOff");
			wheel = Drawn("wheel", car.transform);
			wheel.layer = LayerMask.NameToLayer("Wheels");
			Make("collider", car.transform, typeof(BoxCollider));
			backlight = Drawn("Backlight", body.transform);
			flare = Drawn("Lightflare", body.transform);
			var brake = car.GetComponent<BrakeLight>();
			// Slot 1 of the body ("lightsOff") is swapped between brakeMaterials[0] when not
			// braking and brakeMaterials[1] when braking.
			brake.carBody = body; brake.brakeMaterials = new[] { off, on }; brake.brakeMaterialIndex = 1;
			spoiler = Make("spoiler", car.transform);
			var visual = car.AddComponent<SetVisualFromPlayerPrefs>();
			visual.obj = spoiler; visual.car = "car1";

			var zone = (tunnel = Make("tunnel", null, typeof(BoxCollider))).AddComponent<ChangeLayer>();
			zone.layers = new[] { "Default", "Wheels" }; zone.replace = new[] { "Tunnel", "TunnelWheels" };
			other = Make("cone", null, typeof(BoxCollider));
			Drawn("coneBody", other.transform);
		});
		var control = car.GetComponent<CarControl>();
		Player.Step();
		Assert.Equal("lightsOff", body.renderer.sharedMaterials[1].name);
		Assert.Equal(0f, flare.renderer.sharedMaterial.color.a);
		control.brakeInput = 1;
		Player.Step();
		Assert.Equal("lightsOn", body.renderer.sharedMaterials[1].name);
		// The backlight's sheet moves to the lit cell (0, 0.5) when braking, and stays there in
		// reverse while the body material returns to off.
		Assert.Equal(new Vector2(0, .5f), Offset(backlight));
		Assert.Equal(0.4f, flare.renderer.sharedMaterial.color.a);
		control.brakeInput = 0; control.gearInput = -1;     // reversing: only the lamp
		Player.Step();
		Assert.Equal("lightsOff", body.renderer.sharedMaterials[1].name);
		Assert.Equal(new Vector2(0, .5f), Offset(backlight));

		// Trigger messages are sent directly rather than waiting for a physics contact, so enter
		// and exit happen at a known moment.
		tunnel.SendMessage("OnTriggerEnter", car.transform.Find("collider").collider);
		Assert.Equal(LayerMask.NameToLayer("Tunnel"), body.layer);
		Assert.Equal(LayerMask.NameToLayer("TunnelWheels"), wheel.layer);
		// Harmless mistake: a body without a rigidbody (a cone) passing through keeps its layers.
		tunnel.SendMessage("OnTriggerEnter", other.collider);
		Assert.Equal(0, other.transform.GetChild(0).gameObject.layer);
		tunnel.SendMessage("OnTriggerExit", car.transform.Find("collider").collider);
		// On exit each renamed layer goes back: Tunnel to Default (0), TunnelWheels to Wheels.
		Assert.Equal(0, body.layer);
		Assert.Equal(LayerMask.NameToLayer("Wheels"), wheel.layer);

		Assert.True(spoiler.activeSelf);
		PlayerPrefsWrapper.SetInt("car1_spoiler", 0);
		var saved = car.GetComponent<SetVisualFromPlayerPrefs>();
		// Turning the component off and on makes it read the pref again, now 0, which hides the
		// spoiler.
		saved.enabled = false; saved.enabled = true;
		Assert.False(spoiler.activeSelf);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void DayNightCycleBlendsFogAmbientSkyAndLightsAndLevelFogIsRestored()
	{
		// These are the scene's values before the level; localFog is expected to hand them back
		// when told to go.
		RenderSettings.skybox = new Material(Shader.Find("RenderFX/Skybox")) { name = "sky" };
		RenderSettings.fog = false;
		RenderSettings.fogDensity = 0.05f;
		DayNightController cycle = null;
		Light sun = null;
		GameObject level = null;
		Player.Build(() =>
		{
			sun = Make("sun", null, typeof(Light)).GetComponent<Light>();
			sun.intensity = 2f;
			cycle = Make("dayNight").AddComponent<DayNightController>();
			cycle.SendMessage("Reset");                       // the inspector's default phases: Night, Dawn, Day, Dust
			cycle.dayPercentage = 30;                         // Dawn, a fifth of the way to Day
			level = Make("level");
			level.AddComponent<localFog>().fogDensity = 0.02f;
		});
		// Two frames let both the cycle and localFog run their first update before the values are
		// read.
		Player.RunFrames(2);
		Assert.Equal("Dawn", cycle.currentState);
		Assert.Equal(0.42f, RenderSettings.ambientLight.r, 4);
		Assert.Equal(0.34f, RenderSettings.fogColor.g, 4);
		Assert.Equal(0.0082f, RenderSettings.fogDensity, 4);
		Assert.Equal(0.42f, RenderSettings.skybox.GetColor("_Tint").b, 4);
		// The light's intensity is scaled from the 2 it started with, here by 0.58.
		Assert.Equal(2f * 0.58f, sun.intensity, 4);

		cycle.dayPercentage = 190;                            // wraps to 90: Dust, blending into Night
		Player.Step();
		Assert.Equal("Dust", cycle.currentState);
		Assert.Equal(0.18f, RenderSettings.ambientLight.r, 4);
		Assert.Equal(2f * 0.32f, sun.intensity, 4);
		cycle.autoTimeProgress = true;
		Player.RunSeconds(1f);
		// One second of automatic progress moves 190 to about 200, so the value keeps growing
		// rather than being stored wrapped.
		Assert.Equal(200f, cycle.dayPercentage, 0);

		// The level goes: its fog gives back the scene's fog from before it.
		cycle.enabled = false;
		// With the cycle off nothing rewrites the fog afterwards, so the restored density 0.05 and
		// fog off can be seen.
		level.BroadcastMessage("ToDestroy");
		Assert.Equal(0.05f, RenderSettings.fogDensity);
		Assert.False(RenderSettings.fog);
		Assert.Empty(Player.Exceptions);
	}
}
