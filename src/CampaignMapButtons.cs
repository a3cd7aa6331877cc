/*
 * Creates the four campaign-map buttons (change side, multiplayer, achievements, options) as
 * main-menu buttons in one RelatedButtons group. The group's update is hooked to the stage's
 * update event. Update advances a visibility phase toward shown or hidden and slides the buttons
 * along Y between an off-screen line and an on-screen line. Visible switches the group's activity
 * at once, while the slide itself happens over the show and hide durations.
 */
using UnityEngine;

public class CampaignMapButtons
{
	public CampaignMapButtons(Stage stage, CommonElements commonElements, 
		FastTexture texChangeSide, 
		FastTexture texBtnMultiplayer, 
		FastTexture texBtnOptions, 
		FastTexture texBtnAchievements, 
		int nDepth)
	{
		RelatedButtons = new RelatedButtons(stage.Game.Stylus, stage.Game.SoundPlayer);
		// Any click resets the whole group.
		RelatedButtons.OnClickEvent += OnClickAnyButton;
		stage.UpdateEvent += RelatedButtons.Update;

		var world = stage.Game.World;
		var texBtnEmpty = commonElements.m_texBtnEmpty;

		var spriteChangeSide = new DualSpriteWithText(world, texChangeSide, 
			texBtnEmpty, commonElements.FontMain, stage.Game.SharedState.Side);
		spriteChangeSide.Depth = nDepth;
		// The label names the side other than the current one, looked up in the shared texts.
		var sTexBtnChangeSide = stage.Game.SharedState.Side == ESide.Order ?
			"Chaos" : "Order";
		spriteChangeSide.TextValue = stage.Game.SharedState.Texts.GetText(sTexBtnChangeSide);
		spriteChangeSide.TextScaleMult = 0.5f;
		
		spriteChangeSide.CenterPos = new FixedVector2((FixedPoint)75 * Stage.FixX, 
			(FixedPoint)Stage.ScreenHeight - spriteChangeSide.Height * (FixedPoint)0.5f);
		
		BtnChangeSide = ButtonFactory.CreateMainMenuButton(spriteChangeSide);
		RelatedButtons.Add(BtnChangeSide);
		
		// Needs at least five textures in texBtnEmpty. The multiplayer sprite gets its own new
		// array holding the same five textures.
		var texBtnEmptyCopy = new FastTexture[]{ texBtnEmpty[0], texBtnEmpty[1], texBtnEmpty[2], texBtnEmpty[3], texBtnEmpty[4] };
		var spriteMultiplayer = new DualSpriteWithText(world, texBtnMultiplayer, 
			texBtnEmptyCopy, commonElements.FontMain, stage.Game.SharedState.Side);
		spriteMultiplayer.Depth = nDepth;
		spriteMultiplayer.TextValue = stage.Game.SharedState.Texts.GetText("Multiplayer");
		spriteMultiplayer.TextScaleMult = 0.5f;
		
		spriteMultiplayer.CenterPos = new FixedVector2((FixedPoint)(Stage.ScreenWidth * 0.5f), 
			(FixedPoint)Stage.ScreenHeight - spriteMultiplayer.Height * (FixedPoint)0.5f);
		
		BtnMultiplayer = ButtonFactory.CreateMainMenuButton(spriteMultiplayer);
		RelatedButtons.Add(BtnMultiplayer);
		
		var spriteAchievements = world.Sprites.Create();
		spriteAchievements.Texture = texBtnAchievements;
		spriteAchievements.ResizeToTextureFixNoStretch();
		spriteAchievements.Depth = nDepth;
		
		// Achievements and options use fixed layout coordinates scaled by FixX and FixY, not text
		// sprites.
		spriteAchievements.CenterPos = new FixedVector2( 
			(FixedPoint)660 * Stage.FixX, (FixedPoint)440 * Stage.FixY);
		
		BtnAchievements = ButtonFactory.CreateMainMenuButton(spriteAchievements);
		RelatedButtons.Add(BtnAchievements);
		
		var spriteOptions = world.Sprites.Create();
		spriteOptions.Texture = texBtnOptions;
		spriteOptions.ResizeToTextureFixNoStretch();
		spriteOptions.Depth = nDepth;
		
		spriteOptions.CenterPos = new FixedVector2( 
			(FixedPoint)740 * Stage.FixX, (FixedPoint)440 * Stage.FixY);
		
		BtnOptions = ButtonFactory.CreateMainMenuButton(spriteOptions);
		RelatedButtons.Add(BtnOptions);
	}
	
	public RelatedButtons RelatedButtons{ get; protected set; }
	
	public Button BtnChangeSide{ get; protected set; }
	public Button BtnMultiplayer{ get; protected set; }
	public Button BtnAchievements{ get; protected set; }
	public Button BtnOptions{ get; protected set; }
	
	public bool Visible{
		get{ return m_bVisible; }
		set{ 
			m_bVisible = value;
			// Only activity switches immediately; the slide in or out happens later in Update.
			RelatedButtons.Active = value;
		}
	}

	protected void OnClickAnyButton(object sender, System.EventArgs e)
	{
		RelatedButtons.Reset();
	}
	protected void UpdateButtonPositions()
	{
		// offY lies 90 scaled units beyond the screen height and onY lies 50 units inside it.
		var offY = (FixedPoint)Stage.ScreenHeight + (FixedPoint)90 * Stage.FixNoStretch;
		var onY = (FixedPoint)Stage.ScreenHeight - (FixedPoint)50 * Stage.FixNoStretch;
		// Worked example: InvValue 1 gives phase 0 (offY), InvValue 0 gives phase 1 (onY), and
		// InvValue 0.5 gives 1 − 0.5^2.5 ≈ 0.82, so most of the movement happens early.
		var phase = 1f - MathFixed.Pow(m_visibilityPhase.InvValue, (FixedPoint)2.5f);
		var y = MathFixed.Lerp(offY, onY, phase);
		foreach(var x in RelatedButtons.List)
		{
			var prevY = y;
			// The change-side button sits 15 units further toward the top of the screen than the
			// common line.
			if(x == BtnChangeSide)
			{
				prevY -= (FixedPoint)15f * Stage.FixNoStretch;
			}
			// The multiplayer button is shifted by 5 units only on platforms other than these
			// three.
			if(!Platform.IsUnityMetro && !Platform.IsUnityWP8 && !Platform.IsUnityWebPlayer && x == BtnMultiplayer)
			{
				prevY -= (FixedPoint)5f * Stage.FixNoStretch;
			}
			
			// Each button keeps its entity's current X, and only Y comes from the slide.
			x.SetPositionForAllStates(new FixedVector2(x.Entity.CenterPos.x, prevY));
		}
	}
	public void Update(FixedPoint fDeltaTime)
	{
		// The phase moves toward shown while Visible is true and toward hidden otherwise, at the
		// configured speeds. Positions are computed from the phase after it is advanced.
		m_visibilityPhase.IncrementOrDecrement(Visible, 
		                                       fDeltaTime, 
		                                       Global.Consts.Campaign.Buttons.ShowDuration,
		                                       Global.Consts.Campaign.Buttons.HideDuration);
		
		m_lockedEntitiesManager.Update();
		UpdateButtonPositions();
	}
	
	private readonly LockedEntitiesManager m_lockedEntitiesManager = new LockedEntitiesManager();
	
	/// <summary>
	/// Starts at MAX, so the buttons begin in the shown phase.
	/// </summary>
	private readonly Phase m_visibilityPhase = new Phase(Phase.MAX);
	private bool m_bVisible = true;
}
