/*
 * Runs a lockstep command stream for a two-sided multiplayer battle. Local actions become text
 * commands, which are joined by a separator and sent on the next Update. Received text is split
 * into commands, each filed under the frame number most recently announced by a Frame token.
 * ExecuteCommands advances one frame and replays only the commands filed for that frame, so
 * received actions run at the frame they were filed under. Start must be called before any method
 * that reads the battle or game.
 */
using System;
using System.Collections.Generic;

public class NetworkManager
{
    protected Battle m_battle;
    protected Game m_game;
    /// <summary>
    /// When true, CanPlay reports false however many frames are available.
    /// </summary>
    protected Boolean m_bForceStop = false;

    protected static readonly FixedPoint MAX_PING_TIME = 1;

    protected FixedPoint m_fLastCheckTime = 0;
    /// <summary>
    /// Multi-character separator placed between commands in one outgoing message; command text must
    /// not contain it, or splitting on receipt would cut a command apart.
    /// </summary>
    public static readonly String COMMAND_SEPARATOR = "]![";
    /// <summary>
    /// Outgoing commands gathered since the last Update, already joined with the separator.
    /// </summary>
    protected String m_strCommandsForSending = String.Empty;
    /// <summary>
    /// Starts at -1 so the first ExecuteCommands call processes frame 0.
    /// </summary>
    protected Int32 m_nCurrentFrame = -1;
    /// <summary>
    /// Highest frame announced by the received stream; -1 until the first Frame token arrives.
    /// </summary>
    protected Int32 m_nMovieLastFrame = -1;
    /// <summary>
    /// Received commands grouped by the frame they must run on; each list is removed after it runs.
    /// </summary>
    protected Dictionary<Int32, List<String>> m_strCommandsQueue = new Dictionary<int, List<string>>();

    #region Properties

    public Int32       CurrentFrame         { get { return m_nCurrentFrame; } }

    #endregion

    #region Methods

    public FixedPoint GetMovieAvailableInSeconds()
    {
        Int32 nFramesAvailableForPlay = m_nMovieLastFrame - m_nCurrentFrame;
        // Frames still ahead times the per-frame step; e.g. last frame 50 and current frame 20
        // give 30 steps, and the result goes negative once the current frame passes the last.
        FixedPoint fMoviePossibleLength = (FixedPoint)nFramesAvailableForPlay*Global.Consts.Battle.Physics.FixedUpdateStep.MultiplayerMovieFrames;
        return fMoviePossibleLength;
    }

    public FixedPoint GetMovieTotalLengthInSeconds()
    {
        FixedPoint fMovieLengthInSeconds = 0;
        // Stays 0 while no frame has been announced (-1) or only frame 0.
        if (m_nMovieLastFrame > 0)
        {
            fMovieLengthInSeconds = (FixedPoint)m_nMovieLastFrame*Global.Consts.Battle.Physics.FixedUpdateStep.MultiplayerMovieFrames;
        }
        return fMovieLengthInSeconds;
    }

    public void AddCommand(String strData)
    {
        // Add it to queue for later sending
        if (m_strCommandsForSending.Length > 0)
        {
            m_strCommandsForSending += NetworkManager.COMMAND_SEPARATOR;
        }
        m_strCommandsForSending += strData;
    }

    public void AddHireWarriorCommand(EWarrior eWarrior, FixedVector3 vPosition)
    {
        // Placement commands all take the form prefix + enum name + "@" + encoded position, which
        // ExecuteCommand splits at the '@'.
        String strPosition = Global.Math.GetEncodedPositionTo16bitInt(vPosition);
        AddCommand("Hire" + eWarrior + "@" + strPosition);
    }

    public void AddBuyBuildingCommand(ELevelObj eLevelObj, FixedVector3 vPosition)
    {
        String strPosition = Global.Math.GetEncodedPositionTo16bitInt(vPosition);
        AddCommand("Buy" + eLevelObj + "@" + strPosition);
    }

    public void AddEnchantBuildingCommand(EEnchantment eUpgrade, FixedVector3 vPosition)
    {
        String strPosition = Global.Math.GetEncodedPositionTo16bitInt(vPosition);
        AddCommand("Enchant" + eUpgrade + "@" + strPosition);
    }

