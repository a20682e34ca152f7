using System.Linq;
using UnityEngine;
using Xunit;
using static MediaScenes;

// More visual effects as the values the scripts set over frames: sparks (sparkEffect, sparkMesh), path meshes
// (wayPointsPathMesh, wayPPMeshFlame), the race camera (CarMotionBlur, billboard, cameraWaterPower), driver textures
// (SetTextureFromPlayerPref, SetRandomTexture) and a slideshow (CycleImages, AminationEventHelper).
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
		Assert.Empty(Graphics.Meshes);  // standing still: no sparks
		wheel.transform.position = new Vector3(0.25f, 0, 0);  // a quarter metre in a frame: 25 sparks
		Player.Step();
		Assert.Equal(25, Graphics.Meshes.Count);
		Assert.True(Vector3.Distance(At(Graphics.Meshes[0]), ground.transform.position) < 0.2f);
		Player.RunSeconds(2f);
		Assert.Empty(Graphics.Meshes);  // all burnt out
		hits = car.transform.Find("body").collider;  // harmless mistake: the ray meets the car's own body
		wheel.transform.position = new Vector3(3, 0, 0);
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
			var follow = (driver = Make("player")).AddComponent<playerFollowPath>();
			driver.transform.position = new Vector3(0, 0, 5);
			follow.paths = new[] { follow.path = flame };
			follow.m_playerTransform = driver.transform;
		});
		Player.RunFrames(2);
		Mesh road = path.GetComponent<MeshFilter>().mesh;
		Assert.Equal((18, new Vector3(0, 0, 1)), (road.vertices.Length, road.vertices[0]));  // 60%: 3 points, 2 strips, 1 m wide
		Assert.Same(road, path.GetComponent<MeshCollider>().sharedMesh);
		path.GetComponent<wayPointsPathMesh>().length = 100;
		Player.Step();
		Assert.Equal(5 * 6, path.GetComponent<MeshFilter>().mesh.vertices.Length);

		// Harmless mistake: the player off the path (5 m away) scores nothing and no flame shows.
		Mesh fire = flame.GetComponent<MeshFilter>().mesh;
		Assert.Empty(fire.vertices);
		for (float x = 0; x <= 25; x += 0.5f) { driver.transform.position = new Vector3(x, 0, 1); Player.Step(); }
		fire = flame.GetComponent<MeshFilter>().mesh;
		// Three segments scored 0.5 (1 m off); the flame stands over the first two, easing up to a quarter high.
		Assert.Equal(3 * 12, fire.vertices.Length);
		Assert.Equal((0.125f, 0.1875f, Vector3.zero), (fire.vertices[0].y, fire.vertices[12].y, fire.vertices[35]));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void RaceCameraBlursWithSpeedBillboardsFaceItAndWaterDistortsAsItMoves()
	{
		PlayerPrefsWrapper.SetString("car_body_model", "car1");
		PlayerPrefsWrapper.SetString("selected_gameType", "lap");
		RaceScenes.RegisterTrack(1);
		GameObject tree = null, cam = null;
		Player.RegisterScene(RaceScenes.Track, () =>
		{
			RaceScenes.BuildTrack(1);
			cam = GameObject.Find("MainCamera");
			cam.AddComponent<MotionBlur>(); cam.AddComponent<CarMotionBlur>();
			cam.transform.position = new Vector3(0, 0, -10);
			tree = Make("palm", null, typeof(billboard));
			tree.isStatic = true;
			Drawn("lens", cam.transform).AddComponent<cameraWaterPower>();
		});
		RacingSystem rs = RaceScenes.StartRace();
		var blur = Find<MotionBlur>();
		Assert.Equal(0.5f, blur.blurAmount);  // standing: the least blur
		Material lens = GameObject.Find("lens").renderer.sharedMaterial;
		rs.carObject.rigidbody.velocity = rs.carObject.transform.forward * 25f;  // 90 km/h
		Player.Step();
		Assert.Equal(0.6f, blur.blurAmount, 4);
		rs.carObject.rigidbody.velocity = rs.carObject.transform.forward * 100f;  // 360 km/h: no upper limit
		Player.Step();
		Assert.Equal(0.9f, blur.blurAmount, 4);

		cam.transform.position += new Vector3(0, 0, 0.04f);  // 0.04 m a frame: full distortion, eased in
		Player.Step();
		Assert.Equal(0.104f, lens.GetFloat("_BumpAmt"), 4);
		Player.Step();
		Assert.Equal(0.0932f, lens.GetFloat("_BumpAmt"), 4);  // still: easing back

		Assert.False(tree.isStatic);  // a static billboard is made movable
		Assert.True(Near(Vector3.forward, tree.transform.forward));  // back to the camera
		GameObject fly = Make("flyCamera");
		fly.transform.position = new Vector3(-10, 0, 0);
		tree.GetComponent<billboard>().SetCamera("flyCamera");  // as the pre-race flyby does
		Assert.True(Player.RunUntil(() => Near(tree.transform.forward, Vector3.right), 0.5f));
		fly.transform.position = new Vector3(0, 0, 10);
		Player.RunFrames(4);
		Assert.True(Near(Vector3.right, tree.transform.forward));  // turned every fifth physics step only
		Player.Step();
		Assert.True(Near(Vector3.back, tree.transform.forward));
		// Harmless mistake: a camera that is not in the scene switches the billboard off.
		tree.GetComponent<billboard>().SetCamera("noCamera");
		Player.RunFrames(5);
		Assert.False(tree.GetComponent<billboard>().enabled);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void DriverTexturesComeFromTheSavedChoiceOrAtRandom()
	{
		PlayerPrefsWrapper.SetString("driver_helmet_texture", "Helmet/helmet2");
		Material shared = new Material(Shader.Find("Bumped Diffuse")) { name = "crowd" };
		GameObject helmet = null, visor = null, fan = null, other = null;
		System.Func<GameObject, GameObject> saved = go =>
		{
			var set = go.AddComponent<SetTextureFromPlayerPref>();
			set.key = "driver_helmet_texture"; set.materialIndex = 1;
			return go;
		};
		Player.Build(() =>
		{
			helmet = saved(Drawn("helmet", null, "visor", "shell"));
			visor = saved(Drawn("visor"));  // harmless mistake: no second material to set
			(fan = Drawn("fan")).renderer.sharedMaterial = shared;
			(other = Drawn("fan2")).renderer.sharedMaterial = shared;
			fan.AddComponent<SetRandomTexture>().textureNames = new[] { "Body/red", "Body/green", "Body/blue" };
			other.AddComponent<SetRandomTexture>().textureNames = new string[0];
		});
		Player.Step();
		Assert.Equal("helmet2", helmet.renderer.sharedMaterials[1].mainTexture.name);
		Assert.Null(visor.renderer.sharedMaterial.mainTexture);
		PlayerPrefsWrapper.SetString("driver_helmet_texture", "Helmet/helmet3");  // chosen again in the garage
		helmet.SetActive(false); helmet.SetActive(true);
		Assert.Equal("helmet3", helmet.renderer.sharedMaterials[1].mainTexture.name);

		Assert.Contains(fan.renderer.sharedMaterial.mainTexture.name, new[] { "red", "green", "blue" });  // a new material
		Assert.Equal("Bumped Diffuse", fan.renderer.sharedMaterial.shader.name);  // of the same shader
		Assert.True(other.renderer.sharedMaterial == shared && shared.mainTexture == null);  // an empty list leaves it

		// In a networked race this player's prefs are not read; the texture is given by a call to doSet.
		Player.Reset();
		Network.InitializeServer(4, 25000, false);
		Player.Build(() => helmet = saved(Drawn("helmet", null, "visor", "shell")));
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
		GameObject button = null, hand = null;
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
			(hand = Make("hand", null, typeof(AminationEventHelper))).GetComponent<AminationEventHelper>().target = show.gameObject;
		});
		Player.Step();
		Assert.Equal(new[] { true, false, false }, slides.Select(s => s.activeSelf));
		hand.SendMessage("Message", "NextImage");  // the clip's event
		show.SendMessage("NextImage");  // the button
		Assert.Equal(new[] { false, false, true }, slides.Select(s => s.activeSelf));
		Assert.Equal(("continue", 0), (button.GetComponentInChildren<UILabel>().text, fsm.Fsm.EventLog.Count));
		show.SendMessage("NextImage");
		Assert.Equal((false, "Desert", "loadLevel"), (button.activeSelf, fsm.FsmVariables.GetFsmString("levelToLoad").Value, fsm.Fsm.EventLog.Single()));

		// A looping show (or one with no FSM) starts again from the first slide.
		show.loopImages = true;
		show.SendMessage("NextImage");
		Assert.Equal(new[] { true, false, false }, slides.Select(s => s.activeSelf));
		Assert.Empty(Player.Exceptions);
	}
}
