/*
 * Draws the mission panel rows for the current map. For each of the StarCount missions, the
 * constructor creates a star sprite, a highlight sprite and a text, kept in three parallel lists
 * indexed by mission number. UpdateValues refreshes star textures and texts from the mission list,
 * or in multiplayer replaces them with battle and account statistics, then narrows the texts if
 * the widest is too long. Update runs per call: it places each row relative to a given position,
 * dims rows locked by the last difficulty, and advances the scale pulse that RewardStar starts.
 * The mission list must hold at least StarCount entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionBars
{

	public enum ESpacing
	{
		EndGame,
		Pause,
		CampaignMap
	};


	protected Game							m_game							= null;
	protected FastTexture[]					m_texMissionsPanelPics			= null;
	protected List< Sprite2D >				m_spriteMissionStarsList		= null;
	protected List< Sprite2D >				m_spriteMissionsHighlights		= null;
	protected List< Text >					m_textMissions					= null;
	protected ESpacing						m_eSpacing						= ESpacing.EndGame;

	/// <summary>
	/// Index of the star whose scale pulse is running, or -1 when none is.
	/// </summary>
	protected int							m_nAnimateStar					= -1;
	protected Phase							m_phaseAnimateStarScale			= new Phase();

	/////////////////////////////////////////////////////////////////////////

	public MissionBars( Game game, FastTexture[] texMissionsPanelPics, AngelFont fontMain, ESpacing eSpacing, int nDepth )
	{
		m_game					= game;
		m_texMissionsPanelPics	= texMissionsPanelPics;
		m_eSpacing				= eSpacing;

		m_spriteMissionStarsList		= new List< Sprite2D >();
		m_spriteMissionsHighlights		= new List< Sprite2D >();
		m_textMissions					= new List< Text >();
		
		// The mission list is chosen by the current map number and side; see GetMapMissions.
		MapMissions mapMissions = this.GetMapMissions();

		World world = game.World;

		for ( int n = 0; n < Global.Consts.UI.EndGame.StarCount; ++n )
		{
			Mission mission = mapMissions.AllMissionsList[ n ];

			Sprite2D sprite = world.Sprites.Create();
			// In multiplayer every star starts full whatever the mission; UpdateValues later swaps
			// these for the respect pictures.
			EMissionsPanelPic ePanelPic = mission.Completed || m_game.SharedState.GameType == EGameType.Multiplayer
				? EMissionsPanelPic.StarFull
				: EMissionsPanelPic.StarEmpty;
			sprite.Texture	= m_texMissionsPanelPics[ (int) ePanelPic ];
			sprite.ResizeToTextureFixNoStretch();
			// Depths stack per row: the highlight at nDepth, the text at nDepth + 1, and the star
			// at nDepth + 2.
			sprite.Depth	= nDepth + 2;
			sprite.Scale	= Global.Consts.UI.EndGame.Stars.ScaleDefault;
			m_spriteMissionStarsList.Add( sprite );

			Sprite2D spriteHighlight = world.Sprites.Create();
			spriteHighlight.Texture	= m_texMissionsPanelPics[ (int) EMissionsPanelPic.Highlight ];
			spriteHighlight.ResizeToTextureFixNoStretch();
			spriteHighlight.Depth	= nDepth;
			spriteHighlight.Scale	= (FixedPoint) 0.9f;
			m_spriteMissionsHighlights.Add( spriteHighlight );

			Text textMission	= world.Texts.Create();
			textMission.Font	= fontMain;
			textMission.Depth	= nDepth + 1;
			textMission.Scale	= Global.Consts.Campaign.MissionsPanel.MissionDescriptionFontScale;
			// Any side other than Order gets the Chaos colour.
			textMission.Colour	= game.SharedState.Side == ESide.Order
				? Global.Consts.UI.FontColour.OrderMoney
				: Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
			textMission.Value	= mission.Description;
			textMission.ResizeToFitTextFixNoStretch();
			m_textMissions.Add( textMission );
		}
	}

	/////////////////////////////////////////////////////////////////////////

	public List< Sprite2D > SpriteMissionStarsList
	{
		get { return m_spriteMissionStarsList; }
	}

	public void RewardStar( int nMissionNum )
	{
		// Only one star pulses at a time. A star still mid-animation is snapped back to its
		// default scale before the new one takes over; otherwise it would stay at an enlarged
		// scale.
		if ( m_nAnimateStar != -1 )
		{
			m_spriteMissionStarsList[ m_nAnimateStar ].Scale = Global.Consts.UI.EndGame.Stars.ScaleDefault;
		}
		m_nAnimateStar								= nMissionNum;
		m_spriteMissionStarsList[ nMissionNum ].Texture = m_texMissionsPanelPics[ (int) EMissionsPanelPic.StarFull ];
		// Restarting the phase at its minimum makes UpdateRewardedStarScale run the pulse again
		// from its start.
		m_phaseAnimateStarScale.Value				= Phase.MIN;
	}
	
	protected void UpdateRewardedStarScale( FixedPoint fDeltaTime )
	{
		if ( m_nAnimateStar == -1 )
		{
			return;
		}

		// The phase advances toward its maximum over ScaleAnimationDuration.
		m_phaseAnimateStarScale.Increment( fDeltaTime, Global.Consts.UI.EndGame.Stars.ScaleAnimationDuration );

		// Squaring sin(phase * PI) gives 0 at phase values 0 and 1 and 1 at 0.5, so the scale
		// rises to ScaleMax and falls back. For example, a phase of 0.5 gives sin(PI/2) = 1, which
		// is ScaleMax. A phase of 0.25 gives about 0.707, squared to 0.5, which is halfway between
		// the default scale and ScaleMax.
		FixedPoint fDivergingSinusSignal = MathFixed.Sin( m_phaseAnimateStarScale.Value * MathFixed.PI );
		fDivergingSinusSignal *= fDivergingSinusSignal;

		FixedPoint fScale = MathFixed.Lerp( Global.Consts.UI.EndGame.Stars.ScaleDefault, Global.Consts.UI.EndGame.Stars.ScaleMax, fDivergingSinusSignal );
		m_spriteMissionStarsList[ m_nAnimateStar ].Scale = fScale;
		// Clearing the index once the phase reaches its maximum stops further scale writes,
		// leaving the star at the last computed scale.
		if ( m_phaseAnimateStarScale.IsAtMax() )
		{
			m_nAnimateStar = -1;
		}
	}

	/// <summary>
	/// Any side other than Order reads the Chaos lists, and the map number is used directly as the
	/// list index.
	/// </summary>
	protected MapMissions GetMapMissions()
	{
		int nCurrentMap = m_game.SharedState.MapNumber;
		MapMissions mapMissions = m_game.SharedState.Side == ESide.Order
			? m_game.SharedState.OrderMissionLists[ nCurrentMap ]
			: m_game.SharedState.ChaosMissionLists[ nCurrentMap ];

		return mapMissions;
	}

	/// <summary>
	/// Returns the rounded share of upgrades bought for the upgradable items of the player's side,
	/// counting 20 possible upgrades per such item. Adding half the divisor before dividing makes
	/// the integer result round half up. For example, two items give a maximum of 40, and 15
	/// upgrades yield (1500 + 20) / 40 = 38 for 37.5 percent. With no matching items the divisor is
	/// zero, and 50 is returned instead.
	/// </summary>
	protected int GetShopUpgradesPercentage()
	{
		int nUpgradesCountSum = 0;
		int nUpgradesMaxCountSum = 0;
		ESide eSide = m_game.SharedState.Side;

		ItemDataManager itemManager = m_game.SharedState.ItemManager;
		foreach ( ItemData itemData in itemManager.ItemsData )
		{
			UpgradableItemData upgradableItemData = itemData as UpgradableItemData;
			if ( upgradableItemData == null )
			{
				continue;
			}

			// Items whose marketplace item belongs to the other side are left out of both sums.
			ESide eItemSide = Marketplace.GetMarketplaceItemSide( upgradableItemData.MarketItem );
			if ( eItemSide != eSide )
			{
				continue;
			}

			nUpgradesCountSum += upgradableItemData.GetTotalUpgradesCount();
			nUpgradesMaxCountSum += 20;
		}

		int nPercentage = nUpgradesMaxCountSum != 0 ? ( nUpgradesCountSum * 100 + nUpgradesMaxCountSum / 2 ) / nUpgradesMaxCountSum : 50;
		return nPercentage;
	}

	public void UpdateValues()
	{
		// In single player, star textures follow each mission's Completed flag and the texts show
		// the mission descriptions.
		bool bMultiplayer					= m_game.SharedState.GameType == EGameType.Multiplayer;
		bool bVictory						= m_game.SharedState.LastGame == ELastGame.Victory;

		MapMissions mapMissions				= GetMapMissions();
		
		FixedPoint fTextWidthMax = (FixedPoint) 0;

		for ( int n = 0; n < Global.Consts.UI.EndGame.StarCount; ++n )
		{
			Mission mission				= mapMissions.AllMissionsList[ n ];
			EMissionsPanelPic ePanelPic	= !mission.Completed
				? EMissionsPanelPic.StarEmpty
				: EMissionsPanelPic.StarFull;

			// In multiplayer every row shows the same respect picture: full after a victory, empty
			// otherwise.
			if ( bMultiplayer )
			{
				ePanelPic = bVictory
					? EMissionsPanelPic.RespectFull
					: EMissionsPanelPic.RespectEmpty;
			}

			m_spriteMissionStarsList[ n ].Texture = m_texMissionsPanelPics[ (int) ePanelPic ];
			m_spriteMissionStarsList[ n ].ResizeToTextureFixNoStretch();

			// Set first for every row; the multiplayer switch below overwrites rows 0 to 4, and
			// any further rows keep the description.
			m_textMissions[ n ].Value	= mission.Description;

			if ( bMultiplayer )
			{
				// The played time is rounded to whole seconds and then split, so 125.4 seconds
				// shows as 2 minutes and 5 seconds.
				int nSecondsPlayed		= MathFixed.RoundToInt( m_game.SharedState.TotalSecondsPlayed );
				int nMinutesPlayed		= nSecondsPlayed / 60;
				int nRestSeconds		= nSecondsPlayed % 60;

				bool bPrivateChallenge	= m_game.SharedState.UsePrivatePassword;
				// Private-password games and automatch games keep separate win and loss totals.
				int nTotalWins			= bPrivateChallenge
					? m_game.SharedState.TotalPrivateVictories
					: m_game.SharedState.TotalAutomatchVictories;
				int nTotalLoses			= bPrivateChallenge
					? m_game.SharedState.TotalPrivateDefeats
					: m_game.SharedState.TotalAutomatchDefeats;
				int nGamesCount			= nTotalWins + nTotalLoses;
				// Rounded half up, like GetShopUpgradesPercentage: 3 wins and 4 losses give (300 +
				// 3) / 7 = 43. With no games played it reports 50.
				int nWinsPercentage		= nGamesCount != 0 ? ( nTotalWins * 100 + nGamesCount / 2 ) / nGamesCount : 50;

				string strTextKey		= string.Empty;
				string strText			= string.Empty;

				switch ( n )
				{
					case 0:
						strText					= m_game.SharedState.Texts.GetText( "LastBattleDuration" );
						// The looked-up texts are format strings whose placeholders receive the
						// values passed here.
						m_textMissions[ n ].Value	= string.Format( strText, nMinutesPlayed, nRestSeconds );
						break;
					case 1:
						strTextKey					= bPrivateChallenge ? "TotalPrivateVictories" : "TotalAutomatchVictories";
						strText						= m_game.SharedState.Texts.GetText( strTextKey );
						m_textMissions[ n ].Value	= string.Format( strText, nTotalWins );
						break;
					case 2:
						strTextKey					= bPrivateChallenge ? "TotalPrivateDefeats" : "TotalAutomatchDefeats";
						strText						= m_game.SharedState.Texts.GetText( strTextKey );
						m_textMissions[ n ].Value	= string.Format( strText, nTotalLoses );
						break;
					case 3:
						strText						= m_game.SharedState.Texts.GetText( "WinningPercentage" );
						m_textMissions[ n ].Value	= string.Format( strText, nWinsPercentage );
						break;
					case 4:
						strTextKey					= m_game.SharedState.Side == ESide.Order ? "OrderUpgradesCount" : "ChaosUpgradesCount";
						strText						= m_game.SharedState.Texts.GetText( strTextKey );

						int nUpgradesPercentage		= GetShopUpgradesPercentage();
						m_textMissions[ n ].Value	= string.Format( strText, nUpgradesPercentage );
						break;
				}
			}

			// Each text is resized to its new content before its width is compared, so the widest
			// row decides whether narrowing is needed.
			m_textMissions[ n ].ResizeToFitTextFixNoStretch();

			fTextWidthMax = MathFixed.Max( fTextWidthMax, m_textMissions[ n ].Width );
		}
		
		// Texts wider than 430 units, scaled by Stage.FixNoStretch, are narrowed. Every row is
		// multiplied by the same factor, so the rows keep their relative widths. With a
		// FixNoStretch of 1 and a widest text of 860, each width is halved.
		FixedPoint fMaxXLen = (FixedPoint) 430 * Stage.FixNoStretch;
		if ( fTextWidthMax > fMaxXLen )
		{
			FixedPoint fDiv = fMaxXLen / fTextWidthMax;
			for ( int n = 0; n < Global.Consts.UI.EndGame.StarCount; ++n )
			{
				m_textMissions[ n ].Width *= fDiv;
			}
		}
	}

	/// <summary>
	/// Positions are recomputed on every call, so moving vPos moves the whole panel.
	/// </summary>
	public void Update( FixedPoint fDeltaTime, FixedVector2 vPos )
	{
		for ( int n = 0; n < Global.Consts.UI.EndGame.StarCount; ++n )
		{
			FixedPoint fStarPosX = 0;
			FixedPoint fTextPosX = 0;
			
			// The spacing mode sets a base offset and a per-row step for the second coordinate.
			// For EndGame row 2, the star gets -135 - 7 + 90 = -52 and the text gets -135 - 3 + 90
			// = -48, each then multiplied by Stage.FixNoStretch.
			switch ( m_eSpacing )
			{
				case ESpacing.CampaignMap:
					fStarPosX = (FixedPoint) (-130);
					fTextPosX = (FixedPoint) ( 47 * n );
					break;
				case ESpacing.Pause:
					fStarPosX = (FixedPoint) (-127);
					fTextPosX = (FixedPoint) ( 49 * n );
					break;
				case ESpacing.EndGame:
					fStarPosX = (FixedPoint) (-135);
					fTextPosX = (FixedPoint) ( 45 * n );
					break;
			}

			m_spriteMissionStarsList[ n ].CenterPos = vPos +
					new FixedVector2( (FixedPoint) (-155) * Stage.FixNoStretch, (fStarPosX - 7 + fTextPosX) * Stage.FixNoStretch );
			// The highlight is shifted by half its scaled width from the star's centre, so its
			// near edge sits on the star's centre.
			m_spriteMissionsHighlights[ n ].CenterPos = m_spriteMissionStarsList[ n ].CenterPos + new FixedVector2( m_spriteMissionsHighlights[ n ].Width / 2 * m_spriteMissionsHighlights[ n ].Scale, 0 );
			// Adding half the scaled width to -135 puts every text's start at the same offset, so
			// rows of different length line up on their left edge.
			m_textMissions[ n ].CenterPos = vPos +
					new FixedVector2( (FixedPoint) (-135) * Stage.FixNoStretch + m_textMissions[ n ].Width / 2 * m_textMissions[ n ].Scale, (fStarPosX - 3 + fTextPosX) * Stage.FixNoStretch );
		}

		for ( int n = 0; n < Global.Consts.UI.EndGame.StarCount; ++n )
		{
			// On Easy, rows from index EasyMissions onward are dimmed; on Hard, rows from
			// HardMissions onward. Other difficulties and multiplayer show every row at full
			// alpha, and alpha is rewritten on each call.
			bool bMercMission	= n >= Global.Consts.Battle.Missions.EasyMissions && m_game.SharedState.LastDifficulty == EDifficulty.Easy;
			bool bWarsMission	= n >= Global.Consts.Battle.Missions.HardMissions && m_game.SharedState.LastDifficulty == EDifficulty.Hard;
			bool bMultiPlayer	= m_game.SharedState.GameType == EGameType.Multiplayer;
			if ( ( bMercMission || bWarsMission ) && !bMultiPlayer )
			{
				m_spriteMissionStarsList[ n ].Alpha				= Global.Consts.Campaign.MissionsPanel.LockedMissionAlpha;
				m_spriteMissionsHighlights[ n ].Alpha			= Global.Consts.Campaign.MissionsPanel.LockedMissionAlpha;
				m_textMissions[ n ].Alpha			= Global.Consts.Campaign.MissionsPanel.LockedMissionAlpha;
			}
			else
			{
				m_spriteMissionStarsList[ n ].Alpha				= (FixedPoint) 1.0f;
				m_spriteMissionsHighlights[ n ].Alpha			= (FixedPoint) 1.0f;
				m_textMissions[ n ].Alpha			= (FixedPoint) 1.0f;
			}
		}

		// Runs after the alpha pass and changes only the animated star's scale.
		UpdateRewardedStarScale( fDeltaTime );
	}
}
