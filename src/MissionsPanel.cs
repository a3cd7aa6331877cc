/// <summary>
/// Subclasses must assign BtnLeft and BtnRight before the first Update, which dereferences both
/// without a null check.
/// </summary>
public abstract class MissionsPanel : Panel
{
	protected readonly FastTexture[] m_texMissionsPanelPics;
	
	protected MissionsPanel(Stage stage, CommonElements commonElements, FastTexture[] texMissionsPanelPics, FastTexture texBtnClose,
                            MissionBars.ESpacing eSpacing, int nDepth)
	:
	base(stage, commonElements, 410 * Stage.FixNoStretch, 360 * Stage.FixNoStretch, " ", texBtnClose, nDepth)
	{
		m_texMissionsPanelPics = texMissionsPanelPics;
		m_texAllButtons = commonElements.m_texBtnEmpty;
		m_font = commonElements.FontMain;
		
		// CreateMissionBars is virtual and called from this constructor. An override runs before
		// the subclass's own constructor body, so it must not rely on that subclass's fields.
		this.MissionBars = CreateMissionBars(m_game, texMissionsPanelPics, commonElements.FontSmall, eSpacing, nDepth + 2);	
		
		HiddenPanelPos = new FixedVector2(Stage.ScreenWidth * 1.5f, 270 * Stage.FixY);
	}

	#region Properties
	
	public Button BtnLeft
	{
		get; protected set;
	}
	
	public Button BtnRight
	{
		get; protected set;
	}
	
	public MissionBars MissionBars
	{
		get; private set;
	}
	
	#endregion

	#region Public methods

	/// <summary>
	/// Override to supply a different bar implementation. The base version builds the default
	/// MissionBars with the given spacing and depth.
	/// </summary>
	protected virtual MissionBars CreateMissionBars(Game game, FastTexture[] texMissionsPanelPics, AngelFont font, MissionBars.ESpacing eSpacing, int nBarsDepth)
	{
		return new MissionBars(game, texMissionsPanelPics, font, eSpacing, nBarsDepth);
	}

	protected Button CreateMissionsButton(EMissionsPanelPic eButtonPicIndex, string strTextKey)
	{
		// The enum value is used directly as an array index, so it must lie within the texture
		// array passed to the constructor.
		FastTexture texMission = m_texMissionsPanelPics[(int)eButtonPicIndex];
		DualSpriteWithText spriteText = new DualSpriteWithText(World, texMission, m_texAllButtons, m_font, this.SharedState.Side);
		// Drawn three layers above the panel background so the label sits over both the background
		// and the mission bars at depth + 2.
		spriteText.Depth = SpritePanelBackground.Depth + 3;
		spriteText.TextValue = this.SharedState.Texts.GetText(strTextKey);
		spriteText.TextScaleMult = 0.50f;

		Button button = ButtonFactory.CreateMainMenuButton(spriteText);
		// Registering the button in the panel's group lets it share pressed-state handling with
		// the other panel buttons.
		this.RelatedButtons.Add(button);
		return button;
	}

	public string GetMapName()
    {
		Texts texts = this.SharedState.Texts;
        // Any side other than Order gets the Chaos map names.
        return this.SharedState.Side != ESide.Order ? GetChaosMapName(texts) : GetOrderMapName(texts);
    }
    
    private string GetChaosMapName(Texts texts)
    {
        // Map numbers 0 to 19 have names. Any other value yields an empty title rather than an
        // error.
        switch (this.SharedState.MapNumber)
        {
            case 0:
                return texts.GetText("FirstEncounters");
            case 1:
                return texts.GetText("DullBones");
            case 2:
                return texts.GetText("CursedForest");
            case 3:
                return texts.GetText("InTheShadows");
            case 4:
                return texts.GetText("BloodyRituals");
            case 5:
                return texts.GetText("TheDesert");
            case 6:
                return texts.GetText("RockyPath");
            case 7:
                return texts.GetText("ForsakenLands");
            case 8:
                return texts.GetText("TheGreatWaters");
            case 9:
                return texts.GetText("MountainAmbush");
            case 10:
                return texts.GetText("SteepMountains");
            case 11:
                return texts.GetText("StoneGuardians");
            case 12:
                return texts.GetText("ForgottenFarmlands");
            case 13:
                return texts.GetText("ObelisksOfPower");
            case 14:
                return texts.GetText("OnTheOtherSide");
            case 15:
                return texts.GetText("IronskinOnslaught");
            case 16:
                return texts.GetText("LootlessInn");
            case 17:
                return texts.GetText("AncientStatues");
            case 18:
                return texts.GetText("VillageOutskirts");
            case 19:
                return texts.GetText("TheLairOfMetalskins");
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Same 0 to 19 range as the Chaos list, with its own text keys. Both lists must grow together
    /// if maps are added.
    /// </summary>
    private string GetOrderMapName(Texts texts)
    {
        switch (this.SharedState.MapNumber)
        {
            case 0:
                return texts.GetText("FirstSteps");
            case 1:
                return texts.GetText("OnTheLongRoad");
            case 2:
                return texts.GetText("MythicalStatues");
            case 3:
                return texts.GetText("AbandonedInn");
            case 4:
                return texts.GetText("CairnStones");
            case 5:
                return texts.GetText("NearTheBridge");
            case 6:
                return texts.GetText("ForgottenObelisks");
            case 7:
                return texts.GetText("RazedFarmlands");
            case 8:
                return texts.GetText("TreacherousPlains");
            case 9:
                return texts.GetText("ValleyOfDeath");
            case 10:
                return texts.GetText("TwistedPath");
            case 11:
                return texts.GetText("CloseToTheShore");
            case 12:
                return texts.GetText("DesertedFlatlands");
            case 13:
                return texts.GetText("RockySteppes");
            case 14:
                return texts.GetText("LifelessLands");
            case 15:
                return texts.GetText("NastyRituals");
            case 16:
                return texts.GetText("EndlessShadows");
            case 17:
                return texts.GetText("DeadForest");
            case 18:
                return texts.GetText("RottenBones");
            case 19:
                return texts.GetText("ChaosStronghold");
            default: return string.Empty;
        }
    }

	/// <summary>
	/// Call after the map or mission progress changes. The title and bar values are not refreshed
	/// by Update.
	/// </summary>
	public void UpdateMissions()
	{
		Title = GetMapName();
		this.MissionBars.UpdateValues();
    }
	
	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);
		
		if (this.MissionBars != null)
        {
			this.MissionBars.Update(fDeltaTime, this.CenterPos);
		}		
		
		// Places the button's bottom edge 28 below the panel background's bottom edge. Half the
		// background height minus half the button height puts the edges level, then 28 more is
		// added. The left button sits 90 left of centre and the right one 95 right.
		BtnLeft.SetPositionForAllStates(this.CenterPos + new FixedVector2(-90.0f * Stage.FixNoStretch, SpritePanelBackground.Height * 0.5f - BtnLeft.Entity.Height * 0.5f + 28 * Stage.FixNoStretch));
		BtnLeft.UpdateSurface();
		
		BtnRight.SetPositionForAllStates(this.CenterPos + new FixedVector2(95.0f * Stage.FixNoStretch, SpritePanelBackground.Height * 0.5f - BtnRight.Entity.Height * 0.5f + 28 * Stage.FixNoStretch));	
		BtnRight.UpdateSurface();
	}
	
	#endregion
	
	#region Data
	
	readonly FastTexture[] m_texAllButtons;
	readonly AngelFont m_font;
	
	#endregion
}
