using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns raw stylus, touch and mouse-wheel input into battle actions, one Update call per frame. On
/// the first pressed frame it classifies the press into m_eStylusDownReason. On later pressed
/// frames it acts on that reason. On release it completes the action and sets the reason back to
/// None. Update also applies decaying camera inertia and carries out purchases that were deferred
/// until the player bought missing resources.
/// </summary>
public class BattleInput
{
  /// <summary>
  /// Classifies the current press, fixed on its first frame. None means no press is being tracked.
  /// A press can change class while held: DragOrSelect becomes Drag once the finger leaves the
  /// select radius, DragOrSelect or Drag becomes Zoom when a second finger lands, Zoom becomes Drag
  /// when one finger remains, and Marketplace and MarketplaceItem switch back and forth on vertical
  /// distance.
  /// </summary>
  public enum EStylusDownReason
  {
    None = 0,
    InteractWithUI,
    DragOrSelect,
    Drag,
    Marketplace,
    MarketplaceItem,
    MarketplaceScroll,
    Zoom,
    Helper,
    MAX,
  }

  /// <summary>
  /// When false, the DragOrSelect and Drag branches skip camera panning, but the press still moves
  /// from DragOrSelect to Drag.
  /// </summary>
  protected bool m_bDragEnabled = true;
  /// <summary>
  /// Gates both the finger-driven horizontal marketplace scroll and AutoScrollMarketplace; while
  /// false the fling speed is neither updated nor applied.
  /// </summary>
  protected bool m_bMarketScrollEnabled = true;
  /// <summary>
  /// When true, MoveItem pins a dragged item's x to the marketplace TargetDragPos and clamps its y
  /// instead of following the stylus freely.
  /// </summary>
  protected bool m_bLimitedItemDrag = false;
  protected Battle m_battle = null;
  protected Stylus m_stylus = null;
  protected World m_world = null;
  protected ESide m_eSide;
  protected RelatedButtons m_relatedButtons = null;
  protected BattleMarket m_marketplace = null;
  protected Tutorial m_tutorial;
  protected Texts m_texts = null;
  /// <summary>
  /// Stylus position on the press's first frame. It is the reference for the select radius, the
  /// vertical drag thresholds and the release snap volume.
  /// </summary>
  protected FixedVector2 m_vStylusDownScreenPos = FixedVector2.zero;
  /// <summary>
  /// Stylus position from the previous pressed frame. Marketplace scrolling uses it for the
  /// per-frame x delta, and after release it is the tap point used for selection and double-tap
  /// zoom.
  /// </summary>
  protected FixedVector2 m_vLastStylusScreenPos = FixedVector2.zero;
  /// <summary>
  /// Smoothed stylus positions for camera dragging: each pressed frame Old takes the previous New
  /// and New moves halfway toward the real stylus position, so the ground move is the difference
  /// between two smoothed points.
  /// </summary>
  protected FixedVector2 m_vStylusSlowScreenPosOld = FixedVector2.zero;
  protected FixedVector2 m_vStylusSlowScreenPosNew = FixedVector2.zero;
  /// <summary>
  /// Screen anchor for the marketplace item helper; zero means no anchor yet, so the next helper
  /// show computes one above the item picture.
  /// </summary>
  protected FixedVector2 m_vMarketHelperPos = FixedVector2.zero;
  /// <summary>
  /// Times and positions of the two most recent touch-downs. Each new press shifts last into
  /// pre-last, so on release the pre-last pair belongs to the press before the current one.
  /// </summary>
  protected FixedPoint m_fPreLastTapGameTime = FixedPoint.Zero;
  protected FixedVector2 m_vPreLastTapScreenPos = FixedVector2.zero;
  protected FixedPoint m_fLastTapGameTime = FixedPoint.Zero;
  protected FixedVector2 m_vLastTapScreenPos = FixedVector2.zero;
  /// <summary>
  /// True while no press is tracked. A release that makes a new selection sets it false, and item
  /// hold progress only advances while it is false.
  /// </summary>
  protected bool m_bReleasedStylus = true;
  /// <summary>
  /// When this holds Paused and the battle is Playing again, Update restores the saved stylus
  /// enabled state and resets this field to Playing.
  /// </summary>
  protected EGameState m_PrevGameState = EGameState.Playing;
  protected Model m_selectedModel = null;
  protected Model m_lastSelectedModel = null;
  protected EStylusDownReason m_eStylusDownReason = EStylusDownReason.None;
  protected int m_nMarketplaceTapCount = 0;
  /// <summary>
  /// Horizontal fling speed of the marketplace strip, in screen units per second. Dragging blends
  /// it up, and AutoScrollMarketplace decays and applies it.
  /// </summary>
  protected float m_fMarketplaceAutoScrollSpeed = 0;
  /// <summary>
  /// Time carried between frames so the fling decay runs at a fixed update frequency whatever the
  /// frame length.
  /// </summary>
  protected FixedPoint m_fMarketplaceAutoScrollTime = FixedPoint.Zero;
  protected bool m_bPrevStylusState = false;
  /// <summary>
  /// Item found under the finger on the previous marketplace frame; hold progress only grows while
  /// the same item stays under the finger.
  /// </summary>
  protected MarketplaceItem m_prevMarketItem = null;
  /// <summary>
  /// Level object chosen by the previous tap. Tapping the same non-prop object again shows its
  /// helper instead of reselecting it.
  /// </summary>
  protected LevelObjModel m_prevLvlObjModel = null;
  /// <summary>
  /// Long-press progress on a marketplace item. Once it is at its maximum, a release after
  /// DragOrSelect makes no new selection. FinalizeItemConsumption resets it to Phase.MIN.
  /// </summary>
  protected Phase m_ItemHoldPhase = new Phase();
  /// <summary>
  /// When true, the next two-finger frame only records touch positions and moves nothing, so the
  /// first gesture frame has a reference to compare with.
  /// </summary>
  protected bool m_bReinitMultitouch = true;
  /// <summary>
  /// Smoothed two-finger screen positions, paired by index across frames; see
  /// UpdateLastFrameTouches.
  /// </summary>
  protected List<FixedVector2> m_oldFrameTouchesList = new List<FixedVector2>( 2 );
  protected List<FixedVector2> m_currentFrameTouchesList = new List<FixedVector2>( 2 );
  /// <summary>
  /// Camera inertia in world units per second, set from finger motion and decayed in
  /// GroundInertialMovement. Rotation and distance inertia share the pivot
  /// m_vGroundPosForInertialMovement, and the last field accumulates time for the fixed-rate decay.
  /// </summary>
  protected Vector3 m_vGroundMoveInertialSpeed = Vector3.zero;
  protected float m_fGroundRotateInertialSpeed = 0;
  protected float m_fGroundDistanceChanceSpeed = 0;
  protected Vector3 m_vGroundPosForInertialMovement = Vector3.zero;
  protected FixedPoint m_fGroundInertialMovementUpdateTime = FixedPoint.Zero;
  /// <summary>
  /// When false, Update only restores the stylus state after a pause and ignores all input.
  /// </summary>
  protected bool m_bEnabled = true;
  protected DropTargetsHighlight m_dropTargetsHighlight;
  protected InGamePurchaseStates m_inGamePurchaseStates;

  /// <summary>
  /// One frame's two-finger gesture: both screen points, the ground midpoint, the ground separation
  /// and angle in degrees, and the screen separation. Fields stay zero when the touches can't be
  /// projected onto the ground.
  /// </summary>
  protected class TouchMetrics
  {
    protected List<FixedVector2> m_vScreenPosList = new List<FixedVector2>(2);
    protected FixedVector3 m_vGroundPos = FixedVector3.zero;
    protected FixedPoint m_fDistance = FixedPoint.Zero;
    protected FixedPoint m_fAngle = FixedPoint.Zero;
    protected FixedPoint m_fTouchesDistance = FixedPoint.Zero;

    /// <summary>
    /// Fills both slots so callers can assign ScreenPosList[0] and [1] without adding entries.
    /// </summary>
    public TouchMetrics()
    {
      m_vScreenPosList.Add( FixedVector2.zero );
      m_vScreenPosList.Add( FixedVector2.zero );
    }

    public List<FixedVector2> ScreenPosList
    {
      get { return m_vScreenPosList; }
      set { m_vScreenPosList = value; }
    }

    public FixedVector3 GroundPos
    {
      get { return m_vGroundPos; }
      set { m_vGroundPos = value; }
    }

    public FixedPoint Distance
    {
      get { return m_fDistance; }
      set { m_fDistance = value; }
    }

    public FixedPoint Angle
    {
      get { return m_fAngle; }
      set { m_fAngle = value; }
    }

    public FixedPoint TouchesDistance
    {
      get { return m_fTouchesDistance; }
      set { m_fTouchesDistance = value; }
    }
  }

  public bool DragEnabled
  {
    get { return m_bDragEnabled; }
    set { m_bDragEnabled = value; }
  }

  public bool MarketScrollEnabled
  {
    get { return m_bMarketScrollEnabled; }
    set { m_bMarketScrollEnabled = value; }
  }

  public bool LimitedItemDrag
  {
    get { return m_bLimitedItemDrag; }
    set { m_bLimitedItemDrag = value; }
  }

  public Battle Battle
  {
    get { return m_battle; }
    set { m_battle = value; }
  }

  public Stylus Stylus
  {
    get { return m_stylus; }
    set { m_stylus = value; }
  }

  public World World
  {
    get { return m_world; }
    set { m_world = value; }
  }

  public BattleMarket BattleMarket
  {
    get { return m_marketplace; }
    set { m_marketplace = value; }
  }

  public Model SelectedModel
  {
    get { return m_selectedModel; }
    set { m_selectedModel = value; }
  }

  public Model LastSelectedModel
  {
    get { return m_lastSelectedModel; }
    set { m_lastSelectedModel = value; }
  }

  public EStylusDownReason StylusDownReason
  {
    get { return m_eStylusDownReason; }
  }

  public float MarketplaceAutoScrollSpeed
  {
    get { return m_fMarketplaceAutoScrollSpeed; }
    set { m_fMarketplaceAutoScrollSpeed = value; }
  }

  public Phase ItemHoldPhase
  {
    get { return m_ItemHoldPhase; }
    set { m_ItemHoldPhase = value; }
  }

  public bool Enabled
  {
    get { return m_bEnabled; }
    set { m_bEnabled = value; }
  }

  public InGamePurchaseStates InGamePurchaseStates {
    get { return m_inGamePurchaseStates; }
    set { m_inGamePurchaseStates = value; }
  }

  /// <summary>
  /// Reads texts and the player side from the battle's shared state, so battle and its Game must
  /// already be set. Builds its own drop highlight and purchase state holder.
  /// </summary>
  public BattleInput( Battle battle, World world, RelatedButtons relatedButtons,
    Stylus stylus, BattleMarket marketplace )
  {
    m_battle = battle;
    m_texts = m_battle.Game.SharedState.Texts;
    m_eSide = m_battle.Game.SharedState.Side;
    m_world = world;
    m_relatedButtons = relatedButtons;
    m_stylus = stylus;
    m_marketplace = marketplace;
    m_dropTargetsHighlight = new DropTargetsHighlight( battle, marketplace );
    m_inGamePurchaseStates = new InGamePurchaseStates();
  }

  /// <summary>
  /// Casts the camera ray through the screen point down to the ground and picks one selectable. The
  /// previous selection is saved and the current one cleared first, so a missing camera or a ray
  /// that misses the ground leaves no selection.
  /// </summary>
  public void SelectAtScreenPos( FixedVector2 vScreenPos )
  {
    m_lastSelectedModel = m_selectedModel;
    m_selectedModel = null;
    // The selectable whose bounding shape touches the camera-to-ground ray and lies nearest the
    // ground hit wins.
    FixedPoint fMinDistance = FixedPoint.MaxValue;
    SmartCamera camera = m_world.ActiveCamera;
    if ( camera != null )
    {
      FixedVector3? maybeGroundPos = camera.FindPointOnGround( vScreenPos );
      if ( !maybeGroundPos.HasValue )
      {
        return;
      }
      FixedVector3 vGroundPos = maybeGroundPos.Value;
      // The camera-to-ground length bounds the ray that each bounding shape is tested against.
      FixedVector3 v = vGroundPos - camera.Position;
      FixedPoint fDistance = v.Magnitude();
      foreach ( Model selectableModel in m_world.AllSelectables )
      {
        if ( selectableModel.BoundingShape.IsInContact( camera.Position,
          vGroundPos, fDistance ) )
        {
          // Ranks hits by distance from the model to the ground point, not to the camera. For
          // models 3 and 5 units from the hit, the 3 one wins; on a tie the strict comparison
          // keeps the earlier model in AllSelectables.
          FixedPoint fDist = ( selectableModel.Position - vGroundPos ).Magnitude();
          if ( fDist < fMinDistance )
          {
            m_selectedModel = selectableModel;
            fMinDistance = fDist;
          }
        }
      }
    }
  }

