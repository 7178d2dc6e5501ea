// Stand-in for the Unity engine (UnityEngine): textures as pixel arrays, PNG writing, and ScreenCapture (no screen is drawn: a capture is the blank screen).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		Texture2D() : this(0, 0, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); }

		void Resize(int w, int h) { base.width = w; base.height = h; m_Pixels = new Color[Math.Max(0, w * h)]; }

		public void Apply() { }
		/// <summary>
		/// This leaves the pixels and format unchanged; Unity converts the texture to a compressed
		/// format.
		/// </summary>
		public void Compress(bool highQuality) { }
		// Nothing is drawn, so the screen reads back as opaque black.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					if (destX + x >= 0 && destY + y >= 0 && destX + x < width && destY + y < height) m_Pixels[(destY + y) * width + destX + x] = Color.black;
		}

		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = height - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < width; x++)
					{
						Color32 c = m_Pixels[y * width + x];
						z.WriteByte(c.r); z.WriteByte(c.g); z.WriteByte(c.b); z.WriteByte(c.a);
					}
				}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			PutBE(ihdr, 0, width); PutBE(ihdr, 4, height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void PutBE(byte[] d, int o, int v) { d[o] = (byte)(v >> 24); d[o + 1] = (byte)(v >> 16); d[o + 2] = (byte)(v >> 8); d[o + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] buf = new byte[data.Length + 12];
			PutBE(buf, 0, data.Length);
			for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
			Array.Copy(data, 0, buf, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= buf[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			PutBE(buf, 8 + data.Length, (int)~crc);
			s.Write(buf, 0, buf.Length);
		}

		internal override Object CloneAsset()
		{
			Texture2D t = (Texture2D)base.CloneAsset();
			t.m_Pixels = (Color[])m_Pixels.Clone();
			return t;
		}
	}

	public static class ScreenCapture
	{
		// Writes the (blank) screen as a PNG; a relative name goes under the persistent data folder.
		public static void CaptureScreenshot(string filename)
		{
			Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
			// The file is written at once, so it exists when the call returns; Unity takes the
			// shot at the end of the frame.
			File.WriteAllBytes(path, tex.EncodeToPNG());
		}
	}
}
