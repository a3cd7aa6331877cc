/*
 * Saves and restores the game's shared state as one string, kept either in PlayerPrefs or sent to
 * and received from a server. Each public entry point sets m_strSave and then calls
 * ProcessAllVariables. On load, that method checks the string's checksum and splits it into
 * tag/value pairs in m_dictSaveData. It then walks a fixed list of SharedState fields through
 * type-specific Process*Variable helpers, each of which handles both directions: on save it
 * appends tag, marker and hex-encoded value to m_strSave; on load it looks up its tag and falls
 * back to a default when the tag is missing or the value does not parse. Arrays, missions and shop
 * offers are first flattened into comma lists with their own MD5 suffix, and only then hex-encoded
 * like any other value.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;


public partial class SharedStateManager
{
    /// <summary>
    /// Owner of the SharedState that every load and save reads from or writes into.
    /// </summary>
    protected Game m_game;
    /// <summary>
    /// Set from SharedState.Texts at the start of each ProcessAllVariables call. The mission and
    /// item-manager helpers pass it to their factories, so they only work after that assignment.
    /// </summary>
    protected Texts m_texts;

    /// <summary>
    /// Serves both directions. Before a load it holds the full checksummed input. During a save it
    /// starts empty and grows one tag/value pair per helper call, then gets the checksum appended
    /// at the end.
    /// </summary>
    protected string m_strSave;
    /// <summary>
    /// Separates a tag from its value and one pair from the next. A tag containing this sequence
    /// would shift every later pair when the string is split on load.
    /// </summary>
    protected static string m_strMarker = "]![";
    /// <summary>
    /// Filled only during a load, from the checksum-verified string. Each tag maps to its still
    /// hex-encoded value. Cleared at the start of every load, so a failed checksum leaves it empty
    /// and every variable takes its default.
    /// </summary>
    protected Dictionary<string, string> m_dictSaveData = new Dictionary<string, string>();

    /// <summary>
    /// Destination of the diagnostic lines written at the end of ProcessAllVariables.
    /// </summary>
    private static readonly ILogger Logger = Loggers.Null;

    /// <summary>
    /// Chooses which direction a single Process*Variable call runs, so one list of calls in
    /// ProcessAllVariables drives both saving and loading.
    /// </summary>
    protected enum EOperation
    {
        Save,
        Load
    }

    /// <summary>
    /// Only the game reference is stored here; m_texts and the save buffer are set later by the
    /// load and save calls.
    /// </summary>
    public SharedStateManager(Game game)
    {
        m_game = game;
    }

    /// <summary>
    /// Round-trips an int as the hex form of its decimal text. On load, a missing tag or any parse
    /// failure (bad hex, non-numeric text, overflow) assigns nDefaultValue instead of throwing.
    /// </summary>
    protected void ProcessIntVariable(ref int rnInt, string strTag, int nDefaultValue, EOperation eOperation)
    {
        switch (eOperation)
        {
            case EOperation.Load:
                try
                {
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        rnInt = int.Parse(Global.Helper.ConvertHexToString(m_dictSaveData[strTag]));
                    }
                    else
                    {
                        rnInt = nDefaultValue;
                    }
                }
                catch (Exception /*ex*/)
                {
                    rnInt = nDefaultValue;
                }
            break;

            case EOperation.Save:
                // Adds the marker only when something was already written, so the string never
                // starts with a separator. For example, saving A=5 then B=7 gives
                // "A]![hex(5)]![B]![hex(7)".
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(rnInt.ToString());
            break;
        }
    }

    /// <summary>
    /// Same as ProcessIntVariable, but reads and writes through MaskedInt.Set and Get instead of
    /// assigning the int directly.
    /// </summary>
    protected void ProcessMaskedIntVariable(ref MaskedInt rnMaskedInt, string strTag, int nDefaultValue, EOperation eOperation)
    {
        switch (eOperation)
        {
            case EOperation.Load:
                try
                {
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        rnMaskedInt.Set(int.Parse(Global.Helper.ConvertHexToString(m_dictSaveData[strTag])));
                    }
                    else
                    {
                        rnMaskedInt.Set(nDefaultValue);
                    }
                }
                catch (Exception /*ex*/)
                {
                    rnMaskedInt.Set(nDefaultValue);
                }
                break;

            case EOperation.Save:
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(rnMaskedInt.Get().ToString());
                break;
        }
    }

    /// <summary>
    /// Long counterpart of ProcessIntVariable. It is used for stored times, which
    /// ProcessAllVariables defaults to 0 when they are absent.
    /// </summary>
    protected void ProcessLongVariable(ref long rnLong, string strTag, long lDefaultValue, EOperation eOperation)
    {
        switch (eOperation)
        {
            case EOperation.Load:
                try
                {
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        rnLong = Convert.ToInt64(Global.Helper.ConvertHexToString(m_dictSaveData[strTag]));
                    }
                    else
                    {
                        rnLong = lDefaultValue;
                    }
                }
                catch (Exception /*ex*/)
                {
                    rnLong = lDefaultValue;
                }
            break;

            case EOperation.Save:
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(rnLong.ToString());
            break;
        }
    }

    /// <summary>
    /// Stores the string itself hex-encoded. Because of the encoding, the marker sequence inside
    /// the value does not break pair splitting on load. A missing tag or a failed decode yields
    /// strDefaultValue.
    /// </summary>
    protected void ProcessStringVariable(ref string rstrString, string strTag, string strDefaultValue, EOperation eOperation)
    {
        switch (eOperation)
        {
            case EOperation.Load:
                try
                {
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        rstrString = Global.Helper.ConvertHexToString(m_dictSaveData[strTag]);
                    }
                    else
                    {
                        rstrString = strDefaultValue;
                    }
                }
                catch (Exception /*ex*/)
                {
                    rstrString = strDefaultValue;
                }
            break;

            case EOperation.Save:
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(rstrString);
            break;
        }
    }

    /// <summary>
    /// Writes one side's progress array under the tag plus the side name, for example
    /// "Achievements" + "Order".
    /// </summary>
    protected void SaveAchievementsForOneSide(AchievementsCollection achievements, string strTag, ESide eSide)
    {
        int[] arrnProgresses = achievements.GetProgressValues(eSide);
        ProcessIntArrayVariable(ref arrnProgresses, strTag + eSide.ToString(), EOperation.Save);
    }

    /// <summary>
    /// Reads the current progress array only for its length: ProcessIntArrayVariable replaces it
    /// with a zeroed array of that length before filling it from the saved text. The result is
    /// pushed back with SetProgressValues, so a missing tag zeroes that side's progress.
    /// </summary>
    protected void LoadAchievementsForOneSide(AchievementsCollection achievements, string strTag, ESide eSide)
    {
        int[] arrnProgresses = achievements.GetProgressValues(eSide);
        ProcessIntArrayVariable(ref arrnProgresses, strTag + eSide.ToString(), EOperation.Load);
        achievements.SetProgressValues(eSide, arrnProgresses);
    }

    /// <summary>
    /// On load the collection is always rebuilt from the factory defaults first, so saved data only
    /// overlays progress values. An exception from the Order side's load skips the Chaos side,
    /// leaving it at its defaults.
    /// </summary>
    protected void ProcessAchievementsCollectionVariable(ref AchievementsCollection achievements, Texts texts, string strTag, EOperation eOperation)
    {
        switch (eOperation)
        {
            case EOperation.Load:
                achievements = AchievementFactory.GetDefaultAchievementsCollection(texts);
                try
                {
                    LoadAchievementsForOneSide(achievements, strTag, ESide.Order);
                    LoadAchievementsForOneSide(achievements, strTag, ESide.Chaos);
                }
                catch (Exception /*ex*/)
                {
                }
            break;

            case EOperation.Save:
                SaveAchievementsForOneSide(achievements, strTag, ESide.Order);
                SaveAchievementsForOneSide(achievements, strTag, ESide.Chaos);
            break;
        }
    }

    /// <summary>
    /// Saved as "0" or "1". On load any nonzero integer reads as true, and an unparsable value
    /// falls back to bDefaultValue.
    /// </summary>
    protected void ProcessBoolVariable(ref bool rbBool, string strTag, bool bDefaultValue, EOperation eOperation)
    {
        switch (eOperation)
        {
            case EOperation.Load:
                try
                {
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        rbBool = int.Parse(Global.Helper.ConvertHexToString(m_dictSaveData[strTag])) == 0 ? false : true;
                    }
                    else
                    {
                        rbBool = bDefaultValue;
                    }
                }
                catch (Exception /*ex*/)
                {
                    rbBool = bDefaultValue;
                }
                break;

            case EOperation.Save:
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(rbBool == false ? "0" : "1");
                break;
        }
    }

    /// <summary>
    /// Generic enum helper, stored as the integral value's decimal text. On load Enum.ToObject
    /// accepts any number, so unlike the Difficulty, BattleStart and Side helpers, a value outside
    /// the declared members is not replaced by the default.
    /// </summary>
    private void ProcessEnumVariable<TEnum>(ref TEnum reValue, string strTag, TEnum eDefaultValue, EOperation eOperation) where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        switch (eOperation)
        {
            case EOperation.Load:
                try
                {
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        int nEnumValue = int.Parse(Global.Helper.ConvertHexToString(m_dictSaveData[strTag]));
                        reValue = (TEnum)Enum.ToObject(typeof(TEnum), nEnumValue);
                    }
                    else
                    {
                        reValue = eDefaultValue;
                    }
                }
                catch (Exception /*ex*/)
                {
                    reValue = eDefaultValue;
                }
                break;

            case EOperation.Save:
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                string strValue = Global.Helper.GetEnumIntegralValue(reValue).ToString();
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(strValue);
                break;
        }
    }

    /// <summary>
    /// The result starts as the default and is overwritten only when the stored number equals a
    /// declared EDifficulty value. For example, a stored 99 that no member uses leaves
    /// eDefaultValue in place. When the tag is missing, nDifficulty starts as the default's own
    /// number, so the loop simply re-selects it.
    /// </summary>
    protected void ProcessDifficultyVariable(ref EDifficulty reDifficulty, string strTag, EDifficulty eDefaultValue, EOperation eOperation)
    {
        switch (eOperation)
        {
            case EOperation.Load:
                reDifficulty = eDefaultValue;
                try
                {
                    int nDifficulty = (int)eDefaultValue;
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        nDifficulty = int.Parse(Global.Helper.ConvertHexToString(m_dictSaveData[strTag]));
                    }
                    foreach (EDifficulty eDifficulty in Enum.GetValues(typeof(EDifficulty)))
                    {
                        if (((int )eDifficulty ) == nDifficulty)
                        {
                            reDifficulty = eDifficulty;
                            break;
                        }
                    }
                }
                catch (Exception /*ex*/)
                {
                    reDifficulty = eDefaultValue;
                }
            break;

            case EOperation.Save:
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(((int)reDifficulty).ToString());
            break;
        }
    }

    /// <summary>
    /// Same member-matching scheme as ProcessDifficultyVariable, applied to EBattleStartType.
    /// Unknown numbers keep the default.
    /// </summary>
    protected void ProcessBattleStartVariable(ref EBattleStartType reBattleStart, string strTag, EBattleStartType eDefaultValue, EOperation eOperation)
    {
        switch (eOperation)
        {
            case EOperation.Load:
                reBattleStart = eDefaultValue;
                try
                {
                    int nBattleStart = (int)eDefaultValue;
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        nBattleStart = int.Parse(Global.Helper.ConvertHexToString(m_dictSaveData[strTag]));
                    }
                    foreach (EBattleStartType eBattleStart in Enum.GetValues(typeof(EBattleStartType)))
                    {
                        if (((int)eBattleStart) == nBattleStart)
                        {
                            reBattleStart = eBattleStart;
                            break;
                        }
                    }
                }
                catch (Exception /*ex*/)
                {
                    reBattleStart = eDefaultValue;
                }
            break;

            case EOperation.Save:
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(((int)reBattleStart).ToString());
            break;
        }
    }

    /// <summary>
    /// Same member-matching scheme for ESide. The empty catch is enough here because reSide was
    /// already set to the default before the try.
    /// </summary>
    protected void ProcessSideVariable(ref ESide reSide, string strTag, ESide eDefaultValue, EOperation eOperation)
    {
        switch (eOperation)
        {
            case EOperation.Load:
                reSide = eDefaultValue;
                try
                {
                    int nSide = (int )eDefaultValue;
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        nSide = int.Parse(Global.Helper.ConvertHexToString(m_dictSaveData[strTag]));
                    }
                    foreach (ESide eSide in Enum.GetValues(typeof(ESide)))
                    {
                        if ((int)eSide == nSide)
                        {
                            reSide = eSide;
                            break;
                        }
                    }
                }
                catch (Exception /*ex*/)
                {
                }
            break;

            case EOperation.Save:
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(((int)reSide).ToString());
            break;
        }
    }

    /// <summary>
    /// On load the list is always rebuilt with one fresh MapMissions per entry in
    /// Global.Consts.Campaign.BattleMap, and the saved text only marks missions as completed. A
    /// missing tag or a bad checksum therefore leaves every mission in its factory state.
    /// </summary>
    protected void ProcessMissionsVariable(ref List<MapMissions> rMapMissionsList, string strTag, ESide eSide, EOperation eOperation)
    {
        switch (eOperation)
        {
            case EOperation.Load:
                int nMaxBattles = Global.Consts.Campaign.BattleMap.Count;
                rMapMissionsList = new List<MapMissions>(nMaxBattles);
                for (int ixBattle = 0; ixBattle < nMaxBattles; ixBattle++)
                {
                    rMapMissionsList.Add(MapMissionsFactory.CreateMapMissions(m_texts, eSide, ixBattle));
                }
                try
                {
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        UpdateMissionsFromString(rMapMissionsList, Global.Helper.ConvertHexToString(m_dictSaveData[strTag]) );
                    }
                }
                catch (Exception /*ex*/)
                {
                }
            break;

            case EOperation.Save:
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex( GetMissionsString( rMapMissionsList ) );
            break;
        }
    }

    /// <summary>
    /// Loading appends the still-valid saved offers to the existing rShopOffers.List, which is not
    /// cleared here, and then calls Cleanup. Saving calls Cleanup before serializing the list.
    /// </summary>
    protected void ProcessShopOffersVariable(ref ShopOffers rShopOffers, string strTag, EOperation eOperation)
    {
        switch (eOperation)
        {
            case EOperation.Load:
                try
                {
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        LoadShopOffersFromString(rShopOffers.List, Global.Helper.ConvertHexToString(m_dictSaveData[strTag]));
                        rShopOffers.Cleanup();
                    }
                }
                catch (Exception /*ex*/)
                {
                }
            break;

            case EOperation.Save:
                rShopOffers.Cleanup();
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(GetShopOffersString(rShopOffers.List));
            break;
        }
    }

    /// <summary>
    /// A load always starts from a new ItemDataManager, so a missing tag or failed parse leaves an
    /// empty manager rather than the previous one. A save creates one only when the reference is
    /// null.
    /// </summary>
    protected void ProcessItemDataManagerVariable(ref ItemDataManager rItemDataManager, string strTag, EOperation eOperation)
    {
        if (rItemDataManager == null || eOperation == EOperation.Load)
        {
            rItemDataManager = new ItemDataManager(m_texts);
        }
        switch (eOperation)
        {
            case EOperation.Load:
                try
                {
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        rItemDataManager.SetItemsData(Global.Helper.ConvertHexToString(m_dictSaveData[strTag]));
                    }
                }
                catch (Exception /*ex*/)
                {
                }
            break;

            case EOperation.Save:
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(rItemDataManager.GetDataString());
            break;
        }
    }

    /// <summary>
    /// Load keeps only the length of the existing array: it allocates a new all-false array of that
    /// size and sets true only the indexes listed in the saved text. The field must therefore
    /// already hold an array of the intended length before loading.
    /// </summary>
    protected void ProcessBoolArrayVariable(ref bool[] rBoolArray, string strTag, EOperation eOperation)
    {
        switch( eOperation )
        {
            case EOperation.Load:
                try
                {
                    rBoolArray = new bool[rBoolArray.Length];
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        UpdateBoolArrayFromString(rBoolArray, Global.Helper.ConvertHexToString(m_dictSaveData[strTag]) );
                    }
                }
                catch (Exception /*ex*/)
                {
                }
            break;

            case EOperation.Save:
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(GetBoolArrayString(rBoolArray));
            break;
        }
    }

    /// <summary>
    /// Like ProcessBoolArrayVariable, but the saved text lists every value in order. Load fills a
    /// fresh zeroed array of the existing length, so missing trailing values stay 0 and extra saved
    /// values are dropped.
    /// </summary>
    protected void ProcessIntArrayVariable(ref int[] rIntArray, string strTag, EOperation eOperation)
    {
        switch (eOperation)
        {
            case EOperation.Load:
                try
                {
                    rIntArray = new int[rIntArray.Length];
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        UpdateIntArrayFromString(rIntArray, Global.Helper.ConvertHexToString(m_dictSaveData[strTag]));
                    }
                }
                catch (Exception /*ex*/)
                {
                }
            break;

            case EOperation.Save:
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex( GetIntArrayString( rIntArray ) );
            break;
        }
    }

    /// <summary>
    /// Central walk over all persisted fields. For a load it first rebuilds m_dictSaveData; for a
    /// save it expects m_strSave to be empty on entry. The order of the helper calls fixes the
    /// layout of the saved string but does not matter on load, because lookups go by tag. Each tag
    /// must be unique, since a repeated tag on load overwrites the earlier value in the dictionary.
    /// </summary>
    protected void ProcessAllVariables(EOperation eOperation, bool bTakeAllVariables)
    {
        if( eOperation == EOperation.Load )
        {
            string strDataWithoutMd5;
            m_dictSaveData.Clear();
            // Only a string that passes the checksum is parsed. Otherwise the dictionary stays
            // empty, so fields with fixed defaults (0, empty, true) are reset and fields that use
            // their current value as the default keep it.
            if (!Global.Helper.FailedChecksumCheck(m_strSave, out strDataWithoutMd5))
            {
                string[] arrstrVariableValuePairs = strDataWithoutMd5.Split(new string[] { m_strMarker }, StringSplitOptions.None);
                // Pairs are read two items at a time. An odd count means a tag without its value,
                // and the whole input is then discarded rather than risk pairing tags with the
                // wrong values.
                if (arrstrVariableValuePairs.Length % 2 != 0)
                {
                    arrstrVariableValuePairs = new string[0];
                }
                for (int nIndex = 0; nIndex < arrstrVariableValuePairs.Length; nIndex += 2)
                {
                    string strVariableTag = arrstrVariableValuePairs[nIndex];
                    string strValue = arrstrVariableValuePairs[nIndex + 1];
                    m_dictSaveData[strVariableTag] = strValue;
                }
            }
        }

        SharedState sharedState = m_game.SharedState;

        // Texts must exist before the missions, item manager and achievements helpers run, because
        // they build objects from m_texts.
        if (sharedState.Texts == null)
        {
            sharedState.Texts = Game.SlowlyBuildAllTexts();
        }
        m_texts = sharedState.Texts;

        // Passing the field's current value as its default means a tag missing from the loaded
        // data leaves the field unchanged rather than resetting it.
        ProcessIntVariable(ref sharedState.WonOrderMaps, "WonOrderMaps", sharedState.WonOrderMaps, eOperation);
        ProcessIntVariable(ref sharedState.WonChaosMaps, "WonChaosMaps", sharedState.WonChaosMaps, eOperation);
        ProcessBoolVariable(ref sharedState.CompletedLastOrderBattle, "CompletedLastOrderBattle", sharedState.CompletedLastOrderBattle, eOperation);
        ProcessBoolVariable(ref sharedState.CompletedLastChaosBattle, "CompletedLastChaosBattle", sharedState.CompletedLastChaosBattle, eOperation);
        ProcessDifficultyVariable(ref sharedState.LastDifficulty, "LastDifficulty", sharedState.LastDifficulty, eOperation);
        ProcessMaskedIntVariable(ref sharedState.PlayerGold, "PlayerGold", sharedState.PlayerGold.Get(), eOperation);
        ProcessMaskedIntVariable(ref sharedState.PlayerStars, "PlayerStars", sharedState.PlayerStars.Get(), eOperation);
        ProcessMaskedIntVariable(ref sharedState.PlayerDiamonds, "PlayerDiamonds", sharedState.PlayerDiamonds.Get(), eOperation);
        ProcessMissionsVariable(ref sharedState.OrderMissionLists, "OrderMissionLists", ESide.Order, eOperation);
        ProcessMissionsVariable(ref sharedState.ChaosMissionLists, "ChaosMissionLists", ESide.Chaos, eOperation);
        ProcessBoolVariable(ref sharedState.CompletedTutorial, "CompletedTutorial", sharedState.CompletedTutorial, eOperation);
        ProcessBattleStartVariable(ref sharedState.BattleStartType, "BattleStartType", sharedState.BattleStartType, eOperation);
        ProcessIntVariable(ref sharedState.GoldSpentOnPowerups, "GoldSpentOnPowerups", sharedState.GoldSpentOnPowerups, eOperation);
        ProcessSideVariable(ref sharedState.Side, "Side", sharedState.Side, eOperation);
        ProcessItemDataManagerVariable(ref sharedState.ItemManager, "ItemManager", eOperation);
        ProcessBoolVariable(ref sharedState.FacebookLoginRewarded, "FacebookLoginRewarded", sharedState.FacebookLoginRewarded, eOperation);
        ProcessBoolVariable(ref sharedState.TwitterLoginRewarded, "TwitterLoginRewarded", sharedState.TwitterLoginRewarded, eOperation);
        ProcessBoolVariable(ref sharedState.LastFacebookBoxChecked, "LastFacebookBoxChecked", sharedState.LastFacebookBoxChecked, eOperation);
        ProcessBoolVariable(ref sharedState.LastTwitterBoxChecked, "LastTwitterBoxChecked", sharedState.LastTwitterBoxChecked, eOperation);
        ProcessBoolArrayVariable(ref sharedState.OrderFacebookRewardedMapsArray, "OrderFacebookRewardedMapsArray", eOperation);
        ProcessBoolArrayVariable(ref sharedState.ChaosFacebookRewardedMapsArray, "ChaosFacebookRewardedMapsArray", eOperation);
        ProcessBoolArrayVariable(ref sharedState.OrderTwitterRewardedMapsArray, "OrderTwitterRewardedMapsArray", eOperation);
        ProcessBoolArrayVariable(ref sharedState.ChaosTwitterRewardedMapsArray, "ChaosTwitterRewardedMapsArray", eOperation);
        ProcessLongVariable(ref sharedState.LastVersionCheckTime, "LastVersionCheckTime", 0, eOperation);
        ProcessLongVariable(ref sharedState.BinaryDailyRewardStartLocalTime, "DailyRewardStartLocalTime", 0, eOperation);
        ProcessLongVariable(ref sharedState.BinaryDailyRewardStartServerTime, "DailyRewardStartServerTime", 0, eOperation);
        ProcessBoolVariable(ref sharedState.PlayedSeriouslySinceLastBonus, "PlayedSeriouslySinceLastBonus", false, eOperation);
        ProcessIntVariable(ref sharedState.DailyRewardDaysCompleted, "DailyRewardDayNum", 0, eOperation);
        ProcessStringVariable(ref sharedState.OneTimeOfferLastPrice, "OneTimeOfferLastPrice", string.Empty, eOperation);
        ProcessLongVariable(ref sharedState.RawOneTimeOfferStartLocalTime, "OneTimeOfferStartLocalTime", 0, eOperation);
        ProcessEnumVariable(ref sharedState.OneTimeOfferStartSide, "OneTimeOfferStartSide", ESide.Unknown, eOperation);
        ProcessBoolVariable(ref sharedState.OneTimeOfferEnded, "OneTimeOfferEnded", false, eOperation);
        ProcessBoolVariable(ref sharedState.DontAskToRateAgain, "DontAskToRateAgain", false, eOperation);
        ProcessLongVariable(ref sharedState.LastAskedToRateTime, "LastAskedToRateTime", 0, eOperation);
        ProcessStringVariable(ref sharedState.SpecialOfferAppUrl, "SpecialOfferAppUrl", string.Empty, eOperation);
        ProcessIntVariable(ref sharedState.SpecialOfferShowCount, "SpecialOfferShowCount", 0, eOperation);
        ProcessIntVariable(ref sharedState.NextSendMessageID, "NextSendMessageID", 1, eOperation);
        ProcessIntVariable(ref sharedState.ServerReceivedMessagesCount, "ServerReceivedMessagesCount", 0, eOperation);
        // The queue of unsent server messages is only part of the local save, never part of data
        // exchanged with the server.
        if (bTakeAllVariables)
        {
            ProcessStringVariable(ref sharedState.UnsentServerMessages, "UnsentServerMessages", string.Empty, eOperation);
            // After a load, the flat string is split into the linked list the rest of the game
            // uses. Empty pieces are dropped, so an empty string yields an empty list.
            if (eOperation == EOperation.Load)
            {
                sharedState.UnsentServerMessagesList.Clear();
                string[] arrstrMessages = sharedState.UnsentServerMessages.Split(new string[] { Global.Consts.MainServerCommunications.MessagesSeparator }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string strMessage in arrstrMessages)
                {
                    sharedState.UnsentServerMessagesList.AddLast(strMessage);
                }
            }
        }
        ProcessStringVariable(ref sharedState.FacebookID, "FacebookID", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.FacebookEmail, "FacebookEmail", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.PlayerID, "PlayerID", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.PlayerName, "PlayerName", string.Empty, eOperation);
        ProcessBoolVariable(ref sharedState.NotificationsEnabled, "NotificationsEnabled", true, eOperation);
        ProcessFixedPointVariable(ref sharedState.MasterMusicVolume, "MasterMusicVolume", Global.Consts.Audio.Volume.DefaultMasterMusic, eOperation);
        ProcessFixedPointVariable(ref sharedState.MasterSoundVolume, "MasterSoundVolume", Global.Consts.Audio.Volume.DefaultMasterSound, eOperation);
        ProcessIntArrayVariable(ref sharedState.TotalMarketplaceItemUses, "TotalMarketplaceItemUses", eOperation);
        ProcessLongVariable(ref sharedState.LastSpecialOfferTime, "LastSpecialOfferTime", 0, eOperation);
        ProcessStringVariable(ref sharedState.PendingPurchaseNotifications, "PendingPurchaseNotifications", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.ReceivedGifts, "ReceivedGifts", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.LastPrices, "LastPrices", string.Empty, eOperation);
        ProcessLongVariable(ref sharedState.TrippleOfferValidUntil, "TrippleOfferValidUntil", 0, eOperation);
        ProcessBoolVariable(ref sharedState.ShowShareWithFriends, "ShowShareWithFriends", true, eOperation);
        ProcessBoolVariable(ref sharedState.ShowSelectDifficulty, "ShowSelectDifficulty", true, eOperation);
        ProcessBoolVariable(ref sharedState.ShowClickOnShopFirstTime, "ShowClickOnShopFirstTime", true, eOperation);
        ProcessBoolVariable(ref sharedState.ShowClickOnShopOffer, "ShowClickOnShopOffer", false, eOperation);
        ProcessShopOffersVariable(ref sharedState.ShopOffers, "ShopOffers", eOperation);
        ProcessStringVariable(ref sharedState.PrivatePassword, "PrivatePassword", string.Empty, eOperation);
        ProcessIntVariable(ref sharedState.TotalAutomatchVictories, "TotalAutomatchVictories", 0, eOperation);
        ProcessIntVariable(ref sharedState.TotalAutomatchDefeats, "TotalAutomatchDefeats", 0, eOperation);
        ProcessIntVariable(ref sharedState.TotalPrivateVictories, "TotalPrivateVictories", 0, eOperation);
        ProcessIntVariable(ref sharedState.TotalPrivateDefeats, "TotalPrivateDefeats", 0, eOperation);
        ProcessBoolVariable(ref sharedState.PurchasedAnything, "PurchasedAnything", sharedState.PurchasedAnything, eOperation);
        ProcessStringVariable(ref sharedState.PendingPurchaseItem, "PendingPurchaseItem", sharedState.PendingPurchaseItem, eOperation);
        ProcessAchievementsCollectionVariable(ref sharedState.Achievements, sharedState.Texts, "Achievements", eOperation);
        ProcessBoolVariable(ref sharedState.RewardForPreviousAchievements, "RewardForPreviousAchievements", true, eOperation);
        ProcessFixedPointVariable(ref sharedState.AverageFramesPerSecond, "AverageFramesPerSecond", (FixedPoint)0, eOperation);
        ProcessFixedPointVariable(ref sharedState.AverageFPSWeight, "AverageFPSWeight", (FixedPoint)0, eOperation);
        ProcessFixedPointVariable(ref sharedState.LastKnownDeviceLocationLatitude, "LastKnownDeviceLocationLatitude", (FixedPoint)0, eOperation);
        ProcessFixedPointVariable(ref sharedState.LastKnownDeviceLocationLongitude, "LastKnownDeviceLocationLongitude", (FixedPoint)0, eOperation);
        ProcessStringVariable(ref sharedState.LastKnownDeviceLocationCountry, "LastKnownDeviceLocationCountry", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.LastKnownDeviceLocationCity, "LastKnownDeviceLocationCity", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.OrderLastKnownCountriesWithScores, "OrderLastKnownCountriesWithScores", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.OrderLastKnownCountryCitiesWithScores, "OrderLastKnownCountryCitiesWithScores", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.OrderPlayerContributionCountriesWithScores, "OrderPlayerContributionCountriesWithScores", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.OrderPlayerContributionCountryCitiesWithScores, "OrderPlayerContributionCountryCitiesWithScores", string.Empty, eOperation);
        ProcessLongVariable(ref sharedState.OrderLastRefreshTimeForAllCountries, "OrderLastRefreshTimeForAllCountries", 0, eOperation);
        ProcessStringVariable(ref sharedState.OrderLastRefreshTimesByCountries, "OrderLastRefreshTimesByCountries", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.ChaosLastKnownCountriesWithScores, "ChaosLastKnownCountriesWithScores", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.ChaosLastKnownCountryCitiesWithScores, "ChaosLastKnownCountryCitiesWithScores", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.ChaosPlayerContributionCountriesWithScores, "ChaosPlayerContributionCountriesWithScores", string.Empty, eOperation);
        ProcessStringVariable(ref sharedState.ChaosPlayerContributionCountryCitiesWithScores, "ChaosPlayerContributionCountryCitiesWithScores", string.Empty, eOperation);
        ProcessLongVariable(ref sharedState.ChaosLastRefreshTimeForAllCountries, "ChaosLastRefreshTimeForAllCountries", 0, eOperation);
        ProcessStringVariable(ref sharedState.ChaosLastRefreshTimesByCountries, "ChaosLastRefreshTimesByCountries", string.Empty, eOperation);


        // Runs after both saves and loads and reports the location fields plus the values of the
        // CurrentSide* members.
        Logger.Log("eOperation: " + eOperation);
        Logger.Log("LastKnownDeviceLocationLatitude: " + sharedState.LastKnownDeviceLocationLatitude);
        Logger.Log("LastKnownDeviceLocationLongitude: " + sharedState.LastKnownDeviceLocationLongitude);
        Logger.Log("LastKnownDeviceLocationCountry: " + sharedState.LastKnownDeviceLocationCountry);
        Logger.Log("LastKnownDeviceLocationCity: " + sharedState.LastKnownDeviceLocationCity);
        Logger.Log("LastKnownCountriesWithScores: " + sharedState.CurrentSideLastKnownCountriesWithScores);
        Logger.Log("LastKnownCountryCitiesWithScores: " + sharedState.CurrentSideLastKnownCountryCitiesWithScores);
        Logger.Log("PlayerContributionCountriesWithScores: " + sharedState.CurrentSidePlayerContributionCountriesWithScores);
        Logger.Log("PlayerContributionCountryCitiesWithScores: " + sharedState.CurrentSidePlayerContributionCountryCitiesWithScores);
        Logger.Log("LastRefreshTimeForAllCountries: " + sharedState.CurrentSideLastRefreshTimeForAllCountries);
        Logger.Log("LastRefreshTimesByCountries: " + sharedState.CurrentSideLastRefreshTimesByCountries);

        // The checksum covers the whole assembled string and is added last, so a load must verify
        // and strip it before splitting into pairs.
        if (eOperation == EOperation.Save)
        {
            m_strSave = Global.Helper.AddChecksumToString(m_strSave);
        }
    }

    /// <summary>
    /// Resets the buffer first because the Save path only appends. Passing false leaves
    /// UnsentServerMessages out of the returned string.
    /// </summary>
    public string GetSharedStateDataForSending()
    {
        m_strSave = string.Empty;
        ProcessAllVariables(EOperation.Save, false);
        return m_strSave;
    } //GetSharedStateDataForSending

    /// <summary>
    /// Writes the full state, including unsent server messages, to the PlayerPrefs key "Save".
    /// PlayerPrefs.Save then flushes it to storage instead of waiting for the application to quit.
    /// </summary>
    public void SaveSharedState()
    {
        m_strSave = string.Empty;
        ProcessAllVariables(EOperation.Save, true);
        PlayerPrefs.SetString("Save", m_strSave);
        PlayerPrefs.Save();
    } //SaveSharedState

    /// <summary>
    /// Reads the same "Save" key written by SaveSharedState. If the stored text fails its checksum,
    /// the load proceeds with an empty dictionary and every field falls back to its default.
    /// </summary>
    public void LoadSharedState()
    {
        m_strSave = PlayerPrefs.GetString("Save");
        ProcessAllVariables(EOperation.Load, true);
    } //LoadSharedState

    /// <summary>
    /// Server data never contains the unsent-message queue, because it was produced with
    /// bTakeAllVariables false. The local queue is therefore cleared explicitly afterwards rather
    /// than left over from before the load.
    /// </summary>
    public void LoadSharedStateFromServer(string strSharedStateData)
    {
        m_strSave = strSharedStateData;
        ProcessAllVariables(EOperation.Load, false);
        m_game.SharedState.UnsentServerMessages = String.Empty;
        m_game.SharedState.UnsentServerMessagesList.Clear();
    } //LoadSharedStateFromServer

    /// <summary>
    /// Lists the indexes of the true entries, comma-separated without spaces, followed by "=" and
    /// the MD5 of that list. For example, {false, true, false, true} becomes "1,3=" followed by the
    /// MD5 of "1,3".
    /// </summary>
    protected string GetBoolArrayString(bool[] bArray)
    { //Converts to string in format: "1, 3, 4 = 123abc"
        StringBuilder sbStringBuilder = new StringBuilder();
        int nIndex = 0;

        foreach (bool bBool in bArray)
        {
            if (bBool == true)
            {               
                if (sbStringBuilder.Length > 0)
                {
                    sbStringBuilder.Append(",");
                }
                sbStringBuilder.Append(nIndex);
            }
            nIndex++;
        }

        string strDataWithoutMD5 = sbStringBuilder.ToString();

        string strMD5 = Global.Helper.GetMd5Sum( strDataWithoutMD5 );
        sbStringBuilder.Append("=");
        sbStringBuilder.Append(strMD5);

        return sbStringBuilder.ToString();
    } //GetBoolArrayString

    /// <summary>
    /// Relies on FailedChecksumCheck to split off and verify the "=MD5" suffix written by
    /// GetBoolArrayString; a mismatch leaves the array untouched. Each listed index is set on its
    /// own, so a non-numeric or out-of-range entry is skipped by the catch without stopping the
    /// rest.
    /// </summary>
    protected void UpdateBoolArrayFromString(bool[] bArray, string strBools)
    { //The string must have the format: "1, 3, 4 = 123abc"
        string dataWithoutMD5;
        if (Global.Helper.FailedChecksumCheck(strBools, out dataWithoutMD5))
        {
            return;
        }

        string[] arrnIndexes = dataWithoutMD5.Split(new char[] { ',' });
        foreach (string strIndex in arrnIndexes)
        {
            try
            {
                bArray[int.Parse(strIndex)] = true;
            }
            catch (Exception /*ex*/)
            {
            }
        }
    } //UpdateBoolArrayFromString

    /// <summary>
    /// Writes every element in order, so the position in the list is the array index. For example,
    /// {3, 0, 12} becomes "3,0,12=" followed by the MD5 of "3,0,12".
    /// </summary>
    protected string GetIntArrayString(int[] nArray)
    { // Converts to string in format: "1112, 1322, 1403 = 123abc"
        StringBuilder sbStringBuilder = new StringBuilder();
        int nIndex = 0;

        foreach (int nInt in nArray)
        {
            if (sbStringBuilder.Length > 0)
            {
                sbStringBuilder.Append(",");
            }
            sbStringBuilder.Append(nInt);
            nIndex++;
        }

        string strDataWithoutMD5 = sbStringBuilder.ToString();

        string strMD5 = Global.Helper.GetMd5Sum(strDataWithoutMD5);
        sbStringBuilder.Append("=");
        sbStringBuilder.Append(strMD5);

        return sbStringBuilder.ToString();
    } //GetIntArrayString

    /// <summary>
    /// Values fill the array from index 0 and stop once it is full. An entry that fails to parse
    /// does not advance nIndex, so the next valid value takes its slot.
    /// </summary>
    protected void UpdateIntArrayFromString(int[] nArray, string strInts)
    { //The string must have the format: "1112, 1322, 1403 = 123abc"
        string strDataWithoutMD5;
        if (Global.Helper.FailedChecksumCheck(strInts, out strDataWithoutMD5))
        {
            return;
        }

        string[] arrnInts = strDataWithoutMD5.Split(new char[] { ',' });
        int nIndex = 0;
        foreach (string strIndex in arrnInts)
        {
            if (nIndex >= nArray.Length)
            {
                break;
            }
            try
            {
                int nInt = int.Parse(strIndex);
                nArray[nIndex++] = nInt;
            }
            catch (Exception /*ex*/)
            {
            }
        }
    } //UpdateIntArrayFromString

    /// <summary>
    /// Emits "battle:mission" index pairs for completed missions only, battles in list order and
    /// missions by their position in AllMissionsList. For example, missions 0 and 2 completed in
    /// battle 1 give "1:0,1:2" followed by "=" and its MD5.
    /// </summary>
    protected string GetMissionsString(List<MapMissions> mapMissionsList)
    { //Converts to string in format: "0:1, 1:0, 1:1, 1:2, 3:0 = 123abc"
        StringBuilder sbStringBuilder = new StringBuilder();
        int nIndex = 0;

        foreach (MapMissions mapMissions in mapMissionsList)
        {
            int nIndex2 = 0;
            foreach (Mission mission in mapMissions.AllMissionsList)
            {
                if (mission.Completed == true)
                {
                    if (sbStringBuilder.Length > 0)
                    {
                        sbStringBuilder.Append(",");
                    }
                    sbStringBuilder.Append(nIndex);
                    sbStringBuilder.Append(":");
                    sbStringBuilder.Append(nIndex2);
                }
                nIndex2++;
            }
            nIndex++;
        }

        string strDataWithoutMD5 = sbStringBuilder.ToString();

        string strMD5 = Global.Helper.GetMd5Sum(strDataWithoutMD5);
        sbStringBuilder.Append("=");
        sbStringBuilder.Append(strMD5);

        return sbStringBuilder.ToString();
    } //GetMissionsString

    /// <summary>
    /// Each offer becomes five colon-separated fields: discount, DateTime.ToBinary of the expiry,
    /// item number, currency number, and 1 or 0 for IsShown. Offers are separated by commas, and
    /// the MD5 suffix is added as in the other list formats.
    /// </summary>
    protected string GetShopOffersString(List<ShopOffer> shopOfferList)
    { //Converts to string in format: "10:25623871512431223:1001:1:0,50:2623871512431223:1801:0:1 = 123abc"
        StringBuilder sbStringBuilder = new StringBuilder();

        foreach (ShopOffer shopOffer in shopOfferList)
        {
            if (sbStringBuilder.Length > 0)
            {
                sbStringBuilder.Append(",");
            }

            sbStringBuilder.Append(shopOffer.PercentDiscount);
            sbStringBuilder.Append(":");
            sbStringBuilder.Append(shopOffer.TimeValidUntil.ToBinary().ToString());
            sbStringBuilder.Append(":");
            sbStringBuilder.Append((int)shopOffer.MarketplaceItem);
            sbStringBuilder.Append(":");
            sbStringBuilder.Append((int)shopOffer.Currency);
            sbStringBuilder.Append(":");
            sbStringBuilder.Append(shopOffer.IsShown ? 1 : 0);
        }

        string strDataWithoutMD5 = sbStringBuilder.ToString();

        string strMD5 = Global.Helper.GetMd5Sum(strDataWithoutMD5);
        sbStringBuilder.Append("=");
        sbStringBuilder.Append(strMD5);

        return sbStringBuilder.ToString();
    } //GetShopOffersString

    /// <summary>
    /// Only marks missions as completed and never clears a flag, so it relies on the caller's
    /// freshly built list. Pairs without exactly one colon, or with an index outside the list count
    /// or the missions-per-battle constant, are skipped. A parse error in one pair does not affect
    /// the others.
    /// </summary>
    protected void UpdateMissionsFromString(List<MapMissions> mapMissionList, string strMissions)
    { //The string must have the format: "0:1, 1:0, 1:1, 1:2, 3:0 = 123abc". The listed missions will be marked as completed.
        string dataWithoutMD5;
        if (Global.Helper.FailedChecksumCheck(strMissions, out dataWithoutMD5))
        {
            return;
        }

        int nMaxBattles = mapMissionList.Count;
        int nMaxMissionsPerBattle = Global.Consts.Battle.Missions.MissionsPerBattle;
        string[] arrstrBattleMissionPairs = dataWithoutMD5.Split(new char[] { ',' });
        foreach (string strBattleMissionPair in arrstrBattleMissionPairs)
        {
            try
            {
                string[] arrstrBattleMissionPait = strBattleMissionPair.Split(new char[] { ':' });
                if (arrstrBattleMissionPait.Length != 2)
                {
                    continue;
                }
                int nBattleIndex = int.Parse(arrstrBattleMissionPait[0]);
                int nMissionIndex = int.Parse(arrstrBattleMissionPait[1]);
                if (nBattleIndex >= 0 && nBattleIndex < nMaxBattles && nMissionIndex >= 0 && nMissionIndex < nMaxMissionsPerBattle)
                {
                    mapMissionList[nBattleIndex].AllMissionsList[nMissionIndex].Completed = true;
                }
            }
            catch (Exception /*ex*/)
            {
            }
        }
    } //UpdateMissionsFromString

    /// <summary>
    /// Rebuilds offers from the first four fields. An entry that does not split into exactly five
    /// parts is skipped. A currency number matching no EShopOfferCurrency member falls back to
    /// Gold, and the item number is cast without a check.
    /// </summary>
    protected void LoadShopOffersFromString(List<ShopOffer> shopOfferList, string strOffers)
    { //The string must have the format: "10:25623871512431223:1001:1:0, 50:2623871512431223:1801:0:1 = 123abc"
        string dataWithoutMD5;
        if (Global.Helper.FailedChecksumCheck(strOffers, out dataWithoutMD5))
        {
            return;
        }

        string[] arrOfferStrings = dataWithoutMD5.Split(new char[] { ',' });
        foreach (string strOffer in arrOfferStrings)
        {
            try
            {
                string[] arrstrOfferParts = strOffer.Split(new char[] { ':' });
                if (arrstrOfferParts.Length != 5)
                {
                    continue;
                }

                int nPercentDiscount = int.Parse(arrstrOfferParts[0]);
                long lTimeValidUntilBinary = long.Parse(arrstrOfferParts[1]);
                DateTime dtTimeValidUntil = DateTime.FromBinary(lTimeValidUntilBinary);
                EMarketplaceItem eMarketplaceItem = (EMarketplaceItem)int.Parse(arrstrOfferParts[2]);
                int nCurrency = int.Parse(arrstrOfferParts[3]);
                EShopOfferCurrency eShopOfferCurrency = EShopOfferCurrency.Gold;
                foreach (EShopOfferCurrency eCurrency in Enum.GetValues(typeof(EShopOfferCurrency)))
                {
                    if ((int)eCurrency == nCurrency)
                    {
                        eShopOfferCurrency = eCurrency;
                        break;
                    }
                }

                // Offers whose expiry is not later than the current local time are dropped, so an
                // expired offer is removed when the state is loaded.
                if (dtTimeValidUntil > DateTime.Now)
                {
                    shopOfferList.Add(new ShopOffer(
                        nPercentDiscount, dtTimeValidUntil, eMarketplaceItem, eShopOfferCurrency));
                }
            }
            catch (Exception /*ex*/)
            {
            }
        }
    } //LoadShopOffersFromString
} //SharedStateManager