  /// <summary>
  /// True while the finger carries an item or drags or selects on the map. Zoom, marketplace
  /// scrolling, UI and helper presses are not counted.
  /// </summary>
  public bool IsBusy()
  {
    return m_eStylusDownReason == BattleInput.EStylusDownReason.MarketplaceItem ||
      m_eStylusDownReason == BattleInput.EStylusDownReason.DragOrSelect ||
      m_eStylusDownReason == BattleInput.EStylusDownReason.Drag;
  }

  /// <summary>
  /// Rebuilds the current touch list from Unity touches that have not ended or been cancelled,
  /// flipping y so it grows downward. If the touch count matches the last frame and no reinit is
  /// pending, each touch is averaged with its previous smoothed position. Otherwise history
  /// restarts from the raw positions.
  /// </summary>
  protected void UpdateLastFrameTouches()
  {
    m_currentFrameTouchesList.Clear();
    foreach ( Touch touch in Input.touches )
    {
      if ( touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled )
      {
        // The flip maps raw y to ScreenHeight - 1 - y; with a height of 768, raw 0 becomes 767 and
        // raw 767 becomes 0.
        m_currentFrameTouchesList.Add( ( FixedVector2 )new Vector2( touch.position.x, Stage.ScreenHeight - 1 - touch.position.y ) );
      }
    }
    if ( m_oldFrameTouchesList.Count > 0 && m_oldFrameTouchesList.Count == m_currentFrameTouchesList.Count && !m_bReinitMultitouch )
    {
      for ( int i = 0; i < m_oldFrameTouchesList.Count; ++i )
      {
        // Halfway smoothing, stored back as the new history: old (100,200) and raw (120,200) give
        // (110,200), and a steady finger then reaches 115, 117.5 and so on.
        m_currentFrameTouchesList[ i ] = FixedVector2.Lerp( m_oldFrameTouchesList[ i ], m_currentFrameTouchesList[ i ],
          ( FixedPoint )0.5f );
        m_oldFrameTouchesList[ i ] = m_currentFrameTouchesList[ i ];
      }
    }
    else
    {
      // A changed count or a pending reinit reseeds history, so index-paired smoothing starts over
      // with the new set of touches.
      m_oldFrameTouchesList.Clear();
      foreach ( Vector2 touch in m_currentFrameTouchesList )
      {
        m_oldFrameTouchesList.Add( ( FixedVector2 )touch );
      }
    }
  }

  /// <summary>
  /// Measures the gesture only when exactly two touches are active, otherwise returning all zeros.
  /// Without a previous frame it measures separation and angle from the raw touches. With one, it
  /// first removes the mean screen movement of both fingers, so Distance and Angle change only
  /// through pinch or twist while GroundPos follows the pan.
  /// </summary>
  protected TouchMetrics GetTouchMetricsFromFrameTouches( SmartCamera camera, TouchMetrics lastFrameMetrics)
  {
    TouchMetrics metrics = new TouchMetrics();
    if ( m_currentFrameTouchesList.Count == 2 )
    {
      metrics.ScreenPosList[ 0 ] = m_currentFrameTouchesList[ 0 ];
      metrics.ScreenPosList[ 1 ] = m_currentFrameTouchesList[ 1 ];
      FixedVector3? mbGroundPos1 = camera.FindPointOnGround( m_currentFrameTouchesList[ 0 ] );
      FixedVector3? mbGroundPos2 = camera.FindPointOnGround( m_currentFrameTouchesList[ 1 ] );
      if ( mbGroundPos1.HasValue && mbGroundPos2.HasValue )
      {
        // Ground midpoint of both fingers; the pan in Update is the change of this point between
        // frames.
        metrics.GroundPos = ( mbGroundPos1.Value + mbGroundPos2.Value ) / 2;
        if ( lastFrameMetrics == null )
        {
          FixedVector3 v = mbGroundPos1.Value - mbGroundPos2.Value;
          metrics.Distance = v.Magnitude();
          // Angle in degrees from the heading of the ground vector between the fingers, negated.
          // Update unwraps jumps larger than 180 before lerping.
          metrics.Angle = -Global.Math.CalcHeading( ( FixedVector2 )v ) * MathFixed.Rad2Deg;
          metrics.TouchesDistance = ( m_currentFrameTouchesList[ 0 ] - m_currentFrameTouchesList[ 1 ] ).Magnitude();
        }
      }
      if ( lastFrameMetrics != null )
      {
        // Example: last touches (100,100) and (200,100) with mean (150,100), now (110,100) and
        // (210,100) with mean (160,100), so vDelta is (10,0). The shifted points equal the last
        // ones, so a pure pan yields the same Distance and Angle and no zoom or rotation.
        FixedVector2 vDelta = ( m_currentFrameTouchesList[ 0 ] + m_currentFrameTouchesList[ 1 ] ) / 2 -
          ( lastFrameMetrics.ScreenPosList[ 0 ] + lastFrameMetrics.ScreenPosList[ 1 ] ) / 2;
        mbGroundPos1 = camera.FindPointOnGround( m_currentFrameTouchesList[ 0 ] - vDelta );
        mbGroundPos2 = camera.FindPointOnGround( m_currentFrameTouchesList[ 1 ] - vDelta );
        if ( mbGroundPos1.HasValue && mbGroundPos2.HasValue )
        {
          FixedVector3 v = mbGroundPos1.Value - mbGroundPos2.Value;
          metrics.Distance = v.Magnitude();
          metrics.Angle = -Global.Math.CalcHeading( ( FixedVector2 )v ) * MathFixed.Rad2Deg;
          metrics.TouchesDistance = ( m_currentFrameTouchesList[ 0 ] - m_currentFrameTouchesList[ 1 ] ).Magnitude();
        }
      }
    }
    return metrics;
  }

  /// <summary>
  /// Continues camera motion after the fingers let go. It returns while the finger itself drives
  /// the camera (Zoom, Drag, DragOrSelect), so inertia resumes on the frame those presses end.
  /// Decay steps run at a fixed frequency, then the camera is moved, rotated around the pivot and
  /// zoomed toward it by this frame's share of each speed.
  /// </summary>
  protected void GroundInertialMovement( FixedPoint fDeltaTime )
  {
    SmartCamera camera = m_world.ActiveCamera;
    if ( camera == null ||
      m_eStylusDownReason == EStylusDownReason.Zoom ||
      m_eStylusDownReason == EStylusDownReason.Drag ||
      m_eStylusDownReason == EStylusDownReason.DragOrSelect )
    {
      return;
    }
    // With a frequency of 30, the step is 1/30 s. A 0.05 s frame runs one decay step and carries
    // about 0.0167 s into the next frame.
    FixedPoint fTimeBetweenInertialMovementUpdate = 1 / Global.Consts.Battle.Camera.InertialMovementUpdateFrequency;
    m_fGroundInertialMovementUpdateTime += fDeltaTime;
    while ( m_fGroundInertialMovementUpdateTime >= fTimeBetweenInertialMovementUpdate )
    {
      // Faster motion decays harder: a speed of 1000 is multiplied by 0.97/1.5 ≈ 0.65 per step, a
      // speed of 100 by 0.97/1.05 ≈ 0.92. Distance speed divides by 100 instead of 2000, so 100
      // drops by 0.485.
      m_vGroundMoveInertialSpeed *= 0.97f / ( 1.0f + m_vGroundMoveInertialSpeed.magnitude / 2000.0f );
      m_fGroundRotateInertialSpeed *= 0.97f / ( 1.0f + Mathf.Abs( m_fGroundRotateInertialSpeed ) / 2000.0f );
      m_fGroundDistanceChanceSpeed *= 0.97f / ( 1.0f + Mathf.Abs( m_fGroundDistanceChanceSpeed ) / 100.0f );
      m_fGroundInertialMovementUpdateTime -= fTimeBetweenInertialMovementUpdate;
    }
    camera.Move( ( FixedVector3 )( m_vGroundMoveInertialSpeed * fDeltaTime.ToFloat() ) );
    // The pivot travels with the pan, so rotation and zoom stay centered on the same ground point
    // the gesture used.
    m_vGroundPosForInertialMovement += m_vGroundMoveInertialSpeed * fDeltaTime.ToFloat();
    camera.RotateAroundPos( -m_fGroundRotateInertialSpeed * fDeltaTime, ( FixedVector3 )m_vGroundPosForInertialMovement );
    // Distance speed becomes a zoom ratio: camera 50 from the pivot with a speed of 10 over 0.1 s
    // gives 51/50 = 1.02.
    FixedPoint distance1 = ( camera.Position - ( FixedVector3 )m_vGroundPosForInertialMovement ).Magnitude();
    FixedPoint distance2 = distance1 + m_fGroundDistanceChanceSpeed * fDeltaTime;
    FixedPoint fRatio = distance2 / distance1;
    camera.Zoom( fRatio, ( FixedVector3 )m_vGroundPosForInertialMovement );
  }

  /// <summary>
  /// In limited mode x stays at TargetDragPos.x and y is clamped between the target y and the
  /// marketplace panel's y. With target (400,300) and panel y 600, stylus y 700 gives 600 and y 100
  /// gives 300. Otherwise the item follows the truncated stylus position.
  /// </summary>
  protected void MoveItem( FixedVector2 vStylusPos )
  {
    if ( m_bLimitedItemDrag )
    {
      FixedVector2 targetPos = m_marketplace.TargetDragPos;
      int nTargetX = ( int )targetPos.x;  
      int nTargetY = ( int )MathFixed.Clamp( ( int )vStylusPos.y, 
        m_marketplace.TargetDragPos.y, ( int )m_marketplace.GetMarketplacePanelPos().y );
      m_marketplace.MoveItemWithoutOffset( nTargetX, nTargetY );
    }
    else
    {
      m_marketplace.MoveAnItem( ( int )vStylusPos.x, ( int )vStylusPos.y );
    }
  }

