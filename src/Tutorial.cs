using System;
using System.Collections.Generic;
using Engine;

/// <summary>
/// The tutorial battle (a scene whose name starts with "Tutorial"). StoryManager tells a row of
/// steps; some wait for the player to do what they ask, with a hand showing the drag for
/// purchases. The cinematic strips show the progress and a skip button that asks whether to
/// leave. Each step is logged with Game.LogTutorialStep, step 20 being the end. Either main
/// building falling, or leaving through the skip box, ends the tutorial and marks
/// CompletedTutorial; the battle then loads the Order campaign map.
/// </summary>
public class Tutorial
{
	/// <summary>
	/// What a step waits for after its text: the player's action, the camera following the
	/// player's warriors, or (LevelUp) a warrior at the level cap before the text shows.
	/// </summary>
	protected enum EAction
	{
		None,
		BuyKnights,
		Attack,
		Defend,
		BuildTower,
		Target,
		BuyPaladins,
		Follow,
		LevelUp,
	}

	/// <summary>
	/// One step: its name (logged, and "Tutorial" + name is its text key), narrator, overlay, what
	/// it waits for, the item it makes available and the level object the camera moves to.
	/// </summary>
	protected class Step
	{
		public readonly string Name;
		public readonly ETutorialNarrator Narrator;
		public readonly Overlay.EType OverlayType;
		public readonly EAction Action;
		public readonly EMarketplaceItem Item;
		public readonly ELevelObj LookAt;

		public Step( string strName, ETutorialNarrator eNarrator, Overlay.EType eOverlay, EAction eAction = EAction.None,
		             EMarketplaceItem eItem = EMarketplaceItem.Unknown, ELevelObj eLookAt = ELevelObj.Unknown )
		{
			Name = strName;
			Narrator = eNarrator;
			OverlayType = eOverlay;
			Action = eAction;
			Item = eItem;
			LookAt = eLookAt;
		}
	}

	protected const int LastStep = 20;
	protected const int FreePlayStep = 17;
	protected static readonly FixedPoint ms_fFollowDuration = 6;

	/// <summary>
	/// Steps 1 to 19; from FreePlayStep on the battle runs freely. BuildingPlace stands for the
	/// free building place nearest to the castle.
	/// </summary>
	protected static readonly Step[] ms_aSteps =
	{
		new Step( "Welcome",		ETutorialNarrator.OrderExperiencedCommander,	Overlay.EType.Basic ),
		new Step( "OurCastle",		ETutorialNarrator.OrderSoldier,		Overlay.EType.Castle,		EAction.None,			EMarketplaceItem.Unknown,				ELevelObj.Castle ),
		new Step( "EnemyCamp",		ETutorialNarrator.OrderSoldier,		Overlay.EType.MainCamp,		EAction.None,			EMarketplaceItem.Unknown,				ELevelObj.MainCamp ),
		new Step( "Resources",		ETutorialNarrator.OrderExperiencedCommander,	Overlay.EType.Basic ),
		new Step( "BuyKnights",		ETutorialNarrator.OrderExperiencedCommander,	Overlay.EType.BuyWarriors,	EAction.BuyKnights,		EMarketplaceItem.Warrior_Knight ),
		new Step( "GoodKnights",	ETutorialNarrator.OrderGirlNormal,	Overlay.EType.Basic ),
		new Step( "Attack",			ETutorialNarrator.OrderRecklessCommander,	Overlay.EType.OrderCombat,	EAction.Attack ),
		new Step( "FollowKnights",	ETutorialNarrator.OrderSoldier,		Overlay.EType.None,			EAction.Follow ),
		new Step( "Defend",			ETutorialNarrator.OrderExperiencedCommander,	Overlay.EType.OrderCombat,	EAction.Defend ),
		new Step( "BuildTower",		ETutorialNarrator.OrderExperiencedCommander,	Overlay.EType.BuildTower,	EAction.BuildTower,		EMarketplaceItem.Building_GuardTower,	ELevelObj.BuildingPlace ),
		new Step( "TowerBuilt",		ETutorialNarrator.OrderGirlNormal,	Overlay.EType.Basic ),
		new Step( "TargetTower",	ETutorialNarrator.OrderRecklessCommander,	Overlay.EType.TargetTower,	EAction.Target ),
		new Step( "BuyPaladins",	ETutorialNarrator.OrderExperiencedCommander,	Overlay.EType.BuyWarriors,	EAction.BuyPaladins,	EMarketplaceItem.Warrior_Paladin ),
		new Step( "Souls",			ETutorialNarrator.OrderSoldier,		Overlay.EType.ShowSoul ),
		new Step( "Cottages",		ETutorialNarrator.OrderGirlNormal,	Overlay.EType.Basic,		EAction.None,			EMarketplaceItem.Building_Cottage ),
		new Step( "Mercenaries",	ETutorialNarrator.OrderSoldier,		Overlay.EType.Basic,		EAction.None,			EMarketplaceItem.Warrior_Mercenary ),
		new Step( "Fight",			ETutorialNarrator.OrderExperiencedCommander,	Overlay.EType.None ),
		new Step( "LevelUp",		ETutorialNarrator.OrderSoldier,		Overlay.EType.None,			EAction.LevelUp ),
		new Step( "DestroyMainCamp",	ETutorialNarrator.OrderRecklessCommander,	Overlay.EType.None ),
	};

