using System;
using System.Linq;

using System.Xml.Serialization;
using System.IO;

using UnityEngine;

/// <summary>
/// Loads a text font description of "info", "common" and "char" lines into a character table
/// indexed by character code.
/// </summary>
public class AngelFont
{
	/** Holds general and overall charset info */
	public struct CharsetInfo
	{
		public int LineHeight, BaseLine, RenderSize, TextureWidth, TextureHeight;
		public int Chars;
	}
	/** Holds info for one character */
	public class Character
	{
		public float X, Y;
		public int Width, Height;
		public int XOffset;
		public int YOffset;
		public int XAdvance;
	}
	public struct LineInfo
	{
		public int LineNumber;
		public float LineWidth;
		public float LineHeight;
	}
	
	
	
	public CharsetInfo Charset
	{
		get;
		private set;
	}
	public Character[] Chars
	{
		get;
		private set;
	}
	
	public FastTexture Texture
	{
		get;
		private set;
	}
	
	private int m_nLineHeight = 0;
	
	private static readonly ILogger Logger = Platform.IsUnityEditor ? Loggers.Debug : Loggers.Null;
	
	/**
	 * Load and process the font.
	 * 
	 * @param	textAsset The text asset holding the font data
	 * @return	Always true
	 */
	public bool Load(TextAsset textAsset, FastTexture texToLoad)
	{
		Texture = texToLoad;
		return LoadWithOffset(textAsset, null, texToLoad);
	}
	
