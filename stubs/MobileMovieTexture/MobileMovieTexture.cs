// Stand-in for the Mobile Movie Texture plug-in (MobileMovieTexture): reads the Ogg Theora file's header for its size,
// frame rate and length, then plays for that long over frames and raises onFinished. No picture is decoded.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class MobileMovieTexture : MonoBehaviour
{
	[SerializeField] string m_path;
	public Material MovieMaterial;
	public bool playAutomatically = true;
	public event Action<MobileMovieTexture> onFinished;

	int movieWidth, movieHeight;
	double frameRate, duration, playPosition;
	bool opened, playing;

	// Relative to StreamingAssets, as on the device; an absolute path is used as it is.
	public string Path { get { return m_path; } set { m_path = value; } }
	public int width { get { return movieWidth; } }
	public int height { get { return movieHeight; } }
	public bool pause { get; set; }
	public bool isPlaying { get { return playing && !pause; } }

	void Start()
	{
		if (playAutomatically && !opened) Play();
	}

	public void Play()
	{
		Stop();
		string file = System.IO.Path.IsPathRooted(m_path ?? "") ? m_path : System.IO.Path.Combine(Application.streamingAssetsPath, m_path ?? "");
		if (!ReadTheoraHeader(file))
		{
			Debug.LogError("MobileMovieTexture: can't open Ogg Theora movie " + file);
			return;
		}
		opened = playing = true;
		pause = false;
		playPosition = 0;
	}

	public void Stop()
	{
		playing = false;
		pause = false;
		playPosition = 0;
	}

	void Update()
	{
		if (!playing || pause) return;
		playPosition += Time.deltaTime;
		if (playPosition < duration) return;
		playPosition = duration;
		playing = false;
		if (onFinished != null) onFinished(this);
	}

	// Walks the Ogg pages: the Theora identification header gives the picture size and frame rate, the last
	// granule position of that stream gives the frame count.
	bool ReadTheoraHeader(string file)
	{
		if (!File.Exists(file)) return false;
		byte[] b = File.ReadAllBytes(file);
		int pos = 0, serial = 0, shift = 0, revision = 0;
		bool found = false;
		long lastGranule = -1;
		while (pos + 27 <= b.Length && Encoding.ASCII.GetString(b, pos, 4) == "OggS")
		{
			long granule = BitConverter.ToInt64(b, pos + 6);
			int pageSerial = BitConverter.ToInt32(b, pos + 14);
			int segments = b[pos + 26], body = pos + 27 + segments, length = 0;
			if (body > b.Length) break;
			for (int i = 0; i < segments; i++) length += b[pos + 27 + i];
			if (!found && length >= 42 && body + 42 <= b.Length && b[body] == 0x80 && Encoding.ASCII.GetString(b, body + 1, 6) == "theora")
			{
				found = true;
				serial = pageSerial;
				revision = b[body + 9];
				movieWidth = (int)BigEndian(b, body + 14, 3);
				movieHeight = (int)BigEndian(b, body + 17, 3);
				long numerator = BigEndian(b, body + 22, 4), denominator = BigEndian(b, body + 26, 4);
				frameRate = denominator == 0 ? 0 : (double)numerator / denominator;
				shift = ((b[body + 40] & 0x03) << 3) | (b[body + 41] >> 5);
			}
			else if (found && pageSerial == serial && granule != -1) lastGranule = granule;
			pos = body + length;
		}
		if (!found || frameRate <= 0) return false;
		long frames = lastGranule < 0 ? 0 : (lastGranule >> shift) + (lastGranule & ((1L << shift) - 1)) + (revision == 0 ? 1 : 0);
		duration = frames / frameRate;
		return true;
	}

	static long BigEndian(byte[] b, int at, int count)
	{
		long v = 0;
		for (int i = 0; i < count; i++) v = (v << 8) | b[at + i];
		return v;
	}
}