	protected readonly Battle m_battle;
	protected readonly TutorialElements m_elements;
	protected readonly Texts m_texts;
	protected readonly World m_world;
	protected readonly BattleMarket m_marketplace;
	protected readonly BattleInput m_battleInput;

	protected readonly List<MarketplaceItem> m_playerItems = new List<MarketplaceItem>();
	protected int m_nStep = 0;
	protected bool m_bEnded = false;
	protected bool m_bFrozenBeforeSkipMessage;

	protected Sprite2D m_spriteHand;
	protected Sprite2D m_spriteArrow;
	protected FixedVector2 m_vHandStartingPos = new FixedVector2( Stage.ScreenWidth / 2, Stage.ScreenHeight - 60 * Stage.FixNoStretch );
	protected readonly Phase m_handMovementPhase = new Phase();
	protected readonly Phase m_arrowAppearingPhase = new Phase();
	protected readonly Phase m_arrowMovementPhase = new Phase();
	protected bool m_bMakeArrowsAppear = false;

	public CinematicStrips CinematicStrips { get; private set; }
	public MessageBox DialogSkip { get; private set; }

	/// <summary>
	/// Runs from MIN to MAX while the camera follows the player's warriors; skipping the story
	/// sets it to MAX.
	/// </summary>
	public Phase FollowPhase { get; private set; }

	/// <summary>
	/// Time the tutorial has run, shown against MechanicalTimeToComplete by the strips.
	/// </summary>
	public FixedPoint TechnicalTimePassed { get; private set; }

	public StoryManager StoryManager
	{
		get { return m_battle.StoryManager; }
	}

	/// <summary>
	/// Set by StoryManager while a narrator appears; a change to true restarts the arrow's scale-in.
	/// </summary>
	public bool MakeArrowsAppear
	{
		get { return m_bMakeArrowsAppear; }
		set
		{
			if( value && !m_bMakeArrowsAppear )
				m_arrowAppearingPhase.Value = Phase.MIN;
			m_bMakeArrowsAppear = value;
		}
	}

	protected Step CurrentStep
	{
		get { return m_nStep >= 1 && m_nStep <= ms_aSteps.Length ? ms_aSteps[m_nStep - 1] : null; }
	}

	public Tutorial( Battle battle )
	{
		m_battle = battle;
		m_elements = battle.TutorialElements;
		m_texts = battle.Game.SharedState.Texts;
		m_world = battle.Game.World;
		m_marketplace = battle.GUI.Marketplace;
		m_battleInput = battle.BattleInput;
		FollowPhase = new Phase();
		TechnicalTimePassed = 0;
	}

