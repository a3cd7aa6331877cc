/*
 * Builds a button sprite with a currency icon and a price text drawn one depth above it. The price
 * parts are kept attached to the button sprite by a LockedEntitiesManager. Setting Price rebuilds
 * the text and re-centres icon plus text as one group on the button. Moving or hiding goes through
 * CenterPos, which moves every button state and then lets the locked entities follow. Enabled
 * swaps between the enabled and disabled textures and colours; the disabled set equals the enabled
 * one until SetupDisabledState supplies different ones.
 */
using UnityEngine;
public class ButtonWithPrice
{
	public ButtonWithPrice(World world, 
	                       RelatedButtons relatedButtons,
	                       FastTexture texBtn, 
	                       FastTexture texCurrency, 
	                       AngelFont font, 
	                       Color priceColour,
	                       FixedPoint fInfoScaleMult,
	                       int nDepth)
	{
		m_relatedButtons = relatedButtons;
		m_texBtnEnabled = texBtn;
		m_texCurrencyEnabled = texCurrency;
		m_priceColourEnabled = priceColour;
		// The disabled look starts out identical to the enabled look and changes only if
		// SetupDisabledState is called.
		m_texBtnDisabled = texBtn;
		m_texCurrencyDisabled = texCurrency;
		m_priceColourDisabled = priceColour;

		m_spriteBtn = world.Sprites.Create();
		m_spriteBtn.Texture = texBtn;
		m_spriteBtn.ResizeToTextureFixNoStretch();
		m_spriteBtn.Depth = nDepth;
		m_btn = ButtonFactory.CreateMainMenuButton(m_spriteBtn);
		
		m_spriteCurrency = world.Sprites.Create();
		m_spriteCurrency.Texture = texCurrency;
		m_spriteCurrency.ResizeToTextureFixNoStretch();
		m_spriteCurrency.Depth = nDepth + 1;
		// The icon and the text are scaled by the caller's multiplier on top of their own base
		// factors, 0.4 and 0.65.
		m_spriteCurrency.Scale = 0.4f * fInfoScaleMult;
		
		m_textPrice = world.Texts.Create();
		m_textPrice.Font = font;
		m_textPrice.Depth = nDepth + 1;
		m_textPrice.Scale = 0.65f * fInfoScaleMult;
		m_textPrice.Colour = priceColour;

		m_lockedEntitiesManager = new LockedEntitiesManager();
		m_vCenterPos = new UnityEngine.Vector2(Stage.ScreenWidth/2, Stage.ScreenHeight/2);
		LockPriceToButton();
		// Because m_nPrice starts at int.MinValue, this assignment differs from the stored value
		// and runs the full layout. With a starting value of 0, the layout would be skipped.
		Price = 0;
		
		relatedButtons.Add(m_btn);
	}
	/// <summary>
	/// Hidden buttons are parked at this point instead of being removed.
	/// </summary>
	protected static UnityEngine.Vector2 ms_vOffScreenPosition = new UnityEngine.Vector2(-1000f, -1000f);
	public bool Visible{
		get{ return m_bVisible; }
		set{
			if(m_bVisible != value)
			{
				m_bVisible = value;
				// Reassigning the stored center lets the CenterPos setter choose between the real
				// position and the off-screen point. The real center is kept while the button is
				// hidden.
				this.CenterPos = m_vCenterPos;
			}
		}
	}
	public bool Enabled{
		get{ return m_bEnabled; }
		set{
			if(m_bEnabled != value)
			{
				m_bEnabled = value;
				// Both branches set alpha 1. Only the textures, the price colour and whether the
				// button is active differ.
				if(m_bEnabled)
				{
					m_btn.Active = true;
					m_spriteBtn.Texture = m_texBtnEnabled;
					// The sprite is resized after each texture swap because the enabled and
					// disabled textures can differ in size.
					m_spriteBtn.ResizeToTextureFixNoStretch();
					m_spriteCurrency.Texture = m_texCurrencyEnabled;
					m_spriteCurrency.Alpha = 1f;
					m_textPrice.Colour = m_priceColourEnabled;
					m_textPrice.Alpha = 1f;
				}
				else
				{
					m_btn.Active = false;
					m_spriteBtn.Texture = m_texBtnDisabled;
					m_spriteBtn.ResizeToTextureFixNoStretch();
					m_spriteCurrency.Texture = m_texCurrencyDisabled;
					m_spriteCurrency.Alpha = 1f;
					m_textPrice.Colour = m_priceColourDisabled;
					m_textPrice.Alpha = 1f;
				}
			}
		}
	}
	public FixedVector2 CenterPos{
		get{ return m_vCenterPos; }
		set{
			m_vCenterPos = value;
			// Every button state gets the same position, so no state moves the button. Then
			// UpdateSurface redraws it and the locked price parts are moved after it.
			FixedVector2 vPosition = m_bVisible ? m_vCenterPos : (FixedVector2)ms_vOffScreenPosition;
			m_btn.SetPositionForAllStates(vPosition);
			m_btn.UpdateSurface();
			m_lockedEntitiesManager.Update();
		}
	}
	/// <summary>
	/// The price parts are unlocked while they are moved and locked again afterwards, so the lock
	/// is taken from the new layout.
	/// </summary>
	public int Price{
		get{ return m_nPrice; }
		set{
			if(m_nPrice != value)
			{
				m_nPrice = value;
				UnlockPriceFromButton();
				m_textPrice.Value = m_nPrice.ToString();
				m_textPrice.ResizeToFitTextFixNoStretch();
				var fCurrWidth = m_spriteCurrency.Width * m_spriteCurrency.Scale;
				var fGap = (FixedPoint)5 * Stage.FixNoStretch;
				var fTextWidth = m_textPrice.Width * m_textPrice.Scale;
				// Worked example: icon width 40, gap 5, text width 30 give a total of 75. The
				// icon's center is offset by (40 − 75)/2 = −17.5 and the text's by (75 − 30)/2 =
				// 22.5, so the group spans −37.5 to 37.5, centred on the button.
				var fSummaryWidth = fCurrWidth + fGap + fTextWidth;
				m_spriteCurrency.CenterPos = m_spriteBtn.CenterPos + 
					new FixedVector2((fCurrWidth - fSummaryWidth) / (FixedPoint)2, (FixedPoint)(-1) * Stage.FixNoStretch);
				m_textPrice.CenterPos = m_spriteBtn.CenterPos + 
					new FixedVector2((fSummaryWidth - fTextWidth) / (FixedPoint)2, (FixedPoint)1 * Stage.FixNoStretch);
				LockPriceToButton();
			}
		}
	}
	public Button Button{
		get{ return m_btn; }
		set{ m_btn = value; }
	}
	