  /// <summary>
  /// Each frame runs in this order: restore the stylus after a pause, mouse-wheel zoom,
  /// pressed-frame handling (classify on the first frame, act on later frames), release handling by
  /// reason, inertia, then deferred purchases. Every release branch leaves m_eStylusDownReason at
  /// None, either directly or through FinalizeItemConsumption.
  /// </summary>
  public void Update( FixedPoint fDeltaTime )
  {
    if ( m_battle.GameState == EGameState.Playing && m_PrevGameState == EGameState.Paused )
    {
      // Puts back the stylus enabled state saved in m_bPrevStylusState once play resumes.
      m_stylus.Enabled = m_bPrevStylusState;
      m_PrevGameState = EGameState.Playing;
    }

    if ( m_bEnabled )
    {
      // Handle mouse scroll wheel input
      if ( !m_battle.IsTutorialEnabled() && !m_battle.HasBattleIntro )
      {
        // Wheel zoom is skipped during the tutorial and the battle intro. If the scaled axis is
        // 0.1 and the camera is 100 from its look-at point, the target is 90 (clamped to the
        // allowed range). Soul.Zoom then receives the scale 100/90 ≈ 1.11 and animates toward the
        // stylus position over MouseWheelZoomTime.
        float fScrollWheelAxis = Input.GetAxis( "Mouse ScrollWheel" ) * Global.Consts.Battle.Camera.MouseWheelMoveMult;
        if ( fScrollWheelAxis != 0 )
        {
          SmartCamera camera = m_world.ActiveCamera;
          float fDistanceBetweenCenter = ( camera.Position - camera.LookAt ).ToVector3().magnitude;
          float fDistanceBetweenCenterMin = Global.Consts.Battle.Camera.DistanceToLookAtMin;
          float fDistanceBetweenCenterMax = Global.Consts.Battle.Camera.DistanceToLookAtMax;
          float fNewDistanceBetweenCenter = Mathf.Clamp( fDistanceBetweenCenter * ( 1.0f - fScrollWheelAxis ),
            fDistanceBetweenCenterMin, fDistanceBetweenCenterMax );
          FixedPoint fscrollTime = Global.Consts.Battle.Camera.MouseWheelZoomTime;
          float fScaleValue = fDistanceBetweenCenter / fNewDistanceBetweenCenter;
          FixedVector2 vStylusPos = new FixedVector2( m_stylus.PosX, m_stylus.PosY );
          float fAcceleration = Global.Consts.Battle.Camera.ZoomAcceleration;
          camera.Soul.Zoom( fScaleValue, fscrollTime, fAcceleration, vStylusPos );
        }
      }

      // Handle stylus input
      if ( m_stylus.IsDown )
      {
        // Any press closes an open helper popup.
        if ( m_battle.Helper.Visible )
        {
          m_battle.Helper.Hide();
        }

        // Resets the idle timer that the AFK achievement counts up in the not-pressed branch.
        m_battle.BattleStatistics.TimeSinceLastTouch = 0;

        FixedVector2 vStylusCurrPos = new FixedVector2( m_stylus.PosX, m_stylus.PosY );
        FixedVector2 vDelta = vStylusCurrPos - m_vStylusDownScreenPos;
        FixedPoint fLen = vDelta.Magnitude();
        // The select radius scales with Stage.FixX: an ActivationDistance of 10 with FixX 2 gives
        // 20, and the press stays eligible for a tap-select while it is within that distance of
        // the down point.
        FixedPoint criticalRadius = Global.Consts.UI.Drag.ActivationDistance * Stage.FixX;
        bool bEligibleForSelect = fLen < criticalRadius;
        bool bInteractedWithButton = m_relatedButtons.FindButtonAtPoint( m_stylus.PosX, m_stylus.PosY ) != null;

        // First pressed frame: the press is classified in priority order of UI button, marketplace
        // item, marketplace panel, two fingers, helper area, then map drag-or-select. A button
        // under the finger wins over everything else.
        if ( m_eStylusDownReason == EStylusDownReason.None )
        {
          // All three references start at the down point, so the first drag frame produces no
          // jump.
          m_vStylusDownScreenPos.x = m_stylus.PosX;
          m_vStylusDownScreenPos.y = m_stylus.PosY;
          m_vStylusSlowScreenPosNew.x = m_stylus.PosX;
          m_vStylusSlowScreenPosNew.y = m_stylus.PosY;
          m_vStylusSlowScreenPosOld.x = m_stylus.PosX;
          m_vStylusSlowScreenPosOld.y = m_stylus.PosY;

          EMarketplaceSelect where = ( m_marketplace == null )
            ? EMarketplaceSelect.Outside
            : m_marketplace.IsWithinArea( m_stylus.PosX, m_stylus.PosY );
          if ( bInteractedWithButton )
          {
            m_eStylusDownReason = EStylusDownReason.InteractWithUI;
            // The fling keeps moving during UI and map presses; only marketplace presses replace
            // it with direct scrolling.
            AutoScrollMarketplace( fDeltaTime );
          }
          else if ( where == EMarketplaceSelect.Item )
          {
            // A fresh grab starts an item drag; if no new item is grabbed, the press scrolls the
            // strip instead.
            bool bGrabbedNewItem = m_marketplace.GrabAnItem( ( int )vStylusCurrPos.x, ( int )vStylusCurrPos.y );
            m_eStylusDownReason = ( bGrabbedNewItem ) ? EStylusDownReason.Marketplace : EStylusDownReason.MarketplaceScroll;
          }
          else if ( where == EMarketplaceSelect.Panel )
          {
            m_eStylusDownReason = EStylusDownReason.MarketplaceScroll;
          }
          else if ( Stylus.GetFingersCount() == 2 )
          {
            m_eStylusDownReason = EStylusDownReason.Zoom;
          }
          else if ( m_battle.GUI.TopGuiVisible && m_battle.Helper.ClickedOnHelperArea( 
            new FixedVector2( Stylus.PosX, Stylus.PosY ) ) != null )
          {
            m_eStylusDownReason = EStylusDownReason.Helper;
          }
          else
          {
            m_eStylusDownReason = EStylusDownReason.DragOrSelect;
            AutoScrollMarketplace( fDeltaTime );
          }
          // Tap times use Unity's unscaled real time, so double-tap timing ignores the game time
          // scale. The previous tap shifts into the pre-last slot before this one is stored.
          FixedPoint fTime = ( FixedPoint )Time.realtimeSinceStartup;
          m_fPreLastTapGameTime = m_fLastTapGameTime;
          m_vPreLastTapScreenPos = m_vLastTapScreenPos;
          m_fLastTapGameTime = fTime;
          m_vLastTapScreenPos = ( FixedVector2 )new Vector2( m_stylus.PosX, m_stylus.PosY );
        }
        else
        {
          // Smoothing step example: New 100 and stylus 120 give New 110 and Old 100; with the
          // stylus still at 120, the next frame gives New 115 and Old 110.
          m_vStylusSlowScreenPosOld.x = m_vStylusSlowScreenPosNew.x;
          m_vStylusSlowScreenPosOld.y = m_vStylusSlowScreenPosNew.y;
          m_vStylusSlowScreenPosNew.x = MathFixed.Lerp( m_vStylusSlowScreenPosNew.x, m_stylus.PosX, ( FixedPoint )0.5f );
          m_vStylusSlowScreenPosNew.y = MathFixed.Lerp( m_vStylusSlowScreenPosNew.y, m_stylus.PosY, ( FixedPoint )0.5f );
          if ( m_eStylusDownReason == EStylusDownReason.Marketplace || m_eStylusDownReason == EStylusDownReason.MarketplaceScroll )
          {
            // The x movement since the last pressed frame, plus the selected item's snap offset,
            // drives the horizontal scroll.
            float fMoveX = ( vStylusCurrPos.x - m_vLastStylusScreenPos.x ).ToFloat();
            float currItemOffset = 0f;

            MarketplaceItem currItem = m_marketplace.GetSelectedItem();
            if ( currItem != null )
              currItemOffset = currItem.GetItemPicAndTagOffetXIn800() * Global.Consts.Input.SnapMoveMult;

            if ( m_bMarketScrollEnabled )
            {
              // Dividing by Stage.FixX converts screen movement to unscaled units. The fling speed
              // keeps 60% of its old value and takes 40% of the current speed: from 0, 12 units in
              // 0.02 s (600 per second) gives 240.
              m_marketplace.HorizontalMove( ( fMoveX + currItemOffset ) / Stage.FixX.ToFloat() );
              if ( fDeltaTime > FixedPoint.Zero )
              {
                m_fMarketplaceAutoScrollSpeed =
                  m_fMarketplaceAutoScrollSpeed * 0.6f + ( ( ( FixedPoint )fMoveX / fDeltaTime ).ToFloat() * 0.4f );
              }
            }
            m_vLastStylusScreenPos.x = m_stylus.PosX;
            m_vLastStylusScreenPos.y = m_stylus.PosY;
            // When nothing is held, an item is grabbed only to learn which one is under the finger
            // for long-press tracking, and the grab is cleared again below.
            bool bTmpItemHolder = false;
            if ( m_marketplace.GetSelectedItem() == null )
            {
              m_marketplace.ForceGrabAnItem( m_stylus.PosX, m_stylus.PosY );
              bTmpItemHolder = true;
            }

            MarketplaceItem currMarketItem = m_marketplace.GetSelectedItem();
            // Long-press progress grows while the finger stays within the select radius over the
            // same item as last frame and m_bReleasedStylus is false. Once at its maximum it stops
            // advancing unless the overlay is visible.
            if ( bEligibleForSelect && currMarketItem != null
              && !this.m_bReleasedStylus
              && m_prevMarketItem == currMarketItem
              && !( m_ItemHoldPhase.IsAtMax() && !m_battle.Overlay.Visible ) )
            {
              m_ItemHoldPhase.Increment( fDeltaTime, Global.Consts.UI.Helper.ItemHoldDuration );
              // Clearing the anchor makes the next item helper recompute its position.
              m_vMarketHelperPos = Vector2.zero;
            }
            m_prevMarketItem = currMarketItem;

            if ( bTmpItemHolder )
            {
              m_marketplace.SelectedItem = null;
            }

            // Lifting the item off the strip by at least CriticalVerticalDist toward smaller y
            // makes it a droppable item: down y 700, now 600, threshold 80 gives 100 ≥ 80. It
            // turns semi-transparent, drop targets light up and the attach sound plays.
            if ( m_eStylusDownReason == EStylusDownReason.Marketplace )
            {
              MoveItem( vStylusCurrPos );
              FixedVector2 vItemMoveDelta = m_vStylusDownScreenPos - vStylusCurrPos;
              if ( vItemMoveDelta.y >= Global.Consts.Input.CriticalVerticalDist )
              {
                m_eStylusDownReason = EStylusDownReason.MarketplaceItem;
                m_marketplace.SelectedItem.IsSemiTransparent = true;
                m_dropTargetsHighlight.Show();
                m_battle.Game.SoundPlayer.PlayOneShot( m_battle.m_sndItemAttach );
                m_marketplace.SelectedItem.ItemPic.Alpha = Global.Consts.Battle.Marketplace.PurchaseItemAlpha;
              }
            }
          }
          else if ( m_eStylusDownReason == EStylusDownReason.MarketplaceItem )
          {
            // Moving back within CriticalVerticalDist of the down point in either y direction
            // returns the item to strip mode. The absolute value lets the return trigger from
            // either side.
            MoveItem( vStylusCurrPos );
            FixedVector2 vItemMoveDelta = vStylusCurrPos - m_vStylusDownScreenPos;
            FixedPoint fDistToDown = MathFixed.Abs( vItemMoveDelta.y );
            if ( fDistToDown < Global.Consts.Input.CriticalVerticalDist )
            {
              m_eStylusDownReason = EStylusDownReason.Marketplace;
              m_marketplace.SelectedItem.IsSemiTransparent = false;
              m_dropTargetsHighlight.Hide();
              m_battle.Game.SoundPlayer.PlayOneShot( m_battle.m_sndItemAttach );
            }
            else
            {
              // Drop-target highlighting only animates while the item can be dropped.
              m_dropTargetsHighlight.Update( fDeltaTime );
            }
          }
          else if ( m_eStylusDownReason == EStylusDownReason.DragOrSelect ||
            m_eStylusDownReason == EStylusDownReason.Drag )
          {
            // A second finger turns the press into a pinch gesture from the next frame on.
            if ( Stylus.GetFingersCount() == 2 )
            {
              m_eStylusDownReason = BattleInput.EStylusDownReason.Zoom;
            }
            else
            {
              // Leaving the select radius cancels the tap selection and makes the press a Drag for
              // the rest of this press.
              if ( ( m_eStylusDownReason == EStylusDownReason.DragOrSelect ) && !bEligibleForSelect )
              {
                SelectedModel = null;
                m_eStylusDownReason = EStylusDownReason.Drag;
              }
              if ( m_bDragEnabled )
              {
                SmartCamera camera = m_world.ActiveCamera;
                if ( camera != null )
                {
                  // Old minus new gives a camera move opposite to the finger, so the ground
                  // follows it.
                  FixedVector3? maybeOldGroundPos = camera.FindPointOnGround( m_vStylusSlowScreenPosOld );
                  // Both smoothed points are projected to the ground, and the camera moves only
                  // when both projections succeed.
                  FixedVector3? maybeNewGroundPos = camera.FindPointOnGround( m_vStylusSlowScreenPosNew );
                  if ( ( maybeNewGroundPos != null ) && ( maybeOldGroundPos != null ) )
                  {
                    FixedVector3 vMove = maybeOldGroundPos.Value - maybeNewGroundPos.Value;
                    // Fast drags are amplified: ratio = speed / MoveSpeedAvg, raised to 1.15 and
                    // clamped to [1,2]. A ratio of 2 gives about 2.22, clamped to 2; a ratio of
                    // 0.5 gives 1. Inertia keeps 70% of its old value and takes 30% of the new
                    // speed, and rotation and zoom inertia are cleared.
                    if ( fDeltaTime > FixedPoint.Zero )
                    {
                      FixedPoint distanceLength = vMove.Magnitude();
                      FixedPoint distancePerSecond = distanceLength / fDeltaTime;
                      FixedPoint moveSpeedRatio = distancePerSecond / ( FixedPoint )Global.Consts.Battle.Camera.MoveSpeedAvg;
                      FixedPoint fMoveMult = MathFixed.Clamp( MathFixed.Pow( moveSpeedRatio, ( FixedPoint )1.15f ),
                        ( FixedPoint )1.0f, ( FixedPoint )2.0f );
                      vMove *= fMoveMult;
                      m_vGroundMoveInertialSpeed = m_vGroundMoveInertialSpeed * 0.7f +
                        ( vMove.ToVector3() / fDeltaTime.ToFloat() * 0.3f );
                      m_fGroundRotateInertialSpeed = 0f;
                      m_fGroundDistanceChanceSpeed = 0f;
                    }
                    camera.Move( vMove );
                  }
                }
              }
            }
            // The fling keeps decaying and moving under a map drag as well.
            AutoScrollMarketplace( fDeltaTime );
          }
          else if ( m_eStylusDownReason == EStylusDownReason.Zoom && !m_battle.IsTutorialEnabled()  && !m_battle.HasBattleIntro )
          {
            // In the tutorial or the battle intro this branch is skipped, so a pinch press does
            // nothing until release. With one finger left it becomes a Drag and the next pinch
            // starts fresh. Any count other than two also forces a reinit.
            int fingersCount = Stylus.GetFingersCount();
            if ( fingersCount == 1 )
            {
              m_eStylusDownReason = EStylusDownReason.Drag;
              m_bReinitMultitouch = true;
            }
            if ( fingersCount == 2 )
            {
              SmartCamera camera = m_world.ActiveCamera;
              if ( camera != null )
              {
                // On the first frame of a finger or after a reinit, only touches are recorded, so
                // the next frame has a valid previous set.
                if ( Stylus.EitherFingerFirstTouch() || m_bReinitMultitouch )
                {
                  UpdateLastFrameTouches();
                  m_bReinitMultitouch = false;
                }
                else
                {
                  // Order matters: the previous frame's metrics are read from the list before it
                  // is refreshed, then the refreshed list is measured against them. Refreshing
                  // first would lose the previous positions.
                  TouchMetrics lastFrameMetrics = GetTouchMetricsFromFrameTouches( camera, null );
                  UpdateLastFrameTouches(); //refresh metrics
                  TouchMetrics metrics = GetTouchMetricsFromFrameTouches( camera, lastFrameMetrics );

                  ///
                  /// Movement
                  ///
                  FixedPoint fLastTouchesDistance = ( lastFrameMetrics.ScreenPosList[ 0 ] - lastFrameMetrics.ScreenPosList[ 1 ] )
                    .Magnitude();
                  FixedPoint fTouchesDistance = ( metrics.ScreenPosList[ 0 ] - metrics.ScreenPosList[ 1 ] ).Magnitude();
                  FixedPoint fAvgTouchesDistance = fLastTouchesDistance + fTouchesDistance;
                  // Half of the summed separations is the average finger distance. Raised to 0.7
                  // over the screen width, it later scales rotation, so fingers held close
                  // together rotate less.
                  float fAbsTouchesDiffPercent = fAvgTouchesDistance.ToFloat() * 0.5f;
                  FixedPoint fAbsTouchesDiffDist = MathFixed.Abs( fLastTouchesDistance - fTouchesDistance );
                  float pureMovementRatio = Mathf.Pow( fAbsTouchesDiffPercent / Stage.ScreenWidth, 0.7f );
                  FixedPoint fLastTouchesDist = ( metrics.ScreenPosList[ 0 ] - lastFrameMetrics.ScreenPosList[ 0 ] )
                    .Magnitude() + ( metrics.ScreenPosList[ 1 ] - lastFrameMetrics.ScreenPosList[ 1 ] ).Magnitude();
                  // Separation change divided by total finger travel: close to 1 for a pure pinch
                  // and close to 0 for a pan or twist. Fingers each moving 10 directly apart give
                  // 20/20 = 1.
                  float fTouchesDistChangeFactor = fAbsTouchesDiffDist.ToFloat() / fLastTouchesDist.ToFloat();

                  // The pan follows the ground midpoint with the drag speed boost, clamped here to
                  // [1,3]. Pan inertia keeps 60% of its old value and takes 40% of the new speed.
                  // A still midpoint only decays inertia.
                  if ( lastFrameMetrics.GroundPos != metrics.GroundPos )
                  {
                    FixedVector3 vMove = lastFrameMetrics.GroundPos - metrics.GroundPos;
                    if ( fDeltaTime > FixedPoint.Zero )
                    {
                      FixedPoint distanceLength = vMove.Magnitude();
                      FixedPoint distancePerSecond = distanceLength / fDeltaTime;
                      FixedPoint moveSpeedRatio = distancePerSecond / ( FixedPoint )Global.Consts.Battle.Camera.MoveSpeedAvg;
                      FixedPoint fMoveMult = MathFixed.Clamp( MathFixed.Pow( moveSpeedRatio, ( FixedPoint )1.15f ),
                        ( FixedPoint )1.0f, ( FixedPoint )3.0f );
                      vMove *= fMoveMult;
                    }
                    camera.Move( vMove );
                    if ( fDeltaTime > FixedPoint.Zero )
                    {
                      m_vGroundMoveInertialSpeed = m_vGroundMoveInertialSpeed * 0.6f + ( vMove.ToVector3() / fDeltaTime.ToFloat() * 0.4f );
                    }
                  }
                  else
                  {
                    m_vGroundMoveInertialSpeed *= 0.6f;
                  }

                  ///
                  /// Zoom
                  ///
                  FixedPoint fAvgDiff = metrics.TouchesDistance;
                  
                  // Close fingers barely zoom: at 10% of the screen width apart the ratio is 1 and
                  // the blend 0.5, at 20% it is 32 and about 0.97, at 5% it is 1/32 and about
                  // 0.03.
                  float fZoomSpeedRatio = Mathf.Pow( fAvgDiff.ToFloat() / ( Stage.ScreenWidth * 0.10f ), 5 );
                  float fZoomSpeedTransitionAltiplier = fZoomSpeedRatio / ( fZoomSpeedRatio + 1f );
                  // Both ground separations must exceed 1, which keeps the divide by the previous
                  // distance away from tiny values.
                  if ( lastFrameMetrics.Distance != metrics.Distance &&
                    lastFrameMetrics.Distance > 1f && metrics.Distance > 1f )
                  {
                    float fNewDistanceBetweenTouches = Mathf.Lerp( lastFrameMetrics.Distance.ToFloat(),
                      metrics.Distance.ToFloat(), fZoomSpeedTransitionAltiplier );
                    // The pinch counts only when separation change dominates finger travel: a
                    // factor of 0.5 cubed gives 0.125, so the scale moves an eighth of the way
                    // from 1 toward the pinch ratio.
                    float fScaleValue = Mathf.Lerp( 1, fNewDistanceBetweenTouches / lastFrameMetrics.Distance.ToFloat(),
                      Mathf.Pow( fTouchesDistChangeFactor, 3 ) );
                    if ( fDeltaTime > FixedPoint.Zero )
                    {
                      // The zoom speed boost uses exponent 1.15 and is clamped to [1,3] on the
                      // scale. The resulting change in camera distance per second feeds distance
                      // inertia at a 60/40 blend.
                      FixedPoint fDistanceBetweenTouchesDiff = fNewDistanceBetweenTouches - lastFrameMetrics.Distance;
                      float distancePerSecond = MathFixed.Abs( fDistanceBetweenTouchesDiff ).ToFloat() / fDeltaTime.ToFloat();
                      float fZoomSpeedRatioNew = distancePerSecond / Global.Consts.Battle.Camera.ZoomSpeedAvg;
                      float fZoomMult = Mathf.Clamp( Mathf.Pow( fZoomSpeedRatioNew, 1.15f ), 1.0f, 3.0f );
                      fScaleValue = Mathf.Pow( fScaleValue, fZoomMult );
                      FixedVector3 camDistFromLookAt = camera.Position - metrics.GroundPos;
                      float camDistFromLookAtVal = camDistFromLookAt.ToVector3().magnitude;
                      float distChange = camDistFromLookAtVal * ( fScaleValue - 1.0f ) / fDeltaTime.ToFloat();

                      m_fGroundDistanceChanceSpeed = m_fGroundDistanceChanceSpeed * 0.6f + distChange * 0.4f;
                    }
                    // Zooms toward the fingers' ground midpoint, so the point under the fingers
                    // stays put.
                    camera.Zoom( fScaleValue, metrics.GroundPos );
                  }
                  else
                  {
                    m_fGroundDistanceChanceSpeed *= 0.6f;
                  }

                  ///
                  /// Rotation
                  ///
                  if ( lastFrameMetrics.Angle != metrics.Angle )
                  {
                    // Pinches suppress rotation through 1 - factor³, which is further scaled by
                    // the finger-distance blend and the separation ratio.
                    float fRotationRatio = 1f - Mathf.Pow( fTouchesDistChangeFactor, 3 );
                    float fRotationTransitionAltiplier = fZoomSpeedTransitionAltiplier * fRotationRatio * pureMovementRatio;
                    if ( metrics.Angle - lastFrameMetrics.Angle > 180.0f )
                    {
                      // Unwraps across ±180: last 170 and now -170 differ by 340, so now becomes
                      // 190 and the change is 20 degrees.
                      lastFrameMetrics.Angle = lastFrameMetrics.Angle + 360.0f;
                    }
                    else if ( lastFrameMetrics.Angle - metrics.Angle > 180.0f )
                    {
                      metrics.Angle = metrics.Angle + 360.0f;
                    }
                    float fNewAngle = Mathf.Lerp( lastFrameMetrics.Angle.ToFloat(), metrics.Angle.ToFloat(),
                      fRotationTransitionAltiplier );
                    float fAngleChange = fNewAngle - lastFrameMetrics.Angle.ToFloat();
                    if ( fDeltaTime > FixedPoint.Zero )
                    {
                      float distancePerSecond = Mathf.Abs( fAngleChange ) / fDeltaTime.ToFloat();
                      float fRotationSpeedRatioNew = distancePerSecond / Global.Consts.Battle.Camera.RotationSpeedAvg;
                      // The rotation speed boost uses exponent 1.5, clamped to [1,5]. The inertia
                      // pivot becomes this frame's ground midpoint so gliding rotation keeps the
                      // same center.
                      float fRotationMult = Mathf.Clamp( Mathf.Pow( fRotationSpeedRatioNew, 1.5f ), 1.0f, 5.0f );
                      fAngleChange *= fRotationMult;
                      m_fGroundRotateInertialSpeed = m_fGroundRotateInertialSpeed * 0.6f +
                        ( fAngleChange / fDeltaTime.ToFloat() * 0.4f );
                      m_vGroundPosForInertialMovement = metrics.GroundPos.ToVector3();
                    }
                    // Negated, matching the negated angle from GetTouchMetricsFromFrameTouches.
                    camera.RotateAroundPos( -fAngleChange, metrics.GroundPos );
                  }
                  else
                  {
                    m_fGroundRotateInertialSpeed *= 0.6f;
                  }
                }
              }
            }
            else
            {
              m_bReinitMultitouch = true;
            }
            AutoScrollMarketplace( fDeltaTime );
          }
          else if ( m_eStylusDownReason == EStylusDownReason.InteractWithUI )
          {
            AutoScrollMarketplace( fDeltaTime );
          }
        }
        // Updated on every pressed frame, so on release it holds the final stylus position.
        m_vLastStylusScreenPos.x = m_stylus.PosX;
        m_vLastStylusScreenPos.y = m_stylus.PosY;
      }
      else // m_stylus.IsDown == false
      {
        // Released DragOrSelect is a tap. An opponent's model toggles targeting. Otherwise, unless
        // a long-press completed or selecting is disabled, a repeat tap on the same level object
        // shows its helper and any other tap makes a new selection and checks for a double tap.
        if ( m_eStylusDownReason == EStylusDownReason.DragOrSelect )
        {
          AutoScrollMarketplace(fDeltaTime);
          SelectAtScreenPos( m_vLastStylusScreenPos );

          // The side is compared with the local player's side; a hit counts as an action and
          // clears the selection.
          if ( SelectedModel != null && SelectedModel.Side != m_battle.Game.SharedState.Side ) // player attack command
          {
            m_battle.PlayerToggleTargeting( SelectedModel );
            m_battle.BattleStatistics.Actions++;
            SelectedModel = null;
          }
          else if ( !m_ItemHoldPhase.IsAtMax() && m_battle.SelectingEnabled) 
          {
            // A second tap on the same level object shows its helper for non-props and clears the
            // selection, so it doesn't reselect.
            if(SelectedModel != null && SelectedModel == m_prevLvlObjModel)
            {
                LevelObjModel levelObj = SelectedModel as LevelObjModel;
                if(levelObj != null && levelObj.LevelObj != ELevelObj.Prop)
                {
                    FixedPoint fHelperYOffset = ( m_stylus.PosX / Stage.FixX < Global.Consts.UI.Helper.MessageBox.OffsetDownIfAbove ) 
                       ? Global.Consts.UI.Helper.MessageBox.OffsetDown 
                       : Global.Consts.UI.Helper.MessageBox.OffsetUp;

                    // The helper appears at the stylus, shifted vertically by an offset scaled
                    // with Stage.FixNoStretch.
                    FixedVector2 vHelperPosition = new FixedVector2(m_stylus.PosX, m_stylus.PosY + fHelperYOffset * Stage.FixNoStretch);
                    m_battle.Helper.Show(new Helper.HelperStrings( m_texts,
                            m_eSide, levelObj), vHelperPosition, false);
                }
                SelectedModel = null;
            }
            else // player make new selection
            {
                // The release is compared with the pre-last tap, the previous press's down point,
                // because the last tap is this press. Both distance and elapsed time must be under
                // their limits, outside the tutorial and intro.
                m_bReleasedStylus = false;
                FixedPoint fTime = ( FixedPoint )Time.realtimeSinceStartup;
                FixedPoint fDelta = fTime - m_fPreLastTapGameTime;
                FixedVector2 vDelta = ( FixedVector2 )new Vector2( m_stylus.PosX, m_stylus.PosY ) - m_vPreLastTapScreenPos;
                FixedPoint fLen = vDelta.Magnitude();
                if ( fLen < Global.Consts.UI.DoubleTap.ActivationDistance * Stage.FixNoStretch &&
                    fDelta < Global.Consts.Battle.Camera.TimeBetweenTapsForReset && 
                    !m_battle.IsTutorialEnabled() && !m_battle.HasBattleIntro)
                {
                  //double tap
                  SmartCamera camera = m_world.ActiveCamera;
                  if ( camera != null )
                  {
                    camera.Soul.ToggleZoom( m_vLastStylusScreenPos );
                  }
                  // Zeroing this means the next press's pre-last time is 0. Its interval then
                  // spans the whole time since startup, so a quick third tap doesn't toggle zoom
                  // again.
                  m_fLastTapGameTime = 0;
                }
            }

            m_battle.UpdateEntitySelection();
            // Remembers the tapped level object for the repeat-tap helper; a non-level-object or
            // no selection stores null.
            m_prevLvlObjModel = SelectedModel as LevelObjModel;

          }
          m_eStylusDownReason = EStylusDownReason.None;
        }
        else if ( m_eStylusDownReason == EStylusDownReason.Drag )
        {
          // Releasing a drag clears the selection and refreshes it only when selecting is enabled.
          m_lastSelectedModel = m_selectedModel;
          m_selectedModel = null;
          if ( m_battle.SelectingEnabled )
          {
            m_battle.UpdateEntitySelection();
          }
          m_eStylusDownReason = EStylusDownReason.None;
        }
        else if ( m_eStylusDownReason == EStylusDownReason.MarketplaceItem )
        {
          // Release of a lifted item is a drop. The fling stops so the strip doesn't drift.
          // bConsumed stays false unless a purchase or cast succeeds, and FinalizeItemConsumption
          // then snaps the item back.
          m_fMarketplaceAutoScrollSpeed = 0;
          bool bConsumed = false;

          MarketplaceItem marketplaceItem = m_marketplace.GetSelectedItem();
          if (m_battle.GameState != EGameState.EndGame && marketplaceItem != null && marketplaceItem.CanBeGrabbed())
          {
            if ( marketplaceItem.ItemType == EMarketplaceItemType.Warrior )
            {
              // For warriors, selection at the drop point can set m_selectedModel, which
              // FinalizeItemConsumption uses to place the consume effect.
              SelectAtScreenPos( marketplaceItem.Position );
            }
            if ( m_selectedModel != null ||
              ( marketplaceItem.ItemType == EMarketplaceItemType.Warrior ) ||
              ( marketplaceItem.ItemType == EMarketplaceItemType.Spell ) ||
              ( marketplaceItem.ItemType == EMarketplaceItemType.Enchantment ) ||
              ( marketplaceItem.ItemType == EMarketplaceItemType.Building ) )
            {
              switch ( marketplaceItem.ItemType )
              {
                case EMarketplaceItemType.Building:
                  // Building drop: among the picked side's level objects, this loop finds the
                  // nearest alive object of the same type (an upgrade target) or building place
                  // (never for Castle or MainCamp). It also finds the nearest object of any kind.
                  // Candidates are compared with z flattened to the ground.
                  ELevelObj ePickedLevelObj = Marketplace.GetLevelObjType( marketplaceItem.Item );
                  ESide pickedSide = ItemDataManager.GetLevelObjSide( ePickedLevelObj );
                  SmartCamera cameraB = m_world.ActiveCamera;
                  if ( cameraB != null )
                  {
                    FixedVector3? maybeGroundPos = cameraB.FindPointOnGround( marketplaceItem.Position );
                    if ( maybeGroundPos.HasValue )
                    {
                      FixedVector3 vGroundPos = maybeGroundPos.Value;
                      LevelObjModel closestLevelObjModel = null;
                      LevelObjModel closestEnemyModel = null;
                      LinkedList<LevelObjModel> pickedSideLevelObjs = m_battle.Game.World.LevelObjs.List( pickedSide );
                      foreach ( LevelObjModel model in pickedSideLevelObjs )
                      {
                        FixedVector3 modelPosZ0 = new FixedVector3( model.Position.x, model.Position.y, FixedPoint.Zero );
                        bool isLevelObjUpgradedNotConquered =
                          ( model.LevelObj == ePickedLevelObj ) && ( model.IsAlive );
                        bool isLevelObjEmpty = ( model.LevelObj == ELevelObj.BuildingPlace ) &&
                          ( model.Side == pickedSide ) && ( model.Side == pickedSide ) &&
                          ( ( ePickedLevelObj != ELevelObj.Castle ) && ( ePickedLevelObj != ELevelObj.MainCamp ) );
                        if ( isLevelObjUpgradedNotConquered || isLevelObjEmpty )
                        {
                          if ( closestLevelObjModel == null )
                          {
                            closestLevelObjModel = model;
                          }
                          else
                          {
                            if ( Global.Math.IsPos1CloserToTargetPos( modelPosZ0, closestLevelObjModel.Position, vGroundPos ) )
                            {
                              closestLevelObjModel = model;
                            }
                          }
                        }

                        if ( closestEnemyModel == null )
                        {
                          closestEnemyModel = model;
                        }
                        else
                        {
                          if ( Global.Math.IsPos1CloserToTargetPos( modelPosZ0, closestEnemyModel.Position, vGroundPos ) )
                          {
                            closestEnemyModel = model;
                          }
                        }
                      }
                      // A drop counts on a target when it lies within the target's radius plus
                      // IconDropDistance, measured flat: radius 3 and distance 2 accept a drop 4
                      // away.
                      if ( closestLevelObjModel != null )
                      {
                        FixedVector3 posDiff = new FixedVector3( closestLevelObjModel.Position.x,
                          closestLevelObjModel.Position.y, 0 ) - vGroundPos;
                        if ( posDiff.Magnitude() < closestLevelObjModel.Radius + Global.Consts.Battle.LevelObjs.LevelUp.IconDropDistance )
                        {
                          // An upgrade target at the level cap only shows a tip. A non-main
                          // building already at or above the side's tier shows an
                          // upgrade-main-building tip outside the tutorial and intro, and nothing
                          // is bought.
                          if ( closestLevelObjModel.LevelObj == ePickedLevelObj && closestLevelObjModel.Soul.Level >= Global.Consts.Battle.LevelObjs.LevelUp.LevelCap )
                          {
                            m_battle.Helper.Show( new Helper.HelperStrings( m_texts, pickedSide,
                              EHelper.TipBuildingLevelMax ), marketplaceItem.Position, false );
                          }
                          else if ( closestLevelObjModel.LevelObj == ePickedLevelObj &&
                            closestLevelObjModel.Soul.Level >= m_battle.GetTier( pickedSide ) &&
                            ePickedLevelObj != ELevelObj.Castle && ePickedLevelObj != ELevelObj.MainCamp )
                          {
                            // show tip to upgrade main building first
                            if ( !m_battle.IsTutorialEnabled() && !m_battle.HasBattleIntro )
                            {
                              m_battle.Helper.Show( new Helper.HelperStrings( m_texts, pickedSide,
                                EHelper.TipUpgradeMainBuilding ), marketplaceItem.Position, false );
                            }
                          }
                          else if ( !marketplaceItem.DoesPlayerHaveEnoughResourceToBuy() )
                          { 
                            // Short of resources in single player, the pending build is stored and
                            // the resource shop opens with the shortfall: price 150 with 100 held
                            // shows 50. Multiplayer just fails the drop.
                            if ( !m_battle.Multiplayer )
                            {
                              m_inGamePurchaseStates.Building = new InGamePurchaseStates.BuildingPurchase( marketplaceItem,
                                closestLevelObjModel, ePickedLevelObj );
                              int nMissingResource = marketplaceItem.FinalPrice - marketplaceItem.GetCurrentResource();
                              m_battle.GUI.ShowResourcePurchase( marketplaceItem, nMissingResource );
                            }
                          }
                          else
                          {
                            // Multiplayer sends a build command and counts the drop as consumed at
                            // once. Single player builds directly and on success refreshes trap
                            // auto-targeting.
                            if ( m_battle.Multiplayer )
                            {
                              m_battle.NetworkManager.AddBuyBuildingCommand( ePickedLevelObj, vGroundPos );
                              bConsumed = true;
                            }
                            else
                            {
                              bConsumed = TryPurchaseBuilding( closestLevelObjModel, ePickedLevelObj );

                              if ( bConsumed )
                              {
                                m_battle.TargetingManager.UpdateTrapsVisualAutoTargeting();
                                m_battle.TargetingManager.UpdateTrapsEffectiveAutoTargeting();
                              }
                            }
                            if ( bConsumed )
                            {
                              RegisterBuildingUsed( ePickedLevelObj, closestLevelObjModel );
                            }
                          }
                          // Leaves the switch so the fallback tips below aren't shown after a
                          // handled target.
                          break;
                        }
                      }
                      if ( closestEnemyModel != null )
                      {
                        FixedVector3 posDiff = new FixedVector3( closestEnemyModel.Position.x,
                          closestEnemyModel.Position.y, 0 ) - vGroundPos;
                        if ( posDiff.Magnitude() < closestEnemyModel.Radius + Global.Consts.Battle.LevelObjs.LevelUp.IconDropDistance )
                        {
                          // A drop near a prop of the opposing side shows a tip and leaves the
                          // switch.
                          if ( closestEnemyModel.LevelObj == ELevelObj.Prop && closestEnemyModel.Side == ItemDataManager.GetEnemySide( pickedSide ) )
                          {
                            m_battle.Helper.Show( new Helper.HelperStrings( m_texts, pickedSide,
                              EHelper.TipDontUseEnemyBuildingPlaces ), marketplaceItem.Position, false );
                            break;
                          }
                        }
                      }
                      // Reached when no target accepted the drop: main buildings get the
                      // one-main-building tip, others the build-on-places tip outside the tutorial
                      // and intro.
                      if ( ePickedLevelObj == ELevelObj.MainCamp || ePickedLevelObj == ELevelObj.Castle )
                      {
                        m_battle.Helper.Show( new Helper.HelperStrings( m_texts, pickedSide,
                          EHelper.TipOneMainBuilding ), marketplaceItem.Position, false );
                      }
                      else if ( !m_battle.IsTutorialEnabled() && !m_battle.HasBattleIntro )
                      {
                        m_battle.Helper.Show( new Helper.HelperStrings( m_texts, pickedSide,
                          EHelper.TipBuildingToBuildingPlaces ), marketplaceItem.Position, false );
                      }
                    }
                  }
                  break;
                case EMarketplaceItemType.Warrior:
                  // Warrior drop: hiring needs the player's main building, a Castle for Order and
                  // a MainCamp otherwise. Without it the drop fails silently. The resource and
                  // multiplayer flow matches the building case.
                  SmartCamera cameraW = m_world.ActiveCamera;
                  if ( cameraW != null )
                  {
                    FixedVector3? maybeGroundPos = cameraW.FindPointOnGround( marketplaceItem.Position );
                    if ( maybeGroundPos != null )
                    {
                      FixedVector3 vGroundPos = maybeGroundPos.Value;
                      ELevelObj eLevelObj = ( m_battle.Game.SharedState.Side == ESide.Order )
                        ? ELevelObj.Castle : ELevelObj.MainCamp;
                      LevelObjModel mainBuildingModel = m_battle.Game.World.LevelObjs.FindFirstLevelObj( eLevelObj );
                      if ( mainBuildingModel != null )
                      {
                        if ( !marketplaceItem.DoesPlayerHaveEnoughResourceToBuy() )
                        {
                          if ( !m_battle.Multiplayer )
                          {
                            m_inGamePurchaseStates.Warrior = new InGamePurchaseStates.WarriorPurchase( marketplaceItem,
                              vGroundPos, mainBuildingModel );
                            int nMissingResource = marketplaceItem.FinalPrice - marketplaceItem.GetCurrentResource();
                            m_battle.GUI.ShowResourcePurchase( marketplaceItem, nMissingResource );
                          }
                        }
                        else
                        {
                          EWarrior eWarrior = Marketplace.GetWarriorType( marketplaceItem.Item );
                          if ( m_battle.Multiplayer )
                          {
                            m_battle.NetworkManager.AddHireWarriorCommand( eWarrior, vGroundPos );
                            bConsumed = true;
                          }
                          else
                          {
                            bConsumed = m_battle.TryPurchaseWarrior( eWarrior, vGroundPos, mainBuildingModel );
                          }
                          if ( bConsumed )
                          {
                            RegisterWarriorPurchased( eWarrior );
                            if ( eWarrior != EWarrior.ChiefPaladin && eWarrior != EWarrior.SuperMutant )
                            {
                              // On success the main building becomes the selection, so the consume
                              // effect plays at its screen position; ChiefPaladin and SuperMutant
                              // keep the drop-point selection.
                              m_selectedModel = mainBuildingModel;
                            }
                          }
                        }
                      }
                    }
                  }
                  break;
                case EMarketplaceItemType.Enchantment:
                  // Enchantment drop: it proceeds only if HaveTargetsToCastEnchantment finds a
                  // target at the ground point; otherwise a tip explains where it can be used.
                  EEnchantment eEnchantment = Marketplace.GetEnchantmentType( marketplaceItem.Item );
                  ESide enchantmentSide = Marketplace.GetMarketplaceItemSide( marketplaceItem.Item );
                  SmartCamera camera2 = m_world.ActiveCamera;
                  if ( camera2 != null )
                  {
                    FixedVector3? maybeGroundPos = camera2.FindPointOnGround( marketplaceItem.Position );
                    if ( maybeGroundPos != null )
                    {
                      FixedVector3 vGroundPoint = maybeGroundPos.Value;
                      if ( HaveTargetsToCastEnchantment( eEnchantment, vGroundPoint ) )
                      {
                        if ( !marketplaceItem.DoesPlayerHaveEnoughResourceToBuy() )
                        {
                          if ( !m_battle.Multiplayer )
                          {
                            m_inGamePurchaseStates.Enchantment = new InGamePurchaseStates.EnchantmentPurchase( marketplaceItem,
                              eEnchantment, vGroundPoint );
                            int nMissingResource = marketplaceItem.FinalPrice - marketplaceItem.GetCurrentResource();
                            m_battle.GUI.ShowResourcePurchase( marketplaceItem, nMissingResource );
                          }
                        }
                        else
                        {
                          if ( m_battle.Multiplayer )
                          {
                            m_battle.NetworkManager.AddEnchantBuildingCommand( eEnchantment, vGroundPoint );
                            bConsumed = true;
                          }
                          else
                          {
                            bConsumed = m_battle.ApplyEnchantAtPosition( vGroundPoint, eEnchantment );
                          }
                          if ( bConsumed )
                          {
                            RegisterEnchantmentUsed( eEnchantment );
                          }
                        }
                      }
                      else if ( eEnchantment == EEnchantment.Explosives )
                      {
                        m_battle.Helper.Show( new Helper.HelperStrings( m_texts, enchantmentSide,
                          EHelper.TipTowerSpellOnTowers ), marketplaceItem.Position, false );
                      }
                      else
                      {
                        m_battle.Helper.Show( new Helper.HelperStrings( m_texts, enchantmentSide,
                          EHelper.TipBuildingSpellOnBuildings ), marketplaceItem.Position, false );
                      }
                    }
                  }
                  break;
                case EMarketplaceItemType.Spell:
                  // Spell drop: it proceeds only if HaveTargetsToCastSpell finds a target.
                  // Otherwise Reanimate shows a dead-warriors tip and the other spells a warriors
                  // tip.
                  ESpell eSpell = Marketplace.GetSpellType( marketplaceItem.Item );
                  SmartCamera camera3 = m_world.ActiveCamera;
                  if ( camera3 != null )
                  {
                    FixedVector3? maybeGroundPos = camera3.FindPointOnGround( marketplaceItem.Position );
                    if ( maybeGroundPos != null )
                    {
                      FixedVector3 vGroundPoint = maybeGroundPos.Value;
                      if ( HaveTargetsToCastSpell( marketplaceItem, vGroundPoint ) )
                      {
                        if ( !marketplaceItem.DoesPlayerHaveEnoughResourceToBuy() )
                        {
                          if ( !m_battle.Multiplayer )
                          {
                            m_inGamePurchaseStates.Spell = new InGamePurchaseStates.SpellPurchase( marketplaceItem,
                              eSpell, vGroundPoint );
                            int nMissingResource = marketplaceItem.FinalPrice - marketplaceItem.GetCurrentResource();
                            m_battle.GUI.ShowResourcePurchase( marketplaceItem, nMissingResource );
                          }
                        }
                        else
                        {
                          if ( m_battle.Multiplayer )
                          {
                            m_battle.NetworkManager.AddCastSpellCommand( eSpell, vGroundPoint );
                            bConsumed = true;
                          }
                          else
                          {
                            bConsumed = m_battle.ApplySpellAtPosition( vGroundPoint, eSpell );
                          }
                          if ( bConsumed )
                          {
                            RegisterSpellUsed( eSpell );
                          }
                        }
                      }
                      else
                      {
                        ESide spellSide = Marketplace.GetMarketplaceItemSide( marketplaceItem.Item );
                        EHelper eMessage = ( marketplaceItem.Item == EMarketplaceItem.Spell_Reanimate )
                          ? EHelper.TipWarriorSpellOnDeadWarriors
                          : EHelper.TipWarriorSpellOnWarriors;
                        m_battle.Helper.Show( new Helper.HelperStrings( m_texts, spellSide, eMessage ),
                          marketplaceItem.Position, false );
                      }
                    }
                  }
                  break;
              }
            }
          }
          // Runs whether or not the drop succeeded, so the item is always released and press state
          // reset.
          FinalizeItemConsumption( marketplaceItem, bConsumed );
        }
        else if ( m_eStylusDownReason == EStylusDownReason.Marketplace ||
          m_eStylusDownReason == EStylusDownReason.MarketplaceScroll )
        {
          // A held item snaps back with a volume set by how far it was lifted: max(0, down y - y)
          // over CriticalVerticalDist, capped at 1. Lifting 40 against a threshold of 80 plays at
          // half the master volume.
          if ( m_marketplace.GetSelectedItem() != null )
          {
            m_marketplace.ReleaseGrabbedItem();
            FixedPoint fItemOffTarget = MathFixed.Max( 0, m_vStylusDownScreenPos.y - m_stylus.PosY );
            FixedPoint fSnapPercent = MathFixed.Min( 1, fItemOffTarget / Global.Consts.Input.CriticalVerticalDist );
            FixedPoint fMasterVolume = m_battle.Game.SharedState.MasterSoundVolume;
            FixedPoint fVolume = fMasterVolume * fSnapPercent;
            m_battle.Game.SoundPlayer.PlayOneShot( m_battle.m_sndItemSnap, fVolume.ToFloat() );
          }

          // A release on an item near this press's down point is a tap. An unavailable item opens
          // the item shop, limited to the temple when OnlyTempleSelectable is set. An available
          // one shows its helper.
          EMarketplaceSelect where = m_marketplace.IsWithinArea( m_stylus.PosX, m_stylus.PosY );
          if ( where == EMarketplaceSelect.Item )
          {
            Vector2 vStylusPos = new Vector2( m_stylus.PosX, m_stylus.PosY );
            FixedPoint fDist = ((FixedVector2)vStylusPos - m_vLastTapScreenPos).Magnitude();
            if ( fDist < Global.Consts.UI.DoubleTap.ActivationDistance * Stage.FixNoStretch && !m_battle.IsTutorialEnabled() && m_marketplace.SelectingEnabled )
            {
              m_marketplace.ForceGrabAnItem( m_stylus.PosX, m_stylus.PosY );
              MarketplaceItem marketplaceItem = m_marketplace.GetSelectedItem();
              if ( !marketplaceItem.Available )
              {
                if ( !m_marketplace.OnlyTempleSelectable || ( m_marketplace.OnlyTempleSelectable &&
                  marketplaceItem.Item == EMarketplaceItem.Building_Temple ) )
                {
                  m_battle.GUI.ShowItemPurchase( marketplaceItem );
                }
              }
              else
              {
                FixedPoint fHelperYOffset = ( m_battle.Game.SharedState.Side == ESide.Order ) 
                  ? 90 * Stage.FixY
                  : 90 * Stage.FixY;
                if ( m_vMarketHelperPos == Vector2.zero )
                {
                  // The helper anchor is placed 90 * Stage.FixY above the item picture's center
                  // the first time, then reused until the stylus is idle or a long-press resets
                  // it.
                  m_vMarketHelperPos = new FixedVector2( marketplaceItem.ItemPic.CenterPos.x,
                   marketplaceItem.ItemPic.CenterPos.y - fHelperYOffset );
                }
                if (marketplaceItem.Available)
                    m_battle.Helper.Show(new Helper.HelperStrings(m_texts, m_eSide, marketplaceItem.Item), m_vMarketHelperPos, true);
              }
              // Clears the lookup grab so the tap leaves nothing held.
              m_marketplace.SelectedItem = null;
            }
          }
          m_eStylusDownReason = EStylusDownReason.None;
        }
        else if ( m_eStylusDownReason == EStylusDownReason.Helper )
        {
          // The helper area is tested again at the release point; releasing off the area just ends
          // the press.
          Helper.HelperArea helperArea = m_battle.Helper.ClickedOnHelperArea(
            ( FixedVector2 )new Vector2( this.Stylus.PosX, this.Stylus.PosY ) );
          if ( helperArea != null )
          {
            // Resource icons are interactive. In multiplayer they show a description. In single
            // player they open the matching resource shop. Both are skipped during the tutorial
            // and intro.
            bool bInteractable = ( helperArea.EHelper == EHelper.OrderFood ||
              helperArea.EHelper == EHelper.Faith || helperArea.EHelper == EHelper.ChaosFood ||
              helperArea.EHelper == EHelper.Rage );
            if ( bInteractable && !m_battle.IsTutorialEnabled() && !m_battle.HasBattleIntro )
            {
              if ( m_battle.Multiplayer )
              {
                string strDescr = string.Empty;
                switch ( helperArea.EHelper )
                {
                  case EHelper.OrderFood:
                  case EHelper.ChaosFood:
                    strDescr = m_texts.GetText( "FoodDescription" );
                    break;
                  case EHelper.Faith:
                    strDescr = m_texts.GetText( "FaithDescription" );
                    break;
                  case EHelper.Rage:
                    strDescr = m_texts.GetText( "RageDescription" );
                    break;
                }
                // Shows a popup only when one of the four resource cases supplied a description.
                if ( strDescr != string.Empty )
                {
                  FixedVector2 vScreenPosition = new FixedVector2( helperArea.RectArea.center.x,
                    helperArea.RectArea.center.y + 50 * Stage.FixNoStretch );
                  Helper.HelperStrings helperStr = new Helper.HelperStrings( m_texts, m_eSide,
                    helperArea.EHelper );
                  helperStr.StrDescription = strDescr;
                  m_battle.Helper.Show( helperStr, vScreenPosition, false );
                }
              }
              else
              {
                switch ( helperArea.EHelper )
                {
                  case EHelper.OrderFood:
                    m_battle.GUI.ShowResourcePurchase( EBattleResource.OrderFood );
                    break;
                  case EHelper.ChaosFood:
                    m_battle.GUI.ShowResourcePurchase( EBattleResource.ChaosFood );
                    break;
                  case EHelper.Faith:
                    m_battle.GUI.ShowResourcePurchase( EBattleResource.Faith );
                    break;
                  case EHelper.Rage:
                    m_battle.GUI.ShowResourcePurchase( EBattleResource.Rage );
                    break;
                }
              }
            }
            if ( !bInteractable )
            {
              FixedVector2 vScreenPosition = new FixedVector2( helperArea.RectArea.center.x,
                helperArea.RectArea.center.y + 50 * Stage.FixNoStretch );
              // Non-interactive areas show their helper 50 * Stage.FixNoStretch below the area's
              // center.
              Helper.HelperStrings helperStr = new Helper.HelperStrings( m_texts, m_eSide, helperArea.EHelper );
              if ( helperArea.EHelper == EHelper.Clock )
              {
                BattleTime copy = new BattleTime();
                copy.CurrentDayTime = m_battle.BattleTime.CurrentDayTime;
                copy.DayTimePhase.Value = m_battle.BattleTime.DayTimePhase.Value;
                copy.DaysInGame = m_battle.BattleTime.DaysInGame;
                // The clock text replaces {0} with DaysInGame + 1, so day 0 reads as day 1.
                // Morning and Evening rate warriors Average. Noon rates Order Mighty and the other
                // side Weak, and Night the reverse.
                string strDescr = m_texts.GetText( "DayNumber" ) + ", " +
                  m_texts.GetText( copy.CurrentDayTime.ToString() );
                helperStr.StrDescription = strDescr.Replace( "{0}", ( copy.DaysInGame + 1 ).ToString() );
                string strSuffix = string.Empty;
                switch ( copy.CurrentDayTime )
                {
                  case EDayTime.Morning:
                  case EDayTime.Evening:
                    strSuffix = m_texts.GetText( "Average" );
                    break;
                  case EDayTime.Noon:
                    {
                      strSuffix = ( m_battle.Game.SharedState.Side == ESide.Order ) ?
                        m_texts.GetText( "Mighty" ) : m_texts.GetText( "Weak" );
                    }
                    break;
                  case EDayTime.Night:
                    strSuffix = ( m_battle.Game.SharedState.Side == ESide.Order ) ?
                      m_texts.GetText( "Weak" ) : m_texts.GetText( "Mighty" );
                    break;
                }
                helperStr.StrDescription += " | " + m_texts.GetText( "YourWarriorsStrength" ) + " " + strSuffix;
              }
              m_battle.Helper.Show( helperStr, vScreenPosition, false );
            }
            m_eStylusDownReason = EStylusDownReason.None;
          }
          else
          {
            m_eStylusDownReason = EStylusDownReason.None;
          }
        }
        else // init state, Stylus button is not down
        {
          // No press: clears release, helper anchor and multitouch state, and keeps the fling
          // going. After 120 seconds without a touch, AFK progress grows by one on every further
          // idle frame.
          m_bReleasedStylus = true;
          m_vMarketHelperPos = Vector2.zero;
          m_bReinitMultitouch = true;
          m_eStylusDownReason = EStylusDownReason.None;
          AutoScrollMarketplace( fDeltaTime );

          m_battle.BattleStatistics.TimeSinceLastTouch += fDeltaTime;
          if ( m_battle.BattleStatistics.TimeSinceLastTouch >= 2 * 60 /*2 minutes no touch*/ )
          {
            m_battle.Game.SharedState.Achievements.Find( EOrderAchievementType.AFK ).Progress++;
          }
        }
      }

      // Runs after input, so a drag or pinch that ended this frame starts gliding immediately.
      GroundInertialMovement( fDeltaTime );

      // Carries out purchases stored when the player lacked resources, using the direct
      // single-player calls. Each one is registered if it succeeds, finalized either way and
      // cleared, then both flags are reset.
      if ( m_inGamePurchaseStates.MakePurchases )
      {
        bool bConsumed = false;
        if ( m_inGamePurchaseStates.Building != null )
        {
          bConsumed = TryPurchaseBuilding( m_inGamePurchaseStates.Building.ClosestGoodModel,
            m_inGamePurchaseStates.Building.PickedLevelObj );
          if ( bConsumed )
          {
            RegisterBuildingUsed( m_inGamePurchaseStates.Building.PickedLevelObj,
              m_inGamePurchaseStates.Building.ClosestGoodModel );
          }
          FinalizeItemConsumption( m_inGamePurchaseStates.Building.MarketplaceItem, bConsumed );
          m_inGamePurchaseStates.Building = null;
        }
        if ( m_inGamePurchaseStates.Warrior != null )
        {
          EWarrior eWarrior = Marketplace.GetWarriorType( m_inGamePurchaseStates.Warrior.MarketplaceItem.Item );
          bConsumed = m_battle.TryPurchaseWarrior( eWarrior, m_inGamePurchaseStates.Warrior.GroundPos,
            m_inGamePurchaseStates.Warrior.MainBuilding );
          if ( bConsumed )
          {
            RegisterWarriorPurchased( eWarrior );
          }
          FinalizeItemConsumption( m_inGamePurchaseStates.Warrior.MarketplaceItem, bConsumed );
          m_inGamePurchaseStates.Warrior = null;
        }
        if ( m_inGamePurchaseStates.Enchantment != null )
        {
          bConsumed = m_battle.ApplyEnchantAtPosition( m_inGamePurchaseStates.Enchantment.GroundPoint,
            m_inGamePurchaseStates.Enchantment.Enchantment );
          if ( bConsumed )
          {
            RegisterEnchantmentUsed( m_inGamePurchaseStates.Enchantment.Enchantment );
          }
          FinalizeItemConsumption( m_inGamePurchaseStates.Enchantment.MarketplaceItem, bConsumed );
          m_inGamePurchaseStates.Enchantment = null;
        }
        if ( m_inGamePurchaseStates.Spell != null )
        {
          bConsumed = m_battle.ApplySpellAtPosition( m_inGamePurchaseStates.Spell.GroundPoint,
            m_inGamePurchaseStates.Spell.Spell );
          if ( bConsumed )
          {
            RegisterSpellUsed( m_inGamePurchaseStates.Spell.Spell );
          }
          FinalizeItemConsumption( m_inGamePurchaseStates.Spell.MarketplaceItem, bConsumed );
          m_inGamePurchaseStates.Spell = null;
        }
        m_inGamePurchaseStates.HasStatesReady = false;
        m_inGamePurchaseStates.MakePurchases = false;
      }
    }
  }