	/// <summary>
	/// Creates the strips, the skip box, the hand and the arrow, and locks the battle until the
	/// steps open it up.
	/// </summary>
	public void Setup( World world, int nDepth, int nTopDepth )
	{
		CinematicStrips = new CinematicStrips( world, m_battle, m_elements, nDepth );
		CinematicStrips.Visible = true;

		DialogSkip = new MessageBox( m_battle, m_battle.CommonElements, 420 * Stage.FixNoStretch, 120 * Stage.FixNoStretch, m_battle.CommonElements.m_texBtnEmpty[0],
		                             m_battle.CommonElements.m_texBtnX, nTopDepth, m_texts.GetText( "Tutorial" ), m_texts.GetText( "TutorialSkipQuestion" ), m_texts.GetText( "Leave" ) );
		DialogSkip.BtnConfirm.OnClickEvent += OnSkipConfirmed;
		DialogSkip.BtnClose.OnClickEvent += ( sender, e ) => ToggleSkipMessage();
		DialogSkip.RelatedButtons.DefaultClickSound = m_battle.m_sndMenuClick;

		m_spriteHand = CreateSprite( world, m_elements.m_texHandFloating, nTopDepth );
		m_spriteArrow = CreateSprite( world, m_elements.m_texOrderArrow, nDepth );

		m_battle.GUI.AttackEnabled = false;
		m_battle.GUI.TopGuiCanBeVisible = false;
		m_battle.GUI.MarketplaceCanBeVisible = false;
		m_battle.GUI.ScreenshotBtnCanBeVisible = false;
		m_battle.SelectingEnabled = false;
		m_battleInput.Enabled = false;
		m_battleInput.MarketScrollEnabled = false;
		m_battleInput.DragEnabled = false;
		m_battleInput.LimitedItemDrag = true;
		// Only the items the player has take part; the steps hand them out one by one.
		foreach( MarketplaceItem item in m_marketplace.AllItems )
		{
			if( item.Available )
			{
				m_playerItems.Add( item );
				SetItemAvailable( item, false );
			}
		}

		StoryManager.Wait( 1 );
	}

	protected static Sprite2D CreateSprite( World world, FastTexture tex, int nDepth )
	{
		Sprite2D sprite = world.Sprites.Create();
		sprite.Texture = tex;
		sprite.ResizeToTextureFix();
		sprite.Depth = nDepth;
		sprite.Alpha = 0;
		return sprite;
	}

	protected static void SetItemAvailable( MarketplaceItem item, bool bAvailable )
	{
		item.Available = bAvailable;
		item.UpdateItemAvailability();
	}

	public void Update( FixedPoint fDeltaTime )
	{
		CinematicStrips.Update( fDeltaTime );
		DialogSkip.Update( fDeltaTime );
		if( m_bEnded || !DialogSkip.VisibilityPhase.IsAtMin() )
			return;

		TechnicalTimePassed += fDeltaTime;
		// Double-tap fast forward only in free play, and never while a text shows.
		CinematicStrips.FastFwdEnabled = m_nStep >= FreePlayStep && !StoryManager.Visible;
		UpdateFollowing( fDeltaTime );
		UpdatePlayerAction( fDeltaTime );

		// A step starts only once the previous text is closed and its wait is over.
		Step step = CurrentStep;
		if( StoryManager.Visible || !StoryManager.WaitPhase.IsAtMax() || m_nStep >= ms_aSteps.Length )
			return;
		if( step != null && step.Action == EAction.Follow && !FollowPhase.IsAtMax() )
			return;
		if( ms_aSteps[m_nStep].Action == EAction.LevelUp && m_battle.LeveledWarriorSoul == null )
			return;
		StartStep();
	}

