// Stand-in of the Unity engine: UnityEngine.Texture, Texture2D and TextureFormat. A texture keeps
// its size and the PNG it was loaded from; its pixels are not decoded.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5
	}

	public class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;

		public virtual int width
		{
			get { return m_Width; }
		}

		public virtual int height
		{
			get { return m_Height; }
		}
	}

	public sealed class Texture2D : Texture
	{
		private byte[] m_Png;

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
		{
		}

		// A PNG gives the texture its size and bytes; other image data is accepted as it is.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
				return false;
			m_Png = null;
			// A JPG, which Unity decodes and takes the size of, is returned true here with the
			// texture's earlier size and no bytes kept.
			if (IsPng(data))
			{
				m_Png = data;
				m_Width = ReadInt(data, 16);
				m_Height = ReadInt(data, 20);
			}
			return true;
		}

		public void Apply()
		{
		}

		// The loaded PNG, else a transparent PNG of the texture's size.
		public byte[] EncodeToPNG()
		{
			// Unity encodes the current pixels; here a loaded PNG comes back byte for byte.
			if (m_Png != null)
				return m_Png;
			byte[] rows = new byte[(m_Width * 4 + 1) * m_Height];
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal))
				zlib.Write(rows, 0, rows.Length);
			byte[] header = new byte[13];
			WriteInt(header, 0, m_Width);
			WriteInt(header, 4, m_Height);
			header[8] = 8;
			header[9] = 6;
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", pixels.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static bool IsPng(byte[] data)
		{
			return data.Length > 24 && data[0] == 137 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
		}

		private static int ReadInt(byte[] data, int offset)
		{
			return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
		}

		private static void WriteInt(byte[] data, int offset, int value)
		{
			data[offset] = (byte)(value >> 24);
			data[offset + 1] = (byte)(value >> 16);
			data[offset + 2] = (byte)(value >> 8);
			data[offset + 3] = (byte)value;
		}

		private static void WriteChunk(Stream png, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 12];
			WriteInt(chunk, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			data.CopyTo(chunk, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= chunk[i];
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			WriteInt(chunk, data.Length + 8, (int)~crc);
			png.Write(chunk, 0, chunk.Length);
		}
	}
}