  /// <summary>
  /// True when a valid target's circle overlaps the spell area, using squared distances: area 2 and
  /// radius 1 give 3², so a warrior at squared distance 8 counts. Buff spells and Duplicate need a
  /// live non-ghost warrior of the spell's side. Reanimate needs any warrior that can be
  /// reanimated. Any other spell returns false.
  /// </summary>
  protected bool HaveTargetsToCastSpell( MarketplaceItem marketplaceItem, FixedVector3 vGroundPoint )
  {
    bool bHaveTargets = false;
    ESpell eSpell = Marketplace.GetSpellType( marketplaceItem.Item );
    ESide side = ItemDataManager.GetSpellSide( eSpell );
    FixedPoint fArea = m_battle.ItemManager.GetSpellArea( eSpell );
    switch ( eSpell )
    {
      case ESpell.Heal:
      case ESpell.Sprint:
      case ESpell.Might:
      case ESpell.Berserker:
      case ESpell.StoneSkin:
      case ESpell.Invisibility:
        {
          LinkedList<WarriorModel> friendlyWarriors = m_battle.Game.World.Warriors.List( side );
          foreach ( WarriorModel warriorModel in friendlyWarriors )
          {
            FixedPoint fRadiusSum = fArea + warriorModel.Radius;
            FixedPoint fSqrRadiusSum = fRadiusSum * fRadiusSum;
            if ( warriorModel.IsAlive && !warriorModel.Ghost )
            {
              if ( ( warriorModel.Position - vGroundPoint ).SqrMagnitude() <= fSqrRadiusSum )
              {
                bHaveTargets = true;
                break;
              }
            }
          }
        }
        break;
      case ESpell.Duplicate:
        {
          LinkedList<WarriorModel> friendlyWarriors = m_battle.Game.World.Warriors.List( side );
          foreach ( WarriorModel warriorModel in friendlyWarriors )
          {
            FixedPoint fRadiusSum = fArea + warriorModel.Radius;
            FixedPoint fSqrRadiusSum = fRadiusSum * fRadiusSum;
            if ( warriorModel.IsAlive && !warriorModel.Ghost )
            {
              if ( ( warriorModel.Position - vGroundPoint ).SqrMagnitude() <= fSqrRadiusSum )
              {
                bHaveTargets = true;
                break;
              }
            }
          }
        }
        break;
      case ESpell.Reanimate:
        {
          LinkedList<WarriorModel> warriors = m_battle.Game.World.Warriors.All;
          foreach ( WarriorModel warrior in warriors )
          {
            FixedPoint fRadiusSum = fArea + warrior.Radius;
            FixedPoint fSqrRadiusSum = fRadiusSum * fRadiusSum;
            if ( warrior.Soul.CanBeReanimated() )
            {
              if ( ( warrior.Position - vGroundPoint ).SqrMagnitude() <= fSqrRadiusSum )
              {
                bHaveTargets = true;
                break;
              }
            }
          }
        }
        break;
    }
    return bHaveTargets;
  }