	/// <summary>
	/// Takes effect the next time Enabled switches to false.
	/// </summary>
	public void SetupDisabledState(FastTexture texBtnDisabled, FastTexture texCurrencyDisabled, Color priceColourDisabled)
	{
		m_texBtnDisabled = texBtnDisabled;
		m_texCurrencyDisabled = texCurrencyDisabled;
		m_priceColourDisabled = priceColourDisabled;
	}
		
	protected void LockPriceToButton()
	{
		m_lockedEntitiesManager.Lock(m_spriteCurrency, m_spriteBtn);
		m_lockedEntitiesManager.Lock(m_textPrice, m_spriteBtn);
	}
	protected void UnlockPriceFromButton()
	{
		m_lockedEntitiesManager.Unlock(m_spriteCurrency);
		m_lockedEntitiesManager.Unlock(m_textPrice);
	}
	public void Update()
	{
		m_lockedEntitiesManager.Update();
	}

	protected Sprite2D m_spriteBtn;
	protected Sprite2D m_spriteCurrency;
	protected Text m_textPrice;
	protected LockedEntitiesManager m_lockedEntitiesManager;
	protected RelatedButtons m_relatedButtons;

	protected FastTexture m_texBtnEnabled;
	protected FastTexture m_texCurrencyEnabled;
	protected Color m_priceColourEnabled;
	
	protected FastTexture m_texBtnDisabled;
	protected FastTexture m_texCurrencyDisabled;
	protected Color m_priceColourDisabled;
	
	protected FixedVector2 m_vCenterPos;
	private Button m_btn;
	
	private bool m_bVisible = true;
	protected bool m_bEnabled = true;

	protected int m_nPrice = int.MinValue;
}
