using UnityEngine;
using System;
using System.Linq;


/// <summary>
/// Shows the tutorial narrator, text box and flashing "tap to continue" prompt, and runs the show,
/// wait, appear and skip phases.
/// </summary>
public class StoryManager
{
    //---------------------------

    private readonly Battle        m_battle;
    private readonly TutorialElements m_elements;
  
    private readonly World         m_world;
    private readonly RelatedButtons m_relatedButtons;

	private readonly AudioClip     m_sndPopUp;
    
    private readonly Int32         m_nDepth;

    private          Int32         m_nRowCount;

    private          Sprite2D      m_spriteNarrator;
    private          Sprite2D      m_spriteTextBox;
    private          InfoText      m_textNarrative;
    private readonly Text          m_textContinue;
    private Boolean   m_bPrevContinueVisible;
    
    private          FixedVector2  m_vTextBoxPos;
    private          FixedVector2  m_vNarratorPos;
    private          FixedRect     m_narrativeArea;
    private          FixedPoint    m_fTextRotation;
    
    private readonly Phase         m_ignoreClicksPhase      = new Phase();
    private readonly Phase         m_narratorAppearingPhase = new Phase();
    private readonly Phase         m_textBoxAppearingPhase  = new Phase();
    private readonly Phase         m_flashPhase             = new Phase();
    private FixedPoint  m_fShowDuration          =  0;
    private FixedPoint  m_fWaitDuration          =  0;
    /// <summary>
    /// Starts at max, so no wait or show is in progress until ShowStory or Wait resets them.
    /// </summary>
    private readonly Phase         m_waitPhase              = new Phase(Phase.MAX);
    private readonly Phase         m_showPhase              = new Phase(Phase.MAX);

    private          Boolean       m_bHideable              = true;
    protected        Boolean       m_bHideNarrator          = true;

    private          ETutorialNarrator m_eNarrator;
    private          Boolean       m_bPreviousClick;
    private          Boolean       m_bTapAttempt;
    
    //---------------------------

    public StoryManager(World world, 
                        Battle battle,
                        RelatedButtons relatedButtons,
        		        AudioClip     sndPopUp,
                        ESide eSide,
                        Int32 nDepth)
    {
        m_world = world;
        m_battle = battle;
        m_elements = m_battle.TutorialElements;
        m_relatedButtons = relatedButtons;
        Side = eSide; 
        // Font must be set before m_textContinue is created below, because that text uses it.
        Font = m_battle.CommonElements.FontSmall;
        m_nDepth = nDepth;
        m_sndPopUp = sndPopUp;

        m_eNarrator = ETutorialNarrator.OrderSoldier;
        
        m_textContinue = world.Texts.Create();
        m_textContinue.Font = Font;
        m_textContinue.Value = m_battle.Game.SharedState.Texts.GetText("TapToContinue");
        m_textContinue.Depth = m_nDepth + 1;

        FixedPoint fBorderHeight = Stage.ScreenHeight*
                                        Global.Consts.Tutorial.CinematicStrips.StripToScreenHeightRatio/2;
        // Centres the prompt vertically inside the bottom cinematic strip, which is half of the
        // strip height.
        m_textContinue.CenterPos = new FixedVector2(Stage.ScreenWidth/2f,
                                                     Stage.ScreenHeight - fBorderHeight);
        m_textContinue.ResizeToFitTextFixNoStretch();
        m_textContinue.Alpha = 0;
    }
    
    //-------------------------------------------------------------------------

    public Boolean Skippable { get; set; }
    
    public Boolean Hideable 
    { 
        get
        {
            return m_bHideable;
        }
          
        set
        {
            m_bHideable = value;
        }
    }
    
    public Boolean ClickAttack { get; set; }
    public Boolean ClickDefend { get; set; }
    public Boolean ClickTarget { get; set; }
    
    public Boolean PurchaseTower    { get; set; }
    public Boolean PurchaseKnights  { get; set; }
    public Boolean PurchasePaladins { get; set; }
    
    public Boolean SkipStory { get; set; }
    
    public String  Text { get; private set; }
    public AngelFont Font  { get; private set; }
    public FixedVector2 CustomPos { get; set; }
    public ESide Side { get; set; }
    public Boolean Visible { get; private set; }
    public Boolean HideNarrator { get { return m_bHideNarrator;} } 
    //-------------------------------------------------------------------------
    
    public Phase ShowPhase
    {
        get
        {
            return m_showPhase;
        }
    }
    
    public Phase WaitPhase
    {
        get
        {
            return m_waitPhase;
        }
    }
    
    public ETutorialNarrator Narrator
    {
        get
        {
            return m_eNarrator;
        }
        
        set
        {
            m_eNarrator = value;
        }
    }
    
