// Stand-in for the community JPGEncoder script: encodes a Texture2D's pixels as a baseline JPEG (StbImageWriteSharp).
using System;
using System.IO;
using StbImageWriteSharp;
using UnityEngine;

public class JPGEncoder
{
	readonly byte[] rgb;
	readonly int width, height, quality;
	byte[] bytes;

	// The pixels are taken now, so the texture may be destroyed once the encoder exists.
	public JPGEncoder(Texture2D texture, float quality)
	{
		width = texture.width;
		height = texture.height;
		this.quality = Math.Clamp((int)quality, 1, 100);
		Color[] pixels = texture.GetPixels();
		rgb = new byte[width * height * 3];
		for (int y = 0; y < height; y++)
			for (int x = 0; x < width; x++)
			{
				Color c = pixels[(height - 1 - y) * width + x]; // Unity's rows run bottom-up, JPEG's top-down
				int o = (y * width + x) * 3;
				rgb[o] = ToByte(c.r); rgb[o + 1] = ToByte(c.g); rgb[o + 2] = ToByte(c.b);
			}
	}

	public void doEncoding()
	{
		var stream = new MemoryStream();
		new ImageWriter().WriteJpg(rgb, width, height, ColorComponents.RedGreenBlue, stream, quality);
		bytes = stream.ToArray();
	}

	// The JPEG file's bytes; null until doEncoding has run.
	public byte[] GetBytes() { return bytes; }

	static byte ToByte(float v) { return (byte)Math.Clamp((int)Math.Round(v * 255f), 0, 255); }
}
