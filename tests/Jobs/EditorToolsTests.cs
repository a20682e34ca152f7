using System.Linq;
using UnityEngine;
using Xunit;
using static MediaScenes;

// Debug and editor tools: the race performance panel (RacingPerformanceChecker, its buttons sent as NGUI's
// UIButtonMessage would), the texture atlas maker (atlasmaker), the selection gizmo (DrawGizmo), the platform profiles
// of object properties (GamePrfileObject with ObjectFold), and the movie lengths table (moviesLength).
public class EditorToolsTests : HostTest
{
	[Fact]
	public void PerformancePanelTogglesSceneParts()
	{
		RacingPerformanceChecker panel = null;
		GameObject terrain = null, rs = null, ui = null;
		GameObject[] cars = null;
		Player.Build(() =>
		{
			terrain = Drawn("Terrain", null, "grass", "sand");
			rs = Make("racingSystem");
			Make("Scorring");
			cars = new[] { Car("ai1", typeof(AI4EdyVehiclePhysics)), Car("ai2", typeof(AI4EdyVehiclePhysics)) };
			foreach (GameObject c in cars) c.GetComponent<AI4EdyVehiclePhysics>().applyInput = false;
			GameObject root = Make("performanceChecker");
			panel = root.AddComponent<RacingPerformanceChecker>();
			ui = Make("UI Root (2D)", root.transform);
			foreach (var f in typeof(RacingPerformanceChecker).GetFields().Where(f => f.FieldType == typeof(UILabel)))
				f.SetValue(panel, Make(f.Name, ui.transform, typeof(UILabel)).GetComponent<UILabel>());
		});
		Player.Step();
		Assert.Equal("DeActivate Cars", panel.carsLabel.text);
		panel.SendMessage("HideAICars");
		Assert.True(cars.All(c => !c.activeSelf) && panel.carsLabel.text == "Activate Cars");
		panel.SendMessage("HideAICars");
		Assert.True(cars.All(c => c.activeSelf));

		panel.SendMessage("ConvertMaterials");
		Assert.All(terrain.renderer.sharedMaterials, m => Assert.Equal("Mobile/VertexLit", m.shader.name));
		var scales = new System.Collections.Generic.List<float>();
		for (int i = 0; i < 4; i++) { panel.SendMessage("changeTexturesScale"); scales.Add(terrain.renderer.sharedMaterials[1].mainTextureScale.x); }
		Assert.Equal(new[] { 50f, 100f, 150f, 1f }, scales);
		// Harmless mistake: a scene without water keeps its button as it was.
		panel.SendMessage("HideShowWater");
		Assert.Equal("Hide Water", panel.waterLabel.text);

		// Hiding the GUI: the panel comes back after 5 s, the race GUI after 10 s.
		panel.SendMessage("HideAllGUI");
		Assert.False(rs.activeSelf || ui.activeSelf);
		Player.RunSeconds(5.1f);
		Assert.True(ui.activeSelf && !rs.activeSelf);
		Player.RunSeconds(5f);
		Assert.True(rs.activeSelf);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void AtlasGizmoAndPlatformProfilesSetWhatTheEditorAsks()
	{
		GamePrfileObject profiles = null;
		Light sun = null;
		Camera cam = null;
		GameObject cube = null;
		Player.Build(() =>
		{
			Make("atlas").AddComponent<atlasmaker>().textures = new[] { new Texture2D(512, 512), new Texture2D(512, 512), new Texture2D(256, 256) };
			(cube = Make("spawn", null, typeof(DrawGizmo))).transform.position = new Vector3(1, 2, 3);
			profiles = Make("profiles").AddComponent<GamePrfileObject>();
			sun = Make("sun", null, typeof(Light)).GetComponent<Light>();
			cam = Make("camera", null, typeof(Camera)).GetComponent<Camera>();
		});
		Player.Step();
		Assert.Contains("2048  512", GUI.Texts);  // one row of 512 + 512 + 256 with padding
		cube.SendMessage("OnDrawGizmosSelected");  // the editor, with the object selected
		Assert.Equal(Color.red, Gizmos.Cubes.Single().Key);
		Assert.Equal((new Vector3(1, 2, 3), Vector3.one), (Gizmos.Cubes.Single().Value.center, Gizmos.Cubes.Single().Value.size));

		// The profile inspector: a property ticked takes the current value for every profile; each profile's is then typed in.
		Assert.True(profiles.getObjectFold(sun));  // a new object shows open
		profiles.setPropertyEnable(sun, "intensity", sun.intensity, typeof(float), true);
		profiles.setPropertyEnable(cam, "clearFlags", cam.clearFlags, typeof(CameraClearFlags), true);
		profiles.setPropertyEnable(cam, "fieldOfView", cam.fieldOfView, typeof(float), false);
		ObjectFold sunFold = profiles.setObjectFold(sun, false), camFold = profiles.setObjectFold(cam, true);
		sunFold.floats[1] = 0.5f;  // Mobile
		camFold.enums[1] = (int)CameraClearFlags.SolidColor;
		camFold.floats[1] = 30f;
		profiles.applyProfile("Mobile");
		Assert.Equal((0.5f, CameraClearFlags.SolidColor, 60f), (sun.intensity, cam.clearFlags, cam.fieldOfView));
		Assert.False(profiles.getObjectFold(sun));
		profiles.applyProfile("Windows");
		Assert.Equal((1f, CameraClearFlags.Skybox), (sun.intensity, cam.clearFlags));
		// Harmless mistakes: an unknown profile name, and a value that is no engine object, change nothing.
		profiles.applyProfile("Console");
		Assert.Null(profiles.setObjectFold("sun", true));
		Assert.Equal(1f, sun.intensity);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void MovieLengthsComeFromTheMoviesTable()
	{
		Assert.Equal(21.5, moviesLength.getMovieLength("intro.mp4"));
		Assert.Equal(-1, moviesLength.getMovieLength("outro.mp4"));  // unknown
		moviesLength.setMovieLength("team.ogv", 3);
		moviesLength.setMovieLength("team.ogv", 3.5);
		Assert.Equal(3.5, moviesLength.getMovieLength("team.ogv"));
		Assert.Single(moviesLength.Instance.movies, m => m.name == "team.ogv");
		Assert.Equal(-1, ((moviesLength)Resources.Load("movies", typeof(moviesLength))).iGetMovieLength("team.ogv"));  // the asset is left as it was
	}
}
