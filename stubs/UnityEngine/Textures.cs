// Stand-in for Unity's engine (UnityEngine): textures as plain pixel arrays (rows bottom-up, as in Unity), with real PNG encoding and decoding; nothing reaches a GPU.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		internal int w, h;
		internal Texture() { }
		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		static readonly Color blank = new Color(205 / 255f, 205 / 255f, 205 / 255f, 205 / 255f);
		Color[] pixels; // made on first write, so large unused textures cost nothing
		TextureFormat fmt;

		internal Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		/// <summary>
		/// The mipmap argument is ignored, so this stub keeps one pixel level only; Unity builds a
		/// full mip chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = Math.Max(0, width); h = Math.Max(0, height); fmt = format; name = string.Empty;
		}

		bool hasAlpha { get { return fmt != TextureFormat.RGB24; } }
		Color Stored(Color c) { if (!hasAlpha) c.a = 1f; return c; }
		Color[] Pixels()
		{
			if (pixels == null) { pixels = new Color[w * h]; Array.Fill(pixels, Stored(blank)); }
			return pixels;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= w || y >= h) return;
			Pixels()[y * w + x] = Stored(color);
		}
		public Color GetPixel(int x, int y)
		{
			if (w == 0 || h == 0) return Color.black;
			// Out-of-range coordinates are always clamped here; Unity clamps or repeats them
			// according to the texture's wrap mode.
			x = Math.Clamp(x, 0, w - 1); y = Math.Clamp(y, 0, h - 1);
			return pixels == null ? Stored(blank) : pixels[y * w + x];
		}
		public Color[] GetPixels() { return (Color[])Pixels().Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != w * h) { Debug.LogError("SetPixels: array size is wrong"); return; }
			pixels = new Color[w * h];
			for (int i = 0; i < colors.Length; i++) pixels[i] = Stored(colors[i]);
		}
		// As in Unity, the contents after a resize are undefined: here they are blank.
		public bool Resize(int width, int height) { w = Math.Max(0, width); h = Math.Max(0, height); pixels = null; return true; }
		/// <summary>
		/// Does nothing here, since the pixel array is read directly; in Unity, Apply uploads the
		/// changed pixels to the GPU and, without it, rendering shows the old contents.
		/// </summary>
		public void Apply() { }

		// Shelf packing (tallest first) into the smallest power-of-two width that fits; when even maximumAtlasSize
		// is too small, every texture is halved until they fit. Returns each texture's place in UV (0..1) space.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			if (textures == null || textures.Length == 0) return new Rect[0];
			int[] order = Enumerable.Range(0, textures.Length).OrderByDescending(i => textures[i] == null ? 0 : textures[i].h).ToArray();
			for (float scale = 1f; scale > 1f / 65536; scale *= 0.5f)
				for (int size = 1; size <= maximumAtlasSize; size *= 2)
				{
					var place = new RectInt[textures.Length];
					int x = 0, y = 0, shelf = 0, used = 0;
					bool fits = true;
					foreach (int i in order)
					{
						int tw = textures[i] == null ? 0 : Math.Max(1, (int)(textures[i].w * scale)), th = textures[i] == null ? 0 : Math.Max(1, (int)(textures[i].h * scale));
						if (tw > size) { fits = false; break; }
						if (x + tw > size) { x = 0; y += shelf + padding; shelf = 0; }
						place[i] = new RectInt(x, y, tw, th);
						x += tw + padding; shelf = Math.Max(shelf, th); used = Math.Max(used, y + th);
					}
					if (!fits || used > size) continue;
					int height = 1;
					while (height < used) height *= 2;
					Resize(size, height);
					Array.Fill(Pixels(), Stored(new Color(0, 0, 0, 0)));
					var uv = new Rect[textures.Length];
					for (int i = 0; i < textures.Length; i++)
					{
						RectInt p = place[i];
						Texture2D src = textures[i];
						for (int py = 0; py < p.h; py++)
							for (int px = 0; px < p.w; px++)
								pixels[(p.y + py) * w + p.x + px] = Stored(src.GetPixel(px * src.w / p.w, py * src.h / p.h));
						uv[i] = new Rect((float)p.x / w, (float)p.y / h, (float)p.w / w, (float)p.h / h);
					}
					return uv;
				}
			return new Rect[0];
		}
		struct RectInt { public int x, y, w, h; public RectInt(int x, int y, int w, int h) { this.x = x; this.y = y; this.w = w; this.h = h; } }

		// Nothing is rendered, so the screen reads as opaque black.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y;
					if (sx >= 0 && sy >= 0 && sx < Screen.width && sy < Screen.height) SetPixel(destX + x, destY + y, Color.black);
				}
		}

		public byte[] EncodeToPNG()
		{
			bool alpha = hasAlpha;
			int bpp = alpha ? 4 : 3;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + w * bpp];
				for (int y = h - 1; y >= 0; y--)
				{
					for (int x = 0; x < w; x++)
					{
						Color c = GetPixel(x, y);
						int o = 1 + x * bpp;
						row[o] = ToByte(c.r); row[o + 1] = ToByte(c.g); row[o + 2] = ToByte(c.b);
						if (alpha) row[o + 3] = ToByte(c.a);
					}
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			BigEndian(ihdr, 0, w); BigEndian(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// PNG only (8 or 16 bits, no interlace); on success the texture takes the image's size.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71) return false;
			int iw = 0, ih = 0, depth = 0, type = 0, interlace = 0;
			byte[] palette = null, trns = null;
			var idat = new MemoryStream();
			for (int p = 8; p + 8 <= data.Length;)
			{
				int len = ReadBigEndian(data, p);
				string kind = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
				if (len < 0 || p + 12 + len > data.Length) return false;
				int d = p + 8;
				if (kind == "IHDR") { iw = ReadBigEndian(data, d); ih = ReadBigEndian(data, d + 4); depth = data[d + 8]; type = data[d + 9]; interlace = data[d + 12]; }
				else if (kind == "PLTE") palette = data[d..(d + len)];
				else if (kind == "tRNS") trns = data[d..(d + len)];
				else if (kind == "IDAT") idat.Write(data, d, len);
				else if (kind == "IEND") break;
				p = d + len + 4;
			}
			int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
			if (iw <= 0 || ih <= 0 || channels == 0 || interlace != 0 || (depth != 8 && !(depth == 16 && type != 3)) || (type == 3 && palette == null)) return false;
			int bpp = channels * depth / 8, stride = iw * bpp;
			var img = new byte[ih * stride];
			try
			{
				idat.Position = 0;
				using var z = new ZLibStream(idat, CompressionMode.Decompress);
				var prev = new byte[stride];
				var cur = new byte[stride];
				for (int y = 0; y < ih; y++)
				{
					int filter = z.ReadByte();
					z.ReadExactly(cur, 0, stride);
					for (int i = 0; i < stride; i++)
					{
						int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
						int add = filter switch { 0 => 0, 1 => a, 2 => b, 3 => (a + b) / 2, 4 => Paeth(a, b, c), _ => -1 };
						if (add < 0) return false;
						cur[i] = (byte)(cur[i] + add);
					}
					Buffer.BlockCopy(cur, 0, img, y * stride, stride);
					(prev, cur) = (cur, prev);
				}
			}
			catch (Exception e) when (e is InvalidDataException || e is EndOfStreamException) { return false; }

			w = iw; h = ih; fmt = TextureFormat.ARGB32;
			pixels = new Color[w * h];
			int step = depth / 8;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int o = y * stride + x * bpp;
					float S(int ch) { return img[o + ch * step] / 255f; }
					Color c;
					if (type == 3)
					{
						int i = img[o];
						c = new Color(palette[i * 3] / 255f, palette[i * 3 + 1] / 255f, palette[i * 3 + 2] / 255f, trns != null && i < trns.Length ? trns[i] / 255f : 1f);
					}
					else if (type == 0 || type == 4) c = new Color(S(0), S(0), S(0), type == 4 ? S(1) : 1f);
					else c = new Color(S(0), S(1), S(2), type == 6 ? S(3) : 1f);
					pixels[(h - 1 - y) * w + x] = c;
				}
			return true;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
		static byte ToByte(float v) { return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f); }
		static void BigEndian(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static int ReadBigEndian(byte[] b, int o) { return b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]; }

		static uint[] crcTable;
		static void Chunk(Stream s, string kind, byte[] body)
		{
			var head = new byte[8];
			BigEndian(head, 0, body.Length);
			System.Text.Encoding.ASCII.GetBytes(kind, 0, 4, head, 4);
			if (crcTable == null)
			{
				var t = new uint[256];
				for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
				crcTable = t;
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8; i++) crc = crcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
			foreach (byte x in body) crc = crcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
			var tail = new byte[4];
			BigEndian(tail, 0, (int)~crc);
			s.Write(head); s.Write(body); s.Write(tail);
		}
	}
}
