// Stand-in for the Unity engine API (UnityEngine.Texture / Texture2D / RenderTexture): images kept in memory; nothing is uploaded or drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	/// <summary> Base of the textures: a size. </summary>
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	/// <summary> A render target; it holds its size only, since nothing is rendered into it. </summary>
	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture( int nWidth, int nHeight, int nDepth )
		{
			width = nWidth;
			height = nHeight;
		}
	}

	/// <summary> A texture whose pixels live in memory, rows from the bottom up; coordinates outside it wrap round. </summary>
	public class Texture2D : Texture
	{
		static int ms_nLastID;

		readonly int m_nID = ++ms_nLastID;
		readonly TextureFormat m_eFormat;
		Color32[] m_aPixels;

		/// A texture of transparent black pixels.
		public Texture2D( int nWidth, int nHeight, TextureFormat eFormat, bool bMipmap )
		{
			width = nWidth;
			height = nHeight;
			m_eFormat = eFormat;
			m_aPixels = new Color32[nWidth * nHeight];
		}

		public int GetNativeTextureID()
		{
			return m_nID;
		}

		public Color32[] GetPixels32( int nMipLevel = 0 )
		{
			return (Color32[])m_aPixels.Clone();
		}

		public void SetPixels32( Color32[] aColours )
		{
			Array.Copy( aColours, m_aPixels, m_aPixels.Length );
		}

		public Color GetPixel( int x, int y )
		{
			return m_aPixels[Index( x, y )];
		}

		public void SetPixel( int x, int y, Color col )
		{
			m_aPixels[Index( x, y )] = col;
		}

		int Index( int x, int y )
		{
			return ( ( y % height + height ) % height ) * width + ( x % width + width ) % width;
		}

		/// Blends the four pixels around (u, v), where 0..1 spans the texture.
		public Color GetPixelBilinear( float u, float v )
		{
			float fX = u * width - 0.5f, fY = v * height - 0.5f;
			int x = (int)Math.Floor( fX ), y = (int)Math.Floor( fY );
			float tx = fX - x, ty = fY - y;
			Color colBottom = Color.Lerp( GetPixel( x, y ), GetPixel( x + 1, y ), tx );
			Color colTop = Color.Lerp( GetPixel( x, y + 1 ), GetPixel( x + 1, y + 1 ), tx );
			return Color.Lerp( colBottom, colTop, ty );
		}

		/// Copies the rectangle of the active render target to (nX, nY); nothing is drawn, so it reads opaque black.
		public void ReadPixels( Rect rect, int nX, int nY )
		{
			for( int y = 0; y < (int)rect.height; y++ )
				for( int x = 0; x < (int)rect.width; x++ )
					SetPixel( nX + x, nY + y, Color.black );
		}

		/// Uploads to the graphics card in the engine; the pixels here are always current.
		public void Apply( bool bUpdateMipmaps = true, bool bMakeNoLongerReadable = false )
		{
		}

		/// A PNG file of the pixels (RGB for RGB24, RGBA otherwise).
		public byte[] EncodeToPNG()
		{
			bool bAlpha = m_eFormat != TextureFormat.RGB24;
			MemoryStream streamRaw = new MemoryStream();
			using( ZLibStream zlib = new ZLibStream( streamRaw, CompressionLevel.Optimal ) )
			{
				for( int y = height - 1; y >= 0; y-- )
				{
					zlib.WriteByte( 0 );
					for( int x = 0; x < width; x++ )
					{
						Color32 col = m_aPixels[y * width + x];
						zlib.Write( bAlpha ? new byte[] { col.r, col.g, col.b, col.a } : new byte[] { col.r, col.g, col.b } );
					}
				}
			}
			MemoryStream streamPNG = new MemoryStream();
			streamPNG.Write( new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 } );
			byte[] aHeader = new byte[13];
			WriteInt( aHeader, 0, width );
			WriteInt( aHeader, 4, height );
			aHeader[8] = 8;
			aHeader[9] = (byte)( bAlpha ? 6 : 2 );
			WriteChunk( streamPNG, "IHDR", aHeader );
			WriteChunk( streamPNG, "IDAT", streamRaw.ToArray() );
			WriteChunk( streamPNG, "IEND", new byte[0] );
			return streamPNG.ToArray();
		}

		static void WriteInt( byte[] a, int nAt, int n )
		{
			a[nAt] = (byte)( n >> 24 );
			a[nAt + 1] = (byte)( n >> 16 );
			a[nAt + 2] = (byte)( n >> 8 );
			a[nAt + 3] = (byte)n;
		}

		/// Length, type, data and the CRC-32 of type and data.
		static void WriteChunk( Stream stream, string strType, byte[] aData )
		{
			byte[] aChunk = new byte[aData.Length + 12];
			WriteInt( aChunk, 0, aData.Length );
			for( int i = 0; i < 4; i++ )
				aChunk[4 + i] = (byte)strType[i];
			aData.CopyTo( aChunk, 8 );
			uint nCrc = 0xFFFFFFFF;
			for( int i = 4; i < aData.Length + 8; i++ )
			{
				nCrc ^= aChunk[i];
				for( int k = 0; k < 8; k++ )
					nCrc = ( nCrc & 1 ) != 0 ? ( nCrc >> 1 ) ^ 0xEDB88320 : nCrc >> 1;
			}
			WriteInt( aChunk, aData.Length + 8, (int)~nCrc );
			stream.Write( aChunk );
		}
	}
}