    public void AddCastSpellCommand(ESpell eSpell, FixedVector3 vPosition)
    {
        String strPosition = Global.Math.GetEncodedPositionTo16bitInt(vPosition);
        AddCommand("Spell" + eSpell + "@" + strPosition);
    }

    public void AddSellBuildingCommand(FixedVector3 vPosition)
    {
        String strPosition = Global.Math.GetEncodedPositionTo16bitInt(vPosition);
        // Names the local side; the receiver reads exactly five characters after "Sell" as the
        // side and sells the nearest building of that side.
        AddCommand("Sell" + m_game.SharedState.Side + "@" + strPosition);
    }

    public void AddTargetBuildingCommand(Boolean bShouldTarget, Int32 nUniqueID)
    {
        // Targets are always looked up on the enemy side; the command is prefix + side + "-" +
        // unique ID.
        ESide eSide = ItemDataManager.GetEnemySide(m_game.SharedState.Side);
        String strTargetCommand = bShouldTarget ? "Target" : "Untarget";
        AddCommand(strTargetCommand + eSide + "-" + nUniqueID);
    }

    public void Start(Battle match, Game game)
    {
        m_battle = match;
        m_game = game;
    }

    public void StopLogging()
    {
    }

    public Boolean CanPlay()
    {
        // Playable only while the server reports playing, an announced frame is still ahead of the
        // current one, and no forced stop is set.
        return m_game.ActionServer.Playing && m_nMovieLastFrame > m_nCurrentFrame && !m_bForceStop;
    }