    public void SetupPositionAndRotation(ETutorialNarrator eNarrator)
    {
        switch(eNarrator)
        {
        case ETutorialNarrator.OrderRecklessCommander:
            m_vNarratorPos = Global.Consts.Tutorial.Position.Left;
            m_fTextRotation = 0.08f;
            break;
        case ETutorialNarrator.OrderExperiencedCommander:
            m_vNarratorPos = Global.Consts.Tutorial.Position.Center;
            m_fTextRotation = 0.08f;
            break;
        case ETutorialNarrator.OrderSoldier:
            m_vNarratorPos =  Global.Consts.Tutorial.Position.Right;
            // About 2*PI minus 0.03, which tilts the box slightly the other way from 0.08,
            // assuming radians.
            m_fTextRotation = 6.25f;
            break;
        case ETutorialNarrator.ChaosGoblin:
            m_vNarratorPos =  Global.Consts.Tutorial.Position.RightCenter;
            m_fTextRotation = 6.25f;
            break;
        case ETutorialNarrator.ChaosCommander:
            m_vNarratorPos =  Global.Consts.Tutorial.Position.Right;
            m_fTextRotation = 6.25f;
            break;
        case ETutorialNarrator.OrderGirlScared:
        case ETutorialNarrator.OrderGirlNormal:
            m_vNarratorPos = Global.Consts.Tutorial.Position.LeftCenter;
            m_fTextRotation = 0.08f;
            break;
        }
    }
    
    public void ShowStory(String text)
    {
    	m_showPhase.Value = Phase.MIN;
        m_battle.SetDebugTimeMult(1);
                
        if (m_battle.Tutorial != null)
        {
            m_battle.Tutorial.CinematicStrips.FastFwdEnabled = false;
            m_battle.Tutorial.MakeArrowsAppear = false;
        }

		if(m_bHideNarrator)
		{     
		    m_narratorAppearingPhase.Value = Phase.MIN;
		}
        m_textBoxAppearingPhase.Value = Phase.MIN;
		// The ignore-click delay restarts only if a tap came in while the story was not skippable.
		if (m_bTapAttempt)
		{
            m_ignoreClicksPhase.Value = Phase.MIN;
			m_bTapAttempt = false;
		}

        // Show time grows with text length: base plus per-character delay.
        m_fShowDuration = Global.Consts.Tutorial.TextDelayBase + 
                                    (text.Length*Global.Consts.Tutorial.TextDelayMult);
        
        // A call while already visible only restarts the phases and duration; text, layout and
        // sound stay as they are.
        if(!Visible)
        {
            m_battle.Game.SoundPlayer.PlayOneShot(m_sndPopUp);
            Visible = true;
            
            this.Text = text;

            SetupPositionAndRotation(m_eNarrator);

            // A zero CustomPos means unset; any other value overrides the narrator position.
            if(CustomPos != FixedVector2.zero)
            {
                m_vNarratorPos = CustomPos;
            }
            
            m_vNarratorPos *= Stage.FixNoStretch;
            // The box sits at a fixed offset from the narrator, and each wrapped row pushes it 15
            // units further down.
            m_vTextBoxPos = m_vNarratorPos + new FixedVector2(15 * Stage.FixNoStretch, 65 * Stage.FixNoStretch);

            if(m_textNarrative == null)
            {
                m_textNarrative = new InfoText(m_world, Font, 
                                               Global.Consts.Tutorial.TextBox.Scale.Min*Global.Consts.Tutorial.TextBox.Scale.Ratio,
                                               m_nDepth + 2, EHorizontalAlignment.Center);
            }
            // Rows are counted against the first (one-row) box width, and that count chooses the
            // box texture.
            m_nRowCount = m_textNarrative.GetRowCount(Text, Font,
                                                      m_elements.m_texTextBoxes[0].Width * Stage.FixNoStretch);

            if(m_spriteNarrator == null)
            {
                m_spriteNarrator = m_world.Sprites.Create();
                
            }
            m_spriteNarrator.Texture  = m_elements.m_texNarrators[(Int32)m_eNarrator];
            m_spriteNarrator.ResizeToTextureFixNoStretch();
            m_spriteNarrator.Depth          = m_nDepth;
            m_spriteNarrator.Scale          = Global.Consts.Tutorial.Narrator.Scale.LinearMin;
            m_spriteNarrator.CenterPos      = m_vNarratorPos;
            
            var vExtraOffset = new FixedVector2(0,
                                                    (m_nRowCount*15) * Stage.FixNoStretch);
            m_vTextBoxPos += vExtraOffset;
            
            if(Text != String.Empty)
            {
                if(m_spriteTextBox == null)
                {
                    m_spriteTextBox = m_world.Sprites.Create();
                }
                switch(m_nRowCount)
                {
                    case 1:
                        m_spriteTextBox.Texture  = m_elements.m_texTextBoxes[0];
                        break;
                    case 2:
                        m_spriteTextBox.Texture  = m_elements.m_texTextBoxes[1];
                        break;
                    case 3:
                        m_spriteTextBox.Texture  = m_elements.m_texTextBoxes[2];
                        break;
                    case 4:
                    default:
                        m_spriteTextBox.Texture  = m_elements.m_texTextBoxes[3];
                        break;
                }

                m_spriteTextBox.ResizeToTextureFixNoStretch();
                
                // Past four rows the largest box gets 24 extra units of height for each extra row.
                if(m_nRowCount > 4)
                {
                    m_spriteTextBox.Height += (24 * (m_nRowCount - 4)) * Stage.FixNoStretch;
                }

                m_spriteTextBox.Depth = m_nDepth + 1;
                m_spriteTextBox.Scale = Global.Consts.Tutorial.TextBox.Scale.Min;

                var vSize = new FixedVector2(m_spriteTextBox.Width, m_spriteTextBox.Height);
                var vNarrativePos = m_vTextBoxPos + new FixedVector2(0, 2*Stage.FixNoStretch);
                m_textNarrative.SetText(vNarrativePos, vSize, this.Text);
                
                m_spriteTextBox.CenterPos = m_vTextBoxPos;
                m_spriteTextBox.Rotation  = m_fTextRotation;

                m_spriteNarrator.Alpha = 1.0f;
                m_spriteTextBox.Alpha = 1.0f;
                m_textNarrative.SetAlpha(1.0f);

                m_textNarrative.SetRotation(m_fTextRotation);
                
                // The whole screen becomes the click-blocked area while the story is shown.
                m_narrativeArea = new FixedRect(FixedRect.MinMaxRect(0, 0, Stage.ScreenWidth, Stage.ScreenHeight));
            }

            m_spriteNarrator.Scale = GetScale(m_narratorAppearingPhase.Value)*Global.Consts.Tutorial.Narrator.Scale.Final;
            // With empty text m_spriteTextBox is never created on the first show, so this line
            // throws; it also sets the starting scale before Update animates it.
            m_spriteTextBox.Scale = GetScale(m_textBoxAppearingPhase.Value)*Global.Consts.Tutorial.TextBox.Scale.Final;
            m_textNarrative.OverallScale = m_spriteTextBox.Scale*Global.Consts.Tutorial.TextBox.Scale.Ratio;
        }        
    }

