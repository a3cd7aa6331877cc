/*
 * Runs one battle as a Stage. SetupWorld builds everything once: textures, music, God, pools,
 * level objects, starting resources and troops, GUI, AI, and the tutorial or intro. UpdateWorld
 * then drives each frame, feeding real time into a fixed-step simulation loop that also paces
 * multiplayer playback. GameState decides which updates run, and OnFadeFinished turns EndGame,
 * GoToRestart or GoToCampaignMap into a scene load once a fade-out ends. Spells, enchantments,
 * building, selling and purchases change the world directly, while the Notify methods keep
 * statistics, targeting and achievements in step. SetupWorld uses the FrequentSoundsManager that
 * Start creates, so Start must run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

//******************************************************************************
public class Battle : Stage
{
  /// <summary>
  /// Depth layers for 2D elements. Code casts a member to int to get a Depth value, so the value is
  /// the member's position in this list, not its name prefix: D03_ProgressBar is 3,
  /// D03_FlyingResourcesText is 4 and MAX is 31. Inserting or moving a member shifts the value of
  /// every member after it.
  /// </summary>
  public enum EDepth
  {
    D00_Default,
    D01_Background,
    D02_ProgressBarFrame,
    D03_ProgressBar,
    D03_FlyingResourcesText,
    D04_AchievementsBase,
    D05_AchievementsExtra,
    D06_LowestPanel,
    D07_LowestButtons,
    D08_LowestTextFrame,
    D09_ObjectivesPanel,
    D10_ObjectivesPanelText,
    D11_Middle,
    D12_Tutorial,
    D13_BellowDialog1,
    D14_BellowDialog2,
    D15_BellowDialog3,
    D16_Dialog,
    D17_Buttons,
    D18_AboveButtons,
    D19_Top,
    D20_AboveTop,
    D21_BelowFade,
    D22_Fade,
    D23_AboveFade,
    D24_Topmost,
    D25_Last,
    D26_Loading,
    D27_LoadingInfo,
    D28_LoadingFade,
    D29_SpecialOffer,
    MAX
  }
  /// <summary>
  /// Created in Start with a constructor argument of 4. SetupWorld later sets its MasterVolume, so
  /// it must exist before SetupWorld runs.
  /// </summary>
  public FrequentSoundsManager FrequentSoundsManager { get; private set; }
  public GameplayMusic GameplayMusic { get; set; }
  public EBattleType BattleType { get; set; }
  /// <summary>
  /// Lets IsTutorialEnabled read the scene name only on its first call and reuse the cached answer
  /// afterwards.
  /// </summary>
  private bool           m_bDetectTutorial    = true;
  /// <summary>
  /// Changed from outside through SelectingEnabled. DeselectedIfSelected refreshes the selection
  /// markers only while it is true.
  /// </summary>
  private bool           m_bSelectingEnabled  = true;
  private bool           m_bTargetingEnabled  = true;
  public bool SelectingEnabled { get { return m_bSelectingEnabled; } set { m_bSelectingEnabled = value; } }
  public bool TargetingEnabled { get { return m_bTargetingEnabled; } set { m_bTargetingEnabled = value; } }
  /// <summary>
  /// SetupWorld loads the tutorial elements when this is set. It may then clear it on map 2 when
  /// the temple is already for sale, and it creates a StoryManager and BattleIntro only if the flag
  /// is still set after that.
  /// </summary>
  public bool            HasBattleIntro;
  public StoryManager       StoryManager         { get; private set; }
  public TutorialElements   TutorialElements     { get; private set; }
  public MarketplaceElements MarketElements       { get; private set; }
  public CommonElements      CommonElements       { get; private set; }
  public SharedPanelsElements SharedElements       { get; private set; }
  public MissionsPanelElements MissionElements      { get; private set; }
  public LoginPanelElements   LoginPanelElements     { get; private set; }
  public ShopElements        ShopElements         { get; private set; }
  public AchievementsElements AchievementsElements  { get; private set; }
  public NetworkManager NetworkManager { get; private set; }
  public FastTexture m_texPureWhite;
  protected ProjectilesTailRenderer m_projectilesTailRenderer;
  public ProjectilesManager ProjectilesManager { get; private set; }
  public FastTexture m_texObjectivePanel;
  public FastTexture[] m_texAllGUIPics;
  public FastTexture m_texLoading;
  public FastTexture m_texBattleTowersLogo;
  public FastTexture m_texBtnScreenshot;
  public FastTexture m_texScreenshotFrame;
  public FastTexture m_texBtnSell;
  public FastTexture m_texBtnSellDisabled;
  public FastTexture m_texSlaveInCage;
  public FastTexture[] m_texAllResources;
  public FastTexture m_texEndInDefeat;
  public FastTexture m_texEndInVictory;
  public FastTexture m_texDefeatText;
  public FastTexture m_texVictoryText;
  public FastTexture[] m_texAllEnchantments;
  public FastTexture m_texBigResourceFood;
  public FastTexture m_texBigResourceSpell;
  public Texture2D[] m_texAllWarriorTextures;
  public Texture2D[] m_texProjectileTails;
  public FastTexture m_texQRcode;

  public AudioClip m_sndGoldReward;
  public AudioClip m_sndUnlockItem;
  public AudioClip m_sndFanfareDefeat;
  public AudioClip m_sndFanfareVictory;
  public AudioClip m_sndItemAttach;
  public AudioClip m_sndItemSnap;
  public AudioClip m_sndMenuClick;
  public AudioClip m_sndBoughtBuilding;
  public AudioClip m_sndBoughtWarrior;
  public AudioClip m_sndBoughtEnchantment;
  public AudioClip m_sndCannonTowerFire;
  public AudioClip m_sndGuardTowerFire;
  public AudioClip m_sndPoisonTowerFire;
  public AudioClip m_sndScoutTowerFire;
  public AudioClip m_sndChaosBuildingComplete;
  public AudioClip[] m_sndChaosBuildingDamageList;
  public AudioClip m_sndChaosBuildingDestroyed;
  public AudioClip m_sndOrderBuildingComplete;
  public AudioClip[] m_sndOrderBuildingDamageList;
  public AudioClip m_sndOrderBuildingDestroyed;
  public AudioClip m_sndSelected;
  public AudioClip m_sndSellBuilding;
  public AudioClip m_sndPauseResume;
  public AudioClip m_sndOrderDeath1;
  public AudioClip m_sndOrderDeath2;
  public AudioClip[] m_sndOrderWarriorHitSoundsList;
  public AudioClip m_sndChaosDeath1;
  public AudioClip m_sndChaosDeath2;
  public AudioClip[] m_sndChaosWarriorHitSoundsList;
  
  /// <summary>
  /// The four day-time clips and the pause clip go to GameplayMusic. FreezeGame also plays
  /// m_musicPause directly on the shared music player.
  /// </summary>
  public AudioClip m_musicMorning;
  public AudioClip m_musicDay;
  public AudioClip m_musicEvening;
  public AudioClip m_musicNight;
  public AudioClip m_musicPause;
  public AudioClip m_sndContextHelpPopup;
  public AudioClip[] m_sndEnchantments;
  /// <summary>
  /// Source for m_marketplaceScrollLoop, which Start sets playing in a loop at zero volume.
  /// UpdateMarketplaceAudio then only changes its volume.
  /// </summary>
  public AudioClip m_musicMarketplaceScrollLoop;
  protected AudioSource m_marketplaceScrollLoop;
  /// <summary>
  /// Marker prefabs for targeted buildings and traps. InitPoolsAndManagers pools them, and
  /// GetTargetPrefab picks one by target type.
  /// </summary>
  public GameObject m_prfbTargetBuilding;
  public GameObject m_prfbTargetBuildingTrap;
  public GameObject m_prfbSelectedEntity;
  public GameObject m_prfbSelectedTowerRange;
  public GameObject m_prfbSpellRange;
  public GameObject m_prfbBuildingPlaceChaos;
  public GameObject m_prfbBuildingPlaceOrder;
  public GameObject m_prfbMercenary;
  public GameObject m_prfbKnight;
  public GameObject m_prfbPaladin;
  public GameObject m_prfbGoblin;
  public GameObject m_prfbOrc;
  public GameObject m_prfbMutant;
  /// <summary>
  /// Searched by GetLevelObjPrefab, which reads each prefab's LevelObjData to find the entry for a
  /// building type.
  /// </summary>
  public GameObject[] m_prfbOrderLevelObjs;
  public GameObject[] m_prfbChaosLevelObjs;
  public GameObject[] m_prfbOtherObjects;
  public GameObject[] m_prfbTowerProjectiles;
  
  /// <summary>
  /// Stay null until the end-game delay phase is full. UpdateEndGameState creates them once and
  /// then treats non-null as the sign that the victory or defeat animation is running.
  /// </summary>
  private Sprite2D              m_endGameMainSprite                = null;
  private Sprite2D              m_endGameTextSprite                = null;

  private readonly TargetingManager m_targetingManager = new TargetingManager();
  public TargetingManager TargetingManager { get { return m_targetingManager; } }
  private readonly Overlay m_overlay = new Overlay();
  public    Overlay Overlay { get { return m_overlay; } }
  public    RelatedButtons RelatedButtons  { get; set; }
  /// <summary>
  /// Created lazily from prefabs by UpdateEntitySelection. They are destroyed when nothing is
  /// selected or, for the range ring, when the selection has no fire range.
  /// </summary>
  private   Model                 m_selectedEntityMarker = null;
  private   Model                 m_selectedTowerRange = null;
  public    BattleResources GameResourcesCurrent { get; private set; }
  protected BattleResources       m_gameResourcesIncome;
  public    BattleInput BattleInput     { get; private set; }
  /// <summary>
  /// Last model UpdateEntitySelection saw selected. The selection sound plays only when the
  /// selected model differs from it.
  /// </summary>
  private   Entity3D              m_lastSelectedEntity            = null;
  /// <summary>
  /// Soul whose sell button is currently shown. At most one button is shown, and it is hidden when
  /// the selection moves to another soul or is cleared.
  /// </summary>
  private   LevelObjSoul          m_levelObjSoulWithSellBtn       = null;

  public    God God  { get; private set; }
  public    ItemDataManager ItemManager  { get; private set; }

  public EGameState GameState { get; set; }
  /// <summary>
  /// Null until InitEndGame stores the victory or defeat assets. Once set, further InitEndGame
  /// calls skip their main work, and UpdateEndGameState starts the delay phase.
  /// </summary>
  private AudioClip              m_sndEndGame                       = null;
  private FastTexture            m_texEndGameMain                   = null;
  private FastTexture            m_texEndGameText                   = null;
  public CameraSoul CameraSoul { get; private set; }
  public Helper Helper  { get; private set; }
  /// <summary>
  /// Component from the scene's Marketplace object listing the items the AI may use.
  /// SetupMarketplaceItems leaves it unset when the object or component is absent.
  /// </summary>
  private ValidMarketplaceItems  m_validMarketplaceItems;
  private readonly BattleTime m_battleTime = new BattleTime();
  public BattleTime BattleTime   { get { return m_battleTime; } }
  private readonly AI m_AI = new AI();
  public AI AI { get { return m_AI; } }
  private FixedPoint m_fResourcesSpentTotal  = 0;
  private AutoSpawn  m_autoSpawn;
  /// <summary>
  /// True while that side is attacking. ShouldSpawnWarriors reads these flags, and
  /// UpdateSpawningFlag is the only place that writes them.
  /// </summary>
  private bool m_bSpawnOrderWarriors;
  private bool m_bSpawnChaosWarriors;
  /// <summary>
  /// Start at MAX and are set back to MAX each time a side stops attacking. GetWarriorRetreatHealth
  /// returns them while that side is not attacking.
  /// </summary>
  private readonly Phase m_orderRetreatPhase = new Phase(Phase.MAX);
  private readonly Phase m_chaosRetreatPhase = new Phase(Phase.MAX);
  private readonly Lights m_lights = new Lights();
  public Lights Lights { get { return m_lights; } }
  
  private Rectangle2D         m_background;
  protected    Text              m_textLoading       = null;
  private Sprite2D            m_spriteLoading     = null;
  protected    Sprite2D          m_spriteBattleTowersLogo = null;

  public QuickInfo QuickInfo { get; private set; }
  
  /// <summary>
  /// Checks on the first call only whether the loaded scene name starts with "Tutorial" and keeps
  /// that answer. A later scene change is therefore not seen by the same Battle.
  /// </summary>
  public bool IsTutorialEnabled()
  {
    if (m_bDetectTutorial)
    {
      m_bIsTutorialEnabled = Application.loadedLevelName.StartsWith("Tutorial");
      m_bDetectTutorial = false;
    }
    return m_bIsTutorialEnabled;
  }
  private bool m_bIsTutorialEnabled = false;

  public bool SpawnOrderWarriors { get { return m_bSpawnOrderWarriors; } }
  public bool SpawnChaosWarriors { get { return m_bSpawnChaosWarriors; } }
  
  /// <summary>
  /// Multiplayer playback reserve in seconds. UpdateWorld grows it while the buffered movie runs
  /// low and shrinks it otherwise, and the physics loop compares the buffer with it to speed up or
  /// slow down.
  /// </summary>
  private float m_fReservedMovieTime = 0;
  /// <summary>
  /// Wall-clock start of the current connection attempt. UpdateWorld measures elapsed seconds from
  /// it and resets it when it restarts the action server.
  /// </summary>
  private System.DateTime m_timeStartConnectingToServer;

  /// <summary>
  /// m_endGameDelayPhase waits before the end-game sprites appear, m_endGamePhase runs their
  /// animation, and m_endGameBeforeFadePhase counts down to the final fade-out.
  /// </summary>
  private readonly Phase m_endGamePhase            = new Phase();
  private readonly Phase m_endGameDelayPhase       = new Phase();
  private readonly Phase m_endGameBeforeFadePhase  = new Phase();

  public  Fade Fade  { get; set; }
  public  Texture2D m_texZombie;
  public  Texture2D m_texStoneSkin;
  public  Material  m_matAlphaBlend;
  public  BattleGUI GUI  { get; private set; }
  public  Tutorial Tutorial { get; private set; }
  public  BattleIntro BattleIntro  { get; private set; }
  public  int LeveledWarriorsForTutorial { get; set; }
  public  WarriorSoul LeveledWarriorSoul { get; set; }
  public  bool SelectingOnlyOrcsEnabled { get; set; }
  public  FixedVector3 SelectingThisWarriorPos { get; set; }
  public  FixedVector3 SelectingThisBuildingPos { get; set; }
  /// <summary>
  /// Items the local player may buy. SetupMarketplaceItems fills it, MakeSurePlayerCanPurchase adds
  /// an item at most once, and IsMarketplaceItemAvailableForPlayer and GetOfferItem read it.
  /// </summary>
  private readonly List<EMarketplaceItem> m_playerMarketplaceItems = new List<EMarketplaceItem>();
  public void MakeSurePlayerCanPurchase(EMarketplaceItem eItem)
  {
    if (!m_playerMarketplaceItems.Contains(eItem))
    {
      m_playerMarketplaceItems.Add(eItem);
    }
  }
  
  public AutoSpawn AutoSpawn { get { return m_autoSpawn; } set { m_autoSpawn = value; } }

  /// <summary>
  /// Real time not yet simulated. Each physics step subtracts one scaled step, so the value can end
  /// slightly negative, and that debt carries into the next frame.
  /// </summary>
  private FixedPoint m_fPhysicsTime = 0;
  /// <summary>
  /// Flipped on every multiplayer physics step before it is read, so network commands run on every
  /// second step. Starting at true, the first step skips them and the second runs them.
  /// </summary>
  private bool m_bExecuteMultiplayerCommands = true;
  protected FixedPoint m_fDebugTimeMult = 1.0f;
  public FixedPoint DebugTimeMult { get { return m_fDebugTimeMult; } }
  
  public bool Multiplayer { get; private set; }
  public bool CanOrderUseFaith { get; private set; }
  public bool CanChaosUseRage  { get; private set; }

  /// <summary>
  /// Cycled by UpdateAchievements with its default duration, so most achievement checks run once
  /// per cycle rather than every frame.
  /// </summary>
  private readonly Phase m_phaseAchievementsUpdate = new Phase();
  public MissionStatus MissionStatus  { get; private set; }

  private readonly Dictionary<EMarketplaceItem, int> m_allMarketplaceItemsCount = new Dictionary<EMarketplaceItem, int>();
  public BattleStatistics BattleStatistics { get { return m_battleStatistics; } }
  readonly BattleStatistics m_battleStatistics = new BattleStatistics();

  protected Phase m_statUpdatePhase = new Phase(Phase.MAX);
  private Statistics m_stats;
  private int m_nStatMeasureCount;
  /// <summary>
  /// Remaining survival time. It is set from the initial settings as days times DayTimeDuration
  /// times DayTimesPerDay, counted down by UpdateSurvivalTimer and zeroed by InitEndGame.
  /// </summary>
  private FixedPoint m_fTimeToSurvive;
  /// <summary>
  /// Shows the remaining time rounded down and only then subtracts the frame time, so 12.7
  /// remaining shows 12. Outside Playing, with the timer at or below zero, or with the top GUI
  /// hidden, the objective is hidden and the timer does not move.
  /// </summary>
  public void UpdateSurvivalTimer(FixedPoint fDeltaTime)
  {
    if (GameState == EGameState.Playing
    &&  m_fTimeToSurvive > 0
    &&  GUI.TopGuiVisible)
    {
      int iSeconds = MathFixed.FloorToInt(m_fTimeToSurvive);
      GUI.UpdateObjectiveText(iSeconds);
      GUI.ObjectiveVisible = true;
      m_fTimeToSurvive -= fDeltaTime;
    }
    else
    {
      GUI.ObjectiveVisible = false;
    }
  }
  /// <summary>
  /// Day count last seen by UpdateAchievements, used to spot the start of a new in-game day.
  /// </summary>
  FixedPoint m_fDaysInGamePassed = 0;
  /// <summary>
  /// Grows on every UpdateAchievements call and is reset to 0 by ToggleCombat.
  /// </summary>
  FixedPoint m_fTimeWithoutAttacking = 0;
  /// <summary>
  /// Set by ToggleCombat when the player switches to defending, and cleared at the next day change.
  /// </summary>
  bool m_bClickedDefendButtonToday;
  /// <summary>
  /// Stores a count for the item, overwriting any earlier value.
  /// </summary>
  public void SetMarketplaceItemCount(EMarketplaceItem eItem, int nCount)
  {
    if (m_allMarketplaceItemsCount.ContainsKey(eItem))
    {
      m_allMarketplaceItemsCount[eItem] = nCount;
    }
    else
    {
      m_allMarketplaceItemsCount.Add(eItem, nCount);
    }
  }
  /// <summary>
  /// Returns 0 for an item that was never stored.
  /// </summary>
  public int GetMarketplaceItemCount(EMarketplaceItem eItem)
  {
    int nCount = m_allMarketplaceItemsCount.ContainsKey(eItem) ? 
                 m_allMarketplaceItemsCount[eItem] : 0;
    return nCount; 
  }
  /// <summary>
  /// Casts a spell centred on vPosition and reports whether it affected at least one warrior. Heal
  /// through Invisibility add the spell to living non-ghost warriors of the spell's side. Duplicate
  /// spawns a ghost copy of each such warrior. Reanimate turns reanimatable warriors of either side
  /// into Chaos zombies. Any other spell value changes nothing and returns false.
  /// </summary>
  public bool ApplySpellAtPosition(FixedVector3 vPosition, ESpell eSpell)
  {
    bool bApplied = false;
    var eSpellSide = ItemDataManager.GetSpellSide(eSpell);
    var fSpellArea = ItemManager.GetSpellArea(eSpell);
    switch (eSpell)
    {
      case ESpell.Heal:
      case ESpell.Sprint:
      case ESpell.Might:
      case ESpell.Berserker:
      case ESpell.StoneSkin:
      case ESpell.Invisibility:
      {
        var spellWarriorsModelList = Warriors.List(eSpellSide);
        foreach (var warriorModel in spellWarriorsModelList)
        {
          // A warrior counts when its centre lies within the spell area plus its own radius.
          // Comparing squared lengths avoids a square root: with area 3 and radius 0.5 the limit
          // is 3.5 squared, 12.25.
          var fAreaPlusRadius = fSpellArea + warriorModel.Radius;
          var fMaxSqrDistance = fAreaPlusRadius * fAreaPlusRadius;
          if (warriorModel.IsAlive && !warriorModel.Ghost)
          {
            FixedVector3 vDistance = warriorModel.Position - vPosition;
            if (vDistance.SqrMagnitude() <= fMaxSqrDistance)
            {
              warriorModel.Soul.AddSpell(eSpell);
              bApplied = true;
            }
          }
        }
        break;
      }
      case ESpell.Duplicate:
      {
        // Targets are gathered first and the copies spawned in a second pass. Copies are marked
        // Ghost, which the filter excludes, so a later Duplicate cast never copies a copy.
        LinkedList<WarriorModel> spawnWarriors = new LinkedList<WarriorModel>();
        var spellWarriorsModelList = Warriors.List(eSpellSide);
        foreach (var warriorModel in spellWarriorsModelList)
        {
          var fAreaPlusRadius = fSpellArea + warriorModel.Radius;
          var fMaxSqrDistance = fAreaPlusRadius * fAreaPlusRadius;
          if (warriorModel.IsAlive && !warriorModel.Ghost)
          {
            FixedVector3 vDistance = warriorModel.Position - vPosition;
            if (vDistance.SqrMagnitude() <= fMaxSqrDistance)
            {
              spawnWarriors.AddLast(warriorModel);
            }
          }
        }
        int spawnCounter = spawnWarriors.Count;
        bApplied = spawnCounter > 0;
          
        // Progress grows by the number of copies, which may be 0.
        SharedState.Achievements.Find(EOrderAchievementType.MightyTwins).Progress += spawnCounter;
          
        foreach (var warriorModel in spawnWarriors)
        {
          // Each random draw v becomes 2v − 1 on x and y, so a draw of 0 gives −1, 0.5 gives 0 and
          // 1 gives +1. Each copy lands up to one unit off the original on each axis.
          var positionOffset = new FixedVector3(((Global.NetRandom.GetValue("Battle(704-A).TryCastSpell()") * FixedPoint.Two) - FixedPoint.One),
                                                ((Global.NetRandom.GetValue("Battle(704-B).TryCastSpell()") * FixedPoint.Two) - FixedPoint.One),
                                                0);

          var newGhostWarriorModel = God.SpawnWarriorInFieldNow(warriorModel.Warrior, warriorModel.Position + positionOffset);
          // A copy takes the original's level and its current and maximum health, has no home
          // building and attacks by force. UpdateLevelStats runs after the level is set.
          newGhostWarriorModel.Soul.Level = warriorModel.Soul.Level;
          newGhostWarriorModel.HealthNow = warriorModel.HealthNow;
          newGhostWarriorModel.HealthMax = warriorModel.HealthMax;
          newGhostWarriorModel.Soul.Home = null;
          newGhostWarriorModel.Soul.ForceAttack = true;
          newGhostWarriorModel.Soul.UpdateLevelStats();
          newGhostWarriorModel.Summoned = true;
          newGhostWarriorModel.Ghost = true;  
        }
        break;
      }
      case ESpell.Reanimate:
      {
        LinkedList<WarriorModel> warriorsToReanimate = new LinkedList<WarriorModel>();
        // Reanimate scans both sides and relies on CanBeReanimated alone, so fallen warriors of
        // the caster's enemy are included.
        var spellWarriorsModelList = Warriors.All;
        foreach (var warriorModel in spellWarriorsModelList)
        {
          var fAreaPlusRadius = fSpellArea + warriorModel.Radius;
          var fMaxSqrDistance = fAreaPlusRadius * fAreaPlusRadius;      
          if (warriorModel.Soul.CanBeReanimated())
          {
            FixedVector3 vDistance = warriorModel.Position - vPosition;
            if (vDistance.SqrMagnitude() <= fMaxSqrDistance)
            {
              warriorsToReanimate.AddLast(warriorModel);  
            }
          }
        }
        
        int reanimatedCounter = warriorsToReanimate.Count;
        // NeedMoreBrains needs 40 or more zombies from a single cast. Undying uses the battle
        // total, so once that total reaches 100, every later Reanimate cast adds one more,
        // including a cast that hits nobody.
        if (reanimatedCounter >= 40) SharedState.Achievements.Find(EChaosAchievementType.NeedMoreBrains).Progress += 1;
        
        bApplied = reanimatedCounter > 0;          
        BattleStatistics.ReanimatedWarriors += reanimatedCounter;
        
        if (BattleStatistics.ReanimatedWarriors >= 100) SharedState.Achievements.Find(EChaosAchievementType.Undying).Progress += 1;
        
        foreach (var oldWarriorModel in warriorsToReanimate)
        {
          // The old soul is sent to its grave and withdrawn from the dead-soul manager before the
          // zombie is spawned in its place.
          oldWarriorModel.Soul.DescendToGraveNow();
          World.DeadWarriorSoulsManager.MakeSureToNotUse(oldWarriorModel.Soul);
        
          var newWarriorModelZombie = God.SpawnWarriorInFieldNow(oldWarriorModel.Warrior, oldWarriorModel.Position);
          newWarriorModelZombie.Soul.Level = oldWarriorModel.Soul.Level;
          // The zombie starts at the old warrior's maximum health, not its health at death.
          newWarriorModelZombie.HealthNow = oldWarriorModel.HealthMax;
          newWarriorModelZombie.HealthMax = oldWarriorModel.HealthMax;
          newWarriorModelZombie.Soul.Home = null;
          newWarriorModelZombie.Soul.ForceAttack = true;
          newWarriorModelZombie.Soul.UpdateLevelStats();
          newWarriorModelZombie.Summoned = true;
        
          if (newWarriorModelZombie.Side == ESide.Order)
          {
            // Reanimated warriors are undead, so they always join the Chaos side
            Warriors.List(ESide.Order).Remove(newWarriorModelZombie.WarriorNodes.BySideListNode);
            newWarriorModelZombie.WarriorNodes.BySideListNode = Warriors.List(ESide.Chaos).AddLast(newWarriorModelZombie);
            newWarriorModelZombie.Side = ESide.Chaos;

            newWarriorModelZombie.Soul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();

            if (newWarriorModelZombie.SelectableNode != null)
            {
              World.AllSelectables.Remove(newWarriorModelZombie.SelectableNode);
              newWarriorModelZombie.SelectableNode = null;
            }
          }
          
          // Stats are recomputed after the side switch. The zombie texture, the Reanimate spell
          // and the three multipliers for attack speed, damage and run speed are applied after
          // that recomputation.
          newWarriorModelZombie.Soul.UpdateLevelStats();
          newWarriorModelZombie.TexZombie = m_texZombie;
          newWarriorModelZombie.Zombie = true;
          newWarriorModelZombie.Soul.AddSpell(ESpell.Reanimate);
          newWarriorModelZombie.Soul.AttackSpeedMult *= Global.Consts.Battle.Spells.Effect.ReanimateAttackSpeedMult;
          newWarriorModelZombie.DamageMult           *= Global.Consts.Battle.Spells.Effect.ReanimateDamageMult;
          newWarriorModelZombie.Soul.Speed           *= Global.Consts.Battle.Spells.Effect.ReanimateRunSpeedMult;
        }
        break;
      }
    }
    return bApplied;
  }

  /// <summary>
  /// Applies an enchantment to every building of the enchantment's side that accepts it and lies
  /// within the area plus the building's radius. The result reports whether any building took it.
  /// Fear also pushes nearby Order warriors away, but that does not affect the returned value.
  /// </summary>
  public bool ApplyEnchantAtPosition(FixedVector3 vPosition, EEnchantment eEnchant)
  {
    bool bApplied = false;
    var eEnchantmentSide = ItemDataManager.GetEnchantmentSide(eEnchant);
    var fEnchantmentArea = ItemManager.GetEnchantmentArea(eEnchant);
    foreach (var levelObjModel in World.LevelObjs.List(eEnchantmentSide))
    {
      var levelObjSoul = levelObjModel.Soul;
      if (levelObjSoul.CanApplyEnchantment(eEnchant))
      {
        var vDistance = levelObjModel.Position - vPosition;
        // Unlike the spell test, this one uses the real length, not the squared one. Repair and
        // PatchUp add one RepairedBuildings per building, and only when the enchantment's side is
        // the player's.
        if (vDistance.Magnitude() <= fEnchantmentArea + levelObjModel.Radius)
        {
          bApplied = true;
          if (eEnchantmentSide == SharedState.Side)
          {
            if (eEnchant == EEnchantment.Repair || eEnchant == EEnchantment.PatchUp)
            {
              BattleStatistics.RepairedBuildings++;
            }
          }
          levelObjSoul.ApplyEnchantment(eEnchant);
        }
      }
    }
    // Fear only ever looks at Order warriors.
    if (eEnchant == EEnchantment.Fear)
    {
      foreach (var warriorModel in Warriors.List(ESide.Order))
      {
        if ((warriorModel.Position - vPosition).Magnitude() <= fEnchantmentArea + warriorModel.Radius)
        {
          // Only moving or attacking warriors inside the area flee. Flight length is speed to the
          // power 1.5 times a random factor from 0.5 to 1: speed 4 gives 8, so the flight is 4 to
          // 8 units. It points away from the centre, or along +x for a warrior exactly on it.
          if (warriorModel.Soul.State == EWarriorState.Moving
          ||  warriorModel.Soul.State == EWarriorState.Attacking)
          {
            warriorModel.Soul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();
            // The waypoint counts as reached within the warrior's radius times
            // CloseToTargetDistanceMult.
            FixedPoint fMoveAwayRadius = warriorModel.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult;
            FixedPoint fMoveAwayDistance = MathFixed.Pow(warriorModel.Soul.Speed, 1.5f) * ((FixedPoint)0.5f + ((FixedPoint)0.5f * Global.NetRandom.GetValue("Battle(815).ApplyEnchantAtPosition()")));
            FixedVector2 vMoveAwayDirection = warriorModel.Position == vPosition ? (FixedVector2)new Vector2(1, 0) : ((FixedVector2)(warriorModel.Position - vPosition)).normalized;
            FixedVector2 vMoveAwayTargetPoint = (FixedVector2)warriorModel.Position + (vMoveAwayDirection * fMoveAwayDistance);
            warriorModel.Soul.SetWaypoint(new Waypoint(vMoveAwayTargetPoint, fMoveAwayRadius));
          }
        }
        else
        {
          // Warriors outside the area whose target building already carries Fear also give up that
          // target and pick a random enemy building.
          var fearedLevelObj = warriorModel.Soul.Target as LevelObjModel;
          if (fearedLevelObj != null && fearedLevelObj.Soul.Enchantment == EEnchantment.Fear)
          {
            warriorModel.Soul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();
          }
        }
      }
    }
    return bApplied;
  }

  /// <summary>
  /// Creates the frequent-sounds manager and starts the marketplace scroll loop silently, so
  /// UpdateMarketplaceAudio only has to adjust its volume.
  /// </summary>
  public void Start()
  {
    FrequentSoundsManager = new FrequentSoundsManager(gameObject, 4);
    
    m_marketplaceScrollLoop   = gameObject.AddComponent<AudioSource>();
    m_marketplaceScrollLoop.clip = m_musicMarketplaceScrollLoop;
    m_marketplaceScrollLoop.loop = true;
    m_marketplaceScrollLoop.volume = 0.0f;
    m_marketplaceScrollLoop.Play();
  }

  /// <summary>
  /// Fills m_playerMarketplaceItems. Without a Marketplace object or its ValidMarketplaceItems
  /// component it returns at once and the list stays empty. Tutorial scenes get a fixed five items.
  /// Campaigns take the side's valid items, keeping spells and enchantments only when they appear
  /// as keys in SelectedSpellsWithCostsInGold. It reads ItemManager, so SetupWorld assigns that
  /// first.
  /// </summary>
  protected void SetupMarketplaceItems()
  {
    var marketplaceGameObject = GameObject.Find("Marketplace");
    if (marketplaceGameObject == null)
    {
      return;
    }
    
    m_validMarketplaceItems = marketplaceGameObject.GetComponent<ValidMarketplaceItems>();
    if (m_validMarketplaceItems == null)
    {
      return;
    }
    CheckEnabledMarketplaceItemsValidity();
    if (IsTutorialEnabled())
    {
      // Tutorial
      MakeSurePlayerCanPurchase(EMarketplaceItem.Building_Cottage);
      MakeSurePlayerCanPurchase(EMarketplaceItem.Building_GuardTower);
      MakeSurePlayerCanPurchase(EMarketplaceItem.Warrior_Mercenary);
      MakeSurePlayerCanPurchase(EMarketplaceItem.Warrior_Knight);
      MakeSurePlayerCanPurchase(EMarketplaceItem.Warrior_Paladin);
    }
    else if (SharedState.Side == ESide.Order)
    {
      // Order campaign
      foreach (var eItem in ItemManager.GetValidOrderItemArray())
      {
        // Items that are neither spells nor enchantments are always available
        bool bFree = (Marketplace.GetSpellType(eItem) == ESpell.Unknown
                   && Marketplace.GetEnchantmentType(eItem) == EEnchantment.Unknown);
        // Spells and enchantments only when selected by the player
        if (bFree || SharedState.SelectedSpellsWithCostsInGold.ContainsKey(eItem))
        {
          m_playerMarketplaceItems.Add(eItem);
        }
      }
    }
    else 
    {
      // Chaos campaign
      foreach (var eItem in ItemManager.GetValidChaosItemArray())
      {
        // Items that are neither spells nor enchantments are always available
        bool bFree = (Marketplace.GetSpellType(eItem) == ESpell.Unknown
                   && Marketplace.GetEnchantmentType(eItem) == EEnchantment.Unknown);
        // Spells and enchantments only when selected by the player
        if (bFree || SharedState.SelectedSpellsWithCostsInGold.ContainsKey(eItem))
        {
          m_playerMarketplaceItems.Add(eItem);
        }
      }
    }
  }
  protected void CheckEnabledMarketplaceItemsValidity()
  {
    if (!Platform.IsUnityEditor)
    {
      return;
    }
    foreach (var eItem in m_validMarketplaceItems.m_validItemsArray)
    {
      var eMarketplaceItemSide = Marketplace.GetMarketplaceItemSide(eItem);
      if (eMarketplaceItemSide == SharedState.Side)
      {
      }
    }
  }
  /// <summary>
  /// The lookups' results are discarded; the calls only make Unity find these two shaders during
  /// setup.
  /// </summary>
  protected void PreloadShaders()
  {
    Shader.Find("Self-Illumin/Diffuse");
    Shader.Find("Mobile/Particles/Alpha Blended");
  }
  
  /// <summary>
  /// Linear search of the player's list. Returns false when SetupMarketplaceItems left the list
  /// empty.
  /// </summary>
  public bool IsMarketplaceItemAvailableForPlayer(EMarketplaceItem eMarketplaceItem)
  {
    foreach (var marketplaceItem in m_playerMarketplaceItems)
    {
      if (eMarketplaceItem == marketplaceItem)
      {
        return true;
      }
    }
    return false;
  }
  
  /// <summary>
  /// Every item is available in an AI-only match. Otherwise only the items listed by the scene's
  /// ValidMarketplaceItems are available.
  /// </summary>
  public bool IsMarketplaceItemAvailableForAI(EMarketplaceItem eMarketplaceItem)
  {
    if (SharedState.GameType == EGameType.AIAutomatch)
    {
      return true;
    }
    foreach (var marketplaceItem in m_validMarketplaceItems.m_validItemsArray)
    {
      if (eMarketplaceItem == marketplaceItem)
      {
        return true;
      }
    }
    return false;
  }
  /// <summary>
  /// In Campaign and Multiplayer, the player's own side uses the player list and the other side
  /// uses the AI list. AIAutomatch always answers true. Any other game type, QuickGame included,
  /// answers false.
  /// </summary>
  public bool IsMarketplaceItemAvailable(EMarketplaceItem eMarketplaceItem)
  {
    var eItemSide = Marketplace.GetMarketplaceItemSide(eMarketplaceItem);
    var bItemAvailable = false;
    switch (SharedState.GameType)
    {
      case EGameType.Campaign:
      case EGameType.Multiplayer:
      {
        bItemAvailable = eItemSide == SharedState.Side ? IsMarketplaceItemAvailableForPlayer(eMarketplaceItem) : 
                                                         IsMarketplaceItemAvailableForAI(eMarketplaceItem);
        break;
      }
      case EGameType.AIAutomatch:
      {
        bItemAvailable = IsMarketplaceItemAvailableForAI(eMarketplaceItem);
        break;
      }
    }
    return bItemAvailable;
  }
  /// <summary>
  /// Replaces a texture wider than the screen with a copy sized exactly to the screen, so a
  /// 2048-wide texture on a 1280×720 screen becomes 1280×720 whatever its aspect. Each pixel
  /// samples the source bilinearly at x/width, y/height. The copy is RGB24 without alpha, and Apply
  /// builds no mipmaps and makes it unreadable. Textures no wider than the screen are left
  /// untouched.
  /// </summary>
  protected void ReduceSizeIfPractical(ref Texture2D texture)
  {
    if (texture.width > Stage.ScreenWidth)
    {
      int iWidth = Stage.ScreenWidth;
      int iHeight = Stage.ScreenHeight;
      Texture2D tempTex = new Texture2D(iWidth, iHeight, TextureFormat.RGB24, false);
      for (int iY = 0; iY < iHeight; ++iY)
      {
        for (int iX = 0; iX < iWidth; ++iX)
        {
          tempTex.SetPixel(iX, iY, texture.GetPixelBilinear((float)iX/(float)iWidth, (float)iY/(float)iHeight));
        }
      }
      tempTex.Apply(false, true);
      texture = tempTex;
    }
  }
  /// <summary>
  /// Calls Setup with fixed scale factors on the GUI, resource and end-game textures. The
  /// screenshot frame is only set up outside tutorials. The IsTutorialEnabled call here also fills
  /// the cached tutorial flag early in SetupWorld.
  /// </summary>
  public void SetupFastTextures()
  {
    FastTexture.SetupFastTextures(m_texAllEnchantments, 0.66667f);
    FastTexture.SetupFastTextures(m_texAllGUIPics, 0.66667f);
    FastTexture.SetupFastTextures(m_texAllResources, 0.66667f);
    m_texBtnScreenshot.Setup(0.66667f);
    m_texBtnSell.Setup(0.66667f);
    m_texBtnSellDisabled.Setup(0.66667f);
    m_texEndInDefeat.Setup(1);
    m_texEndInVictory.Setup(1);
    m_texDefeatText.Setup(1);
    m_texVictoryText.Setup(1);
    m_texLoading.Setup(1);
    m_texObjectivePanel.Setup(1);
    m_texPureWhite.Setup(1);
    m_texSlaveInCage.Setup(0.66667f);
    if (!IsTutorialEnabled())
    {
      m_texScreenshotFrame.Setup(1);
    }
    m_texBigResourceFood.Setup(1);
    m_texBigResourceSpell.Setup(1);
    m_texBattleTowersLogo.Setup(0.712890625f);
    m_texQRcode.Setup(0.66667f);
  }

  /// <summary>
  /// Builds the battle once, and the order matters. Textures must come before any sprite,
  /// ItemManager before SetupMarketplaceItems, and InitPoolsAndManagers before level objects are
  /// created. GameResourcesCurrent must exist before the initial settings fill it, the GUI before
  /// the overlay and input that use its parts, and level objects before the tier checks at the end.
  /// Multiplayer defers level objects, camera placement and tiers to
  /// LateInitEverythingForMultiplayer.
  /// </summary>
  public override void SetupWorld(World world)
  {
    base.SetupWorld(world);
    SetupFastTextures();
    SharedState.BattleFramesRendered  = 0;
    // One use counter per marketplace item, indexed by the item's enum value. TryBuild increments
    // it.
    SharedState.LastBattleMarketItemUses = new int[(int)EMarketplaceItem.MAX];

    // Sound is all or nothing here: any positive master volume gives 1, and zero gives 0.
    FrequentSoundsManager.MasterVolume = (FixedPoint)(SharedState.MasterSoundVolume > 0 ? 1.0f : 0.0f);

    GameplayMusic = new GameplayMusic(this, gameObject, Game.MusicPlayer, m_musicMorning, m_musicDay, m_musicEvening, m_musicNight, m_musicPause);
    GameplayMusic.PreloadGameplayMusic(m_battleTime.CurrentDayTime, m_battleTime.DayTimePhase.Value);

    PreloadShaders();
    MissionStatus       = new MissionStatus(this);
    ProjectilesManager  = new ProjectilesManager(this);
    m_projectilesTailRenderer = new ProjectilesTailRenderer(m_texProjectileTails);

    Multiplayer = SharedState.GameType == EGameType.Multiplayer;
    m_timeStartConnectingToServer = System.DateTime.Now;
    
    God = new God(Game, this, world);
    world.God = God;
    ItemManager = SharedState.ItemManager;

    SetupMarketplaceItems();
    
    SmartCamera camera = God.CreateSmartCamera();
    CameraSoul = camera.Soul;
    camera.LookAt = new Vector3(0, 0, 0);
    camera.Reset();
    
    InitPoolsAndManagers(world);
    
    GameState = EGameState.Playing;

    RelatedButtons = new RelatedButtons(Game.Stylus, Game.SoundPlayer);
    RelatedButtons.DefaultClickSound = m_sndMenuClick;
    UpdateEvent += RelatedButtons.Update;

    // For AI-only matches, these static ItemDataManager settings are set before any level object
    // or AI exists.
    if (SharedState.GameType == EGameType.AIAutomatch)
    {
      ItemDataManager.ms_ePlayersSide = ESide.Unknown;
      ItemDataManager.ms_nAIShopLevel = 5;
    }

    // In multiplayer the level objects come later, from LateInitEverythingForMultiplayer, once the
    // shop data has arrived.
    if (Multiplayer == false)
    {
      InitAllLevelObjs();
    }
    if (Platform.IsUnityEditor)
    {
      SafetyDistanceCheck();
    }

    GameResourcesCurrent = new BattleResources();
    SetupUsingInitialSettings(world);

    MarketElements = ElementsManager.GetElements<MarketplaceElements>("MarketplaceElements", SharedState.Side);
    ElementsManager.SetupTextures(MarketElements);

    if (IsTutorialEnabled() || HasBattleIntro)
    {
      TutorialElements = ElementsManager.GetElements<TutorialElements>("TutorialElements");
      ElementsManager.SetupTextures(TutorialElements);
    }
    
    if (!IsTutorialEnabled())
    {
      MissionElements = ElementsManager.GetElements<MissionsPanelElements>("MissionsPanelElements", SharedState.Side);
      ElementsManager.SetupTextures(MissionElements);
    }
    
    // Login Panel Elements
    LoginPanelElements = ElementsManager.GetElements<LoginPanelElements>("LoginPanelElements", SharedState.Side);
    ElementsManager.SetupTextures(LoginPanelElements);
    
    // Common Elements
    CommonElements = ElementsManager.GetElements<CommonElements>("CommonElements", SharedState.Side);
    ElementsManager.SetupTextures(CommonElements);
    
    SharedElements  = ElementsManager.GetElements<SharedPanelsElements>("SharedPanelsElements", SharedState.Side);
    ElementsManager.SetupTextures(SharedElements);
    
    // Shop Elements
    ShopElements = ElementsManager.GetElements<ShopElements>("ShopElements", SharedState.Side);
    ElementsManager.SetupTextures(ShopElements);

    // Achievement Elements (reward full screen dialog)
    AchievementsElements = ElementsManager.GetElements<AchievementsElements>("AchievementsElements", SharedState.Side);
    ElementsManager.SetupTextures(AchievementsElements);

    GUI = new BattleGUI(Game, this, m_sndMenuClick, GameResourcesCurrent, RelatedButtons);
    string sAchievementUnlocked = SharedState.Texts.GetText("AchievementUnlocked");
    QuickInfo = new QuickInfo(world, AchievementsElements, sAchievementUnlocked, CommonElements.FontSmall, 5);
    // Achievement upload is offered only in multiplayer games that do not use a private password.
    bool bAchievementsUploadAvailable = Multiplayer && !SharedState.UsePrivatePassword;
    SharedState.Achievements.Init(Game, SharedState.Side, bAchievementsUploadAvailable, OnNewAchievementCompleted);

    // A full-screen rectangle at the fade depth, starting transparent. OnFadeFinished reacts when
    // a fade on it completes.
    Rectangle2D background = world.Rectangles.Create();
    background.ResizeToFullScreen();
    background.Alpha = 0;
    background.Depth = (int)EDepth.D22_Fade;
    Fade = new Fade(background);
    Fade.FinishedEvent += OnFadeFinished;
    UpdateEvent += Fade.Update;

    m_overlay.Init(world, m_lights, IsTutorialEnabled() || HasBattleIntro, (int)EDepth.D17_Buttons);
    m_overlay.PhaseBasicOverlayStrength = GUI.OverlayPhase;

    // Order buildings other than the castle are turned to face the first castle. This is skipped
    // in endless survival when the player is not Order.
    if (BattleType != EBattleType.EndlessSurvival || SharedState.Side == ESide.Order)
    {
      var castle = world.LevelObjs.List(ELevelObj.Castle);
      if (castle.Count != 1)
      {
      }
      LevelObjModel castleFirst = world.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
      foreach (LevelObjModel levelObjModel in world.LevelObjs.List(ESide.Order))
      {
        if (levelObjModel.LevelObj != ELevelObj.Castle)
        {
          levelObjModel.Rotation = Global.Math.FindRotationAroundZ(levelObjModel.Position, castleFirst.Position);
        }
      }
      
    }
    if (BattleType != EBattleType.EndlessSurvival || SharedState.Side == ESide.Chaos)
    {
      var mainCamp = world.LevelObjs.List(ELevelObj.MainCamp);
      if (mainCamp.Count != 1)
      {
      }
    }
    world.DeadWarriorSoulsManager = new DeadWarriorSoulsManager(this);

    m_autoSpawn = new AutoSpawn();
    m_autoSpawn.Init(this);

    // Multiplayer places the camera in LateInitEverythingForMultiplayer instead.
    if (!Multiplayer)
    {
      MoveCameraToLookAtMainBuilding();
    }

    m_gameResourcesIncome = new BattleResources();
    GUI.Setup(world);

    SharedState.TotalSecondsPlayed = 0;
    SharedState.TotalFramesRendered = 0;
    SharedState.BuildingsLost = 0;
    SharedState.DamageDoneByPlayerWarriors = 0;
    SharedState.DamageDoneByPlayerBuildings = 0;
    SharedState.ResourcesSpent = 0;

    m_lights.Init(BattleTime, SharedState.Side);

    // Faith is shown only if at least one of nine Order items is available, and Rage only if one
    // of nine Chaos items is. The same availability rules as the marketplace apply.
    bool bArmourEnchantAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Armour);
    bool bRepairEnchantAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Repair);
    bool bExplosivesEnchantAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Explosives);
    bool bDoubleEffortEnchantAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_DoubleEffort);
    bool bHealSpellAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Heal);
    bool bSprintSpellAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Sprint);
    bool bMightSpellAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Might);
    bool bDuplicateSpellAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Duplicate);
    bool bOrderHeroAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_ChiefPaladin);
    
    bool bFearEnchantAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Fear);
    bool bOverworkEnchantAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Overwork);
    bool bPatchUpEnchantAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_PatchUp);
    bool bSpikesEnchantAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Spikes);
    bool bBerserkerSpellAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Berserker);
    bool bStoneSkinSpellAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_StoneSkin);
    bool bInvisibilitySpellAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Invisibility);
    bool bReanimateSpellAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Reanimate);
    bool bChaosHeroAvailable = IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_SuperMutant);

    CanOrderUseFaith = bArmourEnchantAvailable || bRepairEnchantAvailable || bExplosivesEnchantAvailable ||
     bDoubleEffortEnchantAvailable || bHealSpellAvailable || bSprintSpellAvailable || bMightSpellAvailable ||
     bDuplicateSpellAvailable || bOrderHeroAvailable;

    CanChaosUseRage = bFearEnchantAvailable || bOverworkEnchantAvailable || bPatchUpEnchantAvailable ||
      bSpikesEnchantAvailable || bBerserkerSpellAvailable || bStoneSkinSpellAvailable || bInvisibilitySpellAvailable ||
      bReanimateSpellAvailable || bChaosHeroAvailable;

    BattleResources.ShowFaith = CanOrderUseFaith;
    BattleResources.ShowRage  = CanChaosUseRage;

    #region AI Init
    
    // Only single-player games get AI. A campaign adds one AI for the enemy side at the shared
    // difficulty, and an AI-only match adds one for each side at 1.
    if (!Multiplayer)
    {
      m_AI.Init(this);
      if (SharedState.GameType == EGameType.Campaign)
      {
        var eEnemySide = ItemDataManager.GetEnemySide(Game.SharedState.Side);
        var fDifficulty = Game.SharedState.Difficulty;
        m_AI.AddAI(eEnemySide, fDifficulty);
      }
      if (SharedState.GameType == EGameType.AIAutomatch)
      {
        m_AI.AddAI(ESide.Order, 1);
        m_AI.AddAI(ESide.Chaos, 1);
      }
    }

    m_targetingManager.Init(this);
    BattleInput = new BattleInput(this, world, RelatedButtons, Game.Stylus, GUI.Marketplace);

    // On map 2 the intro is dropped when the temple is already among the player's items.
    if (HasBattleIntro && (SharedState.MapNumber == 2 && m_playerMarketplaceItems.Contains(EMarketplaceItem.Building_Temple)))
    {
      HasBattleIntro = false;
    }

    if (IsTutorialEnabled())
    {
      // Texture for the tutorial highlights
      m_overlay.CreateTutorialTextures(TutorialElements.m_tex2DTutorialHighlights);
      StoryManager = new StoryManager(world, this, RelatedButtons, m_sndContextHelpPopup, SharedState.Side, (int)EDepth.D18_AboveButtons);
      Tutorial = new Tutorial(this);
      Tutorial.Setup(world, (int)EDepth.D18_AboveButtons, (int)EDepth.D19_Top);
      GameplayMusic.ForcePlayPauseMusic = true;
    }
    #endregion    
    if (HasBattleIntro)
    {
      m_overlay.CreateTutorialTextures(TutorialElements.m_tex2DTutorialHighlights);
      StoryManager = new StoryManager(world, this, RelatedButtons, m_sndContextHelpPopup, SharedState.Side, (int)EDepth.D18_AboveButtons);
      BattleIntro = new BattleIntro(this);
      BattleIntro.Setup(world, (int)EDepth.D18_AboveButtons, (int)EDepth.D19_Top);
      GameplayMusic.ForcePlayPauseMusic = true;
    }
    
    UpdateMarketplaceBuildingItemsUsageInMap();
    GUI.Marketplace.UpdateCanUseWarriorsSpellInMap();
    
    Helper = new Helper(world, this, CommonElements.m_texContextHelp, m_sndContextHelpPopup, CommonElements.FontSmall, (int)EDepth.D19_Top);
    
    // Multiplayer pauses and shows the loading screen until an opponent connects. Every other game
    // type goes through ForceShowLoadingNow, which pauses and shows it only while Playing.
    if (SharedState.GameType == EGameType.Multiplayer)
    {
      PauseGame();
      GUI.LoadingToPlay.ShowNow();
    }
    else if (SharedState.GameType == EGameType.QuickGame || 
             SharedState.GameType == EGameType.AIAutomatch)
    {
      ForceShowLoadingNow();
    }
    else
    {
      ForceShowLoadingNow();
    }

    Wrappers.OnPageView("Battle");
    // A zero-length update gives every soul its initial state before the first frame.
    foreach (LevelObjModel levelObjModel in World.LevelObjs.ListAll)
    {
      levelObjModel.Soul.Update(0);
    }
    foreach (WarriorModel warriorModel in Warriors.All)
    {
      warriorModel.Soul.Update(0);
    }

    // At the top tier the main building cannot be upgraded further, so it is taken off the marketplace.
    if ((GetTier(ESide.Order) == Global.Consts.Battle.LevelObjs.LevelUp.LevelCap) && SharedState.Side == ESide.Order)
    {
      GUI.Marketplace.Remove(EMarketplaceItem.Building_Castle);
    }
    if ((GetTier(ESide.Chaos) == Global.Consts.Battle.LevelObjs.LevelUp.LevelCap) && SharedState.Side == ESide.Chaos)
    {
      GUI.Marketplace.Remove(EMarketplaceItem.Building_MainCamp);
    }
    // The network manager and action server start only after everything else is built.
    if (Multiplayer)
    {
      NetworkManager = new NetworkManager();
      NetworkManager.Start(this, Game);
      Game.ActionServer.Start();
    }
  }

  /// <summary>
  /// Receives the achievement event. The argument is cast to NewAchievementEventArgs, so other
  /// argument types are not accepted.
  /// </summary>
  protected void OnNewAchievementCompleted(object sender, EventArgs e)
  {
    var args = (AchievementsCollection.NewAchievementEventArgs) e;
    QuickInfo.ShowAchievement(args.Achievement);
    Game.SoundPlayer.PlayOneShot(m_sndUnlockItem);
  }
  
  /// <summary>
  /// Uses the first castle or main camp of the player's side, so at least one must exist when this
  /// is called.
  /// </summary>
  protected void MoveCameraToLookAtMainBuilding()
  {
    var levelObj = SharedState.Side == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;
    LevelObjModel mainBuildingModel = World.LevelObjs.List(levelObj).First.Value;
    CameraSoul.MoveToLookAtEntity(mainBuildingModel);
  }
  /// <summary>
  /// GUI and achievement cleanup run before the base class tears the world down.
  /// </summary>
  public override void CleanupWorld(World world)
  {
    GUI.Cleanup(world);
    SharedState.Achievements.Cleanup();
    base.CleanupWorld(world);
  }

  /// <summary>
  /// Refreshes which building items can be used, based on the tier of the player's side.
  /// </summary>
  protected void UpdateMarketplaceBuildingItemsUsageInMap()
  {
    int iTier = GetTier(SharedState.Side);
    GUI.Marketplace.UpdateCanUseBuildingItemsInMap(iTier);
  }

  /// <summary>
  /// Builds the loading screen in the loading depths: a side-coloured background starting
  /// transparent, loading text, a logo and a fully opaque loading sprite.
  /// </summary>
  protected void SetupLoading(ESide eSide)
  {
    m_background = World.Rectangles.Create();
    m_background.ResizeToFullScreenKeepAspectRatio();
    m_background.Colour = eSide == ESide.Order ? Global.Consts.Fade.Colours.Order : Global.Consts.Fade.Colours.Chaos;
    m_background.Depth = (int)EDepth.D26_Loading;
    m_background.Alpha = 0.0f;
    m_textLoading = Global.Helper.CreateLoadingText(World, SharedState.Texts, CommonElements.FontSmall, SharedState.Side, 1.0f, (int)EDepth.D27_LoadingInfo);
    m_spriteBattleTowersLogo = Global.Helper.CreateLoadingLogo(World, m_texBattleTowersLogo, 1.0f, (int)EDepth.D27_LoadingInfo);

    m_spriteLoading = World.Sprites.Create();
    m_spriteLoading.Texture = m_texLoading;
    m_spriteLoading.ResizeToFullScreenKeepAspectRatio();
    m_spriteLoading.Depth = (int)EDepth.D27_LoadingInfo;
    m_spriteLoading.Alpha = 1.0f;
  }

  /// <summary>
  /// Reads InitialSettings components from the scene's InitialSettings object. Campaign,
  /// Multiplayer and AIAutomatch need exactly one component and use its values as they are.
  /// QuickGame needs exactly two and blends them by difficulty. Any other count, or no object at
  /// all, leaves resources and troops unset.
  /// </summary>
  protected void SetupUsingInitialSettings(World world)
  {
    GameObject settingsObj = GameObject.Find("InitialSettings");
    if (settingsObj != null)
    {
      InitialSettings[] settingsArray = settingsObj.GetComponents<InitialSettings>();
      switch (SharedState.GameType)
      {
        case EGameType.Campaign:
        case EGameType.Multiplayer:
        case EGameType.AIAutomatch:
        {
          if (settingsArray.Length == 1)
          {
            // The starting time is only written when it is not Morning.
            if (settingsArray[0].StartingTime != EDayTime.Morning)
            {
              m_battleTime.CurrentDayTime = settingsArray[0].StartingTime;
            }
            if (settingsArray[0].m_fTimeToSurvive != 0)
            {
              // Settings give survival time in days, so 2 days with 4 day times of 30 units each
              // become 240.
              m_fTimeToSurvive = ((FixedPoint)settingsArray[0].m_fTimeToSurvive) * Global.Consts.Battle.Time.DayTimeDuration * Global.Consts.Battle.Time.DayTimesPerDay;
            }

            BattleType = settingsArray[0].m_eBattleType;
            if (SharedState.GameType == EGameType.Campaign)
            {
              // 0 on the first campaign map and 1 on the last. With first index 0 and last 9, map
              // 3 gives (0 − 3)/(0 − 9) = 1/3 of the way from the early value to the late value.
              FixedPoint fEasyHardFactor =
                (FixedPoint)(Global.Consts.Campaign.BattleMap.FirstMapIndex - SharedState.MapNumber) /
                (Global.Consts.Campaign.BattleMap.FirstMapIndex - Global.Consts.Campaign.BattleMap.LastMapIndex);
              // Each difficulty setting lerps between its early and late constant for the player's
              // side. Unfair and Impossible share the Unfair pair.
              if (SharedState.Side == ESide.Order)
              {
                switch (SharedState.LastDifficulty)
                {
                  case EDifficulty.Easy:
                    SharedState.Difficulty = MathFixed.Lerp(Global.Consts.Battle.DifficultyMods.OrderEarlyEasy,
                                                            Global.Consts.Battle.DifficultyMods.OrderLateEasy,
                                                            fEasyHardFactor);
                    break;
                  case EDifficulty.Hard:
                    SharedState.Difficulty = MathFixed.Lerp(Global.Consts.Battle.DifficultyMods.OrderEarlyHard, 
                                                            Global.Consts.Battle.DifficultyMods.OrderLateHard, 
                                                            fEasyHardFactor);
                    break;
                  case EDifficulty.Unfair:
                  case EDifficulty.Impossible:
                    SharedState.Difficulty = MathFixed.Lerp(Global.Consts.Battle.DifficultyMods.OrderEarlyUnfair, 
                                                            Global.Consts.Battle.DifficultyMods.OrderLateUnfair, 
                                                            fEasyHardFactor);
                    break;
                }
              }
              else
              {
                switch (SharedState.LastDifficulty)
                {
                  case EDifficulty.Easy:
                    SharedState.Difficulty = MathFixed.Lerp(Global.Consts.Battle.DifficultyMods.ChaosEarlyEasy, 
                                                            Global.Consts.Battle.DifficultyMods.ChaosLateEasy, 
                                                            fEasyHardFactor);
                    break;
                  case EDifficulty.Hard:
                    SharedState.Difficulty = MathFixed.Lerp(Global.Consts.Battle.DifficultyMods.ChaosEarlyHard, 
                                                            Global.Consts.Battle.DifficultyMods.ChaosLateHard, 
                                                            fEasyHardFactor);
                    break;
                  case EDifficulty.Unfair:
                  case EDifficulty.Impossible:
                    SharedState.Difficulty = MathFixed.Lerp(Global.Consts.Battle.DifficultyMods.ChaosEarlyUnfair, 
                                                            Global.Consts.Battle.DifficultyMods.ChaosLateUnfair,
                                                            fEasyHardFactor);
                    break;
                }
              }

              // Maps 4, 9, 14 and so on count as boss maps and get extra difficulty. Impossible
              // adds more on top, and both results are clamped to 0..1.
              bool bBossMap = (SharedState.MapNumber % 5) == 4;
              if (bBossMap)
              {
                SharedState.Difficulty =
                  MathFixed.Clamp01(SharedState.Difficulty + Global.Consts.Battle.DifficultyMods.BossLevelDifficultyAdd);
              }
              if (SharedState.LastDifficulty == EDifficulty.Impossible)
              {
                SharedState.Difficulty =
                  MathFixed.Clamp01(SharedState.Difficulty + Global.Consts.Battle.DifficultyMods.ImpossibleDifficultyAdd);
              }
            }

            // Resources are set, not added, so these values replace whatever the resources held.
            // The campaign bonuses below are added on top.
            GameResourcesCurrent.SetResource(EBattleResource.OrderFood, settingsArray[0].m_nOrderFood);
            GameResourcesCurrent.SetResource(EBattleResource.Faith, settingsArray[0].m_nFaith);
            GameResourcesCurrent.SetResource(EBattleResource.ChaosFood, settingsArray[0].m_nChaosFood);
            GameResourcesCurrent.SetResource(EBattleResource.Rage, settingsArray[0].m_nBlood);
            
            LevelObjModel castle = world.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
            if (castle != null)
            {
              TryPurchaseWarriorInBuilding(castle, EWarrior.Mercenary, settingsArray[0].m_nMercenaries);
              TryPurchaseWarriorInBuilding(castle, EWarrior.Knight, settingsArray[0].m_nKnights);
              TryPurchaseWarriorInBuilding(castle, EWarrior.Paladin, settingsArray[0].m_nPaladins);
            }
            LevelObjModel mainCamp = world.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);
            if (mainCamp != null)
            {
              TryPurchaseWarriorInBuilding(mainCamp, EWarrior.Goblin, settingsArray[0].m_nGoblins);
              TryPurchaseWarriorInBuilding(mainCamp, EWarrior.Orc, settingsArray[0].m_nOrcs);
              TryPurchaseWarriorInBuilding(mainCamp, EWarrior.Mutant, settingsArray[0].m_nMutants);
            }
            
            // Campaign bonuses: Easy and Hard give the player food and faith or rage, while Unfair
            // and Impossible give none. Better and Best starts give more, and Best also adds
            // troops.
            if (SharedState.GameType == EGameType.Campaign)
            {
              if (SharedState.Side == ESide.Order)
              {
                switch (SharedState.LastDifficulty)
                {
                  case EDifficulty.Easy:
                    GameResourcesCurrent.Increment(EBattleResource.OrderFood, Global.Consts.Battle.StartBonuses.Easy.PlayerFoodBonus);
                    GameResourcesCurrent.Increment(EBattleResource.Faith, Global.Consts.Battle.StartBonuses.Easy.PlayerSpiritualBonus);
                    break;
                  case EDifficulty.Hard:
                    GameResourcesCurrent.Increment(EBattleResource.OrderFood, Global.Consts.Battle.StartBonuses.Hard.PlayerFoodBonus);
                    GameResourcesCurrent.Increment(EBattleResource.Faith, Global.Consts.Battle.StartBonuses.Hard.PlayerSpiritualBonus);
                    break;
                }
                if (SharedState.BattleStartType == EBattleStartType.Better)
                {
                  GameResourcesCurrent.Increment(EBattleResource.OrderFood, Global.Consts.Battle.StartBonuses.Better.OrderFood);
                  GameResourcesCurrent.Increment(EBattleResource.Faith, Global.Consts.Battle.StartBonuses.Better.Faith);
                }
                else if (SharedState.BattleStartType == EBattleStartType.Best)
                {
                  GameResourcesCurrent.Increment(EBattleResource.OrderFood, Global.Consts.Battle.StartBonuses.Best.OrderFood);
                  GameResourcesCurrent.Increment(EBattleResource.Faith, Global.Consts.Battle.StartBonuses.Best.Faith);
                  if (castle != null)
                  {
                    TryPurchaseWarriorInBuilding(castle, EWarrior.Knight, Global.Consts.Battle.StartBonuses.Best.Knights);
                  }
                }
                // On Impossible the enemy side gets extra troops and resources that grow with the
                // map number: a start of 100 plus 20 per map gives 160 on map 3.
                if (SharedState.LastDifficulty == EDifficulty.Impossible)
                {
                  TryPurchaseWarriorInBuilding(mainCamp, EWarrior.Orc, Global.Consts.Battle.StartBonuses.Impossible.Orcs);
                  int iChaosFoodBonus = Global.Consts.Battle.StartBonuses.Impossible.ChaosFoodStart +
                                        Global.Consts.Battle.StartBonuses.Impossible.ChaosFoodPerMap * SharedState.MapNumber;
                  int iBloodBonus = Global.Consts.Battle.StartBonuses.Impossible.RageStart +
                                    Global.Consts.Battle.StartBonuses.Impossible.RagePerMap * SharedState.MapNumber;
                  GameResourcesCurrent.Increment(EBattleResource.ChaosFood, iChaosFoodBonus);
                  GameResourcesCurrent.Increment(EBattleResource.Rage, iBloodBonus);
                }
              }
              else
              {
                switch (SharedState.LastDifficulty)
                {
                  case EDifficulty.Easy:
                    GameResourcesCurrent.Increment(EBattleResource.ChaosFood, Global.Consts.Battle.StartBonuses.Easy.PlayerFoodBonus);
                    GameResourcesCurrent.Increment(EBattleResource.Rage, Global.Consts.Battle.StartBonuses.Easy.PlayerSpiritualBonus);
                    break;
                  case EDifficulty.Hard:
                    GameResourcesCurrent.Increment(EBattleResource.ChaosFood, Global.Consts.Battle.StartBonuses.Hard.PlayerFoodBonus);
                    GameResourcesCurrent.Increment(EBattleResource.Rage, Global.Consts.Battle.StartBonuses.Hard.PlayerSpiritualBonus);
                    break;
                }
                if (SharedState.BattleStartType == EBattleStartType.Better)
                {
                  GameResourcesCurrent.Increment(EBattleResource.ChaosFood, Global.Consts.Battle.StartBonuses.Better.ChaosFood);
                  GameResourcesCurrent.Increment(EBattleResource.Rage, Global.Consts.Battle.StartBonuses.Better.Rage);
                }
                else if (SharedState.BattleStartType == EBattleStartType.Best)
                {
                  GameResourcesCurrent.Increment(EBattleResource.ChaosFood, Global.Consts.Battle.StartBonuses.Best.ChaosFood);
                  GameResourcesCurrent.Increment(EBattleResource.Rage, Global.Consts.Battle.StartBonuses.Best.Rage);
                  if (mainCamp != null)
                  {
                    TryPurchaseWarriorInBuilding(mainCamp, EWarrior.Orc, Global.Consts.Battle.StartBonuses.Best.Orcs);
                  }
                }
                if (SharedState.LastDifficulty == EDifficulty.Impossible)
                {
                  TryPurchaseWarriorInBuilding(castle, EWarrior.Knight, Global.Consts.Battle.StartBonuses.Impossible.Knights);
                  int iOrderFoodBonus = Global.Consts.Battle.StartBonuses.Impossible.OrderFoodStart +
                                        Global.Consts.Battle.StartBonuses.Impossible.OrderFoodPerMap * SharedState.MapNumber;
                  int iFaithBonus = Global.Consts.Battle.StartBonuses.Impossible.FaithStart +
                                    Global.Consts.Battle.StartBonuses.Impossible.FaithPerMap * SharedState.MapNumber;
                  GameResourcesCurrent.Increment(EBattleResource.OrderFood, iOrderFoodBonus);
                  GameResourcesCurrent.Increment(EBattleResource.Faith, iFaithBonus);
                }
              }
            }
          }
          break;
        }
        case EGameType.QuickGame:
        {
          if (settingsArray.Length == 2)
          {
            // With both bounds at 0.5, the first two branches decide. A difficulty of 0.5 or less
            // gives factor 1 and takes the second component's values; anything higher gives 0 and
            // takes the first. The interpolating branch only runs when the two bounds differ.
            FixedPoint fFactor = 0;

            FixedPoint fLowDifficulty = 0.5f;
            FixedPoint fHighDifficulty = 0.5f;
            FixedPoint fMinDifficultyRange = MathFixed.Min(fLowDifficulty, fHighDifficulty);
            FixedPoint fMaxDifficultyRange = MathFixed.Max(fLowDifficulty, fHighDifficulty);
            FixedPoint fDifficulty = SharedState.Difficulty;
            if (fDifficulty <= fMinDifficultyRange)
            {
              fFactor = fLowDifficulty < fHighDifficulty ? 0.0f : 1.0f;
            }
            else if (fDifficulty >= fMaxDifficultyRange)
            {
              fFactor = fLowDifficulty < fHighDifficulty ? 1.0f : 0.0f;
            }
            else if (fLowDifficulty != fHighDifficulty)
            {
              fFactor = (fDifficulty - fLowDifficulty) / (fHighDifficulty - fLowDifficulty);
            }

            // Each count is lerped between the two components by the factor and rounded.
            var iOrderFood = MathFixed.RoundToInt(MathFixed.Lerp((FixedPoint)settingsArray[0].m_nOrderFood, (FixedPoint)settingsArray[1].m_nOrderFood, fFactor));
            GameResourcesCurrent.SetResource(EBattleResource.OrderFood, iOrderFood);

            var iFaith = MathFixed.RoundToInt(MathFixed.Lerp((FixedPoint)settingsArray[0].m_nFaith, (FixedPoint)settingsArray[1].m_nFaith, fFactor));
            GameResourcesCurrent.SetResource(EBattleResource.Faith, iFaith);
            
            var iChaosFood = MathFixed.RoundToInt(MathFixed.Lerp((FixedPoint)settingsArray[0].m_nChaosFood, (FixedPoint)settingsArray[1].m_nChaosFood, fFactor));
            GameResourcesCurrent.SetResource(EBattleResource.ChaosFood, iChaosFood);
            
            var iBlood = MathFixed.RoundToInt(MathFixed.Lerp((FixedPoint)settingsArray[0].m_nBlood, (FixedPoint)settingsArray[1].m_nBlood, fFactor));
            GameResourcesCurrent.SetResource(EBattleResource.Rage, iBlood);
            
            LevelObjModel castle = world.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
            if (castle != null)
            {
              var iMercenariesAmount = MathFixed.RoundToInt(MathFixed.Lerp((FixedPoint)settingsArray[0].m_nMercenaries, (FixedPoint)settingsArray[1].m_nMercenaries, fFactor));
              TryPurchaseWarriorInBuilding(castle, EWarrior.Mercenary, iMercenariesAmount);
              
              var iKnightsAmount = MathFixed.RoundToInt(MathFixed.Lerp((FixedPoint)settingsArray[0].m_nKnights, (FixedPoint)settingsArray[1].m_nKnights, fFactor));
              TryPurchaseWarriorInBuilding(castle, EWarrior.Knight, iKnightsAmount);
              
              var iPaladinsAmount = MathFixed.RoundToInt(MathFixed.Lerp((FixedPoint)settingsArray[0].m_nPaladins, (FixedPoint)settingsArray[1].m_nPaladins, fFactor));
              TryPurchaseWarriorInBuilding(castle, EWarrior.Paladin, iPaladinsAmount);
            }
            LevelObjModel mainCamp = world.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);
            if (mainCamp != null)
            {
              var iGoblinsAmount = MathFixed.RoundToInt(MathFixed.Lerp((FixedPoint)settingsArray[0].m_nGoblins, (FixedPoint)settingsArray[1].m_nGoblins, fFactor));
              TryPurchaseWarriorInBuilding(mainCamp, EWarrior.Goblin, iGoblinsAmount);
              
              var iOrcsAmount = MathFixed.RoundToInt(MathFixed.Lerp((FixedPoint)settingsArray[0].m_nOrcs, (FixedPoint)settingsArray[1].m_nOrcs, fFactor));
              TryPurchaseWarriorInBuilding(mainCamp, EWarrior.Orc, iOrcsAmount);
              
              var iMutantsAmount = MathFixed.RoundToInt(MathFixed.Lerp((FixedPoint)settingsArray[0].m_nMutants, (FixedPoint)settingsArray[1].m_nMutants, fFactor));
              TryPurchaseWarriorInBuilding(mainCamp, EWarrior.Mutant, iMutantsAmount);
            }
          }
          break;
        }
      }
    }
  }

  /// <summary>
  /// Routes to UpdateSpawningFlag with the side's flag. Any side other than Order is treated as
  /// Chaos.
  /// </summary>
  public void SetSpawningWarriors(ESide eSide, bool bShouldSpawn)
  {
    if (eSide == ESide.Order)
    {
      UpdateSpawningFlag(ref m_bSpawnOrderWarriors, bShouldSpawn, ESide.Order);
    }
    else
    {
      UpdateSpawningFlag(ref m_bSpawnChaosWarriors, bShouldSpawn, ESide.Chaos);
    }
  }

  protected void SafetyDistanceCheck()
  {
    foreach (LevelObjModel modelA in World.LevelObjs.ListAll)
    {
      foreach (LevelObjModel modelB in World.LevelObjs.ListAll)
      {
        if (modelA != modelB && modelA.LevelObj != ELevelObj.Prop && modelB.LevelObj != ELevelObj.Prop)
        {
          FixedPoint fRadiusA = ItemDataManager.GetBoundingRadius(modelA.LevelObj, modelA.Side, modelA.Radius);
          FixedPoint fRadiusB = ItemDataManager.GetBoundingRadius(modelB.LevelObj, modelB.Side, modelB.Radius);
          FixedPoint fMinDist = fRadiusA + fRadiusB;
          FixedPoint fDist = (modelA.Position - modelB.Position).Magnitude();
          if (fDist <= fMinDist)
          {
          }
        }
      }
    }
  }

  /// <summary>
  /// Only acts while Playing and outside tutorials. It toggles the pause button and snaps the
  /// marketplace, GUI and any open pause or surrender panel phases straight to MAX instead of
  /// animating them.
  /// </summary>
  public void ForcePauseGameNow()
  {
    if (GameState == EGameState.Playing && IsTutorialEnabled() == false)
    {
      GUI.TogglePauseButton();
      GUI.Marketplace.HidingPhase.Value = Phase.MAX;
      GUI.GUIPhase.Value = Phase.MAX;
      if (GUI.PauseMissionsPanel.Visible)
      {
        GUI.PauseMissionsPanel.VisibilityPhase.Value = Phase.MAX;
      }
      if (GUI.MessageBoxSurrender.Visible)
      {
        GUI.MessageBoxSurrender.VisibilityPhase.Value = Phase.MAX;
      }
    }
  }
  
  /// <summary>
  /// Jumps the battle clock to a day time and phase and lets the music catch up.
  /// </summary>
  public void SwitchToTime(EDayTime eDayTime, FixedPoint fPhaseValue)
  {
    m_battleTime.CurrentDayTime = eDayTime;
    m_battleTime.DayTimePhase.Value = fPhaseValue;
    GameplayMusic.UpdateAfterTimeChange(eDayTime, fPhaseValue);
  }

  /// <summary>
  /// Only acts while Playing. It pauses, hides the marketplace at once outside tutorials, and shows
  /// the loading screen immediately.
  /// </summary>
  public void ForceShowLoadingNow()
  {
    if (GameState == EGameState.Playing)
    {
      PauseGame();
      if (!IsTutorialEnabled())
      {
        GUI.Marketplace.HidingPhase.Value = Phase.MAX;
      }
      GUI.LoadingToPlay.ShowNow();
    }
  }
  /// <summary>
  /// Handles attack start and stop for one side, then stores the new flag. Starting an attack
  /// releases all warriors waiting in the side's first main building. It also sends every living
  /// field warrior not already forced to attack at a random enemy building, forgetting its bad
  /// building. Stopping resets the side's retreat phase to MAX and clears visual and effective
  /// targeting on every enemy building. Setting the flag to the value it already has does nothing
  /// else.
  /// </summary>
  protected void UpdateSpawningFlag(ref bool rbSpawningWarriors, bool bShouldSpawnWarriors, ESide eSide)
  {
    if (bShouldSpawnWarriors && !rbSpawningWarriors)
    {
      ELevelObj eMainBuilding = (eSide == ESide.Order) ? ELevelObj.Castle : ELevelObj.MainCamp;
      if (World.LevelObjs.List(eMainBuilding).Count > 0)
      {
        var mainBuilding = World.LevelObjs.List(eMainBuilding).First.Value;
        mainBuilding.Soul.StartSpawningAllWaitingWarriors();
      }
      
      foreach (WarriorModel warriorModel in Warriors.List(eSide))
      {
        if (warriorModel.IsAlive && !warriorModel.Soul.ForceAttack)
        {
          WarriorSoul warriorSoul = warriorModel.Soul;
          warriorSoul.BadBuilding = null;
          warriorSoul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();
        }
      }
    }
    else if (!bShouldSpawnWarriors)
    {
      if (rbSpawningWarriors)
      {
        if (eSide == ESide.Order)
        {
          m_orderRetreatPhase.Value = Phase.MAX;
        }
        else
        {
          m_chaosRetreatPhase.Value = Phase.MAX;
        }
        var eEnemySide = ItemDataManager.GetEnemySide(eSide);
        foreach (var model in World.LevelObjs.List(eEnemySide))
        {
          TargetingManager.SetVisualTargeting(model, false);
          TargetingManager.SetEffectiveTargeting(model, false);
        }
      }
    }
    rbSpawningWarriors = bShouldSpawnWarriors;
  }

  /// <summary>
  /// Never offers in multiplayer. Otherwise the player's map number must reach the side's minimum,
  /// the game must not be a tutorial, and the player must afford the price in diamonds. A Unity
  /// random value must also reach MinChanceToShow, so the chance of an offer is 1 minus that
  /// constant. It then returns true only if GetOfferItem found an item.
  /// </summary>
  public bool CheckForSuperchargedOffer()
  {
    if (SharedState.GameType == EGameType.Multiplayer)
    {
      return false;
    }
    bool bSideEligibleForOffer = (SharedState.Side == ESide.Order  && (SharedState.MapNumber >= Global.Consts.SuperOfferPanel.MinMapToShowOrder)) ||
                                 (SharedState.Side == ESide.Chaos && (SharedState.MapNumber >= Global.Consts.SuperOfferPanel.MinMapToShowChaos));
    // Uses Unity's generator, not the Global.NetRandom the simulation uses, so this roll does not
    // draw from the simulation's sequence.
    var fRandomValue = (FixedPoint)UnityEngine.Random.value;
    bool bHasEnoughDiamonds = SharedState.PlayerDiamonds.Get() >= Global.Consts.SuperOfferPanel.PriceDiamonds;
    if (bSideEligibleForOffer && (!IsTutorialEnabled() && ((bHasEnoughDiamonds && (fRandomValue >= Global.Consts.SuperOfferPanel.MinChanceToShow)))
                                                            && SharedState.GameType != EGameType.Multiplayer))
    {
      GUI.OfferItem = GetOfferItem();
      return GUI.OfferItem != EMarketplaceItem.Unknown;
    }
    return false;
  }

  /// <summary>
  /// Picks uniformly among the player's items that CanUpgradeItem accepts, or returns Unknown when
  /// none qualify.
  /// </summary>
  protected EMarketplaceItem GetOfferItem()
  {
    var upgradableItemList = new List<EMarketplaceItem>();
    foreach (var item in m_playerMarketplaceItems)
    {
      if (CanUpgradeItem(item))
      {
        upgradableItemList.Add(item);
      }
    }
    if (upgradableItemList.Count > 0)
    {
      int randomIndex = UnityEngine.Random.Range(0, upgradableItemList.Count);
      return upgradableItemList[randomIndex];
    }
    return EMarketplaceItem.Unknown;
  }

  /// <summary>
  /// Only warriors and buildings can be upgraded, and only while their item data reports fewer than
  /// 20 upgrades.
  /// </summary>
  protected bool CanUpgradeItem(EMarketplaceItem eItem)
  {
    EMarketplaceItemType eType = Marketplace.GetMarketplaceItemType(eItem);
    if (eType == EMarketplaceItemType.Warrior || eType == EMarketplaceItemType.Building)
    {
      var upgradableItemData = (UpgradableItemData) (SharedState.ItemManager.GetItemData(eItem));
      if (upgradableItemData.GetTotalUpgradesCount() < 20)
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// The tutorial side only colours the loading screen. The next stage is always the Order campaign
  /// map, and shared state is written before the scene load.
  /// </summary>
  protected void SetupAndLoadAfterTutorial(ESide eTutorialSide)
  {
    SetupLoading(eTutorialSide);
    SharedState.NextSide = ESide.Order;
    SharedState.NextStageName = "CampaignMapOrder";
    Game.WriteSharedState();
    Game.LoadLevel("CampaignMapOrder");
  }
  /// <summary>
  /// Runs when a fade finishes and picks the next scene from GameState. EndGame goes to the Chaos
  /// ending for a Chaos player, otherwise to the campaign map in a tutorial, and otherwise to the
  /// Order ending, with the result appended to the stage name. GoToRestart reloads the current
  /// scene, and GoToCampaignMap returns to the side's map. Other states load nothing.
  /// </summary>
  private void OnFadeFinished(object sender, EventArgs e)
  {
    switch (GameState)
    {
      case EGameState.EndGame:
      {
        if (SharedState.Side == ESide.Chaos)
        {
          SharedState.NextStageName = "EndGameChaos" + SharedState.LastGame.ToString();
          Game.WriteSharedState();
          Game.LoadLevel("EndGameChaos");
        }
        else if (IsTutorialEnabled())
        {
          SetupAndLoadAfterTutorial(ESide.Order);
        }
        else
        {
          SharedState.NextStageName = "EndGameOrder" + SharedState.LastGame.ToString();
          Game.WriteSharedState();
          Game.LoadLevel("EndGameOrder");
        }
        break;
      }
      case EGameState.GoToRestart:
      {
        Game.WriteSharedState();
        Application.LoadLevel(Application.loadedLevelName);
        break;
      }
      case EGameState.GoToCampaignMap:
      {
        GoToCampaignMap();
        break;
      }
    }
  }
  /// <summary>
  /// Writes shared state, then loads the campaign map of the player's side.
  /// </summary>
  public void GoToCampaignMap()
  {
    if (SharedState.Side == ESide.Chaos)
    {
      SharedState.NextStageName = "CampaignMapChaos";
      Game.WriteSharedState();
      Game.LoadLevel("CampaignMapChaos");
    }
    else
    {
      SharedState.NextStageName = "CampaignMapOrder";
      Game.WriteSharedState();
      Game.LoadLevel("CampaignMapOrder");
    }
  }

  /// <summary>
  /// Checks that a building type may go on the selected object. The object must belong to the
  /// type's side and be either an empty building place or the same type, which means an upgrade.
  /// Main buildings may rise to LevelCap; other buildings are also capped by the side's tier. So
  /// with tier 2 and cap 3, a level-2 cottage cannot grow until the main building reaches level 3.
  /// Empty places skip the level checks.
  /// </summary>
  public bool CanBuildAtSelectedLocation(LevelObjModel selectedLevelObj, ELevelObj eBuildingToBuild)
  {
    if (selectedLevelObj == null)
    {
      return false;
    }
    var eBuildingSide = ItemDataManager.GetLevelObjSide(eBuildingToBuild);
    if (selectedLevelObj.Side != eBuildingSide)
    {
      return false;
    }
    if (selectedLevelObj.LevelObj != ELevelObj.BuildingPlace && selectedLevelObj.LevelObj != eBuildingToBuild)
    {
      return false;
    }
    int nLevelCap;
    switch (eBuildingToBuild)
    {
      case ELevelObj.Castle:
      case ELevelObj.MainCamp:
      {
        nLevelCap = Global.Consts.Battle.LevelObjs.LevelUp.LevelCap;
        break;
      }
      default:
      {
        nLevelCap = Math.Min(GetTier(eBuildingSide), Global.Consts.Battle.LevelObjs.LevelUp.LevelCap);
        break;
      }
    }
    if (selectedLevelObj.LevelObj == eBuildingToBuild)
    {
      // An upgrade needs a soul in the Building or Normal state and a level below the cap.
      if (selectedLevelObj.Soul == null || ((selectedLevelObj.Soul.LevelObjState != ELevelObjState.Building) &&
                                            (selectedLevelObj.Soul.LevelObjState != ELevelObjState.Normal)))
      {
        return false;
      }
      if (selectedLevelObj.Soul.Level >= nLevelCap)
      {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Adds the amount to a running total whatever the resource type.
  /// </summary>
  public void NotifyPlayerSpentResources(EBattleResource eGameResource, FixedPoint fAmount)
  {
    m_fResourcesSpentTotal += fAmount;
  }

  /// <summary>
  /// Returns the side's prefab whose LevelObjData names the type, or null if none does. Every
  /// prefab in the array must carry LevelObjData.
  /// </summary>
  public GameObject GetLevelObjPrefab(ELevelObj eLevelObj)
  {
    var eSide = ItemDataManager.GetLevelObjSide(eLevelObj);
    GameObject[] levelObjPreafabs = eSide == ESide.Order ? m_prfbOrderLevelObjs : m_prfbChaosLevelObjs;
    foreach (var prfbLevelObj in levelObjPreafabs)
    {
      LevelObjData levelObjData = prfbLevelObj.GetComponent<LevelObjData>();
      if (levelObjData.m_levelObj == eLevelObj)
      {
        return prfbLevelObj;
      }
    }

    return null;
  }
  /// <summary>
  /// Builds a new building on an empty place or upgrades an existing one of the same type. Returns
  /// false when the prefab has no LevelObjData or CanBuildAtSelectedLocation refuses.
  /// </summary>
  public bool TryBuild(GameObject prfbLevelObj, LevelObjModel place)
  {
    LevelObjData containedData = prfbLevelObj.GetComponent<LevelObjData>();
    if (containedData == null)
    {
      return false;
    }
    ELevelObj eNewLevelObjType = containedData.m_levelObj;
    if (!CanBuildAtSelectedLocation(place, eNewLevelObjType))
    {
      return false;
    }
    // New building on an empty place
    if (place.LevelObj == ELevelObj.BuildingPlace)
    {
      // Build statistics and the use counter change only for the player's own side.
      if (place.Side == this.SharedState.Side)
      { 
        BattleStatistics.BuiltPlayerBuildings++;
        SharedState.LastBattleMarketItemUses[(int) Marketplace.GetMarketplaceItem(eNewLevelObjType)]++; 
      }
      var newPlace = God.BuildAtBuildingPlace(place, prfbLevelObj);
      newPlace.Soul.ShowGUI();
      NotifyLevelObjConstructed(newPlace);
      return true;
    }
    else if (place.LevelObj == eNewLevelObjType)
    {
      // Rewinds the build phase so that at most JumpToTime seconds of the build remain. With MAX
      // 1, JumpToTime 2 and BuildTime 10, a finished building goes back to 0.8, while a building
      // still below 0.8 keeps its phase.
      place.Soul.LevelObjPhase.Value = MathFixed.Min(place.Soul.LevelObjPhase.Value, 
                                         Phase.MAX - Global.Consts.Battle.LevelObjs.Spawning.JumpToTime / place.Soul.BuildTime);
      place.Soul.LevelObjState = ELevelObjState.Building;
      place.Soul.Level += 1;
      // At the cap, cottages, temples, slaughterhouses and cages count for either side, but towers
      // only for the player's side. Each upgrade below the cap counts as LeveledBuildings for
      // either side.
      if (place.Soul.Level == Global.Consts.Battle.LevelObjs.LevelUp.LevelCap)
      {
        switch (place.Soul.Model.LevelObj)
        {
          case ELevelObj.Cottage:
            BattleStatistics.MaxLvlCottages++;
            break;
          case ELevelObj.Temple:
            BattleStatistics.MaxLvlTemples++;
            break;
          case ELevelObj.GuardTower:
          case ELevelObj.CannonTower:
          case ELevelObj.ScoutTower:
          case ELevelObj.PoisonTower:
            if (place.Side == SharedState.Side)
            {
              BattleStatistics.MaxLvlTowers++;
            }
            break;
          case ELevelObj.Slaughterhouse:
            BattleStatistics.MaxLvlSlaughterhouses++;
            break;
          case ELevelObj.SlavesCage:
            BattleStatistics.MaxLvlSlaveCages++;
            break;
        }
      }
      else
      {
        BattleStatistics.LeveledBuildings++;
      }
      // Upgrading a main building raises that side's tier. At the cap, the player's main building
      // item is removed from the marketplace, and the dead-soul manager learns the new level.
      if (eNewLevelObjType == ELevelObj.MainCamp ||
          eNewLevelObjType == ELevelObj.Castle)
      {
        var eSide = ItemDataManager.GetLevelObjSide(eNewLevelObjType);
        IncTier(eSide);
        if ((GetTier(eSide) == Global.Consts.Battle.LevelObjs.LevelUp.LevelCap) && SharedState.Side == eSide)
        {
#pragma warning disable 168
          var eBuildingItemToRemove = Marketplace.GetMarketplaceItem(eNewLevelObjType); 
          GUI.Marketplace.Remove(eBuildingItemToRemove);
#pragma warning restore 168
        }
        World.DeadWarriorSoulsManager.UpdateMainBuildingLevel(eNewLevelObjType);
      }
      God.UpdateModelAndTexture(place);
      UpdateMarketplaceBuildingItemsUsageInMap();

      // Health gains the difference between the last two levels' health: base times
      // (mult^(level−1) − mult^(level−2)). With base 1000, mult 1.5 and new level 3 that is 1000 ×
      // (2.25 − 1.5) = 750, clamped to HealthMax.
      FixedPoint fBaseHealth = SharedState.ItemManager.GetLevelObjHealth(eNewLevelObjType);
      FixedPoint fHealthAdd = fBaseHealth * (MathFixed.Pow(Global.Consts.Battle.LevelObjs.LevelUp.HealthMaxMult, (FixedPoint)(place.Soul.Level - 1)) -
                                             MathFixed.Pow(Global.Consts.Battle.LevelObjs.LevelUp.HealthMaxMult, (FixedPoint)(place.Soul.Level - 2)));
      place.HealthNow = MathFixed.Min(place.HealthNow + fHealthAdd, place.HealthMax);

      if (place.Side == SharedState.Side)
      {
        place.Soul.LevelUp();
      }
      return true;
    }
    return false;
  }
  
  /// <summary>
  /// Places a building at a free ground position without the placement checks of TryBuild. Prefabs
  /// without LevelObjData are ignored.
  /// </summary>
  public void BuildAtGivenPosition(Vector3 vGroundPosition, GameObject prfbLevelObj)
  {
    LevelObjData containedData = prfbLevelObj.GetComponent<LevelObjData>();
    if (containedData == null)
    {
      return;
    }
    var levelObjModel = God.BuildAtGivenPlace(vGroundPosition, prfbLevelObj);
    levelObjModel.Soul.ShowGUI();
  }

  /// <summary>
  /// Flips the player's side between attacking and defending and resets the time without attacking.
  /// Switching to attack advances Aggresiveness, while switching to defend marks the day for
  /// UpdateAchievements. In multiplayer only a command naming the side plus "Defend" or "Attack" is
  /// queued, and the flag is not changed here. In single player it changes at once.
  /// </summary>
  public void ToggleCombat()
  {
    BattleStatistics.CombatButtonClicks++;
    m_fTimeWithoutAttacking = 0;
    BattleStatistics.Actions++;
    bool bShouldSpawnWarriors = ShouldSpawnWarriors(this.SharedState.Side);
    m_bClickedDefendButtonToday = bShouldSpawnWarriors;
    if (bShouldSpawnWarriors == false)
    {
      SharedState.Achievements.Find(EChaosAchievementType.Aggresiveness).Progress += 1;
    }
    if (Multiplayer)
    {
      NetworkManager.AddCommand(SharedState.Side + (bShouldSpawnWarriors ? "Defend" : "Attack"));
    }
    else
    {
      SetSpawningWarriors(this.SharedState.Side, !bShouldSpawnWarriors);
    }
  }

  /// <summary>
  /// Tier per side, filled from the main buildings' levels in InitAllLevelObjs. GetTier gives 1 for
  /// a missing side, but IncTier needs the entry to exist.
  /// </summary>
  private readonly Dictionary<ESide, int> m_nTiers = new Dictionary<ESide, int>();
  public int GetTier(ESide eSide)
  {
    return m_nTiers.ContainsKey(eSide) ? m_nTiers[eSide] : 1;
  }

  public void IncTier(ESide eSide)
  {
    m_nTiers[eSide]++;
  }
  /// <summary>
  /// Counts living buildings of a type and side that are below their cap: LevelCap for main
  /// buildings, the side's tier for the rest.
  /// </summary>
  public int GetUpgradableLevelObjTotalCount(ELevelObj eLevelObj, ESide eSide)
  {
    int nUpgradableTotalCount = 0;
    int nLevelCap = eLevelObj == ELevelObj.Castle || eLevelObj == ELevelObj.MainCamp ? Global.Consts.Battle.LevelObjs.LevelUp.LevelCap : GetTier(eSide);
    foreach (LevelObjModel model in World.LevelObjs.List(eLevelObj))
    {
      if (model.Side == eSide && model.IsAlive && model.Soul.Level < nLevelCap)
      {
        nUpgradableTotalCount++;
      }
    }
    return nUpgradableTotalCount;
  }

  /// <summary>
  /// Counts every building of the type on the side, living or not.
  /// </summary>
  public int GetLevelObjTotalCount(ELevelObj eLevelObj, ESide eSide)
  {
    int nTotalCount = 0;
    foreach (LevelObjModel model in World.LevelObjs.List(eLevelObj))
    {
      if (model.Side == eSide)
      {
        nTotalCount++;
      }
    }
    return nTotalCount;
  }

  /// <summary>
  /// Counts buildings of the enchantment's side that currently carry it.
  /// </summary>
  public int GetEnchantmentsInUseCount(EEnchantment eEnchantment)
  {
    int nTotalCount = 0;
    ESide eEnchantmentSide = ItemDataManager.GetEnchantmentSide(eEnchantment);
    foreach (LevelObjModel model in World.LevelObjs.List(eEnchantmentSide))
    {
      if (model.Soul.Enchantment == eEnchantment)
      {
        nTotalCount++;
      }
    }
    return nTotalCount;
  }

  /// <summary>
  /// Uses the side that owns the building type.
  /// </summary>
  public int GetLevelObjTotalCount(ELevelObj eLevelObj, ref FixedPoint rfUsedBuildingSlots)
  {
    ESide eSide = ItemDataManager.GetLevelObjSide(eLevelObj);
    return GetLevelObjTotalCount(eLevelObj, eSide, ref rfUsedBuildingSlots);
  }

  /// <summary>
  /// Returns the number of living buildings of the type. Through the ref argument it also gives the
  /// share of the side's slots in use: every non-place object counts as used and every building
  /// place as free, so 3 buildings and 1 free place give 0.75.
  /// </summary>
  public int GetLevelObjTotalCount(ELevelObj eLevelObj, ESide eSide, ref FixedPoint rfUsedBuildingSlots)
  {
    int nTotalCount = 0;
    int nUsedTotalCount = 0;
    int nFreeTotalCount = 0;
    foreach (LevelObjModel model in World.LevelObjs.List(eSide))
    {
      var eModelLevelObj = model.LevelObj;
      if (eModelLevelObj == ELevelObj.BuildingPlace)
      {
        nFreeTotalCount++;
      }
      else
      {
        nUsedTotalCount++;
      }
      
      if (eModelLevelObj == eLevelObj && model.IsAlive)
      {
        nTotalCount++;
      }
    }
    rfUsedBuildingSlots = nUsedTotalCount / (FixedPoint)(nUsedTotalCount + nFreeTotalCount);
    return nTotalCount;
  }

  /// <summary>
  /// Buys into the side's first main building, refusing while it is dead or not in the Normal
  /// state.
  /// </summary>
  public bool TryPurchaseWarriorInMainBuilding(EWarrior eWarrior)
  {
    ESide eWarriorOwner = ItemDataManager.GetWarriorSide(eWarrior);
    var eMainBuilding = eWarriorOwner == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;
    LevelObjModel mainBuilding = World.LevelObjs.FindFirstLevelObj(eMainBuilding);
    if (!mainBuilding.IsAlive || mainBuilding.Soul.LevelObjState != ELevelObjState.Normal)
    {
      return false;
    }
    return TryPurchaseWarriorInBuilding(mainBuilding, eWarrior);
  }

  /// <summary>
  /// The two hero types appear in the field at the given position at once. Other warriors go into
  /// the building and are registered only if the building accepted them.
  /// </summary>
  public bool TryPurchaseWarrior(EWarrior eWarrior, FixedVector3 vGroundPos, LevelObjModel mainBuilding)
  {
    bool bCreated = false;
    if (eWarrior == EWarrior.ChiefPaladin ||
        eWarrior == EWarrior.SuperMutant)
    {
      God.SpawnWarriorInFieldNow(eWarrior, vGroundPos);
      bCreated = true;
    }
    else
    {
      ESide eWarriorOwner = ItemDataManager.GetWarriorSide(eWarrior);
      var bShouldSpawnWarriors = ShouldSpawnWarriors(eWarriorOwner);
      WarriorInBuilding warriorInBuilding = God.AddWarriorToBuilding(mainBuilding, eWarrior, bShouldSpawnWarriors);
      if (warriorInBuilding != null)
      {
        God.RegisterNewWarriorCreated(eWarrior);
        bCreated = true;
      }
    }
    return bCreated;
  }

  /// <summary>
  /// Buys nCount warriors one at a time and stops at the first refusal. A count of 0 or less buys
  /// nothing and returns true.
  /// </summary>
  public bool TryPurchaseWarriorInBuilding(LevelObjModel building, EWarrior eWarriorToBuy, int nCount)
  {
    while (nCount-- > 0)
    {
      bool bBought = TryPurchaseWarriorInBuilding(building, eWarriorToBuy);
      if (!bBought)
      {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Adds the warrior and registers it without checking the result of AddWarriorToBuilding, and
  /// always returns true. No resources are deducted here.
  /// </summary>
  public bool TryPurchaseWarriorInBuilding(LevelObjModel building, EWarrior eWarriorToBuy)
  {
    ESide eWarriorOwner = ItemDataManager.GetWarriorSide(eWarriorToBuy);
    var bShouldSpawnWarriors = ShouldSpawnWarriors(eWarriorOwner);
    God.AddWarriorToBuilding(building, eWarriorToBuy, bShouldSpawnWarriors);
    God.RegisterNewWarriorCreated(eWarriorToBuy);
    return true;
  }

  /// <summary>
  /// Common to both pause paths: sets Paused, hides the helper and forces the basic overlay on.
  /// </summary>
  public void SetupPause()
  {
    GameState = EGameState.Paused;
    Helper.Hide();
    m_overlay.ForceShowBasic = true;
  }

  public void NotifyWarriorReturnedHome(WarriorModel warrior)
  {
    MakeSureNoOneTargetsWarrior(warrior);
  }

  /// <summary>
  /// LastGame is set before InitEndGame because its achievement checks read it. With bNow, the
  /// delay phase is put one epsilon below MAX, so the next UpdateEndGameState fills it and shows
  /// the end screen at once.
  /// </summary>
  public void EndGameInVictory(bool bNow)
  {
    SharedState.LastGame = ELastGame.Victory;
    InitEndGame(m_texEndInVictory, m_texVictoryText, m_sndFanfareVictory);
    if (bNow)
    {
      m_endGameDelayPhase.Value = Phase.MAX - FixedPoint.Epsilon;
    }
  }
  
  public void EndGameInDefeat(bool bNow)
  {
    SharedState.LastGame = ELastGame.Defeat;
    InitEndGame(m_texEndInDefeat, m_texDefeatText, m_sndFanfareDefeat);
    if (bNow)
    {
      m_endGameDelayPhase.Value = Phase.MAX - FixedPoint.Epsilon;
    }
  }

  /// <summary>
  /// Clears every reference to the destroyed object first, even during the end game. After that,
  /// props, neutral objects and anything in the end game are ignored. The rest update loss or kill
  /// statistics. Destroying the Order castle or the Chaos main camp ends the game: victory when the
  /// player plays the other side, defeat otherwise, and in multiplayer the opponent is told.
  /// </summary>
  public void NotifyLevelObjDestroyed(LevelObjModel model)
  {
    ELevelObj eLevelObjType = model.LevelObj;
    ESide eSideModel = model.Side;
    MakeSureNoOneUsesLevelObj(model);
    if (GameState == EGameState.EndGame)
    {
      return;
    }
    if (model.LevelObj == ELevelObj.Prop || model.Side == ESide.Neutral)
    {
      return;
    }

    if (eSideModel == SharedState.Side)
    {
      ++SharedState.BuildingsLost;
      ++BattleStatistics.DestroyedPlayerBuildings;
    }
    else
    {
      // Enemy buildings destroyed while MissionStatus reports the fast-destruction window are also
      // counted separately.
      if (MissionStatus.IsFastDestructionTime())
      {
        ++BattleStatistics.DestroyedBuildingsBeforeTimer;
      }
      ++BattleStatistics.DestroyedEnemyBuildings;
    }
    if (IsTutorialEnabled())
    {
      Tutorial.OnLevelObjDestroyed(eLevelObjType); 
    }
    if (eSideModel == ESide.Order && eLevelObjType == ELevelObj.Castle)
    {
      CameraSoul.MoveToLookAtEntity(model, Global.Consts.Battle.Camera.MoveToLookAtMainBuildingInTheEndTime);
      if (SharedState.Side == ESide.Chaos)
      {
        if (Multiplayer) NetworkManager.AddCommand(SharedState.Side + "Won");
        EndGameInVictory(false);
      }
      else
      {
        if (Multiplayer) NetworkManager.AddCommand(SharedState.Side + "Lost");
        EndGameInDefeat(false);
      }
      Helper.Hide();
    }
    else if (eSideModel == ESide.Chaos && eLevelObjType == ELevelObj.MainCamp)
    {
      CameraSoul.MoveToLookAtEntity(model, Global.Consts.Battle.Camera.MoveToLookAtMainBuildingInTheEndTime);
      if (SharedState.Side == ESide.Order)
      {
        if (Multiplayer) NetworkManager.AddCommand(SharedState.Side + "Won");
        EndGameInVictory(false);
      }
      else
      {
        if (Multiplayer) NetworkManager.AddCommand(SharedState.Side + "Lost");
        EndGameInDefeat(false);
      }
      Helper.Hide();
    }
    UpdateMarketplaceBuildingItemsUsageInMap();
  }


  public void NotifyLevelObjConstructed(LevelObjModel model)
  {
    UpdateMarketplaceBuildingItemsUsageInMap();
  }

  /// <summary>
  /// From Playing, this also pauses music and warrior animations. From Frozen they are already
  /// paused, so it only remembers the freeze so that ResumeGame can restore it.
  /// </summary>
  public void PauseGame()
  {
    if (GameState == EGameState.Playing)
    {
      SetupPause();
      GameplayMusic.OnPauseGameplay();
      foreach (WarriorModel warriorModel in Warriors.All)
      {
        God.PauseWarriorAnimations(warriorModel);
      }
    }
    else if (GameState == EGameState.Frozen)
    {
      m_bPreviouslyFrozen = true;
      SetupPause();
    }
  }

  /// <summary>
  /// Returns to Playing and restores music, animations and overlay. If the pause began from Frozen,
  /// it then re-freezes through FreezeGame, which stops music and animations again.
  /// </summary>
  public void ResumeGame()
  {
    if (GameState == EGameState.Paused)
    {
      GameState = EGameState.Playing;
      GameplayMusic.OnResumeGameplay();
      foreach (WarriorModel warriorModel in Warriors.All)
      {
        God.ResetWarriorAnimationSpeeds(warriorModel);
      }
      m_overlay.ForceShowBasic = false;
      
      if (m_bPreviouslyFrozen)
      {
        m_bPreviouslyFrozen = false;
        FreezeGame();
      }
    }
  }

  /// <summary>
  /// Set when a frozen game is paused, so ResumeGame knows to freeze it again.
  /// </summary>
  private bool m_bPreviouslyFrozen = false;
  /// <summary>
  /// Frozen stops the simulation step in UpdateWorld while input and GUI keep running. Pause music
  /// starts unless it is already the clip playing.
  /// </summary>
  public void FreezeGame()
  {
    if (GameState == EGameState.Playing)
    {
      GameState = EGameState.Frozen;
      Helper.Hide();
      GameplayMusic.OnPauseGameplay();
      if (Game.MusicPlayer.clip != m_musicPause || !Game.MusicPlayer.isPlaying)
      {
        Game.MusicPlayer.clip = m_musicPause;
        Game.MusicPlayer.Play();
      }
      foreach (WarriorModel warriorModel in Warriors.All)
      {
        God.PauseWarriorAnimations(warriorModel);
      }
    }
  }

  public void UnfreezeGame()
  {
    if (GameState == EGameState.Frozen)
    {
      GameState = EGameState.Playing;
      GameplayMusic.OnResumeGameplay();
      foreach (WarriorModel warriorModel in Warriors.All)
      {
        God.ResetWarriorAnimationSpeeds(warriorModel);
      }
    }
  }

  /// <summary>
  /// Only from the pause menu. The fade-out ends in OnFadeFinished, which reloads the scene.
  /// </summary>
  public void RestartLevel()
  {
    if (GameState == EGameState.Paused)
    {
      GameState = EGameState.GoToRestart;
      Fade.StartFading(SharedState.Side, global::Fade.Type.FadeOut);
    }
  }

  /// <summary>
  /// Only from the pause menu. Quitting counts as a defeat and, in multiplayer, sends a surrender
  /// and stops the action server playing. It skips InitEndGame, so no end screen or end-game
  /// achievements follow. The fade-out then leads OnFadeFinished into its EndGame branch.
  /// </summary>
  public void QuitGameplay()
  {
    if (GameState == EGameState.Paused)
    {
      if (Multiplayer)
      {
        NetworkManager.AddCommand(SharedState.Side + "Surrender");
        Game.ActionServer.Playing = false;
      }
      GameState = EGameState.EndGame;
      SharedState.LastGame = ELastGame.Defeat;
      UpdateSharedStateOnEndGame();
      GameplayMusic.Stop();
      Fade.StartFading(SharedState.Side, global::Fade.Type.FadeOut);
    }
  }

  /// <summary>
  /// Ignores models of the player's own side and models the targeting manager cannot target. The
  /// new targeting state is whether the model's effective target type is not Regular; that decides
  /// the sound and whether TargetingUsed grows. Visual targeting changes at once. Effective
  /// targeting changes at once in single player and through a network command in multiplayer.
  /// </summary>
  public void PlayerToggleTargeting(Model targetModel)
  {
    if (targetModel.Side == SharedState.Side)
    {
      return;
    }
    if (!m_targetingManager.CanTargetModel(targetModel))
    {
      return;
    }
    var bActive = targetModel.EffectiveTargetType != ETargetType.Regular;
    AudioClip sndTargeting = bActive ? m_sndMenuClick : m_sndSelected;
    Game.SoundPlayer.PlayOneShot(sndTargeting);
    if (bActive)
    {
      m_battleStatistics.TargetingUsed += 1;
    }
    m_targetingManager.SetVisualTargeting(targetModel, bActive);
    if (Multiplayer)
    {
      NetworkManager.AddTargetBuildingCommand(bActive, targetModel.UniqueID);
    }
    else
    {
      m_targetingManager.SetEffectiveTargeting(targetModel, bActive);
    }
  }

  /// <summary>
  /// Drives the end screen each frame after InitEndGame: a delay, then sprites created once with
  /// the end music, then the fade and zoom animation, and finally the fade-out.
  /// </summary>
  protected void UpdateEndGameState(FixedPoint fDeltaTime)
  {
    if (m_texEndGameMain != null && !m_endGameDelayPhase.IsAtMax())
    {
      m_endGameDelayPhase.Increment(fDeltaTime, Global.Consts.UI.EndGameTexture.ShowDelay);
    }
    // Sprites start centred and fully transparent, with the text one depth above the main picture.
    if (m_endGameDelayPhase.IsAtMax() && m_endGameMainSprite == null)
    {
      m_endGameMainSprite = World.Sprites.Create();
      m_endGameMainSprite.Texture = m_texEndGameMain;
      m_endGameMainSprite.ResizeToTextureFixNoStretch();
      m_endGameMainSprite.CenterPos = new Vector2(Stage.ScreenWidth / 2, Stage.ScreenHeight * 0.5f);
      m_endGameMainSprite.Depth = (int)EDepth.D20_AboveTop;
      m_endGameMainSprite.Alpha = 0;
      
      m_endGameTextSprite = World.Sprites.Create();
      m_endGameTextSprite.Texture = m_texEndGameText;
      m_endGameTextSprite.ResizeToTextureFixNoStretch();
      m_endGameTextSprite.CenterPos = m_endGameMainSprite.CenterPos;
      m_endGameTextSprite.Depth = m_endGameMainSprite.Depth + 1;
      m_endGameTextSprite.Alpha = 0;
      
      GameplayMusic.Stop();
      GameplayMusic.PlayAudioClipAtFullVolume(m_sndEndGame);
    }

    if (m_endGameMainSprite != null)
    {
      if (!m_endGamePhase.IsAtMax())
      {
        m_endGamePhase.Increment(fDeltaTime, Global.Consts.UI.EndGameTexture.TotalDuration);
        
        // Alpha rises linearly over FadeInTime, and zoom runs from 0 to 1 over ZoomInTime.
        FixedPoint fTime = m_endGamePhase.Value * Global.Consts.UI.EndGameTexture.TotalDuration;
        m_endGameMainSprite.Alpha = MathFixed.Min(1.0f, fTime / Global.Consts.UI.EndGameTexture.FadeInTime);
        Phase zoomPhase = new Phase(MathFixed.Min(Phase.MAX, fTime / Global.Consts.UI.EndGameTexture.ZoomInTime));
        // The bump rises to 1 at ScaleBumpPhaseAt and falls back to 0 at the end of the zoom,
        // eased by a sine. With MAX 1 and ScaleBumpPhaseAt 0.5, zoom 0.25 and zoom 0.75 both give
        // 0.5, and sin(π/4) ≈ 0.707 times the strength.
        Phase zoomBumpPhase =
          new Phase(zoomPhase.Value <= Global.Consts.UI.EndGameTexture.ScaleBumpPhaseAt
                      ? zoomPhase.Value / Global.Consts.UI.EndGameTexture.ScaleBumpPhaseAt
                      : (Phase.MAX - zoomPhase.Value) / (Phase.MAX - Global.Consts.UI.EndGameTexture.ScaleBumpPhaseAt));
        FixedPoint fCurvedBumpPhase = Global.Consts.UI.EndGameTexture.ScaleBumpStrength * MathFixed.Sin(zoomBumpPhase.Value * (MathFixed.PI / MathFixed.Two));
        // After the zoom-in, a second phase runs to 1 by TotalDuration and is squared, so the
        // difference between final and normal scale is added slowly at first.
        Phase finalZoomPhase = new Phase(fTime <= Global.Consts.UI.EndGameTexture.ZoomInTime
                                           ? 0
                                           : (fTime - Global.Consts.UI.EndGameTexture.ZoomInTime) /
                                             (Global.Consts.UI.EndGameTexture.TotalDuration -
                                              Global.Consts.UI.EndGameTexture.ZoomInTime));
        finalZoomPhase.Value *= finalZoomPhase.Value;
        // Scale blends from ScaleMin to ScaleTargetNormal by zoom, then adds the final-zoom part
        // and the bump. The text copies alpha and scale so both stay aligned.
        m_endGameMainSprite.Scale = Global.Consts.UI.EndGameTexture.ScaleMin * zoomPhase.InvValue +
                                    Global.Consts.UI.EndGameTexture.ScaleTargetNormal * zoomPhase.Value +
                                    (Global.Consts.UI.EndGameTexture.ScaleTargetFinal -
                                     Global.Consts.UI.EndGameTexture.ScaleTargetNormal) * finalZoomPhase.Value + fCurvedBumpPhase;
        m_endGameTextSprite.Alpha = m_endGameMainSprite.Alpha;
        m_endGameTextSprite.Scale = m_endGameMainSprite.Scale;
      }
      
      if (!m_endGameBeforeFadePhase.IsAtMax())
      {
        // The fade-out starts FadeOutTime before the animation's total duration, so both end
        // together. It uses NextSide for the colour when one is set.
        FixedPoint fFadeOutStart = Global.Consts.UI.EndGameTexture.TotalDuration - Global.Consts.Fade.FadeOutTime.Default;
        m_endGameBeforeFadePhase.Increment(fDeltaTime, fFadeOutStart);
        if (m_endGameBeforeFadePhase.IsAtMax())
        {
          ESide eStartSide = SharedState.NextSide != ESide.Unknown ? SharedState.NextSide : SharedState.Side;
          Fade.StartFading(eStartSide, global::Fade.Type.FadeOut);
        }
      }
    }
  }

  public bool IsGamePaused()
  {
    return GameState == EGameState.Paused;
  }
  public bool IsGameFrozen()
  {
    return GameState == EGameState.Frozen;
  }

  /// <summary>
  /// Reads the cached tutorial flag directly. SetupWorld has already filled it through the
  /// IsTutorialEnabled call in SetupFastTextures.
  /// </summary>
  public bool IsPausedMenuVisible()
  {
    return !m_bIsTutorialEnabled &&
      (GUI.PauseMissionsPanel.Visible || GUI.MessageBoxSurrender.Visible);
  }

  protected void AutoSpawnWarriors(FixedPoint fDeltaTime)
  {
    m_autoSpawn.Update(fDeltaTime);
  }

  /// <summary>
  /// Does nothing when the value is unchanged. Animation speeds are reset unless the game is
  /// frozen, where animations stay paused.
  /// </summary>
  public void SetDebugTimeMult(FixedPoint fNewTimeMult)
  {
    if (m_fDebugTimeMult != fNewTimeMult)
    {
      m_fDebugTimeMult = fNewTimeMult;
      if (!IsGameFrozen())
      {
        foreach (WarriorModel warriorModel in Warriors.All)
        {
          God.ResetWarriorAnimationSpeeds(warriorModel);
        }
      }
    }
  }

  /// <summary>
  /// Adds HealAtHome of maximum health, capped at the maximum: max 100, HealAtHome 0.1 and 95 now
  /// give 100.
  /// </summary>
  protected void HealAllWarriorsInBuildingsList(List<WarriorInBuilding> listOfWarriorsInBuilding)
  {
    foreach (WarriorInBuilding warriorInBuilding in listOfWarriorsInBuilding)
    {
      warriorInBuilding.HealthNow =  MathFixed.Min(warriorInBuilding.HealthNow + warriorInBuilding.HealAtHome * warriorInBuilding.HealthMax, warriorInBuilding.HealthMax);
    }
  }
  protected void HealAllWarriorsInBuilding(LevelObjModel building)
  {
    HealAllWarriorsInBuildingsList(building.Soul.AllWarriorsWaiting.List);
    HealAllWarriorsInBuildingsList(building.Soul.AllWarriorsSpawning.List);
  }
  private readonly Phase m_allWarriorsHealPhase = new Phase(Phase.MIN);
  /// <summary>
  /// Heals warriors waiting or spawning in the first castle and main camp each time the
  /// AllWarriorsHealDelay cycle completes.
  /// </summary>
  protected void HealAllWarriorsInMainBuildings(World world, FixedPoint fDeltaTime)
  {
    if (m_allWarriorsHealPhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.Warriors.AllWarriorsHealDelay))
    {
      LevelObjModel castle = world.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
      if (castle != null)
      {
        HealAllWarriorsInBuilding(castle);
      }
      LevelObjModel mainCamp = world.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);
      if (mainCamp != null)
      {
        HealAllWarriorsInBuilding(mainCamp);
      }
    }
  }
  /// <summary>
  /// An attacking side with no living free warriors falls back to defending.
  /// </summary>
  protected void DisableAttackIfNoWarriorsLeft(ESide eSide)
  {
    bool bShouldSpawnWarriors = ShouldSpawnWarriors(eSide);
    if (bShouldSpawnWarriors)
    {
      bool bAreThereLiveAndFreeWarriorsLeft = God.GetLiveAndFreeWarriorsTotalCount(eSide) > 0;
      if (!bAreThereLiveAndFreeWarriorsLeft)
      {
        SetSpawningWarriors(eSide, false);
      }
    }
  }

  /// <summary>
  /// Time without attacking grows on every call. The remaining checks run only when the achievement
  /// phase completes a cycle.
  /// </summary>
  protected void UpdateAchievements(FixedPoint fDeltaTime)
  {
    m_fTimeWithoutAttacking += fDeltaTime;
    if (!m_phaseAchievementsUpdate.IncrementCycled(fDeltaTime))
    {
      return;
    }
    // On a new in-game day, the defend click is cleared if there was one. Otherwise Siege advances
    // while Chaos is attacking, whichever side the player plays. Daily building damage starts
    // again from zero.
    if (m_fDaysInGamePassed != m_battleTime.DaysInGame)
    {
      m_fDaysInGamePassed = m_battleTime.DaysInGame;
      if (m_bClickedDefendButtonToday)
      {
        m_bClickedDefendButtonToday = false;
      }
      else if (ShouldSpawnWarriors(ESide.Chaos))
      {
        SharedState.Achievements.Find(EChaosAchievementType.Siege).Progress += 1;
      }
      BattleStatistics.TotalPlayerBuildingDamageToday = 0;
    }

    if (SharedState.Side == ESide.Order)
    {
      if (!SharedState.Achievements.Find(EOrderAchievementType.Survivor).IsCompleted())
      {
        // Survivor needs five in-game days with no Order troops purchased.
        int nTroops = BattleStatistics.PurchasedMercenaries +
                      BattleStatistics.PurchasedKnights +
                      BattleStatistics.PurchasedPaladins;

        if (nTroops == 0 && m_battleTime.DaysInGame >= 5)
        {
          SharedState.Achievements.Find(EOrderAchievementType.Survivor).Progress += 1;
        }
      }
    }
    else
    {
      // Chaos checks: Glutton at 9999 Chaos food, EvilishConfidence with 25 or more warriors
      // waiting or spawning in the castle, and LurkingEvil after five in-game days without a
      // combat button press.
      if (GameResourcesCurrent.GetResource(EBattleResource.ChaosFood) >= 9999)
      {
        SharedState.Achievements.Find(EChaosAchievementType.Glutton).Progress += 1;
      }

      LevelObjModel castle = World.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
      if (castle != null)
      {
        int nWaitingWarriors = castle.Soul.AllWarriorsSpawning.List.Count +
                               castle.Soul.AllWarriorsWaiting.List.Count;
        if (nWaitingWarriors >= 25)
        {
          SharedState.Achievements.Find(EChaosAchievementType.EvilishConfidence).Progress += 1;
        }
      }

      if (m_fTimeWithoutAttacking >= 5 * Global.Consts.Battle.Time.DayTimesPerDay * Global.Consts.Battle.Time.DayTimeDuration)
      {
        SharedState.Achievements.Find(EChaosAchievementType.LurkingEvil).Progress += 1;
      }
    }

    // 3000 building damage within one day marks the player as heavily attacked for the end-game
    // checks.
    if (BattleStatistics.TotalPlayerBuildingDamageToday >= 3000)
    {
      BattleStatistics.PlayerWasHeavilyAttacked = true;
    }
  }

  protected void UpdateStatistics(FixedPoint fDeltaTime)
  {
  }

  /// <summary>
  /// Advances the battle one frame. Multiplayer first updates the network and the loading screen.
  /// Input runs unless the game is paused or ended, or multiplayer frames have not begun. The
  /// fixed-step simulation runs unless paused or frozen. The GUI, end screen, helper and overlay
  /// update in every state.
  /// </summary>
  public override void UpdateWorld(World world, FixedPoint fDeltaTime)
  {
    base.UpdateWorld(world, fDeltaTime);
    
    if (SharedState.GameType == EGameType.AIAutomatch)
    {
      // AI-only matches replace the frame time with 60, so each frame simulates 60 units of time
      // whatever the real frame time.
      fDeltaTime = 60;
    }

    ++SharedState.BattleFramesRendered;
    if (Multiplayer)
    {
      NetworkManager.Update(fDeltaTime);
      if (NetworkManager.CanPlay())
      {
        // Once play can start, the loading screen fades out and the game resumes unless the pause
        // menu is open.
        if (GUI.LoadingToPlay.State == LoadingToPlay.EState.WaitForOpponent)
        {
          GUI.LoadingToPlay.StartFadeout(true);
          if (!IsPausedMenuVisible())
          {
            ResumeGame();
          }
        }
      }
      else
      {
        if (GUI.LoadingToPlay.State == LoadingToPlay.EState.WaitForOpponent)
        {
          bool bUI_Enabled = Game.ActionServer.IsCancelEnabled();
          GUI.LoadingToPlay.SetButtonEnabled(bUI_Enabled);
          if (GUI.LoadingToPlay.IsButtonEnabled() == false)
          {
            Game.ActionServer.ConfirmCancelIsLocked();
          }
          switch (ActionServer.State)
          {
            case ActionServer.EState.Undefined:
            case ActionServer.EState.Connecting:
            case ActionServer.EState.Initializing:
              // While connecting, the wait is checked against
              // TimeSinceLastPingToRestartConnection, or communications may already be stopped. If
              // either holds and the wait also passes ForcedDelayToRestartConnection,
              // communications stop. The action server then restarts when StartCoRoutime allows,
              // resetting the timer.
              float fTimeFromWaitForPing = (float)(System.DateTime.Now - m_timeStartConnectingToServer).TotalSeconds;
              if (fTimeFromWaitForPing > Global.Consts.ActionServer.TimeSinceLastPingToRestartConnection ||
                  Game.ActionServer.StopCommunications)
              {
                if (fTimeFromWaitForPing > Global.Consts.ActionServer.ForcedDelayToRestartConnection)
                {            
                  if (Global.Consts.DetailedLogs)
                  {
                    Global.Log("Connecting to server takes too long...");
                    Global.Log("StopCommunications...");
                  }
                  Game.ActionServer.StopCommunications = true;
                  if (ActionServer.StartCoRoutime)
                  {
                    Game.ActionServer.Start();
                    m_timeStartConnectingToServer = System.DateTime.Now;        
                  }
                }
              }
              break;
          }
        }
        else if (GUI.LoadingToPlay.State == LoadingToPlay.EState.Idle)
        {
          // Losing the connection while playing (the loading screen has faded out: Idle) counts as a defeat.
          if (GameState == EGameState.Playing && ActionServer.StartCoRoutime)
          {
            EndGameInDefeat(true);
          }
        }
      }
    }
    else
    {
      // Windows single player only: F1 sets normal speed and each key up to F12 halves it again,
      // so F12 gives 2^−11 = 0.00048828125.
      if (Application.platform == RuntimePlatform.WindowsEditor ||
          Application.platform == RuntimePlatform.WindowsPlayer)
      {
        if (Input.GetKeyDown(KeyCode.F1))
        {
          SetDebugTimeMult(1.0f);
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
          SetDebugTimeMult(0.5f);
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {
          SetDebugTimeMult(0.25f);
        }
        if (Input.GetKeyDown(KeyCode.F4))
        {
          SetDebugTimeMult(0.125f);
        }
        if (Input.GetKeyDown(KeyCode.F5))
        {
          SetDebugTimeMult(0.0625f);
        }
        if (Input.GetKeyDown(KeyCode.F6))
        {
          SetDebugTimeMult(0.03125f);
        }
        if (Input.GetKeyDown(KeyCode.F7))
        {
          SetDebugTimeMult(0.015625f);
        }
        if (Input.GetKeyDown(KeyCode.F8))
        {
          SetDebugTimeMult(0.0078125f);
        }
        if (Input.GetKeyDown(KeyCode.F9))
        {
          SetDebugTimeMult(0.00390625f);
        }
        if (Input.GetKeyDown(KeyCode.F10))
        {
          SetDebugTimeMult(0.001953125f);
        }
        if (Input.GetKeyDown(KeyCode.F11))
        {
          SetDebugTimeMult(0.0009765625f);
        }
        if (Input.GetKeyDown(KeyCode.F12))
        {
          SetDebugTimeMult(0.00048828125f);
        }
      }
    }
    // The debug multiplier is applied after the network update, so that update saw unscaled time.
    fDeltaTime *= m_fDebugTimeMult;
    GameplayMusic.Update(m_battleTime);
    CameraSoul.Update(fDeltaTime);
    UpdateStatistics(fDeltaTime);
    if (BattleInput != null)
    {
      UpdateMarketplaceAudio();
    }
    if (!IsGamePaused())
    {
      if (GameState != EGameState.EndGame && BattleInput != null) 
      {
        if (!Multiplayer || NetworkManager.CurrentFrame >= 0)
        {
          BattleInput.Update(fDeltaTime);
          // The camera runs a second time, with zero elapsed time, right after input.
          CameraSoul.Update(0);
        }
      }
      if (!IsGameFrozen())
      {
        // Frames are counted only while the simulation runs.
        ++SharedState.TotalFramesRendered;
        FixedPoint fIdealFixStep = Global.Consts.Battle.Physics.FixedUpdateStep.Default;
        FixedPoint fFixStep = fIdealFixStep;
        // In multiplayer, no time accumulates while the network cannot play, and the loop stops as
        // soon as it can't.
        m_fPhysicsTime += Multiplayer && !NetworkManager.CanPlay() ? 0.0f : fDeltaTime;
        while (m_fPhysicsTime > 0 && (!Multiplayer || NetworkManager.CanPlay()))
        {
          if (Multiplayer)
          {
            // Each step always advances the game by fIdealFixStep. fFixStep only sets how much
            // accumulated time the step consumes, so a multiplier below 1 runs more steps per
            // frame and one above 1 runs fewer. The multiplier depends on how much network movie
            // is buffered compared with the reserve.
            FixedPoint fMoviesDuration = NetworkManager.GetMovieAvailableInSeconds();
            fFixStep = fIdealFixStep;
            if (fMoviesDuration <= m_fReservedMovieTime)
            {
              // At or below the reserve, the shortfall is squared: reserve 2 and buffer 1 give (1
              // − 0.5)² = 0.25 of the way to MinPhysicsSpeedTimeMult. A reserve of 0.01 or less
              // goes all the way.
              FixedPoint fTimeMult = m_fReservedMovieTime <= 0.01f ? 1.0f : (1.0f - (fMoviesDuration / m_fReservedMovieTime));
              fTimeMult *= fTimeMult;
              FixedPoint fPhysicsSpeedMult = MathFixed.Lerp(1.0f, Global.Consts.ActionServer.MinPhysicsSpeedTimeMult, fTimeMult);
              fFixStep *= fPhysicsSpeedMult;
            }
            else if (fMoviesDuration >= Global.Consts.ActionServer.MaxPhysicsSpeedAtTime)
            {
              fFixStep *= Global.Consts.ActionServer.MaxPhysicsSpeedTimeMult;
            }
            else
            {
              // Between the reserve and MaxPhysicsSpeedAtTime the multiplier moves linearly:
              // reserve 1, MaxPhysicsSpeedAtTime 3 and buffer 2 give halfway to
              // MaxPhysicsSpeedTimeMult.
              FixedPoint fTimeMult = (fMoviesDuration - m_fReservedMovieTime) / (Global.Consts.ActionServer.MaxPhysicsSpeedAtTime - m_fReservedMovieTime);
              FixedPoint fPhysicsSpeedMult = MathFixed.Lerp(1.0f, Global.Consts.ActionServer.MaxPhysicsSpeedTimeMult, fTimeMult);
              fFixStep *= fPhysicsSpeedMult;
            }
          }
          if (Multiplayer)
          {
            m_bExecuteMultiplayerCommands = !m_bExecuteMultiplayerCommands;
            if (m_bExecuteMultiplayerCommands)
            {
              NetworkManager.ExecuteCommands();
            }
          }
          // Order within each step: clock, auto-spawn, dead souls, buildings, warriors, God and
          // spell glow, AI, healing, flattening, projectiles, then the attack check.
          m_battleTime.Update(fIdealFixStep);
          AutoSpawnWarriors(fIdealFixStep);
          world.DeadWarriorSoulsManager.Update(fIdealFixStep);
          foreach (LevelObjModel levelObjModel in World.LevelObjs.ListAll)
          {
            // An exception from one soul's update is discarded, so the remaining souls still
            // update.
            try
            {
              levelObjModel.Soul.Update(fIdealFixStep);
            }
            catch (Exception)
            {
            }
          }
          foreach (WarriorModel warriorModel in Warriors.All)
          {
            try
            {
              warriorModel.Soul.Update(fIdealFixStep);
            }
            catch (Exception)
            {
            }
          }
          // Spells have to be updated after Soul.Update, when damage is calculated
          God.Update(fIdealFixStep);
          world.SpellGlowManager.Update(fIdealFixStep);

          // The AI stops acting once the game has ended, while the rest of the world keeps
          // simulating.
          if (GameState != EGameState.EndGame)
          {
            m_AI.Update(fIdealFixStep);
          }
          HealAllWarriorsInMainBuildings(world, fIdealFixStep);
          God.FlattenOldLevelObjs();
          ProjectilesManager.Update(fIdealFixStep);
          // Check if everything is dead for attack mode, and in that case re-activate defence
          DisableAttackIfNoWarriorsLeft(ESide.Order);
          DisableAttackIfNoWarriorsLeft(ESide.Chaos);

          m_fPhysicsTime -= fFixStep;
        }
        if (Multiplayer)
        {
          // Leftover time is dropped while play is blocked, so playback does not rush to catch up
          // later.
          bool bCanPlayMultiplayer = NetworkManager.CanPlay();
          if (bCanPlayMultiplayer == false)
          {
            m_fPhysicsTime = 0.0f;
          }
          if (NetworkManager.CurrentFrame >= 0)
          {
            FixedPoint fMoviesDuration = NetworkManager.GetMovieAvailableInSeconds();
            // While the buffer is within LowMovieReserveTimeMult of the reserve, the reserve grows
            // by frame time times IncreaseReservedMovieTimeMult, up to ReservedMovieTimeLimit.
            // Otherwise it shrinks toward 0.
            bool bLowMovieTime = fMoviesDuration <= m_fReservedMovieTime * Global.Consts.ActionServer.LowMovieReserveTimeMult;
            if (bLowMovieTime)
            {
              m_fReservedMovieTime += fDeltaTime.ToFloat() * Global.Consts.ActionServer.IncreaseReservedMovieTimeMult;
              m_fReservedMovieTime = UnityEngine.Mathf.Min(m_fReservedMovieTime, Global.Consts.ActionServer.ReservedMovieTimeLimit);
            }
            else
            {
              m_fReservedMovieTime -= fDeltaTime.ToFloat() * Global.Consts.ActionServer.DecreaseReservedMovieTimeMult;
              m_fReservedMovieTime = UnityEngine.Mathf.Max(m_fReservedMovieTime, 0.0f);
            }
          }
        }
      }
      // The intro always updates the story manager. The tutorial does so only while its skip
      // dialog is fully hidden.
      if (BattleIntro != null)
      {
        StoryManager.Update(fDeltaTime, Game.Stylus);
      }
      if (Tutorial != null)
      {
        if (Tutorial.DialogSkip.VisibilityPhase.IsAtMin())
        {
          StoryManager.Update(fDeltaTime, Game.Stylus);
        }
        Tutorial.Update(fDeltaTime);
      }
      m_lights.Update();
      FixedPoint fFlyingResourcesTextsDeltaTime = GameState == EGameState.Paused ? 0.0f : fDeltaTime * m_fDebugTimeMult; // Always update while Normal
      world.FlyingResourcesTexts.Update(fFlyingResourcesTextsDeltaTime);
      foreach (LevelObjModel modelToUpdateGui in world.LevelObjs.ListAll)
      {
        LevelObjSoul soul = modelToUpdateGui.Soul;
        soul.UpdateGUI(fDeltaTime * m_fDebugTimeMult);
      }
      foreach (WarriorModel modelToUpdateGui in Warriors.All)
      {
        WarriorSoul soul = modelToUpdateGui.Soul;
        soul.UpdateGUI(fDeltaTime * m_fDebugTimeMult);
      }
      m_targetingManager.Update(fDeltaTime * m_fDebugTimeMult);
    }
    GUI.Update(GameResourcesCurrent, m_gameResourcesIncome, fDeltaTime, IsPausedMenuVisible());
    QuickInfo.Update(fDeltaTime);
    if (BattleIntro != null)
    {
      BattleIntro.Update(fDeltaTime);
    }
    // Survival time counts down only in Survival battles.
    if (BattleType == EBattleType.Survival)
    {
      UpdateSurvivalTimer(fDeltaTime);
    }
    UpdateEndGameState(fDeltaTime);
    Helper.Update(fDeltaTime);
    // Achievements wait until multiplayer frames have started.
    if (!Multiplayer || NetworkManager.CurrentFrame >= 0)
    {
      UpdateAchievements(fDeltaTime);
    }
    m_overlay.Update();
  }

  /// <summary>
  /// Removes a warrior from every enemy warrior's targets (only if it still has a soul), from enemy
  /// buildings' selected targets, from the targeting markers and from projectiles. It then
  /// refreshes which spells the marketplace allows.
  /// </summary>
  public void MakeSureNoOneTargetsWarrior(WarriorModel noTargetWarrior)
  {
    WarriorSoul noTargetWarriorSoul = noTargetWarrior.Soul;
    ESide eSide = noTargetWarrior.Side;
    ESide eEnemySide = ItemDataManager.GetEnemySide(eSide);
    if (noTargetWarriorSoul != null)
    {
      foreach (WarriorModel warriorModel in Warriors.List(eEnemySide))
      {
        WarriorSoul warriorSoul = warriorModel.Soul;
        warriorSoul.MakeSureToNotTarget(noTargetWarrior);
      }
    }
    
    foreach (LevelObjModel levelObjModel in World.LevelObjs.List(eEnemySide))
    {
      if (levelObjModel.Soul.SelectedTargetModel == noTargetWarrior)
      {
        levelObjModel.Soul.SelectedTargetModel = null;
      }
    }

    TargetingManager.SetVisualTargeting(noTargetWarrior, false);
    TargetingManager.SetEffectiveTargeting(noTargetWarrior, false);
    ProjectilesManager.MakeSureToNotTarget(noTargetWarrior);
    GUI.Marketplace.UpdateCanUseWarriorsSpellInMap();
  }

  /// <summary>
  /// Detaches a building from everything that refers to it: targeting, warriors, other buildings,
  /// dead souls and projectiles.
  /// </summary>
  public void MakeSureNoOneUsesLevelObj(LevelObjModel levelObjModel)
  {
    // Warriors of a destroyed main building die with it
    ESide eDyingLevelObjSide = levelObjModel.LevelObj != ELevelObj.Castle && levelObjModel.LevelObj != ELevelObj.MainCamp ?
                               ESide.Unknown : levelObjModel.Side;
    TargetingManager.SetVisualTargeting(levelObjModel, false);
    TargetingManager.SetEffectiveTargeting(levelObjModel, false);
    foreach (WarriorModel warriorModel in Warriors.All)
    {
      if (warriorModel.IsDead)
      {
        continue;
      }
    
      WarriorSoul warriorSoul = warriorModel.Soul;
      warriorSoul.MakeSureToNotUse(levelObjModel);
      ESide eWarriorSide = warriorModel.Side;
      // Only when a castle or main camp dies does eDyingLevelObjSide name a side. Each living
      // warrior of that side then takes damage equal to its current health, with
      // HitOnlyByWeaklings cleared first. For other buildings the side is Unknown.
      if(eWarriorSide == eDyingLevelObjSide)
      {
        warriorSoul.HitOnlyByWeaklings = false;
        warriorSoul.TakeDamage(warriorModel.Position, warriorModel.HealthNow);
      }
    }
    
    foreach (LevelObjModel objModel in World.LevelObjs.ListAll)
    {
      if (objModel.IsDead)
      {
        continue;
      }
      LevelObjSoul objSoul = objModel.Soul;
      objSoul.MakeSureToNotUse(levelObjModel);
      
      // Warriors waiting or spawning in any building whose home is this building lose their home
      // and are registered as killed.
      foreach (var warriorInBuilding in objModel.Soul.AllWarriorsWaiting.List)
      {
        if (warriorInBuilding.Home == levelObjModel)
        {
          warriorInBuilding.Home = null;
          God.RegisterWarriorKilled(warriorInBuilding.Warrior);
        }
      }
      foreach (var warriorInBuilding in objModel.Soul.AllWarriorsSpawning.List)
      {
        if (warriorInBuilding.Home == levelObjModel)
        {
          warriorInBuilding.Home = null;
          God.RegisterWarriorKilled(warriorInBuilding.Warrior);
        }
      }
    }
    World.DeadWarriorSoulsManager.MakeSureToNotUse(levelObjModel);
    ProjectilesManager.MakeSureToNotTarget(levelObjModel);
  }
  public void NotifyWarriorIsDisposed(WarriorModel warrior)
  {
    MakeSureNoOneTargetsWarrior(warrior);
  }
  public void NotifyLevelObjIsDisposed(LevelObjModel levelObj)
  {
    UpdateMarketplaceBuildingItemsUsageInMap();
  }

  /// <summary>
  /// Converts damage to rage with DamageToBloodMult and rounds: 45 damage at 0.2 gives 9. The rage
  /// resource cannot pass its maximum.
  /// </summary>
  public void NotifyBloodIncomeFromDamage(int nBlood)
  {
    nBlood = MathFixed.RoundToInt(nBlood * Global.Consts.Battle.Resources.DamageToBloodMult);
    GameResourcesCurrent.IncrementTowardsMax(EBattleResource.Rage, nBlood);
  }
  
  /// <summary>
  /// Only the faith actually gained after the cap counts toward HighPriest.
  /// </summary>
  public void NotifyFaithChange(int nFaith)
  {
    int nGainedFaith = GameResourcesCurrent.IncrementTowardsMax(EBattleResource.Faith, nFaith);
    OnGainFaith(nGainedFaith);
  }
  public void NotifyOrderFoodChange(int nOrderFood)
  {
    GameResourcesCurrent.IncrementTowardsMax(EBattleResource.OrderFood, nOrderFood);
  }

  /// <summary>
  /// An enemy death advances Butcher. OneManArmy and HordeOfOne advance together once 10 enemies
  /// are dead and one of the player's field warriors has 10 kills, unless the player side's version
  /// is already complete. Killer and Purge advance on every kill once the totals reach 10 and 100.
  /// An own death advances CannonFodder once 100 units are lost.
  /// </summary>
  protected void OnDeathAchievements(bool bEnemyDeath)
  {
    if (bEnemyDeath)
    {
      SharedState.Achievements.Find(EChaosAchievementType.Butcher).Progress += 1;

      bool bCheckOneManArmyAchievement = (SharedState.Side == ESide.Order) ?
                                         !SharedState.Achievements.Find(EOrderAchievementType.OneManArmy).IsCompleted() :
                                         !SharedState.Achievements.Find(EChaosAchievementType.HordeOfOne).IsCompleted();
      if (bCheckOneManArmyAchievement && BattleStatistics.KilledEnemies >= 10)
      {
        // Look for a warrior that killed at least 10 enemies
        foreach (var model in Warriors.List(SharedState.Side))
        {
          if (model.Soul.KillCount >= 10)
          {
            SharedState.Achievements.Find(EOrderAchievementType.OneManArmy).Progress += 1;
            SharedState.Achievements.Find(EChaosAchievementType.HordeOfOne).Progress += 1;
            break;
          }
        }
      }
      
      if (BattleStatistics.KilledEnemies >= 10)
      {
        SharedState.Achievements.Find(EChaosAchievementType.Killer).Progress += 1;
      }
      if (BattleStatistics.KilledEnemies >= 100)
      {
        SharedState.Achievements.Find(EChaosAchievementType.Purge).Progress += 1;
      }
    }
    else if (BattleStatistics.LostUnits >= 100)
    {
      SharedState.Achievements.Find(EChaosAchievementType.CannonFodder).Progress += 1;
    }
  }

  /// <summary>
  /// For deaths known only by warrior type. Statistics and achievements update, but no targeting
  /// cleanup happens because no model is given.
  /// </summary>
  public void NotifyWarriorDied(EWarrior eWarrior)
  {
    ESide eWarriorSide = ItemDataManager.GetWarriorSide(eWarrior);
    bool bEnemyWarriorIsDead = eWarriorSide != SharedState.Side;
    if (bEnemyWarriorIsDead)
    {
      ++BattleStatistics.KilledEnemies;
    }
    else
    {
      ++BattleStatistics.LostUnits;
    }
    OnDeathAchievements(bEnemyWarriorIsDead);
  }

  public void NotifyWarriorDied(WarriorModel warrior)
  {
    bool bEnemyWarriorIsDead = warrior.Side != SharedState.Side;
    if (bEnemyWarriorIsDead)
    {
      ++BattleStatistics.KilledEnemies;
    }
    else
    {
      ++BattleStatistics.LostUnits;
    }
    MakeSureNoOneTargetsWarrior(warrior);
    OnDeathAchievements(bEnemyWarriorIsDead);
  }

  /// <summary>
  /// Only a trap on automatic targeting with no attackers looks for another warrior to lure.
  /// </summary>
  public void NotifyTrapMayLureAnotherEnemyWarrior(LevelObjModel trap)
  {
    if (trap.EffectiveTargetType == ETargetType.Auto && trap.HasNoAttackers)
    {
      m_targetingManager.CheckForWarriorsToAttackTargetedLevelObj(trap);
    }
  }
  /// <summary>
  /// Keeps each building's health ratio across the stat refresh: 300 of 600 becomes 400 of a new
  /// 800.
  /// </summary>
  public void UpdateLevelObjHp(EMarketplaceItem eItem)
  {
    ELevelObj eLevelObjType = Marketplace.GetLevelObjType(eItem);
    foreach (LevelObjModel model in World.LevelObjs.List(eLevelObjType))
    {
      FixedPoint fHpRatio = model.HealthNow / model.HealthMax;
      model.Soul.UpdateLevelObj();
      model.HealthNow = model.HealthMax * fHpRatio;
    }
  }



  /// <summary>
  /// Sides other than Order and Chaos always answer false.
  /// </summary>
  public bool ShouldSpawnWarriors(ESide eSide)
  {
    switch (eSide)
    {
      case ESide.Order:
        return m_bSpawnOrderWarriors;
      case ESide.Chaos:
        return m_bSpawnChaosWarriors;
    }
    return false;
  }

  /// <summary>
  /// Clears the selection only if it is the given building, and refreshes the markers only while
  /// selecting is enabled.
  /// </summary>
  public void DeselectedIfSelected(LevelObjModel levelObjModel)
  {
    if (BattleInput.SelectedModel == levelObjModel)
    {
      BattleInput.SelectedModel = null;
      if (SelectingEnabled)
      {
        UpdateEntitySelection();
      }
    }
  }

  /// <summary>
  /// Keeps markers in step with the selected model and counts every call as an action. A selection
  /// gets a marker scaled by its radius and, for a building with fire range, a range ring. Warriors
  /// have no range, so the ring goes. Selecting a warrior by tap moves the camera to it. With
  /// nothing selected, all markers and any sell button are removed.
  /// </summary>
  public void UpdateEntitySelection()
  {
    if (BattleInput != null && BattleInput.SelectedModel != null)
    {
      LevelObjModel levelObjModel = BattleInput.SelectedModel as LevelObjModel;
      LevelObjSoul levelObjSoul = levelObjModel != null ? levelObjModel.Soul : null;
      if (BattleInput.SelectedModel != m_lastSelectedEntity)
      {
        m_lastSelectedEntity = BattleInput.SelectedModel;
        Game.SoundPlayer.PlayOneShot(m_sndSelected);
      }
      BattleStatistics.Actions++;
      if (m_selectedEntityMarker == null)
      {
        m_selectedEntityMarker = World.Models.Create(m_prfbSelectedEntity);
      }
      m_selectedEntityMarker.Position =
        new FixedVector3(BattleInput.SelectedModel.Position.x, BattleInput.SelectedModel.Position.y, Global.Consts.Battle.OtherObjects.BuildingSelectMarker.PosZ);
      m_selectedEntityMarker.Scale = BattleInput.SelectedModel.Radius * Global.Consts.Battle.OtherObjects.BuildingSelectMarker.Scale;

      FixedPoint fEffectiveFireRange = levelObjSoul == null ? 0 : levelObjSoul.GetEffectiveFireRange();
      if (fEffectiveFireRange == 0.0f && m_selectedTowerRange != null)
      {
        World.Models.Destroy(m_selectedTowerRange);
        m_selectedTowerRange = null;
      }
      else if (fEffectiveFireRange > 0.0f)
      {
        if (m_selectedTowerRange == null)
        {
          m_selectedTowerRange = World.Models.Create(m_prfbSelectedTowerRange);
        }
        m_selectedTowerRange.Position =
          new FixedVector3(BattleInput.SelectedModel.Position.x, BattleInput.SelectedModel.Position.y, Global.Consts.Battle.OtherObjects.TowerRangeMarker.PosZ);
        m_selectedTowerRange.Scale = fEffectiveFireRange * Global.Consts.Battle.OtherObjects.TowerRangeMarker.Scale;
      }
      // The sell button is reconsidered only when the selected soul changes. The old button is
      // hidden, and a new one appears for the player's own building in the Normal state, never for
      // a castle, main camp, prop or unknown object.
      if (m_levelObjSoulWithSellBtn != levelObjSoul)
      {
        if (m_levelObjSoulWithSellBtn != null)
        {
          if (m_levelObjSoulWithSellBtn.GUI != null)
          {
            m_levelObjSoulWithSellBtn.GUI.SellButton.Hide();
          }
          m_levelObjSoulWithSellBtn = null;
        }
        if (levelObjSoul != null && levelObjSoul.LevelObjState == ELevelObjState.Normal && levelObjSoul.GUI != null)
        {
          ESide eSelectedSide = BattleInput.SelectedModel.Side;
          ELevelObj eSelectedLevelObj = levelObjModel == null ? ELevelObj.Unknown : levelObjModel.LevelObj;
          bool bSellBtnVisible = IsSellButtonVisible();
          if (eSelectedSide == SharedState.Side
          &&  eSelectedLevelObj != ELevelObj.Castle
          &&  eSelectedLevelObj != ELevelObj.MainCamp
          &&  eSelectedLevelObj != ELevelObj.Unknown
          &&  eSelectedLevelObj != ELevelObj.Prop)
          {
            if (bSellBtnVisible && !levelObjSoul.GUI.SellButton.IsVisible())
            {
              m_levelObjSoulWithSellBtn = levelObjSoul;
              levelObjSoul.GUI.SellButton.Show(RelatedButtons);
            }
          }
        }
      }
      WarriorModel warrior = BattleInput.SelectedModel as WarriorModel;
      EWarrior eWarriorType = warrior == null ? EWarrior.Unknown : warrior.Warrior;
      if (eWarriorType != EWarrior.Unknown
      && BattleInput.StylusDownReason != BattleInput.EStylusDownReason.Drag
      && BattleInput.StylusDownReason != BattleInput.EStylusDownReason.DragOrSelect)
      {
        CameraSoul.MoveToLookAtEntity(BattleInput.SelectedModel);
      }
    }
    else
    {
      m_lastSelectedEntity = null;
      if (m_selectedEntityMarker != null)
      {
        World.Models.Destroy(m_selectedEntityMarker);
        m_selectedEntityMarker = null;
      }
      if (m_selectedTowerRange != null)
      {
        World.Models.Destroy(m_selectedTowerRange);
        m_selectedTowerRange = null;
      }
      if (m_levelObjSoulWithSellBtn != null)
      {
        if (m_levelObjSoulWithSellBtn.GUI != null)
        {
          m_levelObjSoulWithSellBtn.GUI.SellButton.Hide();
        }
        m_levelObjSoulWithSellBtn = null;
      }
    }
  }

  #region Damage Building

  /// <summary>
  /// Broker advances for each successful sale of the selected building.
  /// </summary>
  public void TrySellSelectedBuilding()
  {
    LevelObjModel selectedBuilding = BattleInput.SelectedModel as LevelObjModel;
    if (TrySellBuilding(selectedBuilding))
    {
      SharedState.Achievements.Find(EOrderAchievementType.Broker).Progress += 1;
    }
  }

  public bool TrySellBuilding(LevelObjModel building)
  {
    bool bCanSell = CanSellBuilding(building);
    if (bCanSell)
    {
      SellBuilding(building);
    }
    return bCanSell;
  }

  /// <summary>
  /// Refuses null, zero-health, unknown and main buildings, buildings not in the Normal state, and
  /// buildings with warriors waiting or spawning.
  /// </summary>
  public bool CanSellBuilding(LevelObjModel levelObjModel)
  {
    if (levelObjModel == null)
    {
      return false;
    }
    if (levelObjModel.HealthNow == 0.0f || levelObjModel.HealthMax == 0.0f)
    {
      return false;
    }

    ELevelObj eLevelObj = levelObjModel.LevelObj;
    if (eLevelObj == ELevelObj.Unknown ||
        eLevelObj == ELevelObj.Castle ||
        eLevelObj == ELevelObj.MainCamp)
    {
      return false;
    }

    LevelObjSoul burningSoul = levelObjModel.Soul;
    if (burningSoul == null)
    {
      return false;
    }

    if (burningSoul.LevelObjState != ELevelObjState.Normal)
    {
      return false;
    }
    
    bool bHasWarriors = burningSoul.AllWarriorsSpawning.List.Count + burningSoul.AllWarriorsWaiting.List.Count > 0;
    if (bHasWarriors)
    {
      return false;
    }
    
    return true;
  }

  /// <summary>
  /// Refunds food of the building's side: cost × level × SellMult × health ratio, rounded and at
  /// least 1. Cost 100, level 2, SellMult 0.5 and 75 % health give 75. Only buildings of the
  /// player's side show a flying text. Callers check CanSellBuilding first, and HealthMax must be
  /// nonzero.
  /// </summary>
  public void SellBuilding(LevelObjModel building)
  {
    FixedPoint fBaseCost = (FixedPoint)SharedState.ItemManager.GetBuildingCost(building.LevelObj);
    FixedPoint fHealthRatio = building.HealthNow / building.HealthMax;
    int nGainedResources = Math.Max(1, MathFixed.RoundToInt(fBaseCost * building.Soul.Level * Global.Consts.Battle.LevelObjs.SellMult * fHealthRatio));
    
    EBattleResource eResourceType = building.Side == ESide.Order ? EBattleResource.OrderFood : EBattleResource.ChaosFood;
    GameResourcesCurrent.IncrementTowardsMax(eResourceType, nGainedResources);
    if (SharedState.Side == building.Side)
    {
      FlyingResourcesText text = World.FlyingResourcesTexts.Create();
      FixedVector3 vPosition = building.Position + new FixedVector3(0, 0, building.Height);
      text.Setup(vPosition, eResourceType, Mathf.FloorToInt((float)nGainedResources));
    }
    
    building.Soul.HideGUI();
    building.Soul.Collapse();
    building.HealthNow = 0;
    MakeSureNoOneUsesLevelObj(building);
  }

  #endregion

  /// <summary>
  /// Pushes a 0..1 value away from 0.5 using the power 0.3 of its distance: 0.6 gives 0.5 +
  /// 0.2^0.3/2 ≈ 0.81, while 0, 0.5 and 1 stay put.
  /// </summary>
  protected FixedPoint LessInMiddle(FixedPoint fValue)
  {
    FixedPoint fFactor = (FixedPoint)(fValue < 0.5f ? -1 : 1);
    fValue = MathFixed.Pow((MathFixed.Abs(fValue - 0.5f) * 2), 0.30f) / 2 * fFactor + 0.5f;
    return fValue;
  }

  /// <summary>
  /// Summoned warriors always get 0.5. Others get a day-time value: Order reaches 1 in the middle
  /// of noon and 0 in the middle of night, and Chaos the reverse. GetStrongerMiddleEffect produces
  /// those peaks. The value then moves toward 1 by level progress times
  /// TopLevelCombatEffectivenessMult: 0.4 with a product of 0.5 becomes 0.7.
  /// </summary>
  public FixedPoint GetCombatEffectiveness(ESide eSide, FixedPoint fLevelProgress, bool bSummoned)
  {
    FixedPoint fTimeEffectiveness = 0.0f;
    if (bSummoned)
    {
      return 0.5f;
    }
    if (eSide == ESide.Order)
    {
      switch (BattleTime.CurrentDayTime)
      {
        case EDayTime.Morning:
          fTimeEffectiveness = MathFixed.Lerp(Global.Consts.Battle.Time.CombatEffectivenessLow, Global.Consts.Battle.Time.CombatEffectivenessHigh, BattleTime.DayTimePhase.Value);
          break;
        case EDayTime.Noon:
          fTimeEffectiveness = MathFixed.Lerp(Global.Consts.Battle.Time.CombatEffectivenessHigh, 1.0f, GetStrongerMiddleEffect(BattleTime.DayTimePhase.Value));
          break;
        case EDayTime.Evening:
          fTimeEffectiveness = MathFixed.Lerp(Global.Consts.Battle.Time.CombatEffectivenessHigh, Global.Consts.Battle.Time.CombatEffectivenessLow, BattleTime.DayTimePhase.Value);
          break;
        case EDayTime.Night:
          fTimeEffectiveness = MathFixed.Lerp(Global.Consts.Battle.Time.CombatEffectivenessLow, 0.0f, GetStrongerMiddleEffect(BattleTime.DayTimePhase.Value));
          break;
      }
    }
    else
    {
      switch (BattleTime.CurrentDayTime)
      {
        case EDayTime.Morning:
          fTimeEffectiveness = MathFixed.Lerp(Global.Consts.Battle.Time.CombatEffectivenessHigh, Global.Consts.Battle.Time.CombatEffectivenessLow, BattleTime.DayTimePhase.Value);
          break;
        case EDayTime.Noon:
          fTimeEffectiveness = MathFixed.Lerp(Global.Consts.Battle.Time.CombatEffectivenessLow, 0.0f, GetStrongerMiddleEffect(BattleTime.DayTimePhase.Value));
          break;
        case EDayTime.Evening:
          fTimeEffectiveness = MathFixed.Lerp(Global.Consts.Battle.Time.CombatEffectivenessLow, Global.Consts.Battle.Time.CombatEffectivenessHigh, BattleTime.DayTimePhase.Value);
          break;
        case EDayTime.Night:
          fTimeEffectiveness = MathFixed.Lerp(Global.Consts.Battle.Time.CombatEffectivenessHigh, 1.0f, GetStrongerMiddleEffect(BattleTime.DayTimePhase.Value));
          break;
      }
    }
    FixedPoint fExperienceBoost = MathFixed.Lerp(fTimeEffectiveness, 1.0f, fLevelProgress * Global.Consts.Battle.Time.TopLevelCombatEffectivenessMult);
    return fExperienceBoost;
  }

  /// <summary>
  /// Multiplayer uses 1 for both sides. Otherwise the player's side gets 1 minus the difficulty and
  /// the other side gets the difficulty: 0.7 gives 0.3 and 0.7.
  /// </summary>
  public FixedPoint GetDifficultyMult(ESide eSide)
  {
    if (Multiplayer)
    {
      return 1;
    }

    FixedPoint fDifficulty = SharedState.Side == eSide ? 1.0f - SharedState.Difficulty : SharedState.Difficulty;
    return fDifficulty;
  }

  /// <summary>
  /// Lerps warrior hit strength from WarriorHitStrengthMin to WarriorHitStrengthMax by the side's
  /// difficulty multiplier.
  /// </summary>
  public FixedPoint GetHitStrengthMult(ESide eSide)
  {
    FixedPoint fDifficultyFactor = GetDifficultyMult(eSide);
    FixedPoint fOpponentEasinessFactor = fDifficultyFactor;
    FixedPoint fMult = MathFixed.Lerp(Global.Consts.Battle.Difficulty.WarriorHitStrengthMin, Global.Consts.Battle.Difficulty.WarriorHitStrengthMax, fOpponentEasinessFactor);
    return fMult;
  }

  /// <summary>
  /// An attacking side retreats at no health; a defending side uses its retreat phase value.
  /// </summary>
  public FixedPoint GetWarriorRetreatHealth(ESide eSide)
  {
    if ((eSide == ESide.Order ? m_bSpawnOrderWarriors : m_bSpawnChaosWarriors))
    {
      return 0;
    }
    return eSide == ESide.Order ? m_orderRetreatPhase.Value : m_chaosRetreatPhase.Value;
  }

  /// <summary>
  /// 0 at both ends and 1 in the middle, with a broad top from the power 2.5: 0.25 gives 1 −
  /// 0.5^2.5 ≈ 0.82.
  /// </summary>
  protected FixedPoint GetStrongerMiddleEffect(FixedPoint fValue)
  {
    fValue = 1 - MathFixed.Pow(MathFixed.Abs((fValue - 0.5f) * 2), 2.5f);
    return fValue;
  }

  /// <summary>
  /// Returns true in every case, so only the checks in UpdateEntitySelection decide the sell
  /// button.
  /// </summary>
  protected bool IsSellButtonVisible()
  {
    return true;
  }

  /// <summary>
  /// Turns the scene's LevelObj-tagged objects into level-object models and destroys the scene
  /// objects. Sorting by a position hash makes creation order depend only on positions, not on the
  /// order Unity returns the objects. Afterwards both tiers come from the first castle and main
  /// camp, which must exist.
  /// </summary>
  protected void InitAllLevelObjs()
  {
    List<GameObject> allLevelObjsInMap = new List<GameObject>();
    foreach (GameObject levelObj in GameObject.FindGameObjectsWithTag("LevelObj"))
    {
      allLevelObjsInMap.Add(levelObj);
    }
    allLevelObjsInMap.Sort((GameObject objA, GameObject objB) =>
    {
      Vector3 vPositionA = new Vector3(objA.transform.position.x, objA.transform.position.z, 0);
      Vector3 vPositionB = new Vector3(objB.transform.position.x, objB.transform.position.z, 0);
      int nHashcodeA = Global.Math.GetPositionXYHashCode(vPositionA);
      int nHashcodeB = Global.Math.GetPositionXYHashCode(vPositionB);
      return nHashcodeA - nHashcodeB;
    });
    foreach (GameObject levelObj in allLevelObjsInMap)
    {
      LevelObjData levelObjData = levelObj.GetComponent<LevelObjData>();
      if (levelObjData == null)
      {
        continue;
      }
      // The scene's x and z become the game's x and y, and the scene's height becomes z. Rotation
      // comes from the y Euler angle.
      Vector3 position = new Vector3(levelObj.transform.position.x, levelObj.transform.position.z, levelObj.transform.position.y);
      FixedPoint fRotation = levelObj.transform.rotation.eulerAngles.y;
      LevelObjModel model = God.CreateLevelObj(levelObj.gameObject, levelObjData.m_level, position, fRotation);
      // The stored health fraction scales the starting health, rounded and never below 0.
      model.HealthNow = MathFixed.Max(0.0f, MathFixed.RoundToInt(model.HealthNow * levelObjData.m_health));
      if (model.LevelObj != ELevelObj.Unknown)
      {
        model.Soul.ShowGUI();
      }

      if (model.Side == ESide.Chaos)
      {
        // Chaos buildings get a random facing from Unity's generator.
        model.Rotation = UnityEngine.Random.Range(0.0f, 360.0f);
      }
      
      // Resource production starts from zero for every building.
      model.Soul.ResourceProductionPhase.Value = FixedPoint.Zero;
      Destroy(levelObj);
    }
    LevelObjModel castle = World.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
    m_nTiers.Add(ESide.Order, castle.Soul .Level);
    LevelObjModel mainCamp = World.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);
    m_nTiers.Add(ESide.Chaos, mainCamp.Soul.Level);

    if (!Multiplayer)
    {
      World.LevelObjs.RecalculateAllAITowerValues();
    }
  }

  /// <summary>
  /// Runs only in multiplayer. It builds a separate item manager from the received shop data,
  /// restarts unique IDs at 1, and then does the level-object and camera setup that SetupWorld
  /// skipped.
  /// </summary>
  public void LateInitEverythingForMultiplayer(string strShopData)
  {
    if (Multiplayer)
    {
      SharedState.NetworkItemManager = new ItemDataManager(SharedState.Texts);
      SharedState.NetworkItemManager.SetItemsData(strShopData);
      SharedState.ItemManager.NetworkItemManager = SharedState.NetworkItemManager;

      Model.NextUniqueID = 1;
      InitAllLevelObjs();
      MoveCameraToLookAtMainBuilding();
      UpdateMarketplaceBuildingItemsUsageInMap();
      World.DeadWarriorSoulsManager.UpdateMainBuildingLevel(ELevelObj.Castle);
      World.DeadWarriorSoulsManager.UpdateMainBuildingLevel(ELevelObj.MainCamp);
    }
  }

  /// <summary>
  /// Creates the level-object, warrior and model managers. It pools one selection marker, one range
  /// ring and one spell range, plus MaxCountPerSide of each target marker, and allocates everything
  /// up front.
  /// </summary>
  protected void InitPoolsAndManagers(World world)
  {
    world.LevelObjs = new WorldLevelObjManager(this);
    Warriors = new WorldWarriorsManager(this);
    world.Models = new WorldModelManager(world);
    world.Models.InitPool(m_prfbSelectedEntity, 1);
    world.Models.InitPool(m_prfbSelectedTowerRange, 1);
    world.Models.InitPool(m_prfbSpellRange, 1);
    world.Models.InitPool(m_prfbTargetBuilding, Global.Consts.Battle.LevelObjs.MaxCountPerSide);
    world.Models.InitPool(m_prfbTargetBuildingTrap, Global.Consts.Battle.LevelObjs.MaxCountPerSide);
    world.Models.AllocateMax();
    world.FlyingResourcesTexts = new FlyingResourcesTexts(this, 50, 4);
    world.FlyingResourcesTexts.AllocateMax();
    world.SpellGlowManager = new SpellGlowManager(this);
  }
  
  /// <summary>
  /// HighPriest advances by the rounded faith gained.
  /// </summary>
  public void OnGainFaith(FixedPoint fFaith)
  {
    int nFaith = MathFixed.RoundToInt(fFaith);
    SharedState.Achievements.Find(EOrderAchievementType.HighPriest).Progress += nFaith;
  }
  /// <summary>
  /// Adds to CompletedMissionsList the index of each active mission that succeeded or is
  /// DoableOrWin and is not yet completed on this map. InitEndGame clears that list first and calls
  /// this only on campaign victories.
  /// </summary>
  protected void CheckMissionCompletion()
  {
    SharedState sharedState = SharedState;

    int nMap = sharedState.MapNumber; // Number

    MapMissions missions = sharedState.Side
      == ESide.Order ? sharedState.OrderMissionLists[nMap]
      : sharedState.ChaosMissionLists[nMap]; // Order/Chaos mission list on the current map

    int nCount = MissionStatus.GetActiveMissionsCount();
    for (int nMission = 0; nMission < nCount; ++nMission)
    {
      MissionStatus.EStatus eStatus = MissionStatus.GetStatus(nMission);
      if (eStatus == MissionStatus.EStatus.Success ||
          eStatus == MissionStatus.EStatus.DoableOrWin)
      {
        if (!missions.AllMissionsList[nMission].Completed) /* Not repeated completion of victory */
        {
          sharedState.CompletedMissionsList.Add(nMission); /* Add in the mission list */
        }
      }
    }
  }

  /// <summary>
  /// Counts completed missions on every map of the side, plus missions newly completed on the
  /// current map. The total needed is BattleMap.Count × MaxStars: 10 maps of 3 stars need 30.
  /// </summary>
  protected bool AllStarsCollectedForCurrentSide()
  {
    var bOrder = SharedState.Side == ESide.Order;

    int nStars = 0; /* Number of collected stars */
    int nStarsTotal = Global.Consts.Campaign.BattleMap.Count * Global.Consts.Campaign.MaxStars; /* total number of stars */
    for (int nMapIndex = 0; nMapIndex <= Global.Consts.Campaign.BattleMap.LastMapIndex; ++nMapIndex)
    {
      MapMissions missions = !bOrder ? SharedState.ChaosMissionLists[nMapIndex] : SharedState.OrderMissionLists[nMapIndex];
      for (int nMissionOnMap = 0; nMissionOnMap < Global.Consts.Campaign.MaxStars; ++nMissionOnMap)
      {
        if (missions.AllMissionsList[nMissionOnMap].Completed
            || (nMapIndex == SharedState.MapNumber && SharedState.CompletedMissionsList.Contains(nMissionOnMap)))
        {
          nStars++;
        }
      }
    }

    return nStars >= nStarsTotal;
  }

  /// <summary>
  /// True only when every Order warrior in the field, and every one spawning or waiting in the
  /// first castle, is at LevelCap. With no Order warriors it is true.
  /// </summary>
  protected bool AllOrderWarriorsMaxLevel()
  {
    foreach (WarriorModel warrior in Warriors.List(ESide.Order))
    {
      if (warrior.Soul.Level < Global.Consts.Battle.Warriors.LevelCap)
      {
        return false;
      }
    }
    LevelObjModel castle = World.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
    if (castle != null)
    {
      foreach (var warrior in castle.Soul.AllWarriorsSpawning.List)
      {
        if (warrior.Level < Global.Consts.Battle.Warriors.LevelCap)
        {
          return false;
        }
      }
      foreach (var warrior in castle.Soul.AllWarriorsWaiting.List)
      {
        if (warrior.Level < Global.Consts.Battle.Warriors.LevelCap)
        {
          return false;
        }
      }
    }
    return true;
  }

  /// <summary>
  /// Field warriors of the type plus those spawning and waiting in the side's first main building.
  /// </summary>
  protected int GetTotalWarriorsCount(EWarrior eWarrior)
  {
    int nWarriors = Warriors.List(eWarrior).Count;
    ESide eWarriorSide = ItemDataManager.GetWarriorSide(eWarrior);
    ELevelObj eMainBuilding = (ELevelObj) (eWarriorSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp);
    LevelObjModel mainBuilding = World.LevelObjs.FindFirstLevelObj(eMainBuilding);
    if (mainBuilding != null)
    {
      nWarriors += mainBuilding.Soul.AllWarriorsSpawning.GetCount(eWarrior);
      nWarriors += mainBuilding.Soul.AllWarriorsWaiting.GetCount(eWarrior);
    }
    return nWarriors;
  }

  /// <summary>
  /// Awards end-game achievements from the final state: which main buildings still stand, the
  /// surviving troop mix, duration, difficulty, day time and battle statistics. Most need the enemy
  /// main building gone. Braveheart, the duration counters and the two streaks are updated at every
  /// ending, and Veteran when either main building is down.
  /// </summary>
  protected void CheckEndGameAchievements()
  {
    ESide eSide = SharedState.Side;
    ESide eEnemySide = ItemDataManager.GetEnemySide(eSide);
    LevelObjModel enemyMainBuilding = World.LevelObjs.FindFirstLevelObj(eEnemySide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp);
    bool bEnemySlain = enemyMainBuilding == null || !enemyMainBuilding.IsAlive;
    LevelObjModel mainBuilding = World.LevelObjs.FindFirstLevelObj(eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp);
    bool bMainBuildingLost = mainBuilding == null || !mainBuilding.IsAlive;
    bool bNoEnemyBuildings = !World.LevelObjs.AnyBuildingsStanding(eEnemySide);
    bool bVictory = SharedState.LastGame == ELastGame.Victory;
    bool bNoMercenariesLeft = GetTotalWarriorsCount(EWarrior.Mercenary) == 0;
    bool bOnlyThreeMercenariesLeft = GetTotalWarriorsCount(EWarrior.Mercenary) <= 3;
    bool bOnlyFiveMercenariesLeft = GetTotalWarriorsCount(EWarrior.Mercenary) <= 5;
    bool bNoKnightsLeft = GetTotalWarriorsCount(EWarrior.Knight) == 0;
    // The "only" counts for knights, paladins, goblins and mutants need exactly that number, while
    // the mercenary ones accept that number or fewer.
    bool bOnlyTwoKnightsLeft = GetTotalWarriorsCount(EWarrior.Knight) == 2;
    bool bNoPaladinsLeft = GetTotalWarriorsCount(EWarrior.Paladin) == 0;
    bool bOnlyOnePaladinLeft = GetTotalWarriorsCount(EWarrior.Paladin) == 1;

    bool bNoGoblinsLeft = GetTotalWarriorsCount(EWarrior.Goblin) == 0;
    bool bOnlyTwoGoblinsLeft = GetTotalWarriorsCount(EWarrior.Goblin) == 2;
    bool bNoOrcsLeft = GetTotalWarriorsCount(EWarrior.Orc) == 0;
    bool bNoMutantsLeft = GetTotalWarriorsCount(EWarrior.Mutant) == 0;
    bool bOnlyOneMutantLeft = GetTotalWarriorsCount(EWarrior.Mutant) == 1;
    bool bAtLeastOnMutantAlive = GetTotalWarriorsCount(EWarrior.Mutant) >= 1;
    int nGameDurationInSeconds = MathFixed.RoundToInt(SharedState.TotalSecondsPlayed);
    bool bHighDifficulty = SharedState.LastDifficulty == EDifficulty.Unfair
    ||  SharedState.LastDifficulty == EDifficulty.Impossible;

    if (bNoEnemyBuildings)
    {
      if (bOnlyFiveMercenariesLeft
      &&  bNoKnightsLeft
      &&  bNoPaladinsLeft)
      {
        SharedState.Achievements.Find(EOrderAchievementType.Splendid).Progress += 1;
      }
      
      if (bOnlyTwoGoblinsLeft
      &&  bNoOrcsLeft
      &&  bNoMutantsLeft)
      {
        SharedState.Achievements.Find(EChaosAchievementType.Glory).Progress += 1;
      }
    }

    if (bEnemySlain)
    {
      bool bLastMap = SharedState.MapNumber == Global.Consts.Campaign.BattleMap.LastMapIndex; /* Last campaign map */
      if (bLastMap)
      {
        SharedState.Achievements.Find(EOrderAchievementType.Victor).Progress += 1;
        SharedState.Achievements.Find(EChaosAchievementType.Conqueror).Progress += 1;
        // Battle time in minutes. On the last map, TooEasy and PieceOfCake need 10 minutes or less
        // on Unfair or Impossible.
        FixedPoint fAchievementTime = m_battleTime.GetTimeAsSecondsFloat() / 60;
        if (fAchievementTime <= 10)
        {
          if (bHighDifficulty)
          {
            SharedState.Achievements.Find(EOrderAchievementType.TooEasy).Progress += 1;
            SharedState.Achievements.Find(EChaosAchievementType.PieceOfCake).Progress += 1;
          }
        }

      }      
      if (BattleStatistics.TargetingUsed == 0)
      {
        SharedState.Achievements.Find(EChaosAchievementType.TotalChaos).Progress += 1;
      }


      if (AllStarsCollectedForCurrentSide())
      {
        SharedState.Achievements.Find(EOrderAchievementType.YourMajesty).Progress += 1;
        SharedState.Achievements.Find(EChaosAchievementType.GloriousOverlord).Progress += 1;
      }

      if (bHighDifficulty)
      {
        if (bOnlyThreeMercenariesLeft
        &&  bNoKnightsLeft
        &&  bNoPaladinsLeft)
        {
          SharedState.Achievements.Find(EOrderAchievementType.BandOfThugs).Progress += 1;
        }
        if (bNoMercenariesLeft
        &&  bOnlyTwoKnightsLeft
        &&  bNoPaladinsLeft)
        {
          SharedState.Achievements.Find(EOrderAchievementType.KnightlyCouple).Progress += 1;
        }
      }
      if (bNoMercenariesLeft
      &&  bNoKnightsLeft
      &&  bOnlyOnePaladinLeft)
      {
        SharedState.Achievements.Find(EOrderAchievementType.Hero).Progress += 1;
      }
      if (bNoGoblinsLeft
      &&  bNoOrcsLeft
      &&  bOnlyOneMutantLeft)
      {
        SharedState.Achievements.Find(EChaosAchievementType.Nemesis).Progress += 1;
      }
      if (bNoOrcsLeft
      &&  bNoMutantsLeft)
      {
        SharedState.Achievements.Find(EChaosAchievementType.MightyMinions).Progress += 1;
      }

      if (BattleStatistics.PurchasedBuildings == 0)
      {
        SharedState.Achievements.Find(EChaosAchievementType.Berserk).Progress += 1;
      }

      if (AllOrderWarriorsMaxLevel())
      {
        SharedState.Achievements.Find(EOrderAchievementType.RoyalArmy).Progress += 1;
      }

      switch (m_battleTime.CurrentDayTime)
      {
        case EDayTime.Noon:
        {
          SharedState.Achievements.Find(EOrderAchievementType.SolarPowered).Progress += 1;
          SharedState.Achievements.Find(EChaosAchievementType.Everstrong).Progress += 1;

          break;
        }
        case EDayTime.Night:
        {
          SharedState.Achievements.Find(EOrderAchievementType.NightWatch).Progress += 1;
          SharedState.Achievements.Find(EChaosAchievementType.NightCrawlers).Progress += 1;

          break;
        }
      }
      if (BattleStatistics.LostUnits == 0)
      {
        SharedState.Achievements.Find(EOrderAchievementType.SafetyFirst).Progress += 1;
        if (SharedState.Side == ESide.Order)
        {
          if (bAtLeastOnMutantAlive)
          {
            SharedState.Achievements.Find(EOrderAchievementType.FlawlessTactics).Progress += 1;
          }
        }
      }

      if (nGameDurationInSeconds <= 180) // 3 Min
      {
        SharedState.Achievements.Find(EChaosAchievementType.Trivial).Progress += 1;
        SharedState.Achievements.Find(EChaosAchievementType.FastAndFurious).Progress += 1;

        var nTroopsPurchased = BattleStatistics.PurchasedGoblins +
                               BattleStatistics.PurchasedOrcs +
                               BattleStatistics.PurchasedMutants;
        if (nTroopsPurchased <= 5 && bHighDifficulty)
        {
          SharedState.Achievements.Find(EChaosAchievementType.Blitz).Progress += 1;
        }
      }

      if (BattleStatistics.CombatButtonClicks <= 1)
      {
        SharedState.Achievements.Find(EOrderAchievementType.Avalanche).Progress += 1;
        SharedState.Achievements.Find(EOrderAchievementType.Unstoppable).Progress += 1;
      }
      if (BattleStatistics.PlayerWasHeavilyAttacked)
      {
        SharedState.Achievements.Find(EOrderAchievementType.Phoenix).Progress += 1;
        SharedState.Achievements.Find(EChaosAchievementType.SecondWind).Progress += 1;
      }

      if (bNoMercenariesLeft && bNoKnightsLeft && bNoPaladinsLeft)
      {
        SharedState.Achievements.Find(EOrderAchievementType.Immortals).Progress += 1;
      }
      if (BattleStatistics.PurchasedGuardTowers == 0 && BattleStatistics.PurchasedCannonTowers == 0)
      {
        SharedState.Achievements.Find(EOrderAchievementType.OutOfAmmunition).Progress += 1;
      }
    }
    SharedState.Achievements.Find(EOrderAchievementType.Braveheart).Progress += 1;
    if (bMainBuildingLost || bEnemySlain)
    {
      SharedState.Achievements.Find(EOrderAchievementType.Veteran).Progress += 1;
    }

    // Lucky and Anihilator count consecutive victories: a defeat sets progress back to 0 until the
    // achievement is complete.
    if (!SharedState.Achievements.Find(EOrderAchievementType.Lucky).IsCompleted())
    {
      if (SharedState.LastGame == ELastGame.Victory)
      {
        SharedState.Achievements.Find(EOrderAchievementType.Lucky).Progress += 1;
      }
      else
      {
        SharedState.Achievements.Find(EOrderAchievementType.Lucky).Progress = 0;
      }
    }
    SharedState.Achievements.Find(EOrderAchievementType.Indoctrinated).Progress += nGameDurationInSeconds;
    SharedState.Achievements.Find(EChaosAchievementType.Possessed).Progress += nGameDurationInSeconds;
    if (bVictory && nGameDurationInSeconds > 20 * 60 /* If the game is more than 20 minutes - give achievement */)
    {
      SharedState.Achievements.Find(EOrderAchievementType.MasterCamper).Progress += 1;
    }
    if (!SharedState.Achievements.Find(EChaosAchievementType.Anihilator).IsCompleted())
    {
      if (bVictory)
      {
        SharedState.Achievements.Find(EChaosAchievementType.Anihilator).Progress += 1;
      }
      else
      {
        SharedState.Achievements.Find(EChaosAchievementType.Anihilator).Progress = 0;
      }
    }
  }
  
  /// <summary>
  /// Starts the end of the game once. The first call stores the end screen assets, records time
  /// played, checks achievements outside tutorials, stops survival, leaves pause and sets EndGame.
  /// Later calls only clear the completed mission list and, in AI-only matches, log again.
  /// </summary>
  public void InitEndGame(FastTexture texEndGameMain, FastTexture texEndGameText, AudioClip sndEndGame)
  {
    if (SharedState.GameType == EGameType.AIAutomatch)
    {
      // Logs the match length in minutes with one decimal, using 6-second ticks: 150 seconds give
      // 25 ticks, printed as 2.5.
      var iOneTickIs = 6;
      int iTotalTicksBattled = MathFixed.RoundToInt(BattleTime.GetTimeAsSecondsFloat() / iOneTickIs);
      string sTimeBattled = (iTotalTicksBattled / 10) + "." + (iTotalTicksBattled % 10);
      Debug.Log(SharedState.Side + " " + SharedState.LastGame + " after " + sTimeBattled + " mins.");
    }
    SharedState.CompletedMissionsList.Clear();
    if (m_texEndGameMain == null)
    {
      m_sndEndGame      = sndEndGame;
      m_texEndGameMain = texEndGameMain;
      m_texEndGameText = texEndGameText;
      UpdateSharedStateOnEndGame();
      if (!IsTutorialEnabled())
      {
        CheckEndGameAchievements();
        // Mission completion is only checked for campaign victories, which are recognised by the
        // victory fanfare.
        if (sndEndGame == m_sndFanfareVictory && SharedState.GameType == EGameType.Campaign)
        {
          CheckMissionCompletion();
        }
      }
      
      m_fTimeToSurvive = 0;

      // Resuming first restores music and animations before EndGame is set.
      if (GameState == EGameState.Paused)
      {
        ResumeGame();
      }
      GameState = EGameState.EndGame;
      // A held stylus is released for one input update with zero time and then marked down again.
      if (Game.Stylus.IsDown)
      {
        Game.Stylus.IsDown = false;
        BattleInput.Update(0);  // Update only, without multitouch, this is done once
        Game.Stylus.IsDown = true;
      }
      SetDebugTimeMult(1);
      
      if (Tutorial != null)
      {
        Tutorial.CinematicStrips.Visible = false;
        Tutorial.CinematicStrips.FastFwdEnabled = false;
      }

      // The overlay now follows the before-fade phase at 0.65 alpha.
      m_overlay.PhaseBasicOverlayStrength = m_endGameBeforeFadePhase;
      m_overlay.AlphaMult = 0.65f;
      m_overlay.ForceShowBasic = true;
    }
  }

  /// <summary>
  /// Single player takes the time from the battle clock, multiplayer from the network movie length.
  /// A battle lasting at least SignificantBattleDuration sets PlayedSeriouslySinceLastBonus.
  /// </summary>
  public void UpdateSharedStateOnEndGame()
  {
    // On end of game, remember how long it took
    FixedPoint fSecondsPlayed = !Multiplayer ? m_battleTime.GetTimeAsSecondsFloat() : NetworkManager.GetMovieTotalLengthInSeconds();
    SharedState.TotalSecondsPlayed = fSecondsPlayed;
    if (fSecondsPlayed >= Global.Consts.Battle.SignificantBattleDuration)
    {
      SharedState.PlayedSeriouslySinceLastBonus = true;
    }
  }

  /// <summary>
  /// Projectile tails are drawn only when the world has an active camera, lit by the current
  /// brightness.
  /// </summary>
  public override void RenderParticles(World world)
  {
    if (world.ActiveCamera != null)
    {
      var activeCameraPosition = world.ActiveCamera.Position;
      m_projectilesTailRenderer.Render(ProjectilesManager, activeCameraPosition, Lights.Brightness);
    }
  }

  /// <summary>
  /// Scroll volume grows with auto-scroll speed above the threshold, reaching full 4000 above it,
  /// and is then multiplied by master volume. Threshold 500 and speed 2500 at master volume 1 give
  /// 0.5. It is silent while paused, frozen, dragging a marketplace item or after the game ends.
  /// </summary>
  protected void UpdateMarketplaceAudio()
  {
    FixedPoint fTreshold = Global.Consts.UI.Marketplace.AutoScrollSpeed;
    FixedPoint fScaledVolume = MathFixed.Min(1.0f, MathFixed.Max(0.0f, MathFixed.Abs(BattleInput.MarketplaceAutoScrollSpeed) - fTreshold) / 4000.0f);
    fScaledVolume *= SharedState.MasterSoundVolume;
    m_marketplaceScrollLoop.volume = !IsGamePaused() && !IsGameFrozen() &&
                                     BattleInput.StylusDownReason != BattleInput.EStylusDownReason.MarketplaceItem && GameState != EGameState.EndGame ? fScaledVolume.ToFloat() : 0.0f;
  }

  /// <summary>
  /// Regular targets use the building marker, Auto targets use the trap marker, and any other type
  /// returns null.
  /// </summary>
  public GameObject GetTargetPrefab(ETargetType eTargetType)
  {
    switch (eTargetType)
    {
      case ETargetType.Regular:
        return m_prfbTargetBuilding;
      case ETargetType.Auto:
        return m_prfbTargetBuildingTrap;
    }
    return null;
  }
}
