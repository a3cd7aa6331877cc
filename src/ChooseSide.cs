/*
 * Builds the side-selection screen and sends the player to the chosen side's campaign map.
 * SetupWorld lays out a full-screen background, a title box, Order and Chaos buttons with their
 * localized labels, and two pin buttons. All four buttons join one RelatedButtons group, and the
 * stage's UpdateEvent drives that group every frame. Clicking Order or Chaos stores the side in
 * the shared state, writes the shared state and loads the level named "CampaignMap" plus the side
 * name.
 */
using UnityEngine;

/// <summary>
/// The Stage where the player chooses either Order or Chaos.
/// </summary>
public class ChooseSide : Stage
{
    public Texture2D Background;
    public Texture2D ChooseYourSideBox;
    public Texture2D ChooseOrder;
    public Texture2D ChooseChaos;
    public Texture2D PinOrder;
    public Texture2D PinChaos;

    /// <summary>
    /// Owns the four buttons as one group. It is created in SetupWorld, so it stays null until the
    /// stage's world has been set up.
    /// </summary>
    private RelatedButtons m_relatedButtons;

    /// <summary>
    /// The enum order sets the depth numbers: background 1, title 2, and 3 for both labelled
    /// buttons and both pins.
    /// </summary>
    public enum EDepth
    {
        D00_Default,
        D01_Background,
        D02_ChooseYourSide,
        D03_Buttons,
        MAX,
    }