    /// Waits for a custom amount of time.
    /// Use this function to update the amount of time that the waiting phase lasts.
    public void Wait(FixedPoint fDuration)
    {
        m_fWaitDuration = fDuration;
        m_waitPhase.Value = Phase.MIN;
    }

    /// Waits for the default amount of time.
    public void Wait()
    {
        Wait(Global.Consts.Tutorial.DefaultWait);
    }

    /// <summary>
    /// A linear rise plus a bump of Sin(p^3*PI), which peaks near p≈0.79 and ends at 0, giving an
    /// overshoot before the linear end value.
    /// </summary>
    protected FixedPoint GetScale(FixedPoint phaseValue)
    {
        FixedPoint linearPart = MathFixed.Lerp(Global.Consts.Tutorial.Narrator.Scale.LinearMin,
                                               Global.Consts.Tutorial.Narrator.Scale.LinearMax,
                                               phaseValue);

        FixedPoint sinusoidalPart = MathFixed.Sin(phaseValue*phaseValue*phaseValue*MathFixed.PI)*
                            Global.Consts.Tutorial.Narrator.Scale.SinMult;

        return linearPart + sinusoidalPart;
    }
     
    public void Update(FixedPoint fDeltaTime, Stylus stylus)
    {        
        var tutorial = m_battle.Tutorial;

        if(m_ignoreClicksPhase.IsAtMax())
        {   
            if(Skippable && 
               m_relatedButtons.FindButtonAtPoint(stylus.PosX, stylus.PosY) == null)
            {
                stylus.DisabledClickArea = m_narrativeArea;
                // Skips only on a rising click edge, so a held press is not counted again on later
                // frames.
                if(stylus.ClickAttempt && 
                   m_bPreviousClick != stylus.ClickAttempt)
            	{
                    m_battle.StoryManager.Skip();
                    if (tutorial != null && tutorial.FollowPhase.Value != Phase.MIN)
                    {
                        tutorial.FollowPhase.Value = Phase.MAX;                       
                    }

                    HideStory();                    
            	}
                                    
                m_bPreviousClick = stylus.ClickAttempt;
            }
            else if (stylus.IsDown)
			{
				m_bTapAttempt = true;
			}
			
			if(m_textBoxAppearingPhase.IsAtMax() &&
               m_showPhase.IsAtMax() &&
               Visible && m_bHideable)
            {
            	UpdateTextContinue(fDeltaTime);
            }
        } else
        {
            m_ignoreClicksPhase.Increment(fDeltaTime, Global.Consts.Tutorial.IgnoreClicksDuration);
        }

		if(m_showPhase.IsAtMax())
        {
            // With no wait duration set, the wait phase ends as soon as showing ends.
            if (m_fWaitDuration <= 0)
            {
                m_waitPhase.Value = Phase.MAX;
            }
            else
            {
                m_waitPhase.Increment(fDeltaTime, m_fWaitDuration);
            }
        } else
        {
            m_showPhase.Increment(fDeltaTime, m_fShowDuration);

            m_spriteNarrator.Scale = GetScale(m_narratorAppearingPhase.Value)*Global.Consts.Tutorial.Narrator.Scale.Final;
            m_narratorAppearingPhase.Increment(fDeltaTime,
                                               Global.Consts.Tutorial.Narrator.FadeInDuration);

            // The text box starts growing only once the narrator is far enough into its
            // appearance.
            if(m_narratorAppearingPhase.Value >= Global.Consts.Tutorial.TextBox.StartPhase)
            {
                m_spriteTextBox.Scale = GetScale(m_textBoxAppearingPhase.Value)*Global.Consts.Tutorial.TextBox.Scale.Final;
        
                m_textNarrative.OverallScale = m_spriteTextBox.Scale*Global.Consts.Tutorial.TextBox.Scale.Ratio;
                m_textBoxAppearingPhase.Increment(fDeltaTime, 
                                                  Global.Consts.Tutorial.TextBox.FadeInDuration);
            }

            if(m_narratorAppearingPhase.Value >= Global.Consts.Tutorial.Arrow.StartPhase
            && tutorial != null)
            {
                tutorial.MakeArrowsAppear = true;
            }
		}
    }
        
