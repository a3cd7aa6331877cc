/*
 * Draws and animates a campaign map on which battles appear as markers joined by dotted curved
 * paths, for either the Order or the Chaos side. The constructor reads the won-map count from
 * shared state and builds marker positions, markers and path dots in SetupBattleButtons. It then
 * creates scroll and zoom input centred on the newest available marker, plus the background and
 * two info texts. Each path is a Spline sampled by distance into dot sprites whose unzoomed
 * positions are stored once. Each frame, EarlyUpdate advances the input, and Update fades the
 * dimming colour, re-places everything from the current scroll and zoom, and periodically
 * refreshes the player ID text.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Generic = System.Collections.Generic;
using UnityEngine;

public class BattleMap
{
  protected CampaignMap m_campaignMapStage;

  /// <summary>
  /// Gate for the tap message: Update shows the message only while this is set and the map is not
  /// dimmed.
  /// </summary>
  protected bool m_bAllowTapHereMessage;
  protected TapHereMessage m_tapHereMessage;
  protected TapHereMessage m_tapToTryMessage;

  protected RelatedButtons m_battleButtons;
  protected bool m_bDim;
  protected Color m_dimmingColour = Color.white;
  /// <summary>
  /// Starts at Phase.MIN, the lit state. The same instance is handed to BattleMapInput, so both
  /// share one dimming progress.
  /// </summary>
  protected Phase m_dimmingPhase = new Phase(Phase.MIN);

  protected Sprite2D m_spriteBackground;

  protected List<BattleMarker> m_BattleMarkers;
  /// <summary>
  /// Marker slots along the path in map order. They are added as unscaled coordinates and then
  /// scaled in place by Stage.FixX/FixY. Chaos assigns its battles from the last slot backwards.
  /// </summary>
  protected List<FixedVector2> m_vBattleMarkerPos = new List<FixedVector2>();
  /// <summary>
  /// One list of dot sprites per drawn path segment, kept index-parallel with
  /// m_vSplinesBetweenBattlesPos.
  /// </summary>
  protected List<List<Sprite2D>> m_spriteSplinesBetweenBattles = new List<List<Sprite2D>>();
  /// <summary>
  /// Each dot's unzoomed, unscrolled centre, captured once because UpdateMap overwrites the
  /// sprites' CenterPos every frame.
  /// </summary>
  protected List<List<FixedVector2>> m_vSplinesBetweenBattlesPos = new List<List<FixedVector2>>();
  /// <summary>
  /// Entry i shapes the segment from slot i to slot i+1, so there is one fewer mod than there are
  /// slots.
  /// </summary>
  protected List<SplineMod> m_vSplineMods = new List<SplineMod>();
  /// <summary>
  /// Number of markers actually created: won maps plus one, capped at the side's map total.
  /// </summary>
  protected int m_nAvailableBattles;
  protected int m_nWonMaps;

  protected FixedVector2 m_vStartingMapOffset = new FixedVector2(Global.Consts.Campaign.BattleMap.MapOffset.x * Stage.FixX, Global.Consts.Campaign.BattleMap.MapOffset.y * Stage.FixY);

  protected BattleMapInput m_battleMapInput;

  public RelatedButtons BattleButtons
  {
    get { return m_battleButtons; }
  }

  public bool Dim
  {
    get { return m_bDim; }
    set
    {
      m_bDim = value;
      // Buttons are switched off as soon as dimming is requested, not when the fade completes.
      m_battleButtons.Active = !m_bDim;
    }
  }

  protected Text m_textGameVersion;
  protected Text m_textPlayerID;
  protected Phase m_phasePlayerIDUpdate = new Phase();

  private IGeneralWrappers Wrappers { get { return Game.Wrappers; } }

  public class SplineMod
  {
    protected FixedVector2 m_vMidPointOffset1;
    protected FixedVector2 m_vMidPointOffset2;

    public SplineMod(FixedVector2 vMidPointOffset1, FixedVector2 vMidPointOffset2)
    {
      // Offsets are scaled to the screen only here; the setters store values exactly as given.
      m_vMidPointOffset1 = new FixedVector2(vMidPointOffset1.x * Stage.FixX, vMidPointOffset1.y * Stage.FixY);
      m_vMidPointOffset2 = new FixedVector2(vMidPointOffset2.x * Stage.FixX, vMidPointOffset2.y * Stage.FixY);
    }

    public FixedVector2 MidPointOffset1
    {
      get { return m_vMidPointOffset1; }
      set { m_vMidPointOffset1 = value; }
    }

    public FixedVector2 MidPointOffset2
    {
      get { return m_vMidPointOffset2; }
      set { m_vMidPointOffset2 = value; }
    }
  }

  /// <summary>
  /// Curve from start to end whose two inner control points are the SplineMod offsets added to
  /// start and end. It keeps per-fragment lengths so a distance along the curve can be turned into
  /// a position.
  /// </summary>
  public class Spline
  {
    protected FixedVector2 m_vStart;
    protected FixedVector2 m_vMid1;
    protected FixedVector2 m_vMid2;
    protected FixedVector2 m_vEnd;
    protected FixedPoint m_fTotalLength;

    protected List<FixedPoint> m_lengthList = new List<FixedPoint>(Global.Consts.Campaign.BattleMap.Spline.FragmentsCount);

    public Spline(FixedVector2 vStart, FixedVector2 vEnd, SplineMod modifier)
    {
      m_vStart = vStart;
      m_vMid1 = vStart + modifier.MidPointOffset1;
      m_vMid2 = vEnd + modifier.MidPointOffset2;
      m_vEnd = vEnd;

      int nFragmentsCount = Global.Consts.Campaign.BattleMap.Spline.FragmentsCount;
      FixedPoint fStep = (FixedPoint)1 / nFragmentsCount;
      FixedVector2 vPrev = m_vStart;
      FixedVector2 vCur = FixedVector2.zero;

      // Samples the curve at parameters step, 2·step … 1 and sums the straight chord between
      // consecutive samples. Entry i-1 of m_lengthList approximates the length of fragment i.
      for (int i = 1; i <= nFragmentsCount; i++)
      {
        FixedPoint fSplinePart = fStep * i;

        vCur.x = Global.Math.GetSpline(m_vStart.x, m_vMid1.x, m_vMid2.x, m_vEnd.x, fSplinePart);
        vCur.y = Global.Math.GetSpline(m_vStart.y, m_vMid1.y, m_vMid2.y, m_vEnd.y, fSplinePart);

        FixedPoint fLength = (vCur - vPrev).Magnitude();
        m_fTotalLength += fLength;
        m_lengthList.Add(fLength);

        vPrev.x = vCur.x;
        vPrev.y = vCur.y;
      }
    }

    public FixedPoint TotalLength
    {
      get { return m_fTotalLength; }
    }

    /// <summary>
    /// Converts a distance along the curve to a curve parameter by walking the fragment table.
    /// Example with 4 fragments, lengths [10,20,30,40], and fLength 35: after fragment 0 the index
    /// is 0.25 with 25 left, after fragment 1 it is 0.5 with 5 left, and fragment 2 adds 0.25·5/30,
    /// giving about 0.542.
    /// </summary>
    public FixedVector2 GetSplinePos(FixedPoint fLength)
    {
      FixedPoint fCheckLength = MathFixed.Clamp(fLength, (FixedPoint)0, m_fTotalLength);
      int nFragmentsCount = Global.Consts.Campaign.BattleMap.Spline.FragmentsCount;
      FixedPoint fStep = (FixedPoint)1 / nFragmentsCount;
      FixedPoint fIndex = (FixedPoint)0;

      for (int i = 1; i <= nFragmentsCount; i++)
      {
        FixedPoint fSplinePartTotalLength = m_lengthList[i - 1];
        // The strict comparison means a zero-length fragment is skipped, never divided by. When
        // fLength equals the total, the loop runs out and the index is the sum of all steps, the
        // curve's end.
        if (fSplinePartTotalLength > fCheckLength)
        {
          fIndex += fStep * fCheckLength / fSplinePartTotalLength;
          break;
        }

        fIndex += fStep;
        fCheckLength -= fSplinePartTotalLength;
      }

      FixedVector2 vResult = FixedVector2.zero;
      vResult.x = Global.Math.GetSpline(m_vStart.x, m_vMid1.x, m_vMid2.x, m_vEnd.x, fIndex);
      vResult.y = Global.Math.GetSpline(m_vStart.y, m_vMid1.y, m_vMid2.y, m_vEnd.y, fIndex);

      return vResult;
    }
  }
  #region construction
  public BattleMap(CampaignMap campaignMapStage, RelatedButtons currencyBoxButtons, RelatedButtons campaignMapButtons, 
                   AngelFont fontSmall, AudioClip sndMenuClick, FastTexture texBattleMap, FastTexture[] texBattleMarkerPics, int nDepth)
  {
    m_campaignMapStage = campaignMapStage;
    var state = campaignMapStage.Game.SharedState;

    m_nWonMaps = (state.Side == ESide.Order) ? state.WonOrderMaps : state.WonChaosMaps;

    // Order has one more map than Chaos, matching its one extra start slot in SetupBattleButtons.
    int totalMaps = (state.Side == ESide.Order) ? Global.Consts.Campaign.BattleMap.Count + 1 : Global.Consts.Campaign.BattleMap.Count;
    // Example: 3 won maps gives 4 available battles unless the side's total is smaller.
    m_nAvailableBattles = System.Math.Min(m_nWonMaps + 1, totalMaps);

    m_battleButtons = new RelatedButtons(campaignMapStage.Game.Stylus, campaignMapStage.Game.SoundPlayer);
    m_battleButtons.OnClickEvent += OnAnyButtonClick;
    // Must follow the m_nAvailableBattles assignment, which decides how many markers are built. It
    // must also precede reading m_vBattleMarkerPos below, since it fills that list.
    SetupBattleButtons(campaignMapStage.Game, texBattleMarkerPics, sndMenuClick, nDepth + 1);
    campaignMapStage.UpdateEvent += m_battleButtons.Update;

    // Both branches pick the newest available marker. For Chaos with 20 slots and 3 available,
    // this gives 20 − 3 = 17, which is slot 19 counted back by 2.
    int pointNum = (state.Side == ESide.Order) ? (m_nAvailableBattles - 1) : (m_vBattleMarkerPos.Count - m_nAvailableBattles);
    FixedVector2 centerPoint = m_vBattleMarkerPos[pointNum];

    m_battleMapInput = new BattleMapInput(campaignMapStage, currencyBoxButtons, campaignMapButtons, m_battleButtons, m_dimmingPhase, centerPoint);

    m_spriteBackground = campaignMapStage.Game.World.Sprites.Create();
    m_spriteBackground.Texture = texBattleMap;
    m_spriteBackground.Width = Global.Consts.Campaign.BattleMap.Width * Stage.FixX;
    m_spriteBackground.Height = Global.Consts.Campaign.BattleMap.Height * Stage.FixY;
    m_spriteBackground.Depth = nDepth;

    m_textGameVersion = campaignMapStage.Game.World.Texts.Create();
    m_textGameVersion.Font = campaignMapStage.CommonElements.FontSmall;
    m_textGameVersion.Colour = Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
    m_textGameVersion.Depth = nDepth + 1;
    m_textGameVersion.Value = campaignMapStage.Game.SharedState.Texts.GetText("Version") + " " + Global.Consts.Version;
    m_textGameVersion.ResizeToFitTextFixNoStretch();
    m_textGameVersion.Scale = 1;
    m_textGameVersion.Alpha = 1;
    m_textGameVersion.Rotation = 0.06.ToFixed();

    m_textPlayerID = campaignMapStage.Game.World.Texts.Create();
    m_textPlayerID.Font = fontSmall;
    m_textPlayerID.Colour = Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
    m_textPlayerID.Depth = nDepth + 1;
    m_textPlayerID.Scale = 1;
    m_textPlayerID.Alpha = 1;
    m_textPlayerID.Rotation = 0.06.ToFixed();
    UpdatePlayerID();

    // The tap hint appears only for Order with exactly one won map. ShowTapMessage needs
    // m_battleMapInput, so it has to come last.
    if ((state.Side == ESide.Order) && (m_nWonMaps == 1))
    {
      ShowTapMessage(texBattleMarkerPics[(int)EBattleMarkerPic.TapHereBox], fontSmall, nDepth, state.Side, state.Texts.GetText("TapHere"));
    }
  }

  public void ShowTapMessage(FastTexture texTapHere, AngelFont fontSmall, int nDepth, ESide side, string strMessage)
  {
    m_bAllowTapHereMessage = true;

    m_tapHereMessage = new TapHereMessage(m_campaignMapStage, texTapHere, fontSmall, strMessage, nDepth + 1);

    // Order points at slot 1, the second marker. Chaos points at the last slot, which holds its
    // first battle.
    int nPointNum = (side == ESide.Order) ? 1 : (m_vBattleMarkerPos.Count - 1);
    FixedVector2 pos = m_vBattleMarkerPos[nPointNum];
    m_tapHereMessage.ShowNextTo(pos);

    // A zero delta positions the message at once for the current scroll and zoom, before the first
    // Update runs.
    m_tapHereMessage.UpdateForBattleMap(0, m_battleMapInput.GetScrollPosFix(), m_campaignMapStage.Zoom);
  }

  public void UpdatePlayerID()
  {
    var playerID = m_campaignMapStage.Game.SharedState.PlayerID;
    // IDs of length 0 or 1 are shown as "???", but the raw ID is still passed to OnSetSupportID.
    var text = m_campaignMapStage.Game.SharedState.Texts.GetText("FacebookID") + " " + (playerID.Length > 1 ? playerID : "???");

    // Comparing first means the resize and the OnSetSupportID call happen only when the text
    // changes, not on every timer cycle.
    if (m_textPlayerID.Value != text)
    {
      m_textPlayerID.Value = text;
      m_textPlayerID.ResizeToFitTextFixNoStretch();

      Wrappers.OnSetSupportID(playerID);
    }
  }

  public void HideTapHereMessage()
  {
    // Only clears the gate; the message object stays, and Update keeps it hidden.
    m_bAllowTapHereMessage = false;
  }

  protected void OnAnyButtonClick(object sender, System.EventArgs e)
  {
    m_battleButtons.Reset();
  }

  protected void UpdateDimming(FixedPoint fDeltaTime)
  {
    if (m_bDim)
    {
      m_dimmingPhase.Increment(fDeltaTime, Global.Consts.Campaign.BattleMap.DimmingDuration);
    }
    else
    {
      m_dimmingPhase.Decrement(fDeltaTime, Global.Consts.Campaign.BattleMap.LightingUpDuration);
    }

    // Phase value 0 gives LightColor and its maximum gives DimmedColor. The result is stored for
    // UpdateMap to apply to markers and dots.
    m_dimmingColour = Global.Math.Lerp(Global.Consts.Campaign.BattleMap.LightColor, Global.Consts.Campaign.BattleMap.DimmedColor, m_dimmingPhase.Value.ToFloat());
    m_spriteBackground.Colour = m_dimmingColour;

    foreach (Button button in m_battleButtons.List)
    {
      button.Entity.Colour = m_dimmingColour;
    }
  }

  public List<Sprite2D> CreateSplineBetweenTiles(World world, FastTexture texMarker, Spline spline, bool bGettingHot, int nDepth)
  {
    var entities = new List<Sprite2D>();

    FixedPoint fDotSpacing = Global.Consts.Campaign.BattleMap.Spline.DotSpacing * Stage.FixNoStretch;

    // Dots start one spacing in and stay below TotalLength, so no dot sits on either marker. A
    // segment shorter than one spacing gets no dots. Positions are in unzoomed map space.
    for (FixedPoint x = fDotSpacing; x < spline.TotalLength; x += fDotSpacing)
    {
      Sprite2D sprite = world.Sprites.Create();

      sprite.Texture = texMarker;
      sprite.ResizeToTextureFixNoStretch();
      sprite.Depth = nDepth;
      sprite.CenterPos = spline.GetSplinePos(x);
      sprite.Alpha = 1;
      entities.Add(sprite);
    }

    return entities;
  } 
  #endregion
  public void SetupBattleButtons(Game game, FastTexture[] texBattleMarkerPics, AudioClip sndMenuClick, int nDepth)
  {
    World world = game.World;
    
    /// Retrieve positions.
    if (game.SharedState.Side == ESide.Order)
    {
      // Order's three start slots, each with the mod for the segment leaving it.
      m_vBattleMarkerPos.Add(new UnityEngine.Vector2(284, 1060));
      m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(161, 35), new UnityEngine.Vector2(-97, 6)));

      m_vBattleMarkerPos.Add(new UnityEngine.Vector2(439, 1023));
      m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(279, -88), new UnityEngine.Vector2(-68, 1)));

      m_vBattleMarkerPos.Add(new UnityEngine.Vector2(503, 883));
      m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(-30, 10), new UnityEngine.Vector2(-30, 10)));
    }
    else
    {
      // Chaos's two start slots. The rest of the path below is shared by both sides.
      m_vBattleMarkerPos.Add(new UnityEngine.Vector2(284, 1060));
      m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(110, 60), new UnityEngine.Vector2(-130, 20)));

      m_vBattleMarkerPos.Add(new UnityEngine.Vector2(471, 997));
      m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(220, -100), new UnityEngine.Vector2(100, 80)));
    }

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(371, 821));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(13, -80), new UnityEngine.Vector2(131, 153)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(415, 629));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(44, -154), new UnityEngine.Vector2(-70, 82)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(360, 445));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(45, -76), new UnityEngine.Vector2(-6, 82)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(490, 330));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(56, -63), new UnityEngine.Vector2(-72, 19)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(645, 290));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(79, -18), new UnityEngine.Vector2(0, 0)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(830, 320));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(80, 39), new UnityEngine.Vector2(-24, -71)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(960, 445));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(-22, -27), new UnityEngine.Vector2(-45, 56)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(960, 655));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(16, 160), new UnityEngine.Vector2(-80, -164)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(975, 860));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(9, 62), new UnityEngine.Vector2(-73, -8)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(1140, 995));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(58, 30), new UnityEngine.Vector2(-41, 41)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(1370, 1025));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(79, 30), new UnityEngine.Vector2(75, -26)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(1585, 925));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(40, -114), new UnityEngine.Vector2(-20, 19)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(1550, 705));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(-110, -38), new UnityEngine.Vector2(26, -25)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(1415, 555));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(-111, -69), new UnityEngine.Vector2(106, 172)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(1310, 440));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(-84, -61), new UnityEngine.Vector2(63, 30)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(1355, 265));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(130, -93), new UnityEngine.Vector2(-54, -10)));

    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(1595, 230));
    m_vSplineMods.Add(new SplineMod(new UnityEngine.Vector2(54, 89), new UnityEngine.Vector2(-327, 87)));

    // The final slot has no mod because no segment starts from it.
    m_vBattleMarkerPos.Add(new UnityEngine.Vector2(1745, 395));

    for (int i = 0; i < m_vBattleMarkerPos.Count; i++)
    {
      // Scales every slot to the screen before any marker or spline reads it.
      m_vBattleMarkerPos[i] = new FixedVector2(m_vBattleMarkerPos[i].x * Stage.FixX, m_vBattleMarkerPos[i].y * Stage.FixY);
    }

    m_BattleMarkers = new List<BattleMarker>();

    int nLastPointNum = m_vBattleMarkerPos.Count - 1;
    bool bOrder = (game.SharedState.Side == ESide.Order);

    for (int nOrigNum = 0; nOrigNum < m_nAvailableBattles; nOrigNum++)
    {
      // Chaos fills slots from the end. With 20 slots, battle 0 goes to slot 19 and battle 1 to
      // slot 18.
      int nNewNum = bOrder ? nOrigNum : (nLastPointNum - nOrigNum);

      // Battles below the won count are marked as won. The newest available battle is the only one
      // not marked.
      bool bGot = (nOrigNum < m_nWonMaps);

      BattleMarker battleMarker = new BattleMarker(world, game, m_battleButtons, sndMenuClick, nOrigNum, texBattleMarkerPics, m_vBattleMarkerPos[nNewNum], bGot, nDepth + 1);
      m_BattleMarkers.Add(battleMarker);

      if (nOrigNum > 0)
      {
        // The segment always runs from the lower slot to the higher one with the lower slot's mod.
        // For Order battle 2, that is slots 1→2. For Chaos battle 1 with 20 slots, it is 18→19
        // with mod 18.
        int nStartPoint = bOrder ? (nNewNum - 1) : nNewNum;
        int nEndPoint = bOrder ? nNewNum : (nNewNum + 1);

        Spline spline = new Spline(m_vBattleMarkerPos[nStartPoint], m_vBattleMarkerPos[nEndPoint], m_vSplineMods[nStartPoint]);
        m_spriteSplinesBetweenBattles.Add(CreateSplineBetweenTiles(world, texBattleMarkerPics[(int)EBattleMarkerPic.Dot], spline, !bGot, nDepth));
      }
    }

    // Records the base dot positions before UpdateMap starts overwriting CenterPos with zoomed,
    // scrolled values.
    foreach (List<Sprite2D> spline in m_spriteSplinesBetweenBattles)
    {
      List<FixedVector2> list = new List<FixedVector2>();
      foreach (Sprite2D sprite in spline)
      {
        list.Add(sprite.CenterPos);
      }

      m_vSplinesBetweenBattlesPos.Add(list);
    }
  }

  public void UpdateMap(FixedPoint fDeltaTime)
  {
    FixedPoint fZoom = m_campaignMapStage.Zoom;
    // Background centre and every other element use the same mapping: map position × zoom +
    // scroll.
    m_spriteBackground.CenterPos = m_vStartingMapOffset * fZoom + m_battleMapInput.GetScrollPosFix();
    m_spriteBackground.Scale = 1 * fZoom;

    // Only markers that were created are updated; this count equals m_BattleMarkers.Count.
    for (int ii = 0; ii < m_nAvailableBattles; ii++)
    {
      BattleMarker battleMarker = m_BattleMarkers[ii];

      battleMarker.UpdatePos(m_battleMapInput.GetScrollPosFix(), fZoom);
      battleMarker.Update(fDeltaTime, fZoom, m_dimmingColour);
    }

    // Half the background size, so the texts below are placed relative to a corner of the
    // background.
    FixedVector2 v2Offset = new FixedVector2(m_spriteBackground.Width, m_spriteBackground.Height) / 2;

    m_textGameVersion.Scale = fZoom;
    // Subtracting half the text's own width keeps one edge at a fixed offset from the corner, so a
    // longer string extends away from it.
    m_textGameVersion.CenterPos = m_spriteBackground.CenterPos + (v2Offset + new FixedVector2(-226 - (m_textGameVersion.Width / 2 / Stage.FixNoStretch), -140) * Stage.FixNoStretch) * fZoom;

    m_textPlayerID.Scale = fZoom;
    m_textPlayerID.CenterPos = m_spriteBackground.CenterPos + (v2Offset + new FixedVector2(-230 - (m_textPlayerID.Width / 2 / Stage.FixNoStretch), -115) * Stage.FixNoStretch) * fZoom;

    FixedVector2 vScroll = m_battleMapInput.GetScrollPosFix();

    for (int i = 0; i < m_spriteSplinesBetweenBattles.Count; i++)
    {
      List<Sprite2D> spline = m_spriteSplinesBetweenBattles[i];
      List<FixedVector2> pos = m_vSplinesBetweenBattlesPos[i];
      int index = 0;
      foreach (Sprite2D sprite in spline)
      {
        // Recomputed from the stored base position each frame, so zoom changes never compound.
        sprite.CenterPos = pos[index] * fZoom + vScroll;
        sprite.Colour = m_dimmingColour;
        sprite.Scale = 1 * fZoom;

        index++;
      }
    }
  }

  /// <summary>
  /// Advances scroll and zoom input separately from Update, so placement in Update uses the newest
  /// scroll position.
  /// </summary>
  public void EarlyUpdate(FixedPoint fDeltaTime)
  {
    m_battleMapInput.Update(fDeltaTime);
  }

  public void Update(FixedPoint fDeltaTime)
  {
    // Dimming runs first so that UpdateMap applies this frame's colour to markers and dots.
    UpdateDimming(fDeltaTime);
    UpdateMap(fDeltaTime);

    if (m_tapHereMessage != null)
    {
      // Hidden while dimmed even when allowed, and shown again when dimming ends.
      m_tapHereMessage.Visible = m_bAllowTapHereMessage && !m_bDim;
      m_tapHereMessage.UpdateForBattleMap(fDeltaTime, m_battleMapInput.GetScrollPosFix(), m_campaignMapStage.Zoom);
    }

    // Refreshes the player ID text each time the cycling phase wraps, instead of every frame.
    if (m_phasePlayerIDUpdate.IncrementCycled(fDeltaTime))
    {
      UpdatePlayerID();
    }
  }
}