	protected void StartStep()
	{
		m_nStep++;
		Step step = CurrentStep;
		m_battle.Game.LogTutorialStep( m_nStep, step.Name );

		bool bFreePlay = m_nStep >= FreePlayStep;
		if( m_nStep == FreePlayStep )
		{
			foreach( MarketplaceItem item in m_playerItems )
				SetItemAvailable( item, true );
			m_battle.SelectingEnabled = true;
			m_battleInput.MarketScrollEnabled = true;
			m_battleInput.LimitedItemDrag = false;
			m_battle.GUI.ScreenshotBtnCanBeVisible = true;
			m_battle.GameplayMusic.ForcePlayPauseMusic = false;
		}
		// The top bar comes with the resources step, the marketplace with the first purchase and
		// the combat button with the attack.
		m_battle.GUI.TopGuiCanBeVisible = m_nStep >= 4;
		m_battle.GUI.MarketplaceCanBeVisible = m_nStep >= 5;
		m_battle.GUI.AttackEnabled = m_nStep >= 7;
		bool bPlayerAction = step.Action != EAction.None && step.Action != EAction.Follow && step.Action != EAction.LevelUp;
		m_battleInput.Enabled = bFreePlay || bPlayerAction;
		// A target is looked for by dragging the map.
		m_battleInput.DragEnabled = bFreePlay || step.Action == EAction.Target;

		if( step.Item != EMarketplaceItem.Unknown )
		{
			foreach( MarketplaceItem item in m_playerItems )
				if( item.Item == step.Item )
					SetItemAvailable( item, true );
			m_marketplace.SetupScrollToMarketplaceItem( step.Item );
			m_marketplace.TargetDragPos = new FixedVector2( 400 * Stage.FixX, Global.Consts.Tutorial.MaxWarriorDragDistY * Stage.FixY );
		}
		if( step.LookAt != ELevelObj.Unknown )
			LookAt( step.LookAt );
		if( step.Action == EAction.LevelUp )
			m_battle.CameraSoul.MoveToLookAtEntity( m_battle.LeveledWarriorSoul.Model, 1 );
		if( step.Action == EAction.Follow )
			FollowPhase.Value = FixedPoint.Epsilon;

		// The battle stands still while the story talks, except while following and in free play.
		if( step.OverlayType == Overlay.EType.None )
		{
			m_battle.Overlay.Hide();
			m_battle.UnfreezeGame();
		}
		else
		{
			m_battle.Overlay.Show( step.OverlayType );
			m_battle.FreezeGame();
		}

		StoryManager.Hideable = !bPlayerAction;
		StoryManager.Skippable = true;
		StoryManager.PurchaseKnights = step.Action == EAction.BuyKnights;
		StoryManager.PurchaseTower = step.Action == EAction.BuildTower;
		StoryManager.PurchasePaladins = step.Action == EAction.BuyPaladins;
		StoryManager.ClickAttack = step.Action == EAction.Attack;
		StoryManager.ClickDefend = step.Action == EAction.Defend;
		StoryManager.ClickTarget = step.Action == EAction.Target;
		StoryManager.Narrator = step.Narrator;
		StoryManager.ShowStory( m_texts.GetText( "Tutorial" + step.Name ) );
		StoryManager.Wait();
	}

	/// <summary>
	/// Moves the camera to the first level object of the type, or to the free building place
	/// nearest to the castle; the move takes longer the farther it goes.
	/// </summary>
	protected void LookAt( ELevelObj eLevelObj )
	{
		LevelObjModel model = m_world.LevelObjs.FindFirstLevelObj( eLevelObj == ELevelObj.BuildingPlace ? ELevelObj.Castle : eLevelObj );
		if( eLevelObj == ELevelObj.BuildingPlace )
			model = m_world.LevelObjs.FindNearestLevelObjToPos( (FixedVector2)model.Position, ELevelObj.BuildingPlace, ESide.Order );
		FixedVector3 vFocus = model.Position + new FixedVector3( 0, model.Height / 2, 0 );
		m_battle.CameraSoul.MoveToLookAtPos( vFocus, m_battle.CameraSoul.MoveRequiredToLookAt( vFocus ).Magnitude() / 12 );
	}

	protected void UpdateFollowing( FixedPoint fDeltaTime )
	{
		if( FollowPhase.IsAtMin() || FollowPhase.IsAtMax() )
			return;
		FollowPhase.Increment( fDeltaTime, ms_fFollowDuration );
		foreach( WarriorModel warrior in m_battle.Warriors.All )
		{
			if( warrior.Side == ESide.Order )
			{
				m_battle.CameraSoul.MoveToLookAtEntity( warrior, 0.5f );
				break;
			}
		}
	}