    public void HideStory()
    {
        if(Visible && m_bHideable)
        {
        	Visible = false;
        	if(m_bHideNarrator)
        	{
                m_spriteNarrator.Alpha = 0;
        	}
            m_spriteTextBox.Alpha = 0;
            m_textNarrative.SetAlpha(0);
            m_textContinue.Alpha = 0;
            
            // Forcing the show phase to max stops the appear animation in Update.
            m_showPhase.Value = Phase.MAX;
        }        
    }
    
	public void ShowStory()
    {
		Visible = true;
		m_spriteNarrator.Alpha = 1;
        m_spriteTextBox.Alpha = 1;
        m_textNarrative.SetAlpha(1);
        m_textContinue.Alpha = 1;
        
        m_showPhase.Value = Phase.MAX;
    }

    // Useful for rendering a capture shot of the story without drawing it
    public void PauseStory()
    {
        if(Visible)
        {
            m_spriteNarrator.Alpha = 0;
            m_spriteTextBox.Alpha = 0;
            m_textNarrative.SetAlpha(0);
            // Remembers whether the prompt was fully visible; a mid-flash alpha counts as hidden.
            m_bPrevContinueVisible = m_textContinue.Alpha == 1;
        }
        m_textContinue.Alpha = 0;
    }
    
    // Restores alpha to previous value
    public void UnpauseStory()
    {
        if(Visible)
        {
            m_spriteNarrator.Alpha = 1;
            m_spriteTextBox.Alpha = 1;
            m_textNarrative.SetAlpha(1);
            m_textContinue.Alpha = m_bPrevContinueVisible ? 1 : 0;
        }
    }

    /// <summary>
    /// Ends both show and wait; does nothing while the story is not hideable.
    /// </summary>
    public void Skip()
    {
        if(m_bHideable)
        {
            m_showPhase.Value = Phase.MAX;
            m_waitPhase.Value = Phase.MAX;
        }
    }
    
    protected void UpdateTextContinue(FixedPoint fDeltaTime)
    {
        if(m_bHideable)
        {
            m_flashPhase.IncrementCycled(fDeltaTime, Global.Consts.Tutorial.ContinueFlashDuration);
            
            // Sine of the cycled phase gives one bright flash per cycle, never below
            // ContinueFlashMinAlpha.
            FixedPoint sinAlpha = MathFixed.Sin(m_flashPhase.Value*MathFixed.PI);
    
            m_textContinue.Alpha = MathFixed.Lerp(Global.Consts.Tutorial.ContinueFlashMinAlpha,
                                                  1, sinAlpha);
        } else
        {
            m_textContinue.Alpha = 0;
        }
    }
}