  /// <summary>
  /// Counts the use per marketplace item by enum index and plays the purchase sound. From the 20th
  /// Heal on, each Heal adds Fanatic progress if no Mercenaries or Knights and exactly one Paladin
  /// were bought. From the 3rd Berserker on, each adds Onslaught progress.
  /// </summary>
  protected void RegisterSpellUsed( ESpell eSpell )
  {
    EMarketplaceItem eMi = Marketplace.GetMarketplaceItem( eSpell );
    m_battle.BattleStatistics.UsedSpells++;
    m_battle.Game.SharedState.LastBattleMarketItemUses[ ( int )eMi ]++;
    m_battle.Game.SoundPlayer.PlayOneShot( m_battle.m_sndBoughtEnchantment );
    switch ( eSpell )
    {
      case ESpell.Heal:
        m_battle.BattleStatistics.HealSpellsUsed += 1;
        if ( m_battle.BattleStatistics.HealSpellsUsed >= 20 )
        {
          bool bNoMercenaries = ( m_battle.BattleStatistics.PurchasedMercenaries == 0 );
          bool bNoKnights = ( m_battle.BattleStatistics.PurchasedKnights == 0 );
          bool bOnePaladin = ( m_battle.BattleStatistics.PurchasedPaladins == 1 );
          if ( bNoMercenaries && bNoKnights && bOnePaladin )
          {
            m_battle.Game.SharedState.Achievements.Find( EOrderAchievementType.Fanatic ).Progress++;
          }
        }
        break;
      case ESpell.Berserker:
        m_battle.BattleStatistics.BerserkSpellsUsed++;
        if ( m_battle.BattleStatistics.BerserkSpellsUsed >= 3 )
        {
          m_battle.Game.SharedState.Achievements.Find( EChaosAchievementType.Onslaught ).Progress++;
        }
        break;
    }
  }

