/*
 * Types a text out one letter at a time, so that it appears over several updates. SpawnText resets
 * the spawn cursor and retires the previous text. Update then runs a timer that spawns at most one
 * letter per default delay, and spaces and punctuation change the wait before the next one.
 * Letters are laid out left to right using the font's advance widths, scaled by the scale, width
 * multiplier and Stage.FixX; '#' starts a new row. Going past the row limit ends spawning. Two
 * lists hold the letters: those of the current text and those still fading out from the previous
 * one.
 */
using System;
using System.Collections.Generic;

public class LettersManager
{
	protected World m_world;
	protected AngelFont m_font;

	protected string m_strTextToSpawn = String.Empty;
	protected int m_nDepth;
	/// <summary>
	/// Time built up toward the next letter. It can be negative, which holds spawning back until it
	/// climbs to the default delay again.
	/// </summary>
	protected FixedPoint m_fSpawnTime;
	protected int m_nSpawnLetter;
	protected FixedVector2 m_vSpawnStartPos;
	/// <summary>
	/// Top-left corner where the next letter goes. Spaces, letters and row breaks advance it.
	/// </summary>
	protected FixedVector2 m_vNextSpawnCornerPos;

	protected int m_nRow;
	protected FixedPoint m_fNextLineOffsetY; // in pixels
	protected UnityEngine.Color m_fontColour;
	protected FixedPoint m_fScale = 1f;
	protected FixedPoint m_fWidthMult = (FixedPoint)1;

	/// <summary>
	/// Letters of the previous text, already told to fade out. They are destroyed on the next
	/// SpawnText call.
	/// </summary>
	protected List< Letter > m_allOldLetters = new List< Letter >( 0 );
	protected List< Letter > m_allNewLetters = new List< Letter >( 0 );

	protected bool m_bVeryFirstText = true;
	protected FixedPoint m_fDelayBeforeFirstText = Global.Consts.Story.Letters.SpawnDelay.InitialDelay;
	
	public LettersManager( World world, AngelFont font, FixedPoint fNextLineOffsetY, UnityEngine.Color fontColour, FixedPoint fScale, int nDepth )
	{
		m_world = world;
		m_font = font;
		m_fNextLineOffsetY = fNextLineOffsetY;
		m_fontColour = fontColour;
		m_fScale = fScale;
		m_nDepth = nDepth;
	}
	
	public World World
	{
		get
		{
			return m_world;
		}
	}
	
	public FixedPoint DelayBeforeFirstText
	{
		get
		{
			return m_fDelayBeforeFirstText;
		}
		set
		{
			m_fDelayBeforeFirstText = value;
		}
	}

	public void SpawnCenteredText( string strText, FixedVector2 vCenterPixel, FixedPoint fWidthMult )
	{
		FixedPoint fWidth, fHeight;
		// Measures the unscaled text, then applies the same scale factors that Update uses, so the
		// block is centred on vCenterPixel.
		m_font.GetTextSize( out fWidth, out fHeight, strText );
		
		fWidth *= ( m_fScale * Stage.FixX * fWidthMult );
		fHeight *= ( m_fScale * Stage.FixY );
		SpawnText( strText, new FixedVector2( vCenterPixel.x - fWidth / 2, vCenterPixel.y - fHeight / 2 ), fWidthMult );
	}

	public void SpawnText( string strText, FixedVector2 vTopLeftPixel, FixedPoint fWidthMult )
	{
		m_strTextToSpawn = strText;
		m_nSpawnLetter = 0;
		// Only the first text ever spawned starts at minus the initial delay, so its first letter
		// waits that delay plus one default period.
		m_fSpawnTime = m_bVeryFirstText ? -m_fDelayBeforeFirstText : 0;
		m_bVeryFirstText = false;

		m_nRow = 1;
		m_vSpawnStartPos = vTopLeftPixel;
		m_vNextSpawnCornerPos = vTopLeftPixel;
		m_fWidthMult = fWidthMult;

		// destroy all old letters
		foreach( var letter in m_allOldLetters )
		{
			// These letters started fading one SpawnText call ago and are removed now.
			World.Texts.Destroy( letter.Sprite );
		}
		m_allOldLetters.Clear();
		
		// wait for remaining new ones to fade out before destroying them ( because may still be fading in )
		foreach( var letter in m_allNewLetters )
		{
			letter.StartToFadeOut();
		}
		// The current letters become the old list, so they finish fading while the new text types
		// out.
		m_allOldLetters = m_allNewLetters;
		m_allNewLetters = new List< Letter >( 0 );
	}
	
	public bool IsSpawning()
	{
		// Stays true until the cursor passes the end of the text; an empty text never spawns.
		// NewLine can also end spawning early by moving the cursor to the end.
		return m_nSpawnLetter < m_strTextToSpawn.Length;
	}
	
	protected string FindWordInString( string strText, int nStartingPos )
	{
		// Returns the substring from nStartingPos up to the first space, or just " " if it starts
		// on a space. Letters, digits and "-.,!" continue the run until some other character has
		// been seen; after that, the next such character ends it. For example, "ab cd" from 0
		// gives "ab".
		int nEndPos = 0;
		bool bWordFound = false;
		for( ; nStartingPos + nEndPos < strText.Length; nEndPos++ )
		{
			char cChar = strText[ nStartingPos + nEndPos ];
			if( cChar == ' ' )
			{
				if( nEndPos == 0 )
				{
					nEndPos++;
				}
				break;
			}
			else
			{
				if( ( cChar >= 'a' && cChar <= 'z' ) || ( cChar >= 'A' && cChar <= 'Z' ) || ( cChar >= '0' && cChar <= '9' ) ||
				    cChar == '-' || cChar == '.' || cChar == ',' || cChar == '!' )
				{
					if( bWordFound == true )
					{
						break;
					}
				}
				else
				{
					bWordFound = true;
				}
			}
		}
		
		return strText.Substring( nStartingPos, nEndPos );
	}