	/**
	 * Load and process the font.
	 * This is intended to handle side-by-side sub-textures loaded in texture atlases.
	 * The offset added to all characters when loading texToLoad is the difference of the coordinates of texToLoad - texMain.
	 * 
	 * @param	textAsset The text asset holding the font data
	 * @param	texMain Texture for the primary path of the font. This must have the same main texture of texSecondary.
	 * @param	texToLoad The sub-texture where all font characters are on, must be in the same texture as texMain.
	 * @return	Always true
	 */
	public bool LoadWithOffset(TextAsset textAsset, FastTexture texMain /* has to be given if we want to have an offset */, FastTexture texToLoad)
	{		
		CharsetInfo tempInfo = new AngelFont.CharsetInfo();
		char[] sep = new char[] { ' ', '=' };
		string currentString;
		
		/**
		 * Set baseline offset if wanted
		 */
		float customBaseX = 0.0F;
		float customBaseY = 0.0F;
		float customOffsetX = 0.0F;
		float customOffsetY = 0.0F;
		float uvScaleY;
		// An offset is applied only when both textures are given, both are in an atlas and share
		// the same main texture; otherwise the error is logged and the offsets stay zero.
		if(texMain != null && texToLoad != null)
		{
			if(!texMain.InAtlas || !texToLoad.InAtlas || texMain.MainTextureUniqueID != texToLoad.MainTextureUniqueID)
			{
				AngelFont.Logger.LogError("Bad font LoadWithOffset parameters.");
				AngelFont.Logger.LogError("texMain.InAtlas: " + texMain.InAtlas);
				AngelFont.Logger.LogError("texSecondary.InAtlas: " + texToLoad.InAtlas);
				AngelFont.Logger.LogError("texMain.MainTextureUniqueID: " + texMain.MainTextureUniqueID);
				AngelFont.Logger.LogError("texSecondary.MainTextureUniqueID: " + texToLoad.MainTextureUniqueID);
			}
		    else
		    {
			    customBaseX = (texToLoad.UVRect.xMin - texMain.UVRect.xMin) * texMain.Texture.width;
			    // For the AlphaShift shader the vertical UV distance counts half, so a 0.1 UV
			    // difference on a 512-high texture gives 25.6 pixels instead of 51.2.
			    uvScaleY = (texToLoad.Shader == EShader.AlphaShift ? 0.5F : 1.0F);
			    customBaseY = (texToLoad.UVRect.yMax - texMain.UVRect.yMax) * texMain.Texture.height * uvScaleY + texMain.Height - texToLoad.Height;
			}
		}
		
		/**
		 * Get the charset amount by spotting out the last char id
		 */
		int charsetAmount = 0;
		MemoryStream _mems = new MemoryStream(textAsset.bytes);
		StreamReader _sr = new StreamReader(_mems);
		while ((currentString = _sr.ReadLine()) != null)
		{
			string[] chunks = currentString.Split(sep);
			if(chunks[0] == "char")
			{
				for(int a = 1; a < chunks.Length; a++)
				{
					if(chunks[a] == "id")
					{
						int id = int.Parse(chunks[a + 1]);
						if(id >= charsetAmount)
						{
							charsetAmount = id + 1;
						}
					}
				}
			}
		}
		
		/**
		 * Transfer the preset chars for this charset only into the larger collection
		 */
		int prevArraySize = (Chars == null) ? 0 : Chars.Length;
		int arraySize = Math.Max(charsetAmount, prevArraySize);
		Character[] newChars = new Character[arraySize];
		for(int a = 0; a < arraySize; a++)
		{
			newChars[a] = (a < prevArraySize) ? Chars[a] : new Character();
		}
		Chars = newChars;
		
		// The buffered reader must be emptied as well as the stream rewound, or the second pass
		// would start from stale buffered text.
		_sr.DiscardBufferedData();
		_sr.BaseStream.Seek(0, SeekOrigin.Begin);
		_sr.BaseStream.Position = 0;
		
		/**
		 * Parse!
		 */
		while ((currentString = _sr.ReadLine()) != null)
		{
			string[] chunks = currentString.Split(sep);
			
			/** Get charset info */
			if(chunks[0] == "info")
			{
				for(int a = 1; a < chunks.Length; a++)
				{
					if(chunks[a] == "size")
					{
						tempInfo.RenderSize = int.Parse(chunks[a + 1]);
					}
					if(chunks[a] == "customoffsetx")
					{
						customOffsetX = float.Parse(chunks[a + 1]);
					}
					if(chunks[a] == "customoffsety")
					{
						customOffsetY = float.Parse(chunks[a + 1]);
					}
				}
				continue;
			}
			
			/** Get common info */
			if(chunks[0] == "common")
			{
				for (int a = 1; a < chunks.Length; a++)
				{
					if(chunks[a] == "lineHeight")
					{
						tempInfo.LineHeight = int.Parse(chunks[a + 1]);
						m_nLineHeight = tempInfo.LineHeight;
					}
					else if(chunks[a] == "base")
					{
						tempInfo.BaseLine = int.Parse(chunks[a + 1]);
					}
					else if(chunks[a] == "scaleW")
					{
						tempInfo.TextureWidth = int.Parse(chunks[a + 1]);
						// Width is checked against RealWidth while height is checked against
						// Height.
						if(tempInfo.TextureWidth != texToLoad.RealWidth)
						{
							Logger.LogError("Font texture '" + texToLoad.Name + "' width does not match the one specified in text data file.");
						}
					}
					else if(chunks[a] == "scaleH")
					{
						tempInfo.TextureHeight = int.Parse(chunks[a + 1]);
						if(tempInfo.TextureHeight != texToLoad.Height)
						{
							Logger.LogError("Font texture '" + texToLoad.Name + "' height does not match the one specified in text data file.");
						}
					}
				}
				continue;
			}
			
			/** Get character info */
			if(chunks[0] == "char")
			{
				// Keys before "id" on a char line would write into entry 0.
				int charIdx = 0;
				for(int a = 1; a < chunks.Length; a++)
				{
					if(chunks[a] == "id")
					{
						charIdx = int.Parse(chunks[a + 1]);
					}
					else if(chunks[a] == "x")
					{
						Chars[charIdx].X = int.Parse(chunks[a + 1]) + customBaseX + customOffsetX;
					}
					else if(chunks[a] == "y")
					{
						// Y is flipped from a top-down value to bottom-up by subtracting from the
						// texture height, so "common" must come before the char lines.
						Chars[charIdx].Y = tempInfo.TextureHeight - int.Parse(chunks[a + 1]) + customBaseY + customOffsetY;
					}
					else if(chunks[a] == "width")
					{
						Chars[charIdx].Width = int.Parse(chunks[a + 1]);
					}
					else if(chunks[a] == "height")
					{
						Chars[charIdx].Height = int.Parse(chunks[a + 1]);
					}
					else if(chunks[a] == "xoffset")
					{
						Chars[charIdx].XOffset = int.Parse(chunks[a + 1]);
					}
					else if(chunks[a] == "yoffset")
					{
						// Depends on base and lineHeight from an earlier "common" line.
						Chars[charIdx].YOffset = int.Parse(chunks[a + 1]) + tempInfo.BaseLine - m_nLineHeight;
					}
					else if(chunks[a] == "xadvance")
					{
						Chars[charIdx].XAdvance = int.Parse(chunks[a + 1]);
					}
				}
				continue;
			}
		}/* while */
		
		if(!Platform.IsUnityMetro)
			_sr.Close();
		_sr.Dispose();
		if(!Platform.IsUnityMetro)
			_mems.Close();
		_mems.Dispose();

		// Charset is taken from the first load only; later loads into the same object keep it.
		if(Charset.Chars == 0)
		{
			Charset = tempInfo;
		}
		
		return true;
	}/* load */
	
	
	/**
	 * Returns the size of a string. 
	 * @param text The wanted text to calculate size of.
	 * @return The line sizes of the given text.
	 */
	public LineInfo ProcessSingleLineInfo(string text, float sizeScale)
	{
		LineInfo tempInfo = new AngelFont.LineInfo();
		for(int i = 0; i < text.Length; i++)
		{
			char charInd = text[i];
			
			if(text[i] == '\n' || text[i] == '\r' || text[i] == '\t')
			{
				continue;
			}
			
			if(charInd < Chars.Length)
			{
				Character charInfo = Chars[charInd];
				// A null entry is only logged; the next line still reads from it.
				if(charInfo == null)
				{
					UnityEngine.Debug.Log("ch: " + (int)charInd + ", Chars.Length: " + Chars.Length);
				}
				float charWidth = charInfo.XAdvance * sizeScale;
				
				tempInfo.LineWidth += charWidth;
			}
		}
		tempInfo.LineHeight = m_nLineHeight * sizeScale;
		
		return tempInfo;
	}/* ProcessSingleLineInfo */
	
