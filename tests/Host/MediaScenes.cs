using System;
using System.Collections.Generic;
using System.IO;
using Net.Lasik.ProRacing;
using UnityEngine;

// The host's part for replay, video, sound, effects and debug tools: small scene objects with the named children and
// inspector fields the scripts read, a tiny Ogg Theora movie file, and a straight timing track for ProRacing's
// checkpoint manager with cars the host moves as physics would.
public static class MediaScenes
{
	public static GameObject Make(string name, Transform parent = null, params Type[] components)
	{
		var go = new GameObject(name, components);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	/// <summary>An object with a renderer holding the named materials (as the art would give it).</summary>
	public static GameObject Drawn(string name, Transform parent = null, params string[] materials)
	{
		GameObject go = Make(name, parent, typeof(MeshRenderer));
		if (materials.Length == 0) materials = new[] { name };
		go.renderer.sharedMaterials = Array.ConvertAll(materials, m => new Material(Shader.Find("Diffuse")) { name = m });
		return go;
	}

	/// <summary>A car: Rigidbody and Edy's CarControl on the root, then the components asked for.</summary>
	public static GameObject Car(string name, params Type[] components)
	{
		GameObject car = Make(name, null, typeof(Rigidbody), typeof(CarControl));
		foreach (Type t in components) car.AddComponent(t);
		return car;
	}

	public static AudioClip Clip(string name, float length) { return new AudioClip { name = name, length = length }; }

	/// <summary>Writes an Ogg Theora file of the given frames at 10 frames a second (headers only, as the plug-in reads).</summary>
	public static string Movie(string folder, string name, int frames)
	{
		byte[] id = new byte[42];
		id[0] = 0x80; System.Text.Encoding.ASCII.GetBytes("theora").CopyTo(id, 1);
		id[7] = 3; id[8] = 2; id[9] = 1;               // version 3.2.1
		id[16] = 64; id[19] = 48;                      // picture 64 x 48
		id[25] = 10; id[29] = 1;                       // 10 / 1 frames a second; keyframe shift 0
		var file = new List<byte>();
		Page(file, 0, id);
		Page(file, frames, new byte[1]);
		string path = Path.Combine(folder, name);
		File.WriteAllBytes(path, file.ToArray());
		return path;
	}

	static void Page(List<byte> file, long granule, byte[] body)
	{
		file.AddRange(System.Text.Encoding.ASCII.GetBytes("OggS"));
		file.Add(0); file.Add(0);
		file.AddRange(BitConverter.GetBytes(granule));
		file.AddRange(BitConverter.GetBytes(7));       // stream serial
		file.AddRange(new byte[8]);                    // page number, checksum
		file.Add(1); file.Add((byte)body.Length);
		file.AddRange(body);
	}

	// ---- timing track: checkpoints across a straight road along +x, at x = 10, 20 and 30 (the finish) ----

	public static BaseCheckpointManager TimingTrack(int laps, params string[] cars)
	{
		var cm = Make("checkpointManager").AddComponent<BaseCheckpointManager>();
		cm.laps = laps;
		for (int i = 1; i <= 3; i++)
		{
			Transform cp = Make("checkpoint" + i, cm.transform).transform;
			cp.position = new Vector3(10 * i, 0, 0);
			cp.rotation = Quaternion.LookRotation(Vector3.right);
			cp.localScale = new Vector3(20, 20, 1);
			cm.checkpoints.Add(cp);
		}
		var line = Make("RacingLine").AddComponent<RacingLine>();
		line.nodes = new List<RacingLineNode>();
		for (int x = 0; x <= 40; x += 5) line.nodes.Add(new RacingLineNode { position = new Vector3(x, 0, 0) });
		foreach (string name in cars)
		{
			GameObject car = Car(name, typeof(AI4EdyVehiclePhysics));
			car.GetComponent<AI4EdyVehiclePhysics>().applyInput = false;
			car.transform.position = new Vector3(0, 0, 5 * Array.IndexOf(cars, name));
		}
		return cm;
	}

	/// <summary>Moves the car along the road from x = from to x = to in steps of 1 m, a frame each.</summary>
	public static void Drive(GameObject car, float from, float to, float step = 1f)
	{
		Vector3 p = car.transform.position;
		for (float x = from; x <= to; x += step)
		{
			car.transform.position = new Vector3(x, p.y, p.z);
			Player.Step();
		}
	}
}