	/// <summary>
	/// The delay that follows a spawned character: space, comma and sentence-ending symbols get
	/// their own delays, and anything else gets the default.
	/// </summary>
	protected FixedPoint GetSpawnTime( string strLetter )
	{
		if( strLetter == " " )
		{
			return Global.Consts.Story.Letters.SpawnDelay.Space;
		}
		else if( strLetter == "," )
		{
			return Global.Consts.Story.Letters.SpawnDelay.Comma;
		}
		else if( ".!:;?#".Contains( strLetter ) )
		{
			return Global.Consts.Story.Letters.SpawnDelay.Sentence;
		}
		return Global.Consts.Story.Letters.SpawnDelay.Default;
	}
	
	public void ForceSpawnAllText()
	{
		// Feeds one 60-unit step: every existing letter advances by it, and letters keep spawning
		// until their delays use up that budget.
		Update( 60f );
	}
	
	protected bool NewLine()
	{
		// Returns x to the text's left edge and moves y down one line offset.
		m_vNextSpawnCornerPos = new FixedVector2( m_vSpawnStartPos.x, m_vNextSpawnCornerPos.y + m_fNextLineOffsetY );
		m_nRow++;
		
		if( m_nRow > Global.Consts.Story.TextWindow.RowsMax.Default )
		{
			// Past the row limit, the cursor jumps to the end, so the rest of the text is dropped
			// and IsSpawning becomes false.
			m_nSpawnLetter = m_strTextToSpawn.Length;
			return false;
		}
		return true;
	}

	public void Update( FixedPoint fDeltaTime )
	{
		foreach( var letter in m_allOldLetters )
		{
			letter.Update( fDeltaTime );
		}
		
		foreach( var letter in m_allNewLetters )
		{
			letter.Update( fDeltaTime );
		}
		
		if( IsSpawning() )
		{
			m_fSpawnTime += fDeltaTime;
		}
		
		// Several letters can spawn in one call when fDeltaTime is large; each one uses up one
		// default period.
		while( IsSpawning() && ( m_fSpawnTime >= Global.Consts.Story.Letters.SpawnDelay.Default ) )
		{
			string strSpawnLetter = m_strTextToSpawn[ m_nSpawnLetter ].ToString();
			m_fSpawnTime -= Global.Consts.Story.Letters.SpawnDelay.Default;
			
			if( strSpawnLetter == " " )
			{
				// A space creates no letter; it only moves the corner on by the advance of
				// character 32.
				m_vNextSpawnCornerPos = new FixedVector2( m_vNextSpawnCornerPos.x + m_font.Chars[ 32 ].XAdvance * m_fWidthMult * m_fScale * Stage.FixX, m_vNextSpawnCornerPos.y );
			}
			else if( strSpawnLetter == "#" )
			{
				if( NewLine() == false )
				{
					// The cursor is already at the end here, so leaving without the increment is
					// harmless.
					break;
				}
			}
			else
			{
				string strWord = FindWordInString( m_strTextToSpawn, m_nSpawnLetter );
				FixedPoint fWordWidth;
				FixedPoint fWordHeight;
				m_font.GetTextSize( out fWordWidth, out fWordHeight, strWord );
				FixedPoint fLetterWidth;
				FixedPoint fLetterHeight;
				m_font.GetTextSize( out fLetterWidth, out fLetterHeight, strSpawnLetter );
				fLetterWidth *= ( m_fScale * m_fWidthMult * Stage.FixX );
				
				FixedVector2 vLetterCenterPos = m_vNextSpawnCornerPos + new FixedVector2( fLetterWidth, fLetterHeight ) * 0.5f;
				
				Letter letter = new Letter( World, vLetterCenterPos, strSpawnLetter, m_font, m_fontColour, m_fScale, m_fWidthMult, m_nDepth );
				m_allNewLetters.Add( letter );
				
				// Characters beyond the font's table get zero advance, so the next letter overlaps
				// them.
				int nXAdvance = ( strSpawnLetter[ 0 ] >= m_font.Chars.Length ) ? 0 : m_font.Chars[ strSpawnLetter[ 0 ] ].XAdvance;
				
				m_vNextSpawnCornerPos = new FixedVector2( m_vNextSpawnCornerPos.x + nXAdvance * m_fWidthMult * m_fScale * Stage.FixX, m_vNextSpawnCornerPos.y );
				
				// Advances the new letter by the time left over, so letters spawned in the same
				// call are staggered as if each had spawned when it was due.
				letter.Update( m_fSpawnTime );
			}
			
			m_nSpawnLetter++;
			// Adds back the default and takes off this character's delay. If Default were 1 and
			// Sentence 4, a '.' costs 1 in the loop and 3 more here, so the next letter waits four
			// periods.
			m_fSpawnTime += Global.Consts.Story.Letters.SpawnDelay.Default - GetSpawnTime( strSpawnLetter );
		}
	}
}