	/// <summary>
	/// Width of the digits 1 to 9, useful as a reference size for numeric text.
	/// </summary>
	public LineInfo ProcessNumbersLineInfo(float sizeScale)
	{
		string text = "123456789";
		LineInfo tempInfo = new AngelFont.LineInfo();
		for(int i = 0; i < text.Length; i++)
		{
			char charInd = text[i];
			
			if(charInd < Chars.Length)
			{
				Character charInfo = Chars[charInd];
				float charWidth = charInfo.XAdvance * sizeScale;
				
				tempInfo.LineWidth += charWidth;
			}
		}
		tempInfo.LineHeight = m_nLineHeight * sizeScale;
		
		return tempInfo;
	}/* ProcessNumbersLineInfo */
	
	public void GetTextNumbersSize(out FixedPoint w, out FixedPoint h)
	{
		LineInfo info = ProcessNumbersLineInfo(1.0F);
		
		w = (FixedPoint) info.LineWidth;
		h = (FixedPoint) info.LineHeight;
	}
	
	public void GetTextSize(out FixedPoint w, out FixedPoint h, string text)
	{
		LineInfo info = ProcessSingleLineInfo(text, 1.0F);
		
		w = (FixedPoint) info.LineWidth;
		h = (FixedPoint) info.LineHeight;
	}
}
