/*
 * Shows a currency icon followed by a price, laid out as one group centred on CenterPos. Setting
 * Price rewrites the text, refits its size and re-runs the CenterPos layout, so the group stays
 * centred whatever the number of digits. Visible only switches the alpha of both parts between 0
 * and 1.
 */
using UnityEngine;

public class LabelWithPrice
{
	//! Constructor
	public LabelWithPrice(	World world, FastTexture texCurrency, AngelFont font, int nPrice, Color priceColour,
							FixedPoint fScale, int nDepth )
	{
		m_spriteCurrency					= world.Sprites.Create();
		m_spriteCurrency.Texture			= texCurrency;
		m_spriteCurrency.ResizeToTextureFixNoStretch();
		m_spriteCurrency.Depth				= nDepth;
		// The icon is 55% of the label scale, and the layout reads Width * Scale.
		m_spriteCurrency.Scale				= fScale * 0.55f;

		m_textPrice							= world.Texts.Create();
		m_textPrice.Font					= font;
		m_textPrice.Depth					= nDepth;
		m_textPrice.Scale					= fScale;
		m_textPrice.Colour					= priceColour;

		// The centre defaults to mid-screen; it is set before Price so that the first layout uses
		// it.
		m_vCenterPos = ( FixedVector2 )new Vector2( (float)( Stage.ScreenWidth / 2 ), (float)( Stage.ScreenHeight / 2 ) );

		Price								= nPrice;
	}

	//! Shows or hides the label.
	public bool Visible
	{
		get { return m_bVisible; }
		set
		{
			m_bVisible = value;
			FixedPoint fAlpha = !m_bVisible ? 0 : 1;
			m_spriteCurrency.Alpha	= fAlpha;
			m_textPrice.Alpha		= fAlpha;
		}
	}

	//! Centre of the label; lays out the currency icon and the price text around it.
	public FixedVector2 CenterPos
	{
		get { return m_vCenterPos; }
		set
		{
			m_vCenterPos					= value;
			// The icon, a 5-unit gap and the text are centred as one group. For example, an icon
			// of 20 and text of 35 give a total of 60, so the icon sits at −20 and the text at
			// +12.5 from the centre.
			FixedPoint spirteCurrencyWidth	= ( m_spriteCurrency.Width * m_spriteCurrency.Scale );
			FixedPoint distance				= 5 * Stage.FixNoStretch;
			FixedPoint textPriceWidth		= ( m_textPrice.Width * m_textPrice.Scale );
			FixedPoint totalWidth			= spirteCurrencyWidth + distance + textPriceWidth;

			m_spriteCurrency.CenterPos	= m_vCenterPos + new FixedVector2( ( spirteCurrencyWidth - totalWidth ) / 2, -2 * Stage.FixNoStretch );
			m_textPrice.CenterPos		= m_vCenterPos + new FixedVector2( ( totalWidth - textPriceWidth ) / 2, 3 * Stage.FixNoStretch );
		}
	}

	public int Price
	{
		get { return m_nPrice; }
		set
		{
			m_nPrice				= value;
			m_textPrice.Value		= m_nPrice.ToString();
			m_textPrice.ResizeToFitTextFixNoStretch();
			// Re-running the layout is needed because the new text has a new width.
			CenterPos				= m_vCenterPos;
		}
	}

	#region Members
	private bool			m_bVisible	= true;

	protected Sprite2D		m_spriteCurrency;
	protected Text			m_textPrice;

	protected FixedVector2	m_vCenterPos;
	protected int			m_nPrice;
	#endregion
}
