/*
 * Runs scripted tutorial sequences for three battle maps, as step machines advanced each frame on
 * top of the battle, its GUI and its marketplace. Setup must run first: it creates the hand and
 * arrow sprites and switches off every available marketplace item. Update is then called each
 * frame and, while no pause or surrender panel is showing, picks one script by map number. All
 * three scripts share the integer m_nIntroPart, call UpdatePlayerInput to drive the animated hand
 * hint, and advance only while the story box is closed and its wait phase has finished. HideIntro
 * and RestoreIntro save and bring back the visible tutorial state around an interruption, and
 * Update triggers the restore.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

[Obfuscation(ApplyToMembers = false)]
public class BattleIntro
{
	protected Battle				m_battle;
	protected TutorialElements		m_elements;
	protected Stylus				m_stylus;
	protected World					m_world;
	protected StoryManager			m_storyManager;
	protected BattleMarket			m_marketplace;
	protected BattleInput			m_battleInput;
	protected ESide					m_eSide;
	protected Texts					m_texts;

	/// <summary>
	/// Current step of whichever script this map runs. It is read as an ECastleUpgradePart,
	/// ERepairUsagePart or ETempleUnlockPart value and advanced by one per finished step, so it
	/// starts at Start (0) and ends parked on DoNothing.
	/// </summary>
	protected int					m_nIntroPart							= 0;
	
	protected LevelObjModel			m_targetButchery;
	protected LevelObjModel			m_targetCastle;

	/// <summary>
	/// Where the hint hand begins each pick-and-drag loop: horizontally centred, 60 scaled units
	/// above the bottom of the screen.
	/// </summary>
	protected FixedVector2			m_vHandStartingPos						= new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight - 60 * Stage.FixNoStretch);
	protected FixedVector2			m_vHandPos;
	/// <summary>
	/// Added to m_vHandPos in MoveHand, so the sprite sits offset from the point it demonstrates.
	/// Setup derives it from the sprite size.
	/// </summary>
	protected FixedVector2			m_vHandOffset;
	protected HelperMessageBox		m_messageHelper;
	protected Phase					m_HandMovementPhase						= new Phase();
	/// <summary>
	/// Shared by the pick and release stages of UpdateHandMovement. It climbs to max while the hand
	/// presses at the start point, then falls back to min while it lifts at the drag target.
	/// </summary>
	protected Phase					m_HandPickReleasePhase					= new Phase();
	protected Phase					m_FollowPhase							= new Phase();
	/// <summary>
	/// Counts up in UpdatePlayerInput whenever no hand demo runs. Once it is at max, a purchase
	/// prompt shows the hand even after the player has bought something.
	/// </summary>
	protected Phase					m_suggestionDelayPhase					= new Phase();
	protected FixedPoint			m_fTimeMult								= 1;
	protected Sprite2D				m_spriteHand							= null;
	protected bool					m_bMakeArrowsAppear						= false;

	protected Phase					m_ArrowAppearingPhase					= new Phase();
	/// <summary>
	/// Base positions the arrows bob around. The scripts here set only index 0, in the temple
	/// script.
	/// </summary>
	protected FixedVector2[]		m_vArrowPos								= new FixedVector2[Global.Consts.Tutorial.Arrow.Count];
	/// <summary>
	/// Setup replaces this with a three-element array of created sprites, so the length given here
	/// only matters before Setup.
	/// </summary>
	protected Sprite2D[]			m_spriteArrows							= new Sprite2D[Global.Consts.Tutorial.Arrow.Count];
	protected Phase					m_ArrowMovementPhase					= new Phase();

	/// <summary>
	/// Items that DisableAllItems switched off, kept so EnableAllItems can give back exactly those
	/// item types when a script ends. Nothing here clears the list.
	/// </summary>
	protected List <MarketplaceItem>m_playerMarketItems						= new List <MarketplaceItem>();

	/// <summary>
	/// Non-null only between HideIntro and the next RestoreIntro. Update uses it as the signal to
	/// restore.
	/// </summary>
	protected PreviousState			m_previousState							= null;
	
	/// <summary>
	/// Snapshot of what was on screen, and whether the game was frozen, taken by HideIntro and read
	/// back by RestoreIntro.
	/// </summary>
	protected class PreviousState
	{
		public bool				m_bHandVisible;
		public bool				m_bArrowVisible;
		public bool				m_bStoryVisible;
		public bool				m_bCinematicStripsVisible;
		public bool				m_bHelperVisible;
		public Overlay.EType	m_eOverlayType;
		public bool				m_bOverlayVisible;
		public bool				m_bFrozen;
		public bool				m_bStylusEnabled;

		public PreviousState(bool bHandVisible, bool bArrowVisible, bool bStoryVisible, bool bHelperVisible, bool bCinematicVisible, bool bOverlayVisible, Overlay.EType eOverlayType, bool bFrozen, bool bStylusEnabled)
		{
			m_bArrowVisible				=	bArrowVisible;
			m_bHandVisible				=	bHandVisible;
			m_bStoryVisible				=	bStoryVisible;
			m_bCinematicStripsVisible	=	bCinematicVisible;
			m_eOverlayType				=	eOverlayType;
			m_bOverlayVisible			=	bOverlayVisible;
			m_bFrozen					=	bFrozen;
			m_bStylusEnabled			=	bStylusEnabled;
			m_bHelperVisible			=	bHelperVisible;
		}
	}

	/// <summary>
	/// Steps of the castle upgrade script (map 0). Each value is compared with m_nIntroPart, and
	/// steps advance by adding one, so declaration order is play order.
	/// </summary>
	protected enum ECastleUpgradePart
	{
		Start,
		IWantYouToFight,
		OneLastThing,
		AskToUpgradeCastle,
		MoveToCastleUpgrade,
		SetupCastleUpgrade,
		ScrollToCastle,
		AskToUpgradeCastle2,
		WaitForCastleUpgrade,
		RememberYouCanUpgrade,
		NowDestroyMainCamp,
		EndIntro,
		DoNothing,
	}

	/// <summary>
	/// Steps of the repair script (map 1). Declaration order is play order here too, because
	/// m_nIntroPart only moves forward by one in this script.
	/// </summary>
	protected enum ERepairUsagePart
	{
		Start,
		OhNoOurBuildings,
		WeWillNotSurvive,
		ItsOkWeCanRepair,
		MoveToRepair,
		SetupRepair,
		ScrollToRepair,
		AskToRepair,
		WaitForRepair,
		TheseBuildings,
		NowLetsDefeat,
		EndIntro,
		DoNothing,
	}

	/// <summary>
	/// Step order of the temple unlock mission (map 2); ClickUnlock jumps back to WaitForPanel.
	/// </summary>
	protected enum ETempleUnlockPart
	{
		Start,
		MLord,
		WeDontHaveTemple,
		UnlockTempleNow,
		SetupTempleUnlock,
		ScrollToTemple,
		ClickOnTemple,
		WaitForClick,
		WaitForPanel,
		ClickUnlock,
		EndIntro,
		DoNothing,
	}

	/// <summary>
	/// Collects references from the battle and creates the context-help box used for on-screen
	/// instructions. It hides the top GUI and marketplace so the tutorial starts with them off;
	/// sprites are only created later, in Setup.
	/// </summary>
	public BattleIntro (Battle battle)
	{
		m_battle				=	battle;
		m_texts					=	m_battle.Game.SharedState.Texts;
		m_elements				=	battle.TutorialElements;
		m_world					=	battle.Game.World;
		m_stylus				=	battle.Game.Stylus;
		m_marketplace			=	battle.GUI.Marketplace;
		m_battleInput			=	battle.BattleInput;
		m_storyManager			=	m_battle.StoryManager;
		m_eSide					=	battle.Game.SharedState.Side;

		m_messageHelper			=	new HelperMessageBox(battle, battle.CommonElements.m_texContextHelp, battle.m_sndContextHelpPopup, battle.CommonElements.FontSmall, 19);

		HideGUI();
	}
	public StoryManager StoryManager
	{
		get
		{
			return m_storyManager;
		}
	}
	public Phase FollowPhase
	{
		get
		{
			return m_FollowPhase;
		}
		set
		{
			m_FollowPhase = value;
		}
	}
	public FixedPoint TimeMult
	{
		get
		{
			return m_fTimeMult;
		}
		set
		{
			m_fTimeMult = value;
		}
	}
	public Sprite2D SpriteHand
	{
		get
		{
			return m_spriteHand;
		}
	}
	/// <summary>
	/// Only a change from false to true resets the appearing phase to min, which restarts the grow
	/// animation in UpdateArrows. Setting true while already true keeps the current phase.
	/// </summary>
	public bool MakeArrowsAppear
	{
		get
		{
			return m_bMakeArrowsAppear;
		}
		set
		{
			if (m_bMakeArrowsAppear != value)
			{
				m_bMakeArrowsAppear = value;
				if (m_bMakeArrowsAppear)
				{
					m_ArrowAppearingPhase.Value = Phase.MIN;
				}
			}
		}
	}
	public FixedVector2[] ArrowPos
	{
		get
		{
			return m_vArrowPos;
		}
	}
	public Sprite2D[] SpriteArrows
	{
		get
		{
			return m_spriteArrows;
		}
	}

	/// <summary>
	/// Maps a 0..1 phase to a bounce height that rises and falls symmetrically. 0 gives 0, 0.25
	/// gives 0.25, 0.5 gives 1 from either branch, 0.75 gives 0.25 and 1 gives 0 again, so a cycled
	/// phase loops without a jump.
	/// </summary>
	protected FixedPoint ArrowDelta(FixedPoint fPhase)
	{
		FixedPoint fDeltaPhase;

		if (fPhase < 0.5f)
		{
			fDeltaPhase = 4 * fPhase * fPhase;
		}
		else
		{
			fDeltaPhase = 4 * (1 - fPhase) * (1 - fPhase);
		}
		return fDeltaPhase;
	}
	/// <summary>
	/// Scale for an appearing arrow: a lerp between LinearMin and LinearMax plus an overshoot of
	/// sin(p³·π)·SinMult. The sine term is zero at p = 0 and p = 1, so there the result is the lerp
	/// alone. At p = 0.5, p³ = 0.125 and the bump is sin(0.125π) ≈ 0.38 times SinMult.
	/// </summary>
	protected FixedPoint GetArrowsScale(FixedPoint phaseValue)
	{
		FixedPoint ProgressPhase = MathFixed.Lerp(Global.Consts.Tutorial.Narrator.Scale.LinearMin, Global.Consts.Tutorial.Narrator.Scale.LinearMax, phaseValue);
		FixedPoint SinPhase = MathFixed.Sin(phaseValue * phaseValue * phaseValue * MathFixed.PI) * Global.Consts.Tutorial.Narrator.Scale.SinMult;

		return ProgressPhase + SinPhase;
	}
	/// <summary>
	/// Advances the grow phase only while MakeArrowsAppear is set, advances the bounce phase on
	/// every call, then places each arrow.
	/// </summary>
	protected void UpdateArrows(FixedPoint fDeltaTime)
	{
		if (MakeArrowsAppear)
		{
			// The grow animation lasts 1/2.5 of the configured fade-in duration.
			m_ArrowAppearingPhase.Increment(		fDeltaTime,				Global.Consts.Tutorial.Arrow.FadeInDuration / 2.5f);
		}
		m_ArrowMovementPhase.IncrementCycled(		fDeltaTime,				Global.Consts.Tutorial.Arrow.AnimationDuration);
		FixedPoint fMovementPhase		=			ArrowDelta(m_ArrowMovementPhase.Value);
		
		for (int i = 0; i < SpriteArrows.Length; ++i)
		{
			FixedPoint fAngleSinus		=			MathFixed.Sin(SpriteArrows[i].Rotation);
			FixedPoint fAngleCosin		=			MathFixed.Cos(SpriteArrows[i].Rotation);
			// Point1 and Point2 sit symmetrically around the base position, so their midpoint
			// below is that base position. The visible bounce comes from the offset along (cos,
			// sin) of the sprite's rotation, scaled by the ArrowDelta height.
			FixedVector2 SideScale		=			new FixedVector2(fAngleCosin, fAngleCosin) * Global.Consts.Tutorial.Arrow.MovementMultiplier;
			FixedVector2 Point1			=			m_vArrowPos[i] + SideScale;
			FixedVector2 Point2			=			m_vArrowPos[i] - SideScale;
			FixedPoint movementHorizontal =			fMovementPhase * Global.Consts.Tutorial.Arrow.Movement * fAngleCosin;
			FixedPoint movementVertical	=			fMovementPhase * Global.Consts.Tutorial.Arrow.Movement * fAngleSinus;

			SpriteArrows[i].CenterPos	=			new FixedVector2(	((Point1.x + Point2.x) / 2) + movementHorizontal, 
																		((Point1.y + Point2.y) / 2) + movementVertical);
			
			// Scale is driven only for visible arrows while appearing is on; otherwise a sprite
			// keeps the scale it last had.
			if (MakeArrowsAppear && SpriteArrows[i].Alpha != 0)
			{
				SpriteArrows[i].Scale	=			GetArrowsScale(m_ArrowAppearingPhase.Value) * 1f;
			}
		}
	}
	/// <summary>
	/// Shows the touching texture while the demonstrated finger is down and the floating one
	/// otherwise. It also forces the hand fully opaque, so callers hide it by setting Alpha to 0
	/// instead of calling this. It needs the sprite that Setup creates.
	/// </summary>
	public void MoveHand(bool bIsDown)
	{
		if (bIsDown)
		{
			SpriteHand.Texture			=			m_elements.m_texHandTouching;
		}
		else
		{
			SpriteHand.Texture			=			m_elements.m_texHandFloating;
		}
		SpriteHand.Alpha				=			1;
		SpriteHand.CenterPos			=			m_vHandPos + m_vHandOffset;
	}
	/// <summary>
	/// Changes every marketplace entry of that item type, not just the first, and refreshes each
	/// entry's availability display.
	/// </summary>
	public void EnableItem(EMarketplaceItem eItem)
	{
		foreach (MarketplaceItem item in m_marketplace.AllItems)
		{
			if (item.Item == eItem)
			{
				item.Available = true;
				item.UpdateItemAvailability();
			}
		}
	}
	public void DisableItem(EMarketplaceItem eItem)
	{
		foreach (MarketplaceItem item in m_marketplace.AllItems)
		{
			if (item.Item == eItem)
			{
				item.Available = false;
				item.UpdateItemAvailability();
			}
		}
	}
	/// <summary>
	/// Switches off and records only the items that were available, so EnableAllItems later brings
	/// back the player's original selection and not items that were off from the start. A second
	/// call adds nothing for items already off.
	/// </summary>
	public void DisableAllItems()
	{
		foreach (MarketplaceItem item in m_marketplace.AllItems)
		{
			if (item.Available)
			{
				item.Available = false;
				m_playerMarketItems.Add(item);
				item.UpdateItemAvailability();
			}
		}
	}
	/// <summary>
	/// Re-enables by item type through EnableItem, so every marketplace entry of a recorded type
	/// comes back. Items a script enabled on its own stay as they are.
	/// </summary>
	public void EnableAllItems()
	{
		foreach (MarketplaceItem item in m_playerMarketItems)
		{
			EnableItem(item.Item);
		}
	}
	/// <summary>
	/// Runs only while the story is not hideable, which the scripts arrange at their purchase
	/// prompts. It decides whether to animate the hand hint and whether the player's action ends
	/// the prompt. Example: with PurchasePaladins set and no paladins bought, pushPal is true and
	/// the hand animates at once; after the first paladin, the hand waits until the suggestion
	/// delay fills.
	/// </summary>
	public void UpdatePlayerInput(FixedPoint fDeltaTime)
	{
		if (!m_storyManager.Hideable)
		{
			// The spawn flag for the player's side decides which action counts: when it is set,
			// attacking counts; when it is clear, defending counts.
			bool attackClicked	=					(( m_battle.Game.SharedState.Side != ESide.Order) ? 			m_battle.SpawnChaosWarriors :				m_battle.SpawnOrderWarriors) 			&& m_storyManager.ClickAttack;
			bool defendClicked	=					!(( m_battle.Game.SharedState.Side != ESide.Order) ? 			m_battle.SpawnChaosWarriors :				m_battle.SpawnOrderWarriors) 			&& m_storyManager.ClickDefend;
			bool targetClicked	=					 m_battle.TargetingManager.TargetedModelsCount(m_battle.Game.SharedState.Side) > 0 		&& m_storyManager.ClickTarget;
			// A purchase prompt ends only after more than two of the item have been bought, that
			// is, on the third purchase.
			bool purchaseTower	=					 m_battle.BattleStatistics.PurchasedGuardTowers > 2											&& m_storyManager.PurchaseTower;
			bool purchasePal	=					 m_battle.BattleStatistics.PurchasedPaladins > 2											&& m_storyManager.PurchasePaladins;

			bool pushTower		=					 m_battle.BattleStatistics.PurchasedGuardTowers == 0											&& m_storyManager.PurchaseTower;
			bool pushPal		=					 m_battle.BattleStatistics.PurchasedPaladins == 0											&& m_storyManager.PurchasePaladins;
			bool paladinShowing =					 m_storyManager.PurchaseTower																|| m_storyManager.PurchasePaladins;

			// The hand animates only at a purchase prompt, and only once the delay is full or
			// while none of the prompted kind is bought. Otherwise the delay keeps counting and
			// both hand phases reset, so the next demo starts again from the pick at the start
			// point.
			if (paladinShowing && (m_suggestionDelayPhase.IsAtMax() || pushTower || pushPal))
			{
				UpdateHandMovement(fDeltaTime);
			}
			else
			{
				m_suggestionDelayPhase.Increment(	fDeltaTime,					Global.Consts.Tutorial.SuggestionDelay);
				m_HandMovementPhase.Value	=		Phase.MIN;
				m_HandPickReleasePhase.Value =		Phase.MIN;
				SpriteHand.Alpha			=		0;
			}
			// Making the story hideable also stops this method from running until a script clears
			// Hideable again.
			if (attackClicked || defendClicked || targetClicked || purchaseTower || purchasePal)
			{
				m_storyManager.Hideable		=		true;
				m_storyManager.HideStory();
			}
		}
	}
	/// <summary>
	/// Map 0 script. The hand hint is updated first on every call. Steps then run only when the
	/// story box is closed and its wait phase is at max, so a step that shows a story or calls Wait
	/// holds back the following step until both conditions hold.
	/// </summary>
	public void UpdateCastleUpgradeTutorial(FixedPoint fDeltaTime)
	{
		UpdatePlayerInput(fDeltaTime);
		if (!m_battle.StoryManager.Visible && m_battle.StoryManager.WaitPhase.IsAtMax())
		{
			switch (m_nIntroPart)
			{
				case (int)ECastleUpgradePart.Start:
					m_battle.SelectingEnabled	=	false;
					m_battleInput.BattleMarket.SelectingEnabled	=	false;
					m_battleInput.Enabled		=	false;
					m_battleInput.MarketScrollEnabled	=	false;

					// Short pause before the first story line.
					m_storyManager.Wait(1);
					m_nIntroPart += 1;
					break;
				case (int)ECastleUpgradePart.IWantYouToFight:
					m_storyManager.Skippable	=	true;
					m_storyManager.CustomPos	=	Global.Consts.Tutorial.Position.Left;
					m_storyManager.Narrator		=	ETutorialNarrator.OrderExperiencedCommander;
					m_storyManager.ShowStory(	m_texts.GetText("IWantYouToFight"));
					m_battle.Overlay.Show(Overlay.EType.Basic);
					m_battle.FreezeGame();
					m_storyManager.Wait();
					m_nIntroPart += 1;
					break;
				case (int)ECastleUpgradePart.OneLastThing:
					m_storyManager.Skippable	=	true;
					m_storyManager.ShowStory(	m_texts.GetText("OneLastThing"));
					m_battle.Overlay.Show(Overlay.EType.Basic);
					m_storyManager.Wait();
					m_nIntroPart += 1;
					break;
				case (int)ECastleUpgradePart.AskToUpgradeCastle:
					m_storyManager.Skippable	=	true;
					m_storyManager.ShowStory(	m_texts.GetText("UpgradeOurCastle"));
					m_battle.Overlay.Show(Overlay.EType.Basic);
					m_storyManager.Wait();
					m_nIntroPart += 1;
					break;
				case (int)ECastleUpgradePart.MoveToCastleUpgrade:
					m_storyManager.Skippable	=	false;

					m_battle.Overlay.Hide();
					LevelObjModel	castleCoordsInfo				=		m_world.LevelObjs.List(ELevelObj.Castle).First.Value;
					// The camera aims at the castle, raised by half its height. Travel time is the
					// length of the needed camera move divided by 12, so a move of length 24 gets
					// a Duration of 2.
					FixedVector2	focusPoint						=		(FixedVector2)(castleCoordsInfo.Position + new FixedVector3(0, castleCoordsInfo.Height / 2, 0));
					FixedPoint		Duration						=		m_battle.CameraSoul.MoveRequiredToLookAt((FixedVector3)focusPoint).Magnitude() / 12;
					m_battle.CameraSoul.MoveToLookAtPos((FixedVector3)focusPoint, Duration);
					m_nIntroPart += 1;
					break;
				case (int)ECastleUpgradePart.SetupCastleUpgrade:
					// The castle entry is enabled on its own here, since Setup has switched off
					// the rest.
					m_battle.GUI.MarketplaceCanBeVisible			=		true;
					EnableItem(EMarketplaceItem.Building_Castle);

					m_marketplace.SetupScrollToMarketplaceItem(EMarketplaceItem.Building_Castle);
					m_nIntroPart += 1;
					break;
				case (int)ECastleUpgradePart.ScrollToCastle:
					// Scrolls a little on each call until the castle entry is centred, then sets
					// the point the hand hint drags to.
					if (m_marketplace.CenterItem != EMarketplaceItem.Building_Castle)
					{
						m_marketplace.ScrollMarketplaceToItem(fDeltaTime,		EMarketplaceItem.Building_Castle);
					}
					else
					{
						m_marketplace.TargetDragPos	=	new FixedVector2(400 * Stage.FixX, Global.Consts.Tutorial.MaxWarriorDragDistY * Stage.FixY);
						m_nIntroPart += 1;
					}
					break;
				case (int)ECastleUpgradePart.AskToUpgradeCastle2:
					m_battle.FreezeGame();

					m_messageHelper.ShowInfo(	new FixedVector2(200 * Stage.FixNoStretch, Stage.ScreenHeight / 2), m_texts.GetText("UpgradeTheCastle"));
					m_battle.Overlay.Show(		Overlay.EType.BuyWarriors);
					// Clearing Hideable switches on UpdatePlayerInput. With PurchasePaladins set,
					// that method animates the hand toward TargetDragPos.
					m_storyManager.Hideable	=	false;
					m_storyManager.PurchasePaladins			= true;
					m_storyManager.Skippable	=	true;
					m_battleInput.Enabled		=	true;
					// Input comes back with free dragging off and item dragging limited.
					m_battleInput.DragEnabled	=	false;
					m_battleInput.LimitedItemDrag			= true;
					m_nIntroPart += 1;
					break;
				case (int)ECastleUpgradePart.WaitForCastleUpgrade:
					// Polled on each call until the battle statistics report a castle upgrade;
					// nothing else moves this step on.
					if (m_battle.BattleStatistics.UpgradedCastle > 0)
					{
						m_messageHelper.Hide();
						SpriteHand.Alpha				= 0;
						m_storyManager.PurchasePaladins	= false;
						m_storyManager.Skippable		=	false;
						m_battleInput.Enabled			=	false;
						m_battle.UnfreezeGame();
						m_battle.Overlay.Hide();
						m_storyManager.Wait(1);
						m_nIntroPart += 1;
					}
					break;
				case (int)ECastleUpgradePart.RememberYouCanUpgrade:
					m_battle.FreezeGame();
					HideGUI();
					m_storyManager.Skippable	=	true;
					// Setting Hideable to true stops UpdatePlayerInput for the rest of the script.
					m_storyManager.Hideable		=	true;
					m_storyManager.ShowStory(	m_texts.GetText("RememberYouCanUpgrade"));
					m_battle.Overlay.Show(Overlay.EType.Basic);
					m_storyManager.Wait();
					m_nIntroPart += 1;
					break;
				case (int)ECastleUpgradePart.NowDestroyMainCamp:
					m_storyManager.Skippable	=	true;
					m_storyManager.ShowStory(	m_texts.GetText("NowDestroyMainCamp"));
					m_battle.Overlay.Show(Overlay.EType.Basic);
					m_storyManager.Wait();
					m_nIntroPart += 1;
					break;
				case (int)ECastleUpgradePart.EndIntro:
					// Gives back the GUI, the player's original market items and all input, and
					// clears HasBattleIntro. It then moves to DoNothing, so the script idles from
					// here on.
					ShowGUI();
					EnableAllItems();
					m_battle.GameplayMusic.ForcePlayPauseMusic		=	false;
					m_battle.UnfreezeGame();
					m_battle.Overlay.Hide();
					m_battle.SelectingEnabled	=	true;
					m_battleInput.Enabled		=	true;
					m_battleInput.MarketScrollEnabled				=	true;
					m_battleInput.DragEnabled	=	true;
					m_battleInput.LimitedItemDrag					=	false;
					m_battle.GUI.AttackEnabled	=	true;
					m_battle.HasBattleIntro						=	false;
					m_battle.GUI.ScreenshotBtnCanBeVisible			=	true;
					m_battleInput.BattleMarket.SelectingEnabled	=	true;
					m_nIntroPart += 1;
					break;
				case (int)ECastleUpgradePart.DoNothing:
					break;
			}
		}
	}
	/// <summary>
	/// Map 2 script, with the same gating as the other two. Its last stages loop around the
	/// purchase panel until the temple is actually available.
	/// </summary>
	public void UpdateTempleUnlockTutorial(FixedPoint fDeltaTime)
	{
		UpdatePlayerInput(fDeltaTime);
		if (!m_battle.StoryManager.Visible && m_battle.StoryManager.WaitPhase.IsAtMax())
		{
			switch (m_nIntroPart)
			{
				case (int)ETempleUnlockPart.Start:
					m_battle.SelectingEnabled	=	false;
					m_battleInput.Enabled		=	false;
					m_battleInput.MarketScrollEnabled				=	false;
					m_battle.GUI.ScreenshotBtnCanBeVisible			=	false;
					// Only the temple can be selected in the market until EndIntro clears this.
					m_battleInput.BattleMarket.OnlyTempleSelectable	=	true;

					m_storyManager.Wait(1);
					m_nIntroPart += 1;
					break;
				case (int)ETempleUnlockPart.MLord:
					m_storyManager.Skippable	=	true;
					m_storyManager.Narrator		=	ETutorialNarrator.OrderGirlScared;
					m_storyManager.ShowStory(m_texts.GetText("MLord"));
					m_battle.Overlay.Show(Overlay.EType.Basic);
					m_battle.FreezeGame();
					m_storyManager.Wait();
					m_nIntroPart				+= 1;
					break;
				case (int)ETempleUnlockPart.WeDontHaveTemple:
					m_storyManager.Skippable	=	true;
					m_storyManager.Narrator		=	ETutorialNarrator.OrderSoldier;
					m_storyManager.ShowStory(	m_texts.GetText("Unfortunately"));
					m_battle.Overlay.Show(Overlay.EType.Basic);
					m_battle.FreezeGame();
					m_storyManager.Wait();
					m_nIntroPart				+= 1;
					break;
				case (int)ETempleUnlockPart.UnlockTempleNow:
					m_storyManager.Skippable	=	true;
					m_storyManager.CustomPos	=	Global.Consts.Tutorial.Position.Left;
					m_storyManager.Narrator		=	ETutorialNarrator.OrderExperiencedCommander;
					m_storyManager.ShowStory(	m_texts.GetText("WeCanUnlock"));
					m_battle.Overlay.Show(Overlay.EType.Basic);
					m_battle.FreezeGame();
					m_storyManager.Wait();
					m_nIntroPart += 1;
					break;
				case (int)ETempleUnlockPart.SetupTempleUnlock:
					m_battle.GUI.MarketplaceCanBeVisible		= true;
					m_marketplace.SetupScrollToMarketplaceItem(EMarketplaceItem.Building_Temple);
					m_nIntroPart += 1;
					break;
				case (int)ETempleUnlockPart.ScrollToTemple:
					if (m_marketplace.CenterItem != EMarketplaceItem.Building_Temple)
					{
						m_marketplace.ScrollMarketplaceToItem(fDeltaTime,		EMarketplaceItem.Building_Temple);
					}
					else
					{
						m_marketplace.TargetDragPos	=	new FixedVector2(400 * Stage.FixX, Global.Consts.Tutorial.MaxWarriorDragDistY * Stage.FixY);
						m_nIntroPart += 1;
					}
					break;
				case (int)ETempleUnlockPart.ClickOnTemple:
					m_battle.FreezeGame();

					m_messageHelper.ShowInfo(	new FixedVector2(200 * Stage.FixNoStretch, Stage.ScreenHeight / 2), m_texts.GetText("TapOnTemple"));
					m_battle.Overlay.Show(		Overlay.EType.ShowTemple);
					m_storyManager.Skippable	=	true;
					m_battleInput.Enabled		=	true;
					m_battleInput.DragEnabled	=	false;
					m_battleInput.LimitedItemDrag					=	true;
					// Puts the purchase panel in tutorial mode; EndIntro switches it off.
					m_battle.GUI.InGamePurchasePanel.TutorialMode	=	true;

					m_nIntroPart += 1;
					break;
				case (int)ETempleUnlockPart.WaitForClick:
					// The panel's visibility phase leaving min means it has started opening.
					// Overlay updating is then switched off until the Wonderful step turns it back
					// on.
					if (!m_battle.GUI.InGamePurchasePanel.VisibilityPhase.IsAtMin())
					{
						m_battle.Overlay.Show(		Overlay.EType.Basic);
						m_battle.Overlay.UpdateEnabled				=	false;
						m_messageHelper.Hide();

						m_nIntroPart += 1;
					}
					break;
				case (int)ETempleUnlockPart.WaitForPanel:
					// Until the panel is fully open, it keeps being requested visible. Once it is
					// open, arrow 0 is placed and shown, and the top GUI and marketplace are
					// hidden.
					if (m_battle.GUI.InGamePurchasePanel.VisibilityPhase.IsAtMax())
					{
						m_vArrowPos[0]						=	new FixedVector2(645 * Stage.FixNoStretch, 400 * Stage.FixY);
						m_spriteArrows[0].Alpha				=	1;
						m_spriteArrows[0].Rotation			=	4;
						HideGUI();

						m_nIntroPart += 1;
					}
					else
					{
						m_battle.GUI.InGamePurchasePanel.Visible	=	true;
					}
					break;
				case (int)ETempleUnlockPart.ClickUnlock:
					// As soon as the panel starts closing, the arrow and GUI are hidden; this
					// repeats on each call while it closes.
					if (!m_battle.GUI.InGamePurchasePanel.VisibilityPhase.IsAtMax())
					{
						m_spriteArrows[0].Alpha				=	0;
						m_battle.Overlay.Show(		Overlay.EType.Basic);
						m_battle.GUI.ScreenshotBtnCanBeVisible	=	false;
						HideGUI();
					}
					if (m_battle.GUI.InGamePurchasePanel.VisibilityPhase.IsAtMin())
					{
						// Once the panel is fully closed, an available temple counts as success.
						// If the temple is not available and the game is not paused, the panel
						// reopens and the step goes back to WaitForPanel. While the game is
						// paused, the step simply waits here.
						if (IsItemAvailable(EMarketplaceItem.Building_Temple))
						{
							m_storyManager.Skippable	=	true;
							m_storyManager.Narrator		=	ETutorialNarrator.OrderGirlNormal;
							m_storyManager.ShowStory(	m_texts.GetText("Wonderful"));
							m_battle.Overlay.Show(		Overlay.EType.Basic);
							m_battle.Overlay.UpdateEnabled		=	true;
							m_battle.FreezeGame();
							m_battleInput.Enabled		=	true;
							m_storyManager.Wait();
							m_nIntroPart += 1;
						}
						else if (!m_battle.IsGamePaused())
						{
							m_battle.GUI.InGamePurchasePanel.Visible	=	true;
							m_nIntroPart	=	(int)ETempleUnlockPart.WaitForPanel;
						}
					}
					break;
				// Also lifts tutorial mode and the temple-only selection, then does the same
				// restore as the other scripts.
				case (int)ETempleUnlockPart.EndIntro:
					m_battle.GUI.InGamePurchasePanel.TutorialMode	=	false;
					m_battleInput.BattleMarket.OnlyTempleSelectable	=	false;
					ShowGUI();
					EnableAllItems();
					m_battle.GameplayMusic.ForcePlayPauseMusic		=	false;
					m_battle.UnfreezeGame();
					m_battle.Overlay.Hide();
					m_battle.SelectingEnabled	=	true;
					m_battleInput.Enabled		=	true;
					m_battleInput.MarketScrollEnabled				=	true;
					m_battleInput.DragEnabled	=	true;
					m_battleInput.LimitedItemDrag					=	false;
					m_battle.GUI.AttackEnabled	=	true;
					m_battle.HasBattleIntro						=	false;
					m_battle.GUI.ScreenshotBtnCanBeVisible			=	true;
					m_battleInput.BattleMarket.SelectingEnabled	=	true;
					m_nIntroPart += 1;
					break;
				case (int)ETempleUnlockPart.DoNothing:
					break;
			}
		}
	}
	/// <summary>
	/// Map 1 script, with the same step gating. It also lets the camera pass its borders while it
	/// frames the damaged area.
	/// </summary>
	public void UpdateRepairUsageTutorial(FixedPoint fDeltaTime)
	{
		UpdatePlayerInput(fDeltaTime);
		if (!m_battle.StoryManager.Visible && m_battle.StoryManager.WaitPhase.IsAtMax())
		{
			FixedVector2 focusPoint;
			FixedPoint Duration;
			LevelObjModel targetSigil;

			switch (m_nIntroPart)
			{
				case (int)ERepairUsagePart.Start:
					m_battle.SelectingEnabled	=	false;
					m_battleInput.Enabled		=	false;
					m_battleInput.MarketScrollEnabled				=	false;
					m_battle.GUI.ScreenshotBtnCanBeVisible			=	false;
					m_battleInput.BattleMarket.SelectingEnabled	=	false;

					m_storyManager.Wait(1);
					m_nIntroPart += 1;
					break;
				case (int)ERepairUsagePart.OhNoOurBuildings:
					m_storyManager.Skippable	=	true;
					m_storyManager.Narrator		=	ETutorialNarrator.OrderGirlScared;
					m_storyManager.ShowStory(	m_texts.GetText("OhNoOurBuildings"));
					m_battle.Overlay.Show(Overlay.EType.Basic);
					m_battle.FreezeGame();
					m_storyManager.Wait();
					m_nIntroPart				+= 1;
					break;
				case (int)ERepairUsagePart.WeWillNotSurvive:
					m_storyManager.Skippable	=	true;
					m_storyManager.Narrator		=	ETutorialNarrator.OrderSoldier;
					m_storyManager.ShowStory(	m_texts.GetText("WeWillNotSurvive"));
					m_battle.Overlay.Show(Overlay.EType.Basic);
					m_storyManager.Wait();
					m_nIntroPart				+= 1;
					break;
				case (int)ERepairUsagePart.ItsOkWeCanRepair:
					m_storyManager.Skippable	=	true;
					m_storyManager.CustomPos	=	Global.Consts.Tutorial.Position.Left;
					m_storyManager.Narrator		=	ETutorialNarrator.OrderExperiencedCommander;
					m_storyManager.ShowStory(	m_texts.GetText("ItsOkWeCanRepair"));
					m_battle.Overlay.Show(Overlay.EType.Basic);
					m_storyManager.Wait();
					m_nIntroPart += 1;
					break;
				case (int)ERepairUsagePart.MoveToRepair:
					m_storyManager.Skippable	=	false;

					m_battle.Overlay.Hide();
					LevelObjModel targetCastle	=	m_world.LevelObjs.List(ELevelObj.Castle).First.Value;
					LevelObjModel targetCottage=	m_world.LevelObjs.List(ELevelObj.Cottage).First.Value;
					m_battle.CameraSoul.IgnoreBorders	=	true;
					// Aims midway between the first castle and the first cottage, raised by half
					// the castle height; the level needs at least one of each. IgnoreBorders lets
					// the camera reach that point, and TheseBuildings turns it back off.
					focusPoint					=		(FixedVector2)((targetCastle.Position + targetCottage.Position) / 2 + new FixedVector3(0, targetCastle.Height / 2, 0));
					FixedVector3	moveNeeded	=		m_battle.CameraSoul.MoveRequiredToLookAt((FixedVector3)focusPoint);
					Duration					=		moveNeeded.Magnitude() / 12;
					m_battle.CameraSoul.MoveToLookAtPos((FixedVector3)focusPoint, Duration);
					m_nIntroPart += 1;
					break;
				case (int)ERepairUsagePart.SetupRepair:
					m_battle.GUI.MarketplaceCanBeVisible			=		true;
					EnableItem(EMarketplaceItem.Enchantment_Repair);

					m_marketplace.SetupScrollToMarketplaceItem(EMarketplaceItem.Enchantment_Repair);
					m_nIntroPart += 1;
					break;
				case (int)ERepairUsagePart.ScrollToRepair:
					if (m_marketplace.CenterItem != EMarketplaceItem.Enchantment_Repair)
					{
						m_marketplace.ScrollMarketplaceToItem(fDeltaTime,		EMarketplaceItem.Enchantment_Repair);
					}
					else
					{
						m_marketplace.TargetDragPos	=	new FixedVector2(400 * Stage.FixX, Global.Consts.Tutorial.MaxWarriorDragDistY * Stage.FixY);
						m_nIntroPart += 1;
					}
					break;
				case (int)ERepairUsagePart.AskToRepair:
					m_battle.FreezeGame();

					// The helper box is placed near the top here, not at mid-screen as in the
					// castle script.
					m_messageHelper.ShowInfo(	new FixedVector2(200 * Stage.FixNoStretch, 120 * Stage.FixNoStretch), m_texts.GetText("CastTheRepair"));
					m_battle.Overlay.Show(		Overlay.EType.BuyWarriors);
					m_storyManager.Hideable	=	false;
					m_storyManager.PurchasePaladins			= true;
					m_storyManager.Skippable	=	true;
					m_battleInput.Enabled		=	true;
					m_battleInput.DragEnabled	=	false;
					m_battleInput.LimitedItemDrag			= true;
					m_nIntroPart += 1;
					break;
				case (int)ERepairUsagePart.WaitForRepair:
					// Waits until a repair is recorded, then moves the camera back to the castle
					// using the same distance/12 timing.
					if (m_battle.BattleStatistics.RepairedBuildings > 0)
					{
						m_messageHelper.Hide();
						SpriteHand.Alpha				= 0;
						m_storyManager.PurchasePaladins = false;
						m_storyManager.Skippable		= false;
						m_battleInput.Enabled			= false;
						m_battle.UnfreezeGame();
						m_battle.Overlay.Hide();
						targetSigil						= m_world.LevelObjs.List(ELevelObj.Castle).First.Value;
						focusPoint						= (FixedVector2)(targetSigil.Position + new FixedVector3(0, targetSigil.Height / 2, 0));
						Duration						= m_battle.CameraSoul.MoveRequiredToLookAt((FixedVector3)focusPoint).Magnitude() / 12;
						m_battle.CameraSoul.MoveToLookAtPos((FixedVector3)focusPoint, Duration);
						m_storyManager.Wait(1);
						m_nIntroPart += 1;
					}
					break;
				case (int)ERepairUsagePart.TheseBuildings:
					m_battle.FreezeGame();
					HideGUI();
					m_battle.CameraSoul.IgnoreBorders = false;
					m_storyManager.Skippable	=	true;
					m_storyManager.Hideable		=	true;
					m_storyManager.ShowStory(	m_texts.GetText("TheseBuildings"));
					m_battle.Overlay.Show(Overlay.EType.Basic);
					m_storyManager.Wait();
					m_nIntroPart += 1;
					break;
				// Repeats the setup of the previous step before showing the final line.
				case (int)ERepairUsagePart.NowLetsDefeat:
					m_battle.FreezeGame();
					HideGUI();
					m_battle.CameraSoul.IgnoreBorders = false;
					m_storyManager.Skippable	=	true;
					m_storyManager.Hideable		=	true;
					m_storyManager.ShowStory(	m_texts.GetText("NowLetsDefeat"));
					m_battle.Overlay.Show(Overlay.EType.Basic);
					m_storyManager.Wait();
					m_nIntroPart += 1;
					break;
				case (int)ERepairUsagePart.EndIntro:
					ShowGUI();
					EnableAllItems();
					m_battle.GameplayMusic.ForcePlayPauseMusic		=	false;
					m_battle.UnfreezeGame();
					m_battle.Overlay.Hide();
					m_battle.SelectingEnabled	=	true;
					m_battleInput.Enabled		=	true;
					m_battleInput.MarketScrollEnabled				=	true;
					m_battleInput.DragEnabled	=	true;
					m_battleInput.LimitedItemDrag					=	false;
					m_battle.GUI.AttackEnabled	=	true;
					m_battle.HasBattleIntro						=	false;
					m_battle.GUI.ScreenshotBtnCanBeVisible			=	true;
					m_battleInput.BattleMarket.SelectingEnabled	=	true;
					m_nIntroPart += 1;
					break;
				case (int)ERepairUsagePart.DoNothing:
					break;
			}
		}
	}
	/// <summary>
	/// True if any marketplace entry of that type is currently available.
	/// </summary>
	protected bool IsItemAvailable(EMarketplaceItem eItem)
	{
		foreach (MarketplaceItem item in m_marketplace.AllItems)
		{
			if (item.Item == eItem && item.Available)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Sets only the can-be-visible flags of the top GUI and marketplace; HideGUI clears the same
	/// two flags.
	/// </summary>
	public void ShowGUI()
	{
		m_battle.GUI.TopGuiCanBeVisible			=	true;
		m_battle.GUI.MarketplaceCanBeVisible	=	true;
	}
	public void HideGUI()
	{
		m_battle.GUI.TopGuiCanBeVisible			=	false;
		m_battle.GUI.MarketplaceCanBeVisible	=	false;
	}

	/// <summary>
	/// Picks the player's fort (the castle for Order, the main camp otherwise) and returns the
	/// building place on the player's side nearest to it. At least one fort of that type must
	/// exist.
	/// </summary>
	public LevelObjModel GetNearestBuildingPlace()
	{
		ELevelObj eFortType						=	(m_eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp);
		LevelObjModel fortInfo					=	m_world.LevelObjs.List(eFortType).First.Value;
		LevelObjModel targetBuildingPlace		=	m_world.LevelObjs.FindNearestLevelObjToPos((FixedVector2)fortInfo.Position, ELevelObj.BuildingPlace, m_eSide);

		return targetBuildingPlace;
	}
	/// <summary>
	/// Loops the hint hand through a pick at the start point, a drag to TargetDragPos and a release
	/// there, with the two phases together deciding the stage. A selected market item stops and
	/// hides the hand and resets both phases.
	/// </summary>
	public void UpdateHandMovement(FixedPoint fDeltaTime)
	{
		if (m_marketplace.SelectedItem != null)
		{
			m_HandMovementPhase.Value					=	Phase.MIN;
			m_HandPickReleasePhase.Value				=	Phase.MIN;
			SpriteHand.Alpha							=	0;
		}
		else
		{
			if (m_HandMovementPhase.IsAtMin() && !m_HandPickReleasePhase.IsAtMax())
			{
				// Pick
				m_HandPickReleasePhase.Increment(			fDeltaTime,				Global.Consts.Tutorial.Demo.PickDuration);
				m_vHandPos									=						m_vHandStartingPos;
				// The finger shows as pressed once the pick phase passes 0.6.
				if (m_HandPickReleasePhase.Value > 0.6f)
				{
					MoveHand(true);
				}
				else
				{
					MoveHand(false);
				}
			}
			else if (m_HandMovementPhase.IsAtMax() && !m_HandPickReleasePhase.IsAtMin())
			{
				// Release
				m_HandPickReleasePhase.Decrement(			fDeltaTime,				Global.Consts.Tutorial.Demo.ReleaseDuration);
				m_vHandPos									=						m_marketplace.TargetDragPos;
				// The finger lifts once the release phase drops to 0.3 or below.
				bool bIsDown =								(m_HandPickReleasePhase.Value > 0.3f);
				MoveHand(bIsDown);
			}
			else if (!m_HandMovementPhase.IsAtMax())
			{
				// Drag
				m_HandMovementPhase.Increment(				fDeltaTime,				Global.Consts.Tutorial.Demo.NormalDuration);
				// Squaring the phase makes the drag ease in: at phase 0.5 the hand is a quarter of
				// the way, and at 0.9 it is 81% of the way.
				m_vHandPos									=						FixedVector2.Lerp(m_vHandStartingPos, m_marketplace.TargetDragPos, MathFixed.Pow(m_HandMovementPhase.Value,2f));
				MoveHand(true);
			}
			else
			{
				// With the drag at max and the pick back at min, the drag resets, so the next call
				// starts a new pick.
				m_HandMovementPhase.Value					=						Phase.MIN;
				MoveHand(false);
			}
		}
	}
	/// <summary>
	/// Must be called before Update, HideIntro or RestoreIntro, which all use the hand and arrow
	/// sprites. It also disables attacking, and it records and switches off the player's market
	/// items.
	/// </summary>
	public void Setup(World world, int nHandDepth, int nArrowDepth)
	{
		m_battle.GUI.AttackEnabled			=	false;
		m_spriteHand						=	world.Sprites.Create();
		m_spriteHand.Texture				=	m_elements.m_texHandFloating;
		m_spriteHand.ResizeToTextureFix();
		m_spriteHand.Depth					=	nHandDepth;
		m_spriteHand.Alpha					=	0f;
		// Offset from the demonstrated point to the sprite centre: a third of the sprite's width,
		// and a third of its height less 5 scaled units.
		m_vHandOffset						=	new FixedVector2(m_spriteHand.Width / 3 * Stage.FixX, m_spriteHand.Height / 3 - 5 * Stage.FixY);

		DisableAllItems();

		// Creates three arrows, all hidden; the scripts here use only arrow 0.
		m_spriteArrows						=	new Sprite2D[3];
		for (int nIndex = 0; nIndex < m_spriteArrows.Length; nIndex++)
		{
			m_spriteArrows[nIndex]			=	world.Sprites.Create();
			m_spriteArrows[nIndex].Texture	=	m_elements.m_texOrderArrow;
			m_spriteArrows[nIndex].ResizeToTextureFix();
			m_spriteArrows[nIndex].Depth	=	nArrowDepth;
			m_spriteArrows[nIndex].Alpha	=	0f;
		}

		m_battle.GUI.ScreenshotBtnCanBeVisible		=	false;
	}
	/// <summary>
	/// Puts back the snapshot from HideIntro once, then clears it. The hand and arrow come back
	/// fully opaque or fully hidden, not at their old alpha. The game is unfrozen only if it was
	/// not frozen before, and camera movement is turned on regardless of its earlier state.
	/// </summary>
	public void RestoreIntro()
	{
		m_spriteHand.Alpha			=	m_previousState.m_bHandVisible    ?	1 : 0;
		m_spriteArrows[0].Alpha		=	m_previousState.m_bArrowVisible   ?	1 : 0;

		m_messageHelper.Visible		=	m_previousState.m_bHelperVisible;

		if (m_previousState.m_bStoryVisible)
		{
			m_storyManager.ShowStory();
		}
		// An overlay of type None is treated as hidden.
		if (m_previousState.m_bOverlayVisible && m_previousState.m_eOverlayType != Overlay.EType.None)
		{
			m_battle.Overlay.Show(		m_previousState.m_eOverlayType);
		}
		else
		{
			m_battle.Overlay.Hide();
		}
		if (!m_previousState.m_bFrozen)
		{
			m_battle.UnfreezeGame();
		}
		m_stylus.Enabled			=	m_previousState.m_bStylusEnabled;
		m_battle.CameraSoul.MovementEnabled	=	true;

		m_previousState				=	null;
	}
	/// <summary>
	/// Saves the current tutorial visuals, then hides them behind a basic overlay with the game
	/// frozen and the camera locked. Calling it twice before a restore overwrites the snapshot with
	/// the hidden state, so the restore then leaves things hidden.
	/// </summary>
	public void HideIntro()
	{
		// Only the hand and arrow 0 are captured and hidden.
		m_previousState				=	new PreviousState( m_spriteHand.Alpha != 0,
														   m_spriteArrows[0].Alpha != 0,
														   m_storyManager.Visible,
														   m_messageHelper.Visible,
														   false,
														   m_battle.Overlay.Visible,
														   m_battle.Overlay.Type,
														   m_battle.IsGameFrozen(),
														   m_stylus.Enabled);
		m_spriteHand.Alpha			=	0;
		m_spriteArrows[0].Alpha		=	0;

		m_storyManager.HideStory();
		m_battle.Overlay.Show(Overlay.EType.Basic);
		m_battle.FreezeGame();
		m_messageHelper.Visible		=	false;

		m_storyManager.Skippable	= true;
		m_battle.CameraSoul.MovementEnabled		= false;
	}
	/// <summary>
	/// The help box updates on every call. The scripts and arrows run only when the pause missions
	/// panel and surrender box are fully closed and the game is not paused. A pending snapshot is
	/// restored first, so the intro is back on screen before the next step runs.
	/// </summary>
	public void Update(FixedPoint fDeltaTime)
	{
		m_messageHelper.Update(fDeltaTime);
		if (m_battle.GUI.PauseMissionsPanel.VisibilityPhase.IsAtMin() && !m_battle.IsGamePaused() && m_battle.GUI.MessageBoxSurrender.VisibilityPhase.IsAtMin())
		{
			if (m_previousState != null)
			{
				RestoreIntro();
			}

			if (!m_battle.GUI.PauseMissionsPanel.Visible)
			{
				// Map numbers other than 0, 1 and 2 run no script, but the arrows still animate.
				switch (m_battle.Game.SharedState.MapNumber)
				{
					case 0:
						UpdateCastleUpgradeTutorial(fDeltaTime);
						break;

					case 1:
						UpdateRepairUsageTutorial(fDeltaTime);
						break;

					case 2:
						UpdateTempleUnlockTutorial(fDeltaTime);
						break;
				}
				UpdateArrows(fDeltaTime);
			}
		}
	}
}
