/*
 * Shows a social-network tab with a check box that slides out from the mission panel's edge. The
 * constructor builds the background and check sprites, registers the check button with the panel's
 * related buttons and leaves it inactive. ShowAfterDelay restores the remembered checked state,
 * resets both phases and activates the button. Each Update waits out the delay, then advances the
 * slide-in and repositions relative to the panel. Toggling writes the choice back to SharedState
 * for the matching network.
 */
using System;

public class SocialNetworkCheckBox
{
    public enum ESocialNetwork { Facebook, Twitter };

    public SocialNetworkCheckBox(SharedState sharedState, World world, Panel missionPanel, FastTexture[] texVirality, ESocialNetwork eSocialNetwork, FixedVector2 vEdgeOffset, int nDepth)
    {
        m_sharedState = sharedState;
        m_bFacebook = (eSocialNetwork == ESocialNetwork.Facebook);

        m_spriteBackground = world.Sprites.Create();
        // Slot 0 or 1 of the texture array picks the background by network; slot 2 is the check
        // mark.
        m_spriteBackground.Texture = texVirality[m_bFacebook ? 0 : 1];
        m_spriteBackground.ResizeToTextureFixNoStretch();
        m_spriteBackground.Depth = nDepth;

        m_spriteCheckBox = world.Sprites.Create();
        m_spriteCheckBox.Texture = texVirality[2];
        m_spriteCheckBox.ResizeToTextureFixNoStretch();
        m_spriteCheckBox.Depth = nDepth + 1;

        m_btnCheck = ButtonFactory.CreateMainMenuButton(m_spriteCheckBox);
        m_btnCheck.OnClickEvent += OnCheckBoxToggle;
        m_btnCheck.LargerSensitivityArea = 3.3f;
        m_btnCheck.SetScaleForAllStates(1.0f);
        m_btnCheck.Active = false;

        missionPanel.RelatedButtons.Add(m_btnCheck);

        m_missionPanel = missionPanel;
        m_vEdgeOffset = vEdgeOffset;
        m_vVisibleOffset = new FixedVector2(m_spriteBackground.Width * -0.3f, 0);
        m_vHiddenOffset = new FixedVector2(m_spriteBackground.Width * 0.6f, 0);

        if (m_bFacebook)
        {
            m_vCheckBoxOffset = new FixedVector2(m_spriteBackground.Width * -0.275f, m_spriteBackground.Height * -0.20f);
        }
        else
        {
            m_vCheckBoxOffset = new FixedVector2(m_spriteBackground.Width * -0.275f, m_spriteBackground.Height * -0.23f);
        }

        // m_bChecked starts true so this assignment passes the change test and the check mark's
        // alpha is actually set to 0.
        Checked = false;

        Update(0);
    }

    public Phase PhaseVisibility { get { return m_phaseVisibility; } }
    public bool Checked
    {
        get { return m_bChecked; }
        set
        {
            if (m_bChecked != value)
            {
                m_bChecked = value;

                // Unchecked is shown by making the check button fully transparent rather than by
                // swapping textures.
                m_btnCheck.SetAlphaForAllStates(m_bChecked ? 1 : 0);
            }
        }
    }

    private void OnCheckBoxToggle(object sender, EventArgs e)
    {
        Checked = !m_bChecked;

        if (m_bFacebook)
        {
            m_sharedState.LastFacebookBoxChecked = Checked;
        }
        else
        {
            m_sharedState.LastTwitterBoxChecked = Checked;
        }

        // Any toggle also turns off ShowShareWithFriends in the shared state.
        m_sharedState.ShowShareWithFriends = false;
    }

    public void ShowAfterDelay(FixedPoint fInitialDelay)
    {
        Checked = m_bFacebook ? m_sharedState.LastFacebookBoxChecked : m_sharedState.LastTwitterBoxChecked;
        m_fInitialDelay = fInitialDelay;
        m_phaseInitialDelay.Value = 0;
        m_phaseVisibility.Value = 0;
        m_btnCheck.Active = true;
    }

    public void Update(FixedPoint fDeltaTime)
    {
        m_phaseInitialDelay.Increment(fDeltaTime, m_fInitialDelay);
        if (m_phaseInitialDelay.IsAtMax())
        {
            // The slide-in runs over 0.4 once the delay phase reaches its maximum.
            m_phaseVisibility.Increment(fDeltaTime, 0.4f);
        }

        UpdatePositions();
    }

    private void UpdatePositions()
    {
        // The sine term is zero at phase 0 and 1, so the ends land exactly on the hidden and
        // visible offsets. In between it bends the motion away from a straight linear slide.
        FixedPoint fVisibility = m_phaseVisibility.Value + m_phaseVisibility.InvValue *
            MathFixed.Sin(MathFixed.PI * (m_phaseVisibility.Value * m_phaseVisibility.Value));

        // Moves from +0.6 to -0.3 background widths, a travel of 0.9 widths along x.
        FixedVector2 vOffset = m_vHiddenOffset + (m_vVisibleOffset - m_vHiddenOffset) * fVisibility;

        m_spriteBackground.CenterPos = m_missionPanel.CenterPos + m_vEdgeOffset + vOffset;

        m_btnCheck.SetPositionForAllStates(m_spriteBackground.CenterPos + m_vCheckBoxOffset);
        m_btnCheck.UpdateSurface();
    }

    private readonly SharedState m_sharedState;
    private readonly bool m_bFacebook;
    private readonly Panel m_missionPanel;
    private readonly FixedVector2 m_vEdgeOffset;
    private readonly FixedVector2 m_vVisibleOffset;
    private readonly FixedVector2 m_vHiddenOffset;
    private readonly FixedVector2 m_vCheckBoxOffset;

    private readonly Sprite2D m_spriteBackground;
    private readonly Sprite2D m_spriteCheckBox;
    private readonly Button m_btnCheck;

    private readonly Phase m_phaseInitialDelay = new Phase();
    private FixedPoint m_fInitialDelay = FixedPoint.MaxValue;

    private readonly Phase m_phaseVisibility = new Phase();
    private bool m_bChecked = true;
}
