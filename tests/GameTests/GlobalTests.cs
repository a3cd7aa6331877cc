/*
 * Tests the Global helpers: hex encoding and checksums of save strings, packing a position into a
 * 16-bit value, NetRandom repeating its sequence for a seed, and Texts reading a quoted CSV asset
 * with one column per language.
 */
using Xunit;

public class GlobalTests
{
	[Fact]
	public void HexAndChecksumRoundTripAndAChangedSaveFails()
	{
		// The string has a non-ASCII letter, so the hex must round-trip more than one byte per
		// character, in upper-case hex digits only.
		string strHex = Global.Helper.ConvertStringToHex( "Gold]![Ž=5" );
		Assert.Matches( "^[0-9A-F]+$", strHex );
		Assert.Equal( "Gold]![Ž=5", Global.Helper.ConvertHexToString( strHex ) );

		string strData;
		string strSave = Global.Helper.AddChecksumToString( "Gold]![" + strHex );
		Assert.False( Global.Helper.FailedChecksumCheck( strSave, out strData ) );
		Assert.Equal( "Gold]![" + strHex, strData );
		// A one-letter change fails the check, and so does the data without the added checksum.
		Assert.True( Global.Helper.FailedChecksumCheck( strSave.Replace( "Gold", "Gole" ), out strData ) );
		Assert.True( Global.Helper.FailedChecksumCheck( "Gold]![" + strHex, out strData ) );
	}

	[Fact]
	public void PositionRoundTripIsWithinOneStep()
	{
		FixedVector3 vPosition = new FixedVector3( -123.4567f, 250.01f, 3 );
		FixedVector2 v = Global.Math.GetDecodedPositionFrom16bitInt( Global.Math.GetEncodedPositionTo16bitInt( vPosition ) );
		// A position survives packing and unpacking to within 1/256 on x and y.
		Assert.InRange( ( v.x - vPosition.x ).ToFloat(), -1f / 256, 1f / 256 );
		Assert.InRange( ( v.y - vPosition.y ).ToFloat(), -1f / 256, 1f / 256 );
	}

	[Fact]
	public void NetRandomRepeatsItsSequenceForTheSameSeed()
	{
		int[] anFirst = new int[ 20 ];
		int[] anSecond = new int[ 20 ];
		foreach( int[] an in new[] { anFirst, anSecond } )
		{
			// The seed is set again before each pass, so both arrays must get the same draws. The
			// last assert checks that the first and second halves differ, so a constant sequence
			// fails.
			Global.NetRandom.Seed = 1234;
			for( int i = 0; i < an.Length; i += 2 )
			{
				an[ i ] = Global.NetRandom.Range( 0, 6, "test" );
				an[ i + 1 ] = Global.NetRandom.GetValue( "test" ).m_nRawValue;
				Assert.InRange( an[ i ], 0, 5 );
				Assert.InRange( an[ i + 1 ], 0, FixedPoint.ALMOST_ONE );
			}
		}
		Assert.Equal( anFirst, anSecond );
		Assert.NotEqual( anFirst[ ..10 ], anFirst[ 10.. ] );
	}

	[Fact]
	public void TextsReadATwoEntryAssetEightFieldsEach()
	{
		// Two rows of eight quoted fields each; the doubled quotes inside a quoted field read as
		// one quote. Under ru-RU "Play" gives the fourth field, and under the invariant culture
		// "Say" gives the second.
		Texts texts = new Texts( new UnityEngine.TextAsset( "\"Play\",\"Play\",\"Žaisti\",\"Играть\",\"Jouer\",\"Gioca\",\"Spielen\",\"Jugar\"\n\"Say\",\"\"\"Hi\"\"\",\"\",\"\",\"\",\"\",\"\",\"\"\n" ) );
		System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo( "ru-RU" );
		Assert.Equal( "Играть", texts.GetText( "Play" ) );
		System.Globalization.CultureInfo.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
		Assert.Equal( "\"Hi\"", texts.GetText( "Say" ) );
	}
}
