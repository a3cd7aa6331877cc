/*
 * A FixedPoint holds its value times 4096 as a raw integer. So 1.5 is 6144, 0.001 gives 4.096 and
 * is stored as 4, 1/3 gives 1365, and the constructor with true takes 7 as raw.
 */
using System;
using Xunit;

public class FixedPointTests
{
	[Fact]
	public void ScalesConvertsAndRoundsAsStated()
	{
		FixedPoint fOneAndHalf = 1.5f;
		Assert.Equal( 6144, fOneAndHalf.m_nRawValue );
		Assert.Equal( "1.5000", fOneAndHalf.ToString() );
		Assert.Equal( 4, new FixedPoint( 0.001f ).m_nRawValue );
		Assert.Equal( -2, new FixedPoint( -1.5f ).ToInt() );
		Assert.Equal( 7, new FixedPoint( 7, true ).m_nRawValue );

		FixedPoint fParsed;
		Assert.False( FixedPoint.TryParse( "abc", out fParsed ) );
		Assert.Equal( FixedPoint.Zero, fParsed );
	}

	[Fact]
	public void ArithmeticKeepsTwelveFractionalBits()
	{
		FixedPoint fOneAndHalf = 1.5f;
		Assert.Equal( new FixedPoint( 3 ), fOneAndHalf * 2 );
		Assert.Equal( 1365, ( FixedPoint.One / 3 ).m_nRawValue );
		Assert.Equal( new FixedPoint( -0.5f ), fOneAndHalf - 2 );
		Assert.True( fOneAndHalf > FixedPoint.One );
		Assert.Throws<DivideByZeroException>( () => FixedPoint.One / FixedPoint.Zero );
	}
}
