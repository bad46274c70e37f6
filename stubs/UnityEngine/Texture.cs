// Stand-in for the Unity engine (UnityEngine): textures as pixel data; render targets hold nothing drawn.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5,
		RGB24 = 3
	}

	public enum RenderTextureFormat
	{
		Default = 7
	}

	public enum RenderTextureReadWrite
	{
		Default
	}

	public class Texture : Object
	{
	}

	/// <summary>Keeps its pixels. EncodeToJPG/LoadImage use the stand-in's own raw layout (width, height, then RGBA bytes), not JPEG.</summary>
	public class Texture2D : Texture
	{
		private int _width;
		private int _height;
		private Color32[] _pixels;

		public Texture2D()
			: this(2, 2)
		{
		}

		public Texture2D(int width, int height)
		{
			Resize(width, height);
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
			: this(width, height)
		{
		}

		private void Resize(int width, int height)
		{
			_width = width;
			_height = height;
			_pixels = new Color32[width * height];
		}

		public void SetPixels32(Color32[] colors)
		{
			if(colors.Length != _pixels.Length)
				throw new ArgumentException("SetPixels32: array size does not match the texture");
			Array.Copy(colors, _pixels, colors.Length);
		}

		/// <summary>Copies the rect of the active render target into the texture at (destX, destY); nothing is drawn, so it copies clear pixels.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int w = (int)source.width;
			int h = (int)source.height;
			for(int y = destY; y < destY + h && y < _height; y++)
			{
				for(int x = destX; x < destX + w && x < _width; x++)
				{
					if(x >= 0 && y >= 0)
						_pixels[y * _width + x] = new Color32(0, 0, 0, 0);
				}
			}
		}

		/// <summary>Uploads to the graphics card in the engine; here the pixels are already in place.</summary>
		public void Apply()
		{
		}

		public byte[] EncodeToJPG()
		{
			byte[] data = new byte[8 + _pixels.Length * 4];
			BitConverter.GetBytes(_width).CopyTo(data, 0);
			BitConverter.GetBytes(_height).CopyTo(data, 4);
			for(int i = 0; i < _pixels.Length; i++)
			{
				data[8 + i * 4] = _pixels[i].r;
				data[9 + i * 4] = _pixels[i].g;
				data[10 + i * 4] = _pixels[i].b;
				data[11 + i * 4] = _pixels[i].a;
			}
			return data;
		}

		/// <summary>Takes the size and pixels of data written by EncodeToJPG; false for anything else.</summary>
		public bool LoadImage(byte[] data)
		{
			if(data == null || data.Length < 8)
				return false;
			int w = BitConverter.ToInt32(data, 0);
			int h = BitConverter.ToInt32(data, 4);
			if(w <= 0 || h <= 0 || (long)w * h * 4 + 8 != data.Length)
				return false;
			Resize(w, h);
			for(int i = 0; i < _pixels.Length; i++)
				_pixels[i] = new Color32(data[8 + i * 4], data[9 + i * 4], data[10 + i * 4], data[11 + i * 4]);
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
		{
			return new RenderTexture();
		}

		/// <summary>Hands it back to the engine's pool; nothing is held here.</summary>
		public static void ReleaseTemporary(RenderTexture temp)
		{
		}
	}
}