	/// <summary>
	/// While a step waits for the player, shows the hand and the arrow for purchases, and closes
	/// the text once the action is done.
	/// </summary>
	protected void UpdatePlayerAction( FixedPoint fDeltaTime )
	{
		Step step = CurrentStep;
		bool bWaiting = step != null && !StoryManager.Hideable;
		bool bPurchase = bWaiting && step.Item != EMarketplaceItem.Unknown;
		if( bPurchase && m_marketplace.CenterItem != step.Item )
			m_marketplace.ScrollMarketplaceToItem( fDeltaTime, step.Item );
		UpdateHand( fDeltaTime, bPurchase && m_marketplace.SelectedItem == null );

		m_arrowMovementPhase.IncrementCycled( fDeltaTime, Global.Consts.Tutorial.Arrow.AnimationDuration );
		if( MakeArrowsAppear )
			m_arrowAppearingPhase.Increment( fDeltaTime, Global.Consts.Tutorial.Arrow.FadeInDuration );
		m_spriteArrow.Alpha = bPurchase ? 1 : 0;
		// Bobs up and down above the drop place.
		FixedPoint fBounce = MathFixed.Sin( m_arrowMovementPhase.Value * MathFixed.PI ) * Global.Consts.Tutorial.Arrow.Movement;
		m_spriteArrow.CenterPos = m_marketplace.TargetDragPos - new FixedVector2( 0, m_spriteArrow.Height + fBounce );
		m_spriteArrow.Scale = m_arrowAppearingPhase.Value;

		if( !bWaiting )
			return;
		BattleStatistics statistics = m_battle.BattleStatistics;
		bool bDone = false;
		switch( step.Action )
		{
		case EAction.BuyKnights:	bDone = statistics.PurchasedKnights > 2; break;
		case EAction.BuildTower:	bDone = statistics.PurchasedGuardTowers > 0; break;
		case EAction.BuyPaladins:	bDone = statistics.PurchasedPaladins > 0; break;
		case EAction.Attack:		bDone = m_battle.SpawnOrderWarriors; break;
		case EAction.Defend:		bDone = !m_battle.SpawnOrderWarriors; break;
		case EAction.Target:		bDone = m_battle.TargetingManager.TargetedModelsCount( ESide.Chaos ) > 0; break;
		}
		if( bDone )
		{
			StoryManager.Hideable = true;
			StoryManager.HideStory();
		}
	}

	/// <summary>
	/// The hand picks the item at the marketplace, drags it to the drop place and lets go, over
	/// and over.
	/// </summary>
	protected void UpdateHand( FixedPoint fDeltaTime, bool bVisible )
	{
		if( !bVisible )
		{
			m_handMovementPhase.Value = Phase.MIN;
			m_spriteHand.Alpha = 0;
			return;
		}
		m_handMovementPhase.IncrementCycled( fDeltaTime, Global.Consts.Tutorial.Demo.NormalDuration );
		// Eases in: halfway through the time the hand has covered a quarter of the way.
		FixedPoint fPhase = m_handMovementPhase.Value;
		m_spriteHand.CenterPos = FixedVector2.Lerp( m_vHandStartingPos, m_marketplace.TargetDragPos, fPhase * fPhase )
		                         + new FixedVector2( m_spriteHand.Width / 3, m_spriteHand.Height / 3 );
		m_spriteHand.Texture = fPhase < 0.9f ? m_elements.m_texHandTouching : m_elements.m_texHandFloating;
		m_spriteHand.Alpha = 1;
	}

	/// <summary>
	/// Either main building falling ends the tutorial; the battle's end then loads the campaign map.
	/// </summary>
	public void OnLevelObjDestroyed( ELevelObj eLevelObj )
	{
		if( eLevelObj == ELevelObj.Castle || eLevelObj == ELevelObj.MainCamp )
		{
			m_battle.Game.LogTutorialStep( LastStep, "Completed" );
			End();
		}
	}

	/// <summary>
	/// The pause button of the tutorial: opens the skip box with the battle frozen, or closes it.
	/// </summary>
	public void ToggleSkipMessage()
	{
		if( m_bEnded )
			return;
		DialogSkip.Visible = !DialogSkip.Visible;
		if( DialogSkip.Visible )
		{
			m_bFrozenBeforeSkipMessage = m_battle.IsGameFrozen();
			m_battle.FreezeGame();
		}
		else if( !m_bFrozenBeforeSkipMessage )
		{
			m_battle.UnfreezeGame();
		}
	}

	protected void OnSkipConfirmed( object sender, EventArgs e )
	{
		m_battle.Game.LogTutorialSkip();
		DialogSkip.Visible = false;
		End();
		// Ends the battle without a result; the fade leads to the campaign map.
		m_battle.GameState = EGameState.EndGame;
		m_battle.Fade.StartFading( ESide.Order, Fade.Type.FadeOut );
	}

	protected void End()
	{
		m_bEnded = true;
		m_spriteHand.Alpha = 0;
		m_spriteArrow.Alpha = 0;
		StoryManager.Hideable = true;
		StoryManager.HideStory();
		m_battle.Game.SharedState.CompletedTutorial = true;
		// The Order map counts the tutorial as its first won battle (marker 0), which unlocks map 0.
		m_battle.Game.SharedState.WonOrderMaps = Math.Max( m_battle.Game.SharedState.WonOrderMaps, 1 );
	}
}