  /// <summary>
  /// Stops at the first level object of the enchantment's side that accepts it and lies within the
  /// area plus its radius, measured in 3D distance.
  /// </summary>
  protected bool HaveTargetsToCastEnchantment( EEnchantment eEnchantment, FixedVector3 vGroundPoint )
  {
    bool bHaveTargets = false;
    ESide side = ItemDataManager.GetEnchantmentSide( eEnchantment );
    FixedPoint fArea = m_battle.ItemManager.GetEnchantmentArea( eEnchantment );
    foreach ( LevelObjModel levelObjModel in m_battle.Game.World.LevelObjs.List( side ) )
    {
      LevelObjSoul soul = levelObjModel.Soul;
      if ( soul.CanApplyEnchantment( eEnchantment ) )
      {
        if ( ( levelObjModel.Position - vGroundPoint ).Magnitude() <= fArea + levelObjModel.Radius )
        {
          bHaveTargets = true;
          break;
        }
      }
    }
    return bHaveTargets;
  }

  protected void RegisterEnchantmentUsed( EEnchantment eEnchantment )
  {
    EMarketplaceItem eMi = Marketplace.GetMarketplaceItem( eEnchantment );
    m_battle.Game.SharedState.LastBattleMarketItemUses[ ( int )eMi ]++;
    m_battle.BattleStatistics.UsedEnchants++;
    // The sound index is the powerup type for the local player's side cast to int, so both sides
    // index the same sound array.
    int nEnchantmentSoundIndex = ( int )( ( m_eSide == ESide.Order ) ?
      Marketplace.GetOrderPowerupType( eMi ) : ( EOrderPowerup )Marketplace.GetChaosPowerupType( eMi ) );
    m_battle.Game.SoundPlayer.PlayOneShot( m_battle.m_sndEnchantments[ nEnchantmentSoundIndex ] );
    // Enchanter progress grows outside the battle intro. From the 10th PatchUp and the 20th Fear
    // use on, each further use adds achievement progress.
    if ( !m_battle.HasBattleIntro ) m_battle.Game.SharedState.Achievements.Find( EOrderAchievementType.Enchanter ).Progress++;
    switch ( eEnchantment )
    {
      case EEnchantment.PatchUp:
        m_battle.BattleStatistics.PatchUpEnchantUses++;
        if ( m_battle.BattleStatistics.PatchUpEnchantUses >= 10 )
        {
          m_battle.Game.SharedState.Achievements.Find( EChaosAchievementType.Overhauling ).Progress++;
        }
        break;
      case EEnchantment.Fear:
        m_battle.BattleStatistics.FearEnchantUsed++;
        if ( m_battle.BattleStatistics.FearEnchantUsed >= 20 )
        {
          m_battle.Game.SharedState.Achievements.Find( EChaosAchievementType.SpineChilling ).Progress++;
        }
        break;
    }
  }

