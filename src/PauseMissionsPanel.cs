/*
 * A pause-screen missions panel with Surrender and Resume buttons that moves between an on-screen
 * and an off-screen position over the pause show and hide durations. At construction it records
 * which active missions are not yet completed. Each time the panel becomes visible, it refreshes
 * the progress stars of just those missions from the battle's current mission status.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseMissionsPanel : MissionsPanel
{
	private readonly Battle m_battle;
	private int m_nMissionsCount;
	private List<bool> m_allUpdatableMissionsList;


	private readonly FastTexture[] m_texMissionProgressPics;

	public PauseMissionsPanel(Battle battle, MissionsPanelElements missionPanelElements, CommonElements commonElements, FastTexture texBtnClose, int nDepth) : 
		base(battle,  commonElements, missionPanelElements.m_texMissionsPanelPics, texBtnClose, global::MissionBars.ESpacing.Pause, nDepth)
	{
		m_battle = battle;
		m_texMissionProgressPics = missionPanelElements.m_texMissionProgressPics;

		this.BtnLeft = CreateMissionsButton(EMissionsPanelPic.BtnSurrender, "Surrender");
		this.BtnRight = CreateMissionsButton(EMissionsPanelPic.BtnResume, "Resume");

		
		// Both positions are centred horizontally, and the hidden y of -800 scaled by FixY lies
		// far from the visible y of 250.
		this.VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 250 * Stage.FixY);
		this.HiddenPanelPos = new FixedVector2(Stage.ScreenWidth / 2, -800 * Stage.FixY);

		this.ShowPanelDuration = Global.Consts.Battle.Pause.PanelShowDuration;
		this.HidePanelDuration = Global.Consts.Battle.Pause.PanelHideDuration;

		// The flag list is sized from the active mission count at this moment, after
		// UpdateMissions has run.
		UpdateMissions();
		CreateUpdatableMissionsList();
	}

	/// <summary>
	/// Flags are captured once, so a mission already completed at construction is never refreshed
	/// by this panel.
	/// </summary>
	void CreateUpdatableMissionsList()
	{
		m_nMissionsCount = m_battle.MissionStatus.GetActiveMissionsCount();
		m_allUpdatableMissionsList = new List<bool> (m_nMissionsCount);
		for (int i = 0; i < m_nMissionsCount; ++i)
		{
			Mission theMission = m_battle.MissionStatus.GetCurrentMission (i);
			bool canUpdate = !theMission.Completed;
			m_allUpdatableMissionsList.Add (canUpdate);
		}

	}

	protected override void OnVisibilityChanged()
	{
		if (Visible)
		{
			UpdateMissionProgressTextures ();
		}
	}

	void UpdateMissionProgressTextures()
	{
		for (int i = 0; i < m_nMissionsCount; ++i)
		{
			if (m_allUpdatableMissionsList[i])
			{
				var eProgress = m_battle.MissionStatus.GetStatus (i);
				this.MissionBars.SpriteMissionStarsList[i].Texture = GetMissionProgressTexture(eProgress);
				this.MissionBars.SpriteMissionStarsList[i].ResizeToTextureFixNoStretch();
			}
		}
	}

	private FastTexture GetMissionProgressTexture(MissionStatus.EStatus eProgress)
	{
		// Progress pictures are ordered failed, middle, success; every status other than Failed
		// and Success takes the middle picture.
		switch (eProgress)
		{
			case MissionStatus.EStatus.Failed:
				return m_texMissionProgressPics[0];

			case MissionStatus.EStatus.Success:
				return m_texMissionProgressPics[2];

			default:
				return m_texMissionProgressPics[1];
		}
	}
}
