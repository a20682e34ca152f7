using System.Linq;
using UnityEngine;
using Xunit;
using static MediaScenes;

// More visual effects, as the values the scripts set over frames: sparks under a scraping wheel (sparkEffect, sparkMesh),
// the meshes along a driven path (wayPointsPathMesh, wayPPMeshFlame over playerFollowPath's scores), the blur and
// billboards of a race camera (CarMotionBlur, billboard), the water lens (cameraWaterPower), textures from the saved
// driver or at random (SetTextureFromPlayerPref, SetRandomTexture) and a slideshow stepped by animation events
// (CycleImages, AminationEventHelper).
public class EffectsMoreTests : HostTest
{
	static Vector3 At(Matrix4x4 m) { return new Vector3(m.m03, m.m13, m.m23); }
	static bool Near(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-4f; }

	[Fact]
	public void SparksFlyWhereTheWheelScrapesAndPathMeshesFollowTheDrivenPath()
	{
		Random.seed = 7;
		GameObject car = null, wheel = null, ground = null;
		Player.Build(() =>
		{
			car = Car("car", typeof(AI4EdyVehiclePhysics));
			car.GetComponent<AI4EdyVehiclePhysics>().applyInput = false;
			Make("body", car.transform, typeof(BoxCollider));
			wheel = Make("wheel", car.transform);
			Make("sparks", wheel.transform, typeof(sparkEffect), typeof(sparkMesh));
			ground = Make("road", null, typeof(BoxCollider));
			ground.transform.position = new Vector3(0, -0.3f, 0);
		});
		Collider hits = ground.collider;
		Physics.HostRaycast = (from, dir, max) => from.y - ground.transform.position.y <= max ? hits : null;
		Player.Step();
		Assert.Empty(Graphics.Meshes);                          // standing still: no sparks
		wheel.transform.position = new Vector3(0.25f, 0, 0);    // a quarter metre in a frame: 25 sparks
		Player.Step();
		Assert.Equal(25, Graphics.Meshes.Count);
		Assert.All(Graphics.Meshes, m => Assert.True(Vector3.Distance(At(m), ground.transform.position) < 0.2f));
		for (int i = 2; i < 8; i++) { wheel.transform.position = new Vector3(0.25f * i, 0, 0); Player.Step(); }
		Assert.InRange(Graphics.Meshes.Count, 60, 101);          // at most a hundred alive
		Player.RunSeconds(2f);
		Assert.Empty(Graphics.Meshes);                          // all burnt out
		// Harmless mistake: the ray meets the car's own body (or the wheel is off the ground): no sparks.
		hits = car.transform.Find("body").collider;
		wheel.transform.position = new Vector3(3, 0, 0);
		Player.Step();
		hits = ground.collider;
		wheel.transform.position = new Vector3(4, 1, 0);
		Player.Step();
		Assert.Empty(Graphics.Meshes);

		// The path: five points 10 m apart along x; its mesh covers the chosen share, a flame rises over the scored part.
		Player.Reset();
		GameObject path = null, flame = null, driver = null;
		Player.Build(() =>
		{
			Make("MAIN");
			path = Make("path", null, typeof(wayPointsPathMesh), typeof(MeshCollider));
			path.GetComponent<wayPointsPathMesh>().length = 60;
			flame = Make("lesson", null, typeof(wayPointsPath), typeof(wayPPMeshFlame));
			flame.GetComponent<wayPointsPath>().enableOrientation = false;
			for (int i = 0; i < 5; i++)
			{
				Make("p" + i, path.transform).transform.position = new Vector3(10 * i, 0, 0);
				if (i < 4) Make("p" + i, flame.transform).transform.position = new Vector3(10 * i, 0, 0);
			}
			driver = Make("player");
			driver.transform.position = new Vector3(0, 0, 5);
			var follow = driver.AddComponent<playerFollowPath>();
			follow.paths = new[] { flame };
			follow.path = flame;
			follow.m_playerTransform = driver.transform;
		});
		Player.RunFrames(2);
		Mesh road = path.GetComponent<MeshFilter>().mesh;
		Assert.Equal(3 * 6, road.vertices.Length);              // 60% of five points: three, two strips of two triangles
		Assert.Equal(new Vector3(0, 0, 1), road.vertices[0]);   // a metre to each side
		Assert.Equal(new Vector3(0, 0, -1), road.vertices[2]);
		Assert.Equal(new Vector2(0, 10), road.uv[1]);           // v runs with the metres
		Assert.Same(road, path.GetComponent<MeshCollider>().sharedMesh);
		path.GetComponent<wayPointsPathMesh>().length = 100;
		Player.Step();
		Assert.Equal(5 * 6, path.GetComponent<MeshFilter>().mesh.vertices.Length);

		// Harmless mistake: the player off the path (5 m away) scores nothing and no flame shows.
		Mesh fire = flame.GetComponent<MeshFilter>().mesh;
		Assert.Empty(fire.vertices);
		for (float x = 0; x <= 25; x += 0.5f) { driver.transform.position = new Vector3(x, 0, 1); Player.Step(); }
		fire = flame.GetComponent<MeshFilter>().mesh;
		// Three segments scored 0.5 (1 m off, between 0.5 and 1.5); the flame stands over the first two, a quarter high
		// halved again as it starts.
		Assert.Equal(3 * 12, fire.vertices.Length);
		Assert.Equal(0.125f, fire.vertices[0].y, 4);
		Assert.Equal(0.1875f, fire.vertices[12].y, 4);
		Assert.Equal(Vector3.zero, fire.vertices[35]);
		Assert.Empty(Player.Exceptions);
	}
	[Fact]
	public void RaceCameraBlursWithSpeedBillboardsFaceItAndWaterDistortsAsItMoves()
	{
		PlayerPrefsWrapper.SetString("car_body_model", "car1");
		PlayerPrefsWrapper.SetString("selected_gameType", "lap");
		RaceScenes.RegisterTrack(1);
		GameObject tree = null;
		Player.RegisterScene(RaceScenes.Track, () =>
		{
			RaceScenes.BuildTrack(1);
			GameObject cam = Make("MainCamera", null, typeof(Camera), typeof(MotionBlur), typeof(CarMotionBlur));
			cam.transform.position = new Vector3(0, 0, -10);
			tree = Make("palm", null, typeof(billboard));
			tree.isStatic = true;
		});
		RacingSystem rs = RaceScenes.StartRace();
		var blur = Find<MotionBlur>();
		Assert.Equal(0.5f, blur.blurAmount);                    // standing: the least blur
		rs.carObject.rigidbody.velocity = rs.carObject.transform.forward * 25f;   // 90 km/h
		Player.Step();
		Assert.Equal(0.6f, blur.blurAmount, 4);
		rs.carObject.rigidbody.velocity = rs.carObject.transform.forward * 100f;  // 360 km/h: no upper limit
		Player.Step();
		Assert.Equal(0.9f, blur.blurAmount, 4);

		Assert.False(tree.isStatic);                            // a static billboard is made movable
		Assert.True(Near(Vector3.forward, tree.transform.forward));  // back to the camera
		GameObject fly = Make("flyCamera");
		fly.transform.position = new Vector3(-10, 0, 0);
		tree.GetComponent<billboard>().SetCamera("flyCamera");  // as the pre-race flyby does
		Assert.True(Player.RunUntil(() => Near(tree.transform.forward, Vector3.right), 0.5f));
		fly.transform.position = new Vector3(0, 0, 10);
		Player.RunFrames(4);
		Assert.True(Near(Vector3.right, tree.transform.forward));    // turned every fifth physics step only
		Player.Step();
		Assert.True(Near(Vector3.back, tree.transform.forward));
		// Harmless mistake: a camera that is not in the scene switches the billboard off.
		tree.GetComponent<billboard>().SetCamera("noCamera");
		Player.RunFrames(5);
		Assert.False(tree.GetComponent<billboard>().enabled);
		Assert.True(Near(Vector3.back, tree.transform.forward));

		// Without a racing system (a menu) the blur is left as it is.
		Player.Reset();
		GameObject lens = null;
		Player.Build(() =>
		{
			Make("camera", null, typeof(MotionBlur), typeof(CarMotionBlur));
			lens = Drawn("underwater", null, "lens");
			lens.AddComponent<cameraWaterPower>();
		});
		Player.Step();
		Assert.False(Find<CarMotionBlur>().enabled);
		Assert.Equal(0.8f, Find<MotionBlur>().blurAmount);
		lens.transform.position = new Vector3(0, 0, 0.04f);    // 0.04 m a frame: full distortion, eased in
		Player.Step();
		Assert.Equal(0.104f, lens.renderer.sharedMaterial.GetFloat("_BumpAmt"), 4);
		Player.Step();
		Assert.Equal(0.0932f, lens.renderer.sharedMaterial.GetFloat("_BumpAmt"), 4);   // still: easing back
		Assert.Equal("lens", lens.renderer.sharedMaterial.name.Replace(" (Instance)", ""));
		Assert.Empty(Player.Exceptions);
	}
	[Fact]
	public void DriverTexturesComeFromTheSavedChoiceOrAtRandom()
	{
		PlayerPrefsWrapper.SetString("driver_helmet_texture", "Helmet/helmet2");
		Material shared = new Material(Shader.Find("Bumped Diffuse")) { name = "crowd" };
		GameObject helmet = null, visor = null, fan = null, other = null;
		Player.Build(() =>
		{
			helmet = Drawn("helmet", null, "visor", "shell");
			var saved = helmet.AddComponent<SetTextureFromPlayerPref>();
			saved.key = "driver_helmet_texture"; saved.materialIndex = 1;
			visor = Drawn("visor");                                 // harmless mistake: no second material to set
			saved = visor.AddComponent<SetTextureFromPlayerPref>();
			saved.key = "driver_helmet_texture"; saved.materialIndex = 1;
			(fan = Drawn("fan")).renderer.sharedMaterial = shared;
			(other = Drawn("fan2")).renderer.sharedMaterial = shared;
			fan.AddComponent<SetRandomTexture>().textureNames = new[] { "Body/red", "Body/green", "Body/blue" };
			other.AddComponent<SetRandomTexture>().textureNames = new string[0];
		});
		Player.Step();
		Assert.Equal("helmet2", helmet.renderer.sharedMaterials[1].mainTexture.name);
		Assert.Null(helmet.renderer.sharedMaterials[0].mainTexture);
		Assert.Null(visor.renderer.sharedMaterial.mainTexture);
		PlayerPrefsWrapper.SetString("driver_helmet_texture", "Helmet/helmet3");   // chosen again in the garage
		helmet.SetActive(false); helmet.SetActive(true);
		Assert.Equal("helmet3", helmet.renderer.sharedMaterials[1].mainTexture.name);

		Assert.Contains(fan.renderer.sharedMaterial.mainTexture.name, new[] { "red", "green", "blue" });
		Assert.Equal("Bumped Diffuse", fan.renderer.sharedMaterial.shader.name);
		Assert.Same(shared, other.renderer.sharedMaterial);     // an empty list leaves it; the shared one keeps no texture
		Assert.Null(shared.mainTexture);
		var seen = new System.Collections.Generic.HashSet<string>();
		for (int i = 0; i < 30; i++) { fan.GetComponent<SetRandomTexture>().SetTexture(); seen.Add(fan.renderer.sharedMaterial.mainTexture.name); }
		Assert.Equal(3, seen.Count);

		// In a networked race the texture comes from the racer's RPC, not from this player's prefs.
		Player.Reset();
		Network.InitializeServer(4, 25000, false);
		Player.Build(() =>
		{
			helmet = Drawn("helmet", null, "visor", "shell");
			var saved = helmet.AddComponent<SetTextureFromPlayerPref>();
			saved.key = "driver_helmet_texture"; saved.materialIndex = 1;
		});
		Player.Step();
		Assert.Null(helmet.renderer.sharedMaterials[1].mainTexture);
		helmet.GetComponent<SetTextureFromPlayerPref>().doSet("Helmet/helmet1");
		Assert.Equal("helmet1", helmet.renderer.sharedMaterials[1].mainTexture.name);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void SlideshowStepsOnAnimationEventsAndHandsTheLevelToItsFsm()
	{
		CycleImages show = null;
		GameObject[] slides = null;
		GameObject button = null, animated = null;
		PlayMakerFSM fsm = null;
		Player.Build(() =>
		{
			show = Make("tutorial").AddComponent<CycleImages>();
			show.allImages = slides = new[] { Make("slide0", show.transform), Make("slide1", show.transform), Make("slide2", show.transform) };
			button = Make("next", show.transform, typeof(UIImageButton));
			Make("label", button.transform, typeof(UILabel)).GetComponent<UILabel>().text = "next";
			show.cycleButton = button.GetComponent<UIImageButton>();
			show.targetFSM = fsm = Make("loader", null, typeof(PlayMakerFSM)).GetComponent<PlayMakerFSM>();
			show.eventName = "loadLevel"; show.levelToLoad = "Desert";
			animated = Make("hand", null, typeof(AminationEventHelper));
			animated.GetComponent<AminationEventHelper>().target = show.gameObject;
		});
		Player.Step();
		Assert.Equal(new[] { true, false, false }, slides.Select(s => s.activeSelf));
		animated.SendMessage("Message", "NextImage");            // the clip's event
		show.SendMessage("NextImage");                           // the button
		Assert.Equal(new[] { false, false, true }, slides.Select(s => s.activeSelf));
		Assert.Equal("continue", button.GetComponentInChildren<UILabel>().text);
		Assert.Empty(fsm.Fsm.EventLog);
		show.SendMessage("NextImage");
		Assert.False(button.activeSelf);
		Assert.Equal("Desert", fsm.FsmVariables.GetFsmString("levelToLoad").Value);
		Assert.Equal(new[] { "loadLevel" }, fsm.Fsm.EventLog);
		Assert.True(slides[2].activeSelf);

		// A looping show (or one with no FSM) starts again from the first slide.
		show.loopImages = true;
		show.SendMessage("NextImage");
		Assert.Equal(new[] { true, false, false }, slides.Select(s => s.activeSelf));
		Assert.Empty(Player.Exceptions);
	}
}
