/*
 * Makes one text letter drop into place with a fading, bouncing squash, and later fades it out.
 * The constructor records the letter's unscaled height and the ground line at its bottom edge.
 * While fading in, Update rebuilds the letter's height and centre from a moving bottom and top
 * edge, both easing to rest as the jump phase ends. StartToFadeOut snaps the letter back to its
 * rest shape and lowers its alpha from where it was.
 */
using UnityEngine;

//! Lands a letter on the floor with a small jump and fade in.
public class Letter
{
	//! Constructor.
	public Letter( World world, FixedVector2 vTargetPos, string strLetter, AngelFont font, Color fontColour, FixedPoint fScale, FixedPoint fWidthMult, int nDepth )
	{
		Sprite				= world.Texts.Create();
		Sprite.Font			= font;
		Sprite.Value		= strLetter;
		Sprite.ResizeToFitTextFix();
		// The height is recorded after fitting the text and before scale or width changes; the
		// jump curves use it as the rest height.
		m_fOriginalHeight	= Sprite.Height;
		Sprite.Colour		= fontColour;
		Sprite.Depth		= nDepth;
		Sprite.CenterPos	= vTargetPos;
		Sprite.Scale		= fScale;
		Sprite.Width		*= fWidthMult;

		// Ground is the bottom edge at rest (centre + half height); in the jump, top = ground −
		// height.
		m_fOriginalGround	= vTargetPos.y + ( m_fOriginalHeight / 2 );
		// The colour's own alpha caps every alpha written later.
		m_fAlphaMult		= ( FixedPoint )fontColour.a;
	}

	public void StartToFadeOut()
	{
		m_bFadeOut			= true;
		// This restores the rest shape, because the jump may have stopped part way through.
		Sprite.Height		= m_fOriginalHeight;
		Sprite.CenterPos	= new FixedVector2( Sprite.CenterPos.x, m_fOriginalGround - m_fOriginalHeight / 2 );
		Sprite.Depth		-= 1;
		// The fade-out starts from the alpha reached so far, so an early fade-out has no pop.
		m_fAlphaMax			= Sprite.Alpha;
	}

	public void Update( FixedPoint fDeltaTime )
	{
		if ( m_bFadeOut )
		{
			m_fadeOut.Increment( fDeltaTime, Global.Consts.Story.Letters.FadeOutDelay.Default );
			Sprite.Alpha = m_fAlphaMax * ( 1 - m_fadeOut.Value ) * m_fAlphaMult;
		} 
		else
		{
			m_fadeIn.Increment( fDeltaTime, Global.Consts.Story.Letters.FadeInDelay.Default );
			m_jump.Increment( fDeltaTime, Global.Consts.Story.Letters.JumpDelay.Default );
			Sprite.Alpha = m_fadeIn.Value * m_fAlphaMult;

			// parabola pow2
			FixedPoint x2			= m_jump.Value * m_jump.Value;
			FixedPoint fBottomMult	= Global.Consts.Story.Letters.BottomJumpMult.Default;
			FixedPoint fTopMult		= Global.Consts.Story.Letters.TopJumpMult.Default;

			// The bottom lifts by |sin(3πx²)|·(1 − x²) of the height, and the top swings by
			// cos(4πx²)·(1 − x²). At x = 0, the bottom is on the ground and the top is lowered by
			// TopJumpMult·height; at x = 1, both terms vanish, giving the rest shape.
			FixedPoint bottom	= m_fOriginalGround - m_fOriginalHeight * fBottomMult * MathFixed.Abs( MathFixed.Sin( x2 * 3 * MathFixed.PI ) ) * ( 1 - x2 );
			FixedPoint top		= m_fOriginalGround - m_fOriginalHeight + fTopMult * m_fOriginalHeight * MathFixed.Cos( x2 * 4 * MathFixed.PI ) * ( 1 - x2 );

			// Height and centre come from the two edges, so the letter squashes and stretches
			// rather than only moving.
			Sprite.Height = bottom - top;
			Sprite.CenterPos = new FixedVector2( Sprite.CenterPos.x, ( bottom + top ) / 2 );
		}
	}

	//! Properties.
	public Text	Sprite { get; set; }

	#region Members
	private FixedPoint			m_fOriginalHeight;
	private FixedPoint			m_fOriginalGround;
	private bool				m_bFadeOut;
	private FixedPoint			m_fAlphaMax;
	private readonly FixedPoint	m_fAlphaMult;
	private readonly Phase		m_fadeIn = new Phase();
	private readonly Phase		m_jump = new Phase();
	private readonly Phase		m_fadeOut = new Phase();
	#endregion
}