    protected void ExecuteCommand(String strCommand)
    {
        // Commands are tested in this order and the first match returns, so the prefix and
        // exact-name tests all run before the suffix tests for game end.
        if (strCommand.StartsWith("Hire") && strCommand.Length > 6)
        {
            // Find separator
            Int32 nSepPos = strCommand.IndexOf('@');
            // The name lies between the four-letter prefix and '@'; e.g. "HireX@P" gives type "X"
            // and position "P".
            String strWarriorType = strCommand.Substring(4, nSepPos - 4);
            String strPosition = strCommand.Substring(nSepPos + 1);
            FixedVector2 vPos = Global.Math.GetDecodedPositionFrom16bitInt(strPosition);
            FixedVector3 vPosition = new FixedVector3(vPos.x, vPos.y, 0);

            // Find what warrior to spawn
            for (Int32 i = 0; i < (int)EWarrior.MAX; i++)
            {
                EWarrior eWarrior = (EWarrior)i;
                if (strWarriorType.Equals(eWarrior.ToString()))
                {
                    ESide eWarriorSide = ItemDataManager.GetWarriorSide(eWarrior);
                    // Order warriors are bought from the castle and all others from the main camp;
                    // if that camp is missing the hire is dropped.
                    ELevelObj eCampType = (eWarriorSide == ESide.Order) ? ELevelObj.Castle : ELevelObj.MainCamp;
                    LevelObjModel lomClosestCamp = m_battle.Game.World.LevelObjs.FindFirstLevelObj(eCampType);
                    if (lomClosestCamp != null)
                    {
                        m_battle.TryPurchaseWarrior(eWarrior, vPosition, lomClosestCamp);
                    }
                    break;
                }
            }
            return;
        }
        
        if (strCommand.StartsWith("Buy") && strCommand.Length > 3)
        {
            // Find separator
            Int32 nSepPos = strCommand.IndexOf('@');
            String strBuildingType = strCommand.Substring(3, nSepPos - 3);
            String strPosition = strCommand.Substring(nSepPos + 1);

            // Find what building to spawn
            for (Int32 i = 0; i < (int)ELevelObj.MAX; i++)
            {
                ELevelObj eBuildingType = (ELevelObj)i;
                if (strBuildingType.Equals(eBuildingType.ToString()))
                {
                    FixedVector2 vPos = Global.Math.GetDecodedPositionFrom16bitInt(strPosition);
                    ESide eSide = ItemDataManager.GetLevelObjSide(eBuildingType);
                    // Castle and main camp resolve to the first such object; any other building
                    // goes to the nearest object of its side to the position.
                    LevelObjModel lomClosest = (eBuildingType == ELevelObj.Castle || eBuildingType == ELevelObj.MainCamp) ? m_game.World.LevelObjs.FindFirstLevelObj(eBuildingType) : m_game.World.LevelObjs.FindAnyNearestLevelObjToPos(vPos, eSide);

                    if (lomClosest != null)
                    {
                        FixedPoint fDistanceSqr = (vPos - (FixedVector2)lomClosest.Position).SqrMagnitude();
                        FixedPoint fEnchantDistance = lomClosest.Radius + Global.Consts.Battle.LevelObjs.LevelUp.IconDropDistance;
                        // Compares squared distances to avoid a square root; e.g. radius 2 plus
                        // drop distance 1 accepts points up to 3 units away, squared 9.
                        if (fDistanceSqr <= (fEnchantDistance * fEnchantDistance))
                        {
                            UnityEngine.GameObject prfbLevelObj = m_battle.GetLevelObjPrefab(eBuildingType);
                            Boolean bSuccessfulBuild = m_battle.TryBuild(prfbLevelObj, lomClosest);

                            if (bSuccessfulBuild)
                            {
                                m_battle.TargetingManager.UpdateTrapsVisualAutoTargeting();
                                m_battle.TargetingManager.UpdateTrapsEffectiveAutoTargeting();
                                break;
                            }
                            else
                            {
                                // A failed build refunds the final price of the matching
                                // marketplace item, with IncrementTowardsMax capping the resource
                                // at its maximum.
                                EMarketplaceItem eMarketplaceItem = Marketplace.GetMarketplaceItem(eBuildingType);
                                List<MarketplaceItem> allItems = m_battle.GUI.Marketplace.AllItems;
                                foreach(MarketplaceItem item in allItems)
                                {
                                    if (item.Item == eMarketplaceItem)
                                    {
                                        m_battle.GameResourcesCurrent.IncrementTowardsMax(item.Resource, item.FinalPrice);
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                    break;
                }
            }
            return;
        }
        
        if (strCommand.StartsWith("Enchant") && strCommand.Length > 9)
        {
            // Find separator
            Int32 nSepPos = strCommand.IndexOf('@');
            // "Enchant" is seven letters; e.g. "EnchantX@P" yields type "X".
            String strEnchantType = strCommand.Substring(7, nSepPos - 7);
            String strPosition = strCommand.Substring(nSepPos + 1);

            for (Int32 i = 0; i < (int)EEnchantment.MAX; i++)
            {
                EEnchantment eEnchantType = (EEnchantment)i;
                if (strEnchantType.Equals(eEnchantType.ToString()))
                {
                    FixedVector2 vPos = Global.Math.GetDecodedPositionFrom16bitInt(strPosition);
                    m_battle.ApplyEnchantAtPosition((FixedVector3)vPos, eEnchantType);
                    break;
                }
            }
            return;
        }

        if (strCommand.StartsWith("Spell") && strCommand.Length > 7)
        {
            // Find separator
            Int32 nSepPos = strCommand.IndexOf('@');
            // "Spell" is five letters, so the type starts at index 5 and runs up to the '@'.
            String strSpellType = strCommand.Substring(5, nSepPos - 5);
            String strPosition = strCommand.Substring(nSepPos + 1);

            for (Int32 i = 0; i < (int)ESpell.MAX; i++)
            {
                ESpell eSpellType = (ESpell)i;
                if (strSpellType.Equals(eSpellType.ToString()))
                {
                    FixedVector2 vPos = Global.Math.GetDecodedPositionFrom16bitInt(strPosition);
                    m_battle.ApplySpellAtPosition((FixedVector3)vPos, eSpellType);
                    break;
                }
            }
            return;
        }

        if (strCommand == "OrderAttack")
        {
            m_battle.SetSpawningWarriors(ESide.Order, true);
            return;
        }

        if (strCommand == "OrderDefend")
        {
            m_battle.SetSpawningWarriors(ESide.Order, false);
            return;
        }

        if (strCommand.StartsWith("Sell") && strCommand.Length > 12)
        {
            // Layout is "Sell" + five-letter side + "@" + position, so the side occupies indices 4
            // to 8 and the position starts at 10; any side other than "Order" is taken as Chaos.
            ESide eSellingBuildingSide = strCommand.Substring(4, 5).Equals("Order") ? ESide.Order : ESide.Chaos;
            String strPosition = strCommand.Substring(10);
            FixedVector2 vPos = Global.Math.GetDecodedPositionFrom16bitInt(strPosition);
            LevelObjModel lomClosest = m_game.World.LevelObjs.FindAnyNearestLevelObjToPos(vPos, eSellingBuildingSide);
            m_battle.TrySellBuilding(lomClosest);
            return;
        }
        
        if (strCommand.StartsWith("Target") || strCommand.StartsWith("Untarget"))
        {
            Boolean bShouldTarget = strCommand.StartsWith("Target") ? true : false;
            // Strips "Target" (6 letters) or "Untarget" (8), leaving side + "-" + ID; e.g.
            // "UntargetChaos-42" leaves "Chaos-42", giving side Chaos and ID 42.
            String strCommandNoPrefix = bShouldTarget ? strCommand.Substring(6) : strCommand.Substring(8);
            ESide eSideTo = strCommandNoPrefix.Substring(0, 5).Equals("Order") ? ESide.Order : ESide.Chaos;

            String strUniqueIDasString = strCommandNoPrefix.Substring(6);
            // Int32.Parse throws FormatException if the text after the dash is not a number.
            Int32 nUniqueID = Int32.Parse(strUniqueIDasString);

            // ATTENTION: 
            // If it's to be "random", then it mustn't be anything but levelObj!
            // It can't be "mob", etc. Because of this special case can we do as we do below!!!
            Model modelToTarget = null;
            // Search order is level objects of the named side, then neutral level objects, then
            // warriors of the named side and neutral warriors; the first match wins, and with no
            // match targeting is left unchanged.
            foreach(LevelObjModel levelObj in m_game.World.LevelObjs.List(eSideTo))
            {
                if (levelObj.UniqueID == nUniqueID)
                {
                    modelToTarget = levelObj;
                    break;
                }
            }
            if (modelToTarget == null)
            {
                foreach (LevelObjModel levelObj in m_game.World.LevelObjs.List(ESide.Neutral))
                {
                    if (levelObj.UniqueID == nUniqueID)
                    {
                        modelToTarget = levelObj;
                        break;
                    }
                }
            }
            if (modelToTarget == null)
            {
                foreach (WarriorModel warrior in m_game.World.Warriors.List(eSideTo))
                {
                    if (warrior.UniqueID == nUniqueID)
                    {
                        modelToTarget = warrior;
                        break;
                    }
                }
            }
            if (modelToTarget == null)
            {
                foreach (WarriorModel warrior in m_game.World.Warriors.List(ESide.Neutral))
                {
                    if (warrior.UniqueID == nUniqueID)
                    {
                        modelToTarget = warrior;
                        break;
                    }
                }
            }
            if (modelToTarget != null)
            {
                m_battle.TargetingManager.SetEffectiveTargeting(modelToTarget, bShouldTarget);
            }
            return;
        }
        
        if (strCommand == "ChaosAttack")
        {
            m_battle.SetSpawningWarriors(ESide.Chaos, true);
            return;
        }

        if (strCommand == "ChaosDefend")
        {
            m_battle.SetSpawningWarriors(ESide.Chaos, false);
            return;
        }

        if (strCommand.StartsWith("Random"))
        {
            String strNumberAsString = strCommand.Substring(6);
            Int32 nNumber = Int32.Parse(strNumberAsString);
            // Both clients run this command at the same frame, so random draws after it start from
            // the same seed.
            Global.NetRandom.Seed = nNumber;
            return;
        }

        if (strCommand.StartsWith("ShopData"))
        {
            // Layout is "ShopData" + five-letter side + one further character + hex text from
            // index 14; only data from the other side is applied.
            ESide eOponent = strCommand.Substring(8, 5).Equals("Order") ? ESide.Order : ESide.Chaos;
            if (eOponent != m_game.SharedState.Side)
            {
                String strShopData = Global.Helper.ConvertHexToString(strCommand.Substring(14));
                m_battle.LateInitEverythingForMultiplayer(strShopData);
            }
            return;
        }

        if (strCommand.EndsWith("Surrender"))
        {
            // The first five characters name the sender; a surrender from any side but the local
            // one is a local victory.
            if (!strCommand.Substring(0, 5).Equals(m_game.SharedState.Side.ToString()))
            {
                m_game.ActionServer.Playing = false;
                m_battle.EndGameInVictory(true);
            }
            return;
        }

        if (strCommand.EndsWith("Won"))
        {
            // Won, Lost and Disconnect apply only when they name the local side; Disconnect ends
            // the game as a defeat for the side it names.
            if (strCommand.Substring(0, 5).Equals(m_game.SharedState.Side.ToString()))
            {
                m_game.ActionServer.Playing = false;
                m_battle.EndGameInVictory(true);
            }
            return;
        }

        if (strCommand.EndsWith("Lost"))
        {
            if (strCommand.Substring(0, 5).Equals(m_game.SharedState.Side.ToString()))
            {
                m_game.ActionServer.Playing = false;
                m_battle.EndGameInDefeat(true);
            }
            return;
        }

        if (strCommand.EndsWith("Disconnect"))
        {
            if (strCommand.Substring(0, 5).Equals(m_game.SharedState.Side.ToString()))
            {
                m_game.ActionServer.Playing = false;
                m_battle.EndGameInDefeat(true);
            }
            return;
        }
    }

    protected void ParseMessage(String strMessage)
    {
        // StringSplitOptions.None keeps empty pieces, so a doubled separator yields an empty
        // command that matches nothing in ExecuteCommand.
        String[] strCommands = strMessage.Split(new string[] { NetworkManager.COMMAND_SEPARATOR }, StringSplitOptions.None);

        foreach(String strCommand in strCommands)
        {
            // Frame tokens carry no action; they update the announced last frame, and every later
            // command in the message is filed under that number.
            if (strCommand.StartsWith("Frame") && strCommand.Length > 5)
            {
                // It is movie length info
                String strLastFrameNumberAsString = strCommand.Substring(5);
                m_nMovieLastFrame = Int32.Parse(strLastFrameNumberAsString);
            }
            else
            {
                // A timeout naming the local side is an immediate defeat and is never queued.
                if (strCommand.EndsWith("TimeOut"))
                {
                    // It is game end info
                    if (strCommand.Substring(0, 5).Equals(m_game.SharedState.Side.ToString()))
                    {
                        m_game.ActionServer.Playing = false;
                        m_battle.EndGameInDefeat(true);
                    }
                }
                else
                {
                    // It is command
                    if (!m_strCommandsQueue.ContainsKey(m_nMovieLastFrame))
                    {
                        // A list is created the first time a command arrives for a frame.
                        m_strCommandsQueue.Add(m_nMovieLastFrame, new List<string>());
                    }
                    m_strCommandsQueue[m_nMovieLastFrame].Add(strCommand);
                }
            }
        }
    }

    public void ExecuteCommands()
    {
        // Advances before looking up, so each call runs the frame after the previous one; frames
        // with no queued commands simply pass.
        m_nCurrentFrame++;

        if (m_strCommandsQueue.ContainsKey(m_nCurrentFrame))
        {
            List<String> strCommands = m_strCommandsQueue[m_nCurrentFrame];
            foreach (String strCommand in strCommands)
            {
                ExecuteCommand(strCommand);
            }
            // Removing the list after it runs leaves the queue holding only frames not yet
            // reached.
            m_strCommandsQueue.Remove(m_nCurrentFrame);
        }
    }

    public void Update(FixedPoint fDeltaTime)
    {
        // Received data is only parsed and queued here; nothing received runs until
        // ExecuteCommands reaches its frame.
        String strData = m_game.ActionServer.GetReceivedData();
        if (strData.Length > 0)
        {
            ParseMessage(strData);
        }
        if (m_strCommandsForSending.Length > 0)
        {
            m_game.ActionServer.SendData(m_strCommandsForSending);
            // Cleared after sending so each gathered command goes out exactly once.
            m_strCommandsForSending = String.Empty;
        }
    }

    #endregion

}