  /// <summary>
  /// Usage counts only warriors of the local player's side. ChiefPaladin and SuperMutant skip the
  /// warrior count, recruiter achievements and the Garrison check, which fires when the castle has
  /// at least 25 warriors waiting or spawning. The per-type counters feed the Fanatic check.
  /// </summary>
  protected void RegisterWarriorPurchased( EWarrior eWarrior )
  {
    ESide side = ItemDataManager.GetWarriorSide( eWarrior );
    EMarketplaceItem eMi = Marketplace.GetMarketplaceItem( eWarrior );
    if ( side == m_battle.Game.SharedState.Side )
    {
      m_battle.Game.SharedState.LastBattleMarketItemUses[ ( int )eMi ]++;
    }

    if ( eWarrior != EWarrior.ChiefPaladin && eWarrior != EWarrior.SuperMutant )
    {
      m_battle.BattleStatistics.PurchasedWarriors++;
      if (!m_battle.IsTutorialEnabled())
      {
          m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Recruiter).Progress++;
          m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.RoyalRecruiter).Progress++;
          m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.BloodyBreeder).Progress++;
      }

      LevelObjModel castleLevel = m_battle.Game.World.LevelObjs.FindFirstLevelObj( ELevelObj.Castle );
      
      if ( castleLevel != null )
      {
        int numWarriors = castleLevel.Soul.AllWarriorsWaiting.List.Count + castleLevel.Soul.AllWarriorsSpawning.List.Count;
        if ( numWarriors >= 25 )
        {
          m_battle.Game.SharedState.Achievements.Find( EOrderAchievementType.Garrison ).Progress++;
        }
      }

    }
    switch ( eWarrior )
    {
      case EWarrior.Mercenary:
        m_battle.BattleStatistics.PurchasedMercenaries++;
        break;
      case EWarrior.Knight:
        m_battle.BattleStatistics.PurchasedKnights++;
        break;
      case EWarrior.Paladin:
        m_battle.BattleStatistics.PurchasedPaladins++;
        break;
      case EWarrior.Goblin:
        m_battle.BattleStatistics.PurchasedGoblins++;
        break;
      case EWarrior.Orc:
        m_battle.BattleStatistics.PurchasedOrcs++;
        break;
      case EWarrior.Mutant:
        m_battle.BattleStatistics.PurchasedMutants++;
        break;
    }
    m_battle.Game.SoundPlayer.PlayOneShot( m_battle.m_sndBoughtWarrior );
  }

  /// <summary>
  /// Shared end of every drop and deferred purchase. On success it counts an action, notifies
  /// spending and pays. The consume effect plays at the item's screen position, or at the selected
  /// model's ground point for warriors and buildings. On failure it plays the snap sound. Either
  /// way it releases the item and resets press, selection, hold phase and highlight.
  /// </summary>
  protected void FinalizeItemConsumption( MarketplaceItem marketplaceItem, bool bConsumed )
  {
    if ( bConsumed )
    {
      FixedVector2 vScreenPos = marketplaceItem.Position;
      m_battle.BattleStatistics.Actions++;
      if ( ( marketplaceItem.ItemType != EMarketplaceItemType.Spell ) &&
        ( marketplaceItem.ItemType != EMarketplaceItemType.Enchantment ) && ( m_selectedModel != null ) )
      {
        FixedVector3 vNewPos = m_selectedModel.Position;
        // With z zeroed, the model's ground point is projected to the screen rather than its
        // elevated position.
        vNewPos.z = FixedPoint.Zero;
        FixedVector3? screenPosition = m_world.ActiveCamera.GetWorldToScreen( vNewPos );
        if ( screenPosition != null )
        {
          FixedVector3 vPosition = screenPosition.Value;
          vScreenPos = new FixedVector2( vPosition.x, vPosition.y );
        }
      }
      m_battle.NotifyPlayerSpentResources( marketplaceItem.Resource, marketplaceItem.FinalPrice );
      marketplaceItem.PayAndConsumeAtScreenPos( vScreenPos );
    }
    else
    {
      m_battle.Game.SoundPlayer.PlayOneShot( m_battle.m_sndItemSnap );
    }
    if ( m_marketplace.SelectedItem != null )
    {
      m_marketplace.SelectedItem.IsSemiTransparent = false;
    }
    m_marketplace.ReleaseGrabbedItem();
    m_eStylusDownReason = EStylusDownReason.None;
    m_selectedModel = null;
    m_ItemHoldPhase.Value = Phase.MIN;
    m_dropTargetsHighlight.Hide();
  }

  /// <summary>
  /// Looks up the prefab for the building type and builds it on the chosen level object; the build
  /// result is the consumed flag.
  /// </summary>
  private bool TryPurchaseBuilding( LevelObjModel closestGoodModel, ELevelObj ePickedLevelObj )
  {
    GameObject levelObjPrefab = m_battle.GetLevelObjPrefab( ePickedLevelObj );
    bool bConsumed = m_battle.TryBuild( levelObjPrefab, closestGoodModel );
    return bConsumed;
  }

  /// <summary>
  /// False as soon as any Order level object is a prop or below the level cap; an empty Order list
  /// gives true.
  /// </summary>
  protected bool FullyExpandedAndUpgradedOrderVillage()
  {
    LinkedList<LevelObjModel> models = m_battle.Game.World.LevelObjs.List( ESide.Order );
    foreach ( LevelObjModel model in models )
    {
      if ( ( model.LevelObj == ELevelObj.Prop ) || ( model.Soul.Level < Global.Consts.Battle.LevelObjs.LevelUp.LevelCap ) )
      {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Makes the target the selection for the consume effect. A target already of the built type is
  /// an upgrade, otherwise a new building on a place. New buildings raise purchase stats and
  /// builder achievements outside the tutorial. Upgrades raise Improver outside the intro, and
  /// Perfectionist only in multiplayer once the Order village is complete. Castle and MainCamp
  /// counters rise either way.
  /// </summary>
  protected void RegisterBuildingUsed( ELevelObj eLevelObj, LevelObjModel closestGoodModel )
  {
    m_selectedModel = closestGoodModel;
    bool bUpgrade = ( closestGoodModel.LevelObj == eLevelObj );
    if ( !bUpgrade )
    {
      m_battle.BattleStatistics.PurchasedBuildings++;
      if (!m_battle.IsTutorialEnabled())
      {
          m_battle.Game.SharedState.Achievements.Find( EOrderAchievementType.Architect ).Progress++;
          m_battle.Game.SharedState.Achievements.Find( EOrderAchievementType.GrandArchitect ).Progress++;
          m_battle.Game.SharedState.Achievements.Find( EChaosAchievementType.Expansionist ).Progress++;
      }
    }
    else 
    {
      if(!m_battle.HasBattleIntro)
        m_battle.Game.SharedState.Achievements.Find( EOrderAchievementType.Improver ).Progress++;

      if ( m_battle.Multiplayer && !m_battle.Game.SharedState.Achievements.Find( EOrderAchievementType.Perfectionist ).IsCompleted() &&
        FullyExpandedAndUpgradedOrderVillage() )
      {
        m_battle.Game.SharedState.Achievements.Find( EOrderAchievementType.Perfectionist ).Progress++;
      }
    }

    switch ( eLevelObj )
    {
      case ELevelObj.Castle:
        m_battle.BattleStatistics.UpgradedCastle++;
        break;
      case ELevelObj.MainCamp:
        m_battle.BattleStatistics.UpgradedMainCamp++;
        break;
      case ELevelObj.Cottage:
        if ( !bUpgrade ) m_battle.BattleStatistics.PurchasedCottages++;
        break;
      case ELevelObj.Temple:
        if ( !bUpgrade ) m_battle.BattleStatistics.PurchasedTemples++;
        break;
      case ELevelObj.GuardTower:
        if ( !bUpgrade ) m_battle.BattleStatistics.PurchasedGuardTowers++;
        break;
      case ELevelObj.CannonTower:
        if ( !bUpgrade )
        {
          m_battle.BattleStatistics.PurchasedCannonTowers++;
          if ( m_battle.BattleStatistics.PurchasedCannonTowers >= 10 )
          {
            m_battle.Game.SharedState.Achievements.Find( EOrderAchievementType.BringItOn ).Progress++;
          }
        }
        break;
      case ELevelObj.Slaughterhouse:
        if ( !bUpgrade ) m_battle.BattleStatistics.PurchasedButcheries++;
        break;
      case ELevelObj.SlavesCage:
        if ( !bUpgrade ) m_battle.BattleStatistics.PurchasedSlaveCages++;
        break;
      case ELevelObj.ScoutTower:
        if ( !bUpgrade ) m_battle.BattleStatistics.PurchasedScoutTowers++;
        break;
    }
    m_battle.Game.SoundPlayer.PlayOneShot( m_battle.m_sndBoughtBuilding );
  }


  /// <summary>
  /// Decays the fling at a fixed rate, then moves the strip by speed × frame time. Faster flings
  /// drop harder: 1000 per second is multiplied by 0.99/1.1 = 0.9 per step. Time only accumulates
  /// while scrolling is enabled.
  /// </summary>
  public void AutoScrollMarketplace( FixedPoint fDeltaTime )
  {
    if ( m_bMarketScrollEnabled )
    {
      FixedPoint fTimeBetweenAutoscrollUpdate = 1 / Global.Consts.Battle.Marketplace.AutoScrollUpdateFrequency;
      m_fMarketplaceAutoScrollTime += fDeltaTime;
      while ( m_fMarketplaceAutoScrollTime >= fTimeBetweenAutoscrollUpdate )
      {
        float fMarketplaceAutoScrollSpeed = m_fMarketplaceAutoScrollSpeed * 0.99f /
          ( 1.0f + Mathf.Abs( m_fMarketplaceAutoScrollSpeed ) / 10000.0f );
        m_fMarketplaceAutoScrollSpeed = fMarketplaceAutoScrollSpeed;
        m_fMarketplaceAutoScrollTime -= fTimeBetweenAutoscrollUpdate;
      }
      m_marketplace.HorizontalMove( m_fMarketplaceAutoScrollSpeed * fDeltaTime.ToFloat() );
    }
  }
}