    /// <summary>
    /// Sets up the world of the Stage.
    /// </summary>
    public override void SetupWorld(World world)
    {
        base.SetupWorld(world);

        // Load sounds
        CommonElements commonElements = ElementsManager.GetElements<CommonElements>("CommonElements", this.Game.SharedState.Side);
        // The common textures are set up here, before the font is handed to any SpriteWithText.
        ElementsManager.SetupTextures(commonElements);
        AudioClip clickSound = new AudioClip();

        // Create objects
        Sprite2D backgroundSprite = world.Sprites.Create();
        backgroundSprite.Texture = new FastTexture(Background, 1f);
        backgroundSprite.ResizeToFullScreen();
        backgroundSprite.Depth = (int)EDepth.D01_Background;

        SpriteWithText chooseYourSideSprite = new SpriteWithText(world, new FastTexture(ChooseYourSideBox, 1f), commonElements.FontMain);
        chooseYourSideSprite.TextValue = "Choose Your Side";
        // The title box is a fixed 250 by 250 in size. Only its position is scaled by the FixX and
        // FixY factors.
        chooseYourSideSprite.Width = 250;
        chooseYourSideSprite.Height = 250;
        chooseYourSideSprite.Depth = (int)EDepth.D02_ChooseYourSide;
        chooseYourSideSprite.CenterPos = new FixedVector2(Stage.ScreenWidth / 2, 100 * Stage.FixY);

        SpriteWithText chooseOrderSprite = new SpriteWithText(world, new FastTexture(ChooseOrder, 1f), commonElements.FontMain);
        chooseOrderSprite.TextValue = this.Game.SharedState.Texts.GetText("Order");
        chooseOrderSprite.Width = 240 * Stage.FixX;
        chooseOrderSprite.Depth = (int)EDepth.D03_Buttons;
        // The two side buttons mirror each other on the x axis: 200 and 600 times FixX add up to
        // 800 times FixX. The pins below do the same with 50 and 750.
        chooseOrderSprite.CenterPos = new FixedVector2(200 * Stage.FixX, 400 * Stage.FixY);

        SpriteWithText chooseChaosSprite = new SpriteWithText(world, new FastTexture(ChooseChaos, 1f), commonElements.FontMain);
        chooseChaosSprite.TextValue = this.Game.SharedState.Texts.GetText("Chaos");
        chooseChaosSprite.Width = 240 * Stage.FixX;
        chooseChaosSprite.Depth = (int)EDepth.D03_Buttons;
        chooseChaosSprite.CenterPos = new FixedVector2(600 * Stage.FixX, 400 * Stage.FixY);

        // The pins are created through Game.World, while the background uses the world passed into
        // SetupWorld.
        Sprite2D pinOrderSprite = this.Game.World.Sprites.Create();
        pinOrderSprite.Texture = new FastTexture(PinOrder, 1f);
        pinOrderSprite.Width = 75;
        pinOrderSprite.Height = 75;
        pinOrderSprite.CenterPos = new FixedVector2(50 * Stage.FixX, 400 * Stage.FixY);
        pinOrderSprite.Depth = (int)EDepth.D03_Buttons;

        Sprite2D pinChaosSprite = this.Game.World.Sprites.Create();
        pinChaosSprite.Texture = new FastTexture(PinChaos, 1f);
        pinChaosSprite.Width = 75;
        pinChaosSprite.Height = 75;
        pinChaosSprite.CenterPos = new FixedVector2(750 * Stage.FixX, 400 * Stage.FixY);
        pinChaosSprite.Depth = (int)EDepth.D03_Buttons;

        // Setup buttons
        m_relatedButtons = new RelatedButtons(Game.Stylus, Game.SoundPlayer);
        // Any click in the group triggers ResetRelatedButtons, which resets every member of the
        // group.
        m_relatedButtons.OnClickEvent += ResetRelatedButtons;
        // Hooking the group's Update into the stage update is what lets the buttons react to the
        // stylus at all.
        UpdateEvent += m_relatedButtons.Update;

        Button chooseOrderButton = ButtonFactory.CreateMainMenuButton(chooseOrderSprite);
        // All four buttons share one click sound instance.
        chooseOrderButton.ClickSound = clickSound;
        chooseOrderButton.OnClickEvent += OnButtonChooseOrderClick;
        m_relatedButtons.Add(chooseOrderButton);

        Button chooseChaosButton = ButtonFactory.CreateMainMenuButton(chooseChaosSprite);
        chooseChaosButton.ClickSound = clickSound;
        chooseChaosButton.OnClickEvent += OnButtonChooseChaosClick;
        m_relatedButtons.Add(chooseChaosButton);

        Button pinOrderlButton = ButtonFactory.CreateMainMenuButton(pinOrderSprite);
        pinOrderlButton.ClickSound = clickSound;
        pinOrderlButton.OnClickEvent += OnButtonPinOrderClick;
        m_relatedButtons.Add(pinOrderlButton);

        Button pinChaoslButton = ButtonFactory.CreateMainMenuButton(pinChaosSprite);
        pinChaoslButton.ClickSound = clickSound;
        pinChaoslButton.OnClickEvent += OnButtonPinChaosClick;
        m_relatedButtons.Add(pinChaoslButton);
    }

    private void ResetRelatedButtons(object sender, System.EventArgs e)
    {
        m_relatedButtons.Reset();
    }

    /// <summary>
    /// Stores the chosen side, then derives the next stage name from it. For example, ESide.Chaos
    /// gives "CampaignMapChaos".
    /// </summary>
    private void LoadCampaignMap(ESide eSide)
    {
        SharedState.Side = eSide;
        SharedState.NextStageName = "CampaignMap" + eSide.ToString();
        // The shared state is written before the level loads, so the next stage can read the new
        // side and stage name.
        Game.WriteSharedState();

        Game.LoadLevel("CampaignMap" + eSide.ToString());
    }

    private void OnButtonChooseOrderClick(object sender, System.EventArgs e)
    {
        LoadCampaignMap(ESide.Order);
    }

    private void OnButtonChooseChaosClick(object sender, System.EventArgs e)
    {
        LoadCampaignMap(ESide.Chaos);
    }

    private void OnButtonPinOrderClick(object sender, System.EventArgs e)
    {
    }

    private void OnButtonPinChaosClick(object sender, System.EventArgs e)
    {
    }
}
