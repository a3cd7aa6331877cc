/*
 * Plays the end-of-campaign victory screen, then returns the player to their side's campaign map.
 * SetupWorld starts the victory music, builds the background and a full-screen fade rectangle, and
 * begins a fade-in. Each UpdateWorld calls SpawnAllFinalTexts, which starts the next of the four
 * localized lines only after the previous line has finished spawning. Each line gets a
 * half-transparent shadow copy. After the last line, a single "Great" button is created. Clicking
 * it adds a loading texture, text and logo and starts a fade-out. OnFadeFinished loads the
 * campaign map only after the button exists, so the end of the opening fade-in does nothing.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// The screen shown at the end of the campaign.
/// </summary>
public class EndCampaignScreen : Stage
{
    public FastTexture m_texPureWhite;
    public FastTexture m_texLoading;
    public FastTexture m_texBattleTowersLogo;
    public FastTexture m_texBtnDone;
    public FastTexture m_texBackground;
    public UnityEngine.AudioClip m_sndMenuClick;
    public UnityEngine.AudioClip m_musicVictory;

    protected Fade m_fade;
    protected World m_world;
    protected RelatedButtons m_relatedButtons;
    protected Text m_textLoading;
    protected Sprite2D m_spriteBackground;
    private Sprite2D m_spriteBattleTowersLogo;
    protected Button m_btnDone;

    protected readonly List<LettersManager> m_lettersManagersList = new List<LettersManager>();
    protected readonly List<LettersManager> m_letterShadowsManagersList = new List<LettersManager>();
    /// <summary>
    /// Holds one y position per final text, read by the same index as m_strFinalTextsArray and
    /// scaled by FixY. It must have at least as many entries as there are texts.
    /// </summary>
    protected readonly FixedPoint[] m_fFinalTextsHeightArray = { 100f, 200f, 250f, 300f };
    /// <summary>
    /// Index of the next text to spawn. It runs from 0 up to the number of texts.
    /// </summary>
    protected int m_nFinalText;
    protected string[] m_strFinalTextsArray;
    protected CommonElements m_commonElements;
    /// <summary>
    /// Set once the button has been created. It stops the button from being created twice and lets
    /// OnFadeFinished tell the closing fade-out apart from the opening fade-in.
    /// </summary>
    protected bool m_bFinalMainMenuButtonVisible;

    public enum EDepth
    {
        D00_Default,
        D01_Background,
        D02_Results,
        D03_Button,
        D19_Fade,
        D20_AboveFade,
        D21_Topmost,
        MAX
    }

    public void SetupFastTextures()
    {
        m_texBackground.Setup(1f);
        m_texBtnDone.Setup(0.66667f);  // size of 256x256
        m_texLoading.Setup(1f);
        m_texPureWhite.Setup(1f);
        m_texBattleTowersLogo.Setup(0.71289f);
    }

    public override void SetupWorld(World world)
    {
        base.SetupWorld(world);

        SetupFastTextures();

        // The array order is the display order. Index i is paired with m_fFinalTextsHeightArray[i]
        // for its y position.
        m_strFinalTextsArray = new string[] {
            SharedState.Texts.GetText("Congratulations"),
            SharedState.Texts.GetText("YouHaveDefeated"),
            SharedState.Texts.GetText("ThisProvesYourWisdom"),
            SharedState.Texts.GetText("FromNowOn")
        };

        m_world = world;

        m_commonElements = ElementsManager.GetElements<CommonElements>("CommonElements", SharedState.Side);
        ElementsManager.SetupTextures(m_commonElements);

        Game.MusicPlayer.clip = m_musicVictory;
        Game.MusicPlayer.Play();

        // Setup button events
        m_relatedButtons = new RelatedButtons(Game.Stylus, Game.SoundPlayer);

        {
            m_spriteBackground = world.Sprites.Create();
            m_spriteBackground.Texture = m_texBackground;
            m_spriteBackground.ResizeToFullScreenKeepAspectRatio();
            m_spriteBackground.Depth = (int)EDepth.D01_Background;
        }

        // fade before showing the continue button and after having clicked it
        {
            Rectangle2D fadeSprite = world.Rectangles.Create();
            fadeSprite.ResizeToFullScreen();
            fadeSprite.Alpha = 0f;
            fadeSprite.Depth = (int)EDepth.D19_Fade;

            m_fade = new Fade(fadeSprite);

            // OnFadeFinished is subscribed here, so it also fires when the fade-in below ends. At
            // that point the button flag is still false and nothing loads.
            m_fade.FinishedEvent += OnFadeFinished;
            UpdateEvent += m_fade.Update;
            m_fade.StartFading(SharedState.Side, Fade.Type.FadeIn);
        }
    }

    /// <summary>
    /// Measures every final text at subtitle size, 0.85 times FixX, and keeps the widest. If that
    /// width exceeds 95% of the screen width, the result shrinks all lines by the same ratio. For
    /// example, with ScreenWidth 800 the limit is 760, so a widest line of 950 gives 0.8. Lines
    /// that fit return 1. Every line is measured on each call, so all lines share one multiplier.
    /// </summary>
    protected FixedPoint GetWidthMult()
    {
        FixedPoint fMaxTextWidth = 0;
        FixedPoint fSubtitleSizeFactor = 0.85f;

        //  calculate bold text width for each line
        //  because if the line is too long, we will need to lower the font size. else, text will go outside screen limits
        for (int i = 0; i < m_strFinalTextsArray.Length; i++)
        {
            FixedPoint fTextWidth;
            FixedPoint fTextHeight; // will be ignored
            m_commonElements.FontMain.GetTextSize(out fTextWidth, out fTextHeight, m_strFinalTextsArray[i]);
            fMaxTextWidth = MathFixed.Max(fMaxTextWidth, fTextWidth * FixX * fSubtitleSizeFactor);
        }

        FixedPoint fWidthMult = 1;

        FixedPoint fMaxTextWidthOnScreen = ScreenWidth * 0.95f;
        if (fMaxTextWidth > fMaxTextWidthOnScreen)
        {
            fWidthMult = fMaxTextWidthOnScreen / fMaxTextWidth;
        }

        return fWidthMult;
    }

    protected void SpawnAllFinalTexts()
    {
        // if current text is finished being spawn
        if (m_lettersManagersList.Count == 0 || !m_lettersManagersList[m_lettersManagersList.Count - 1].IsSpawning())
        {
            // spawn next text
            if (m_nFinalText < m_strFinalTextsArray.Length)
            {
                FixedPoint fWidthMult = GetWidthMult(); // calculate text scaling in case its bold text is too long to fit in screen

                FixedPoint fSubtitleSizeFactor = 0.85f; // text will be slightly smaller to fit screen better

                bool withChaos = (SharedState.Side == ESide.Chaos);
                // Any side other than Chaos uses the Order line offset and font colour.
                FixedPoint fNextLineOffsetY = (withChaos ? Global.Consts.Story.TextWindow.NextLineOffsetY.Chaos : Global.Consts.Story.TextWindow.NextLineOffsetY.Order) * FixY;
                UnityEngine.Color sideFontColour = (withChaos ? Global.Consts.UI.FontColour.StoryChaosText : Global.Consts.UI.FontColour.StoryOrderText);
                // The main text uses depth 3, and its shadow below uses depth 2.
                LettersManager currentLetterManager = new LettersManager(World, m_commonElements.FontMain, fNextLineOffsetY, sideFontColour, fSubtitleSizeFactor, (int)EDepth.D03_Button);

                string strText = m_strFinalTextsArray[m_nFinalText];

                FixedVector2 spawnPos = new FixedVector2(ScreenWidth / 2, m_fFinalTextsHeightArray[m_nFinalText] * FixY);

                // delay for all the next texts besides the first one
                // (first one is spawn right away)
                if (m_nFinalText > 0)
                {
                    // The first text keeps the manager's default delay. Every later text waits the
                    // configured gap.
                    currentLetterManager.DelayBeforeFirstText = Global.Consts.UI.EndGame.NextFinalTextDelays;
                }

                currentLetterManager.SpawnCenteredText(strText, spawnPos, fWidthMult);

                // The newest entry in this list gates the next spawn on the following frame.
                m_lettersManagersList.Add(currentLetterManager);

                // increment text count
                m_nFinalText++;

                //////////////////////////////////////////////
                // Add Shadow to text
                //////////////////////////////////////////////
                UnityEngine.Color dropShadowColour = new UnityEngine.Color(0f, 0f, 0f, 0.5f);
                LettersManager currentTextShadowManager = new LettersManager(World, m_commonElements.FontMain, fNextLineOffsetY, dropShadowColour, fSubtitleSizeFactor, (int)EDepth.D02_Results);
                // The shadow is the same string, in black at alpha 0.5, offset by 2 times FixX and
                // 1 times FixY from the main text.
                FixedVector2 dropShadowSpawnPos = spawnPos + new FixedVector2(2 * FixX, 1 * FixY);

                // make shadow appear always at the same time than the main text
                currentTextShadowManager.DelayBeforeFirstText = currentLetterManager.DelayBeforeFirstText;

                currentTextShadowManager.SpawnCenteredText(strText, dropShadowSpawnPos, fWidthMult);

                // manage shadow appearance and disappearance at the same time as the text
                m_letterShadowsManagersList.Add(currentTextShadowManager);
            }
            // enable button when all texts are spawn
            else if (!m_bFinalMainMenuButtonVisible)
            {
                // create final text button
                DualSpriteWithText buttonSprite = new DualSpriteWithText(m_world, m_texBtnDone, new FastTexture[] { m_commonElements.m_texBtnEmpty[0] }, m_commonElements.FontMain, this.SharedState.Side);
                buttonSprite.TextValue = SharedState.Texts.GetText("Great");
                buttonSprite.TextScaleMult = 0.5f;
                buttonSprite.Depth = (int)EDepth.D03_Button;
                buttonSprite.CenterPos = new FixedVector2(ScreenWidth / 2, 425f * FixY);

                m_btnDone = ButtonFactory.CreateMainMenuButton(buttonSprite);
                // The Initial, Done and Vanished states are moved 170 times FixY from the 425
                // times FixY centre, and Done and Vanished are scaled to 0.6. The button therefore
                // animates in from and out to that offset pose.
                m_btnDone.State(Button.EStableState.Initial).PositionY += 170f * FixY;
                m_btnDone.State(Button.EStableState.Done).PositionY += 170f * FixY;
                m_btnDone.State(Button.EStableState.Done).Scale = 0.6f;
                m_btnDone.State(Button.EStableState.Vanished).PositionY += 170f * FixY;
                m_btnDone.State(Button.EStableState.Vanished).Scale = 0.6f;

                m_btnDone.TransitionState = Button.ETransitionState.Initial;
                m_btnDone.DelayBeforeAppearing = Global.Consts.UI.EndGame.DelayBeforeFinalMainMenuButton;
                // The button starts at the Initial transition with its phase at minimum, and
                // UpdateSurface applies that pose before the first frame.
                m_btnDone.Phase.Value = Phase.MIN;
                m_btnDone.UpdateSurface();

                m_btnDone.OnClickEvent += OnFadeOutToCampaignMap;
                m_btnDone.ClickSound = m_sndMenuClick;

                m_relatedButtons.Add(m_btnDone);
                // The group starts updating only here, once its only button exists.
                UpdateEvent += m_relatedButtons.Update;

                m_bFinalMainMenuButtonVisible = true;
            }
        }
    }

    /// <summary>
    /// Both lists keep every manager, including finished ones, and all of them are updated each
    /// frame.
    /// </summary>
    protected void UpdateLettersAndShadowsManagers(FixedPoint fDeltaTime)
    {
        // update letters
        foreach (LettersManager lettersManager in m_lettersManagersList)
        {
            lettersManager.Update(fDeltaTime);
        }

        // update shadows
        foreach (LettersManager lettersManager in m_letterShadowsManagersList)
        {
            lettersManager.Update(fDeltaTime);
        }
    }

    protected void StartFadeoutToLoadingScreen()
    {
        // The loading texture is placed at depth 20, above the fade rectangle at 19. The loading
        // text and logo are placed above that, at 21.
        m_fade.SetFadeTexture(World, m_texLoading, false, true, (int)EDepth.D20_AboveFade);

        // Once these are non-null, UpdateWorld ties their alpha to the fade's visual phase, so
        // they appear together with the fade-out.
        m_textLoading = Global.Helper.CreateLoadingText(m_world, SharedState.Texts, m_commonElements.FontSmall, SharedState.Side, 0, (int)EDepth.D21_Topmost);
        m_spriteBattleTowersLogo = Global.Helper.CreateLoadingLogo(m_world, m_texBattleTowersLogo, 0, (int)EDepth.D21_Topmost);

        m_fade.StartFading(SharedState.Side, Fade.Type.FadeOut);
    }

    protected void OnFadeOutToCampaignMap(object sender, EventArgs e)
    {
        StartFadeoutToLoadingScreen();
    }

    protected void OnFadeFinished(object sender, EventArgs e)
    {
        if (m_bFinalMainMenuButtonVisible)
        {
            // The stage name is built the same way ChooseSide builds it, for example
            // "CampaignMapOrder". The shared state is written before the level loads.
            SharedState.NextStageName = "CampaignMap" + SharedState.Side.ToString();
            Game.WriteSharedState();
            Game.LoadLevel("CampaignMap" + SharedState.Side.ToString());
        }
    }

    public override void UpdateWorld(World world, FixedPoint fDeltaTime)
    {
        base.UpdateWorld(world, fDeltaTime);

        // when fading, handle alphas of texts and flag
        if (m_textLoading != null)
        {
            m_textLoading.Alpha = m_fade.VisualPhase.Value;
        }
        if (m_spriteBattleTowersLogo != null)
        {
            m_spriteBattleTowersLogo.Alpha = m_fade.VisualPhase.Value;
        }

        // spawn next text if it is time to do so
        SpawnAllFinalTexts();

        // update letters animations
        UpdateLettersAndShadowsManagers(fDeltaTime);
    }
}
