/*
 * Collects per-side battle figures and appends them as rows to a CSV file. The constructor picks a
 * stats folder, a fixed external path on Android devices and persistent data elsewhere, plus a
 * file name with the first free number suffix. WriteHeader then creates the file with its column
 * names, and each WriteStats call rewrites it with the old contents and one new row. The Get
 * methods read warriors and level objects from the battle's world, including warriors still
 * waiting in the side's main fortress. On Metro and web player builds no file is touched.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class Statistics
{
    private readonly string m_strFilePath;
    private readonly Battle m_battle;

    public Statistics(Battle battle, string strFileName)
    {
        m_battle = battle;

        m_strFilePath = Platform.IsUnityAndroid && !Platform.IsUnityEditor
                            ? "/mnt/sdcard/Stats/"
                            : Application.persistentDataPath + "/Stats/";

        if (!Platform.IsUnityMetro && !Platform.IsUnityWebPlayer)
        {
            Directory.CreateDirectory(m_strFilePath);
            m_strFilePath += strFileName;
            // Tries name0, name1 and so on until no .csv with that name exists. Each pass strips
            // the digits of the previous number, so going from 9 to 10 removes one character and
            // appends two.
            int nNumber = 0;
            m_strFilePath += nNumber;
            while (File.Exists(m_strFilePath + ".csv"))
            {
                m_strFilePath = m_strFilePath.Remove(m_strFilePath.Length - nNumber.ToString().Length);
                ++nNumber;
                m_strFilePath += nNumber;
            }
            // The extension is added only after a free name is found, and only on platforms with
            // file access.
            m_strFilePath += ".csv";
        }
    }

    /// <summary>
    /// Field warriors add their current health, and fortress warriors add their maximum health.
    /// Each value is cast to int, so fractions are dropped per warrior before the total is returned
    /// as FixedPoint.
    /// </summary>
    public FixedPoint GetWarriorHPSum(ESide side)
    {
        int nAmount = 0;
        foreach (WarriorModel wm in m_battle.Game.World.Warriors.List(side))
            nAmount += (int)wm.HealthNow;

        // The Order fortress is the Castle, and every other side's is the MainCamp. If none
        // exists, only field warriors count.
        LevelObjModel fortModel = m_battle.Game.World.LevelObjs.FindFirstLevelObj(side == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp);
        if (fortModel != null)
        {
            // All warriors in the fortress are still inside and have not left to resist
            foreach (WarriorInBuilding warriorInBuilding in fortModel.Soul.AllWarriorsWaiting.List)
                nAmount += (int)warriorInBuilding.HealthMax;
        }

        return nAmount;
    }

    /// <summary>
    /// Unlike the HP sum, dead warriors are skipped both in the field and in the fortress.
    /// </summary>
    public int GetWarriorCount(ESide side)
    {
        int nAmount = 0;
        foreach (WarriorModel wm in m_battle.Game.World.Warriors.List(side))
        {
            if (wm.IsAlive)
                ++nAmount;
        }

        LevelObjModel fortModel = m_battle.Game.World.LevelObjs.FindFirstLevelObj(side == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp);
        if (fortModel != null)
        {
            // All warriors in the fortress are still inside and have not left to resist
            foreach (WarriorInBuilding warriorInBuilding in fortModel.Soul.AllWarriorsWaiting.List)
            {
                if (warriorInBuilding.IsAlive)
                    ++nAmount;
            }
        }
        return nAmount;
    }

    public FixedPoint GetBuildingHPSum(ESide side)
    {
        int nAmount = 0;
        foreach (LevelObjModel lom in m_battle.Game.World.LevelObjs.List(side))
        {
            // BuildingPlace objects are left out of the health sum.
            if (lom.LevelObj != ELevelObj.BuildingPlace)
                nAmount += (int)lom.HealthNow;
        }

        return nAmount;
    }

    /// <summary>
    /// Counts every level object of the side except its BuildingPlace objects. For example, 12
    /// objects of which 4 are building places gives 8.
    /// </summary>
    public int GetBuildingCount(ESide side)
    {
        int nAmount = 0;
        foreach (LevelObjModel lom in m_battle.Game.World.LevelObjs.List(ELevelObj.BuildingPlace))
        {
            if (lom.Side == side)
                ++nAmount;
        }

        return m_battle.Game.World.LevelObjs.List(side).Count - nAmount;
    }

    public void WriteHeader()
    {
        if (!Platform.IsUnityMetro && !Platform.IsUnityWebPlayer)
        {
            // CreateText overwrites the file, so calling WriteHeader after WriteStats would
            // discard the rows already written.
            StreamWriter sr = File.CreateText(m_strFilePath);

            sr.WriteLine("\"P Warriors hp\",\"P Buildings hp\",\"P Total food produced\",\"P Total faith/rage produced\","
            + "\"E Warriors hp\",\"E Buildings hp\",\"E Total food produced\",\"E Total faith/rage produced\"");

            sr.Close();
        }
    }

    /// <summary>
    /// Rewrites the whole file on every call. The earlier text is read back and the new values are
    /// appended, each followed by a comma, so a row ends with a trailing comma. Because the earlier
    /// text ends with the newline from WriteLine, the new row starts on its own line.
    /// </summary>
    public void WriteStats(IEnumerable<string> stats)
    {
        if (!Platform.IsUnityMetro && !Platform.IsUnityWebPlayer)
        {
            string strTemp = !File.Exists(m_strFilePath) ? string.Empty : ReadStats();
            StreamWriter sr = File.CreateText(m_strFilePath);

            foreach (string str in stats)
                strTemp += str + ",";

            sr.WriteLine(strTemp);
            sr.Close();
        }
    }

    /// <summary>
    /// Returns the whole file as text, or an empty string on platforms without file access.
    /// </summary>
    protected string ReadStats()
    {
        if (!Platform.IsUnityMetro && !Platform.IsUnityWebPlayer)
        {
            string strTemp = string.Empty;
            StreamReader sr = File.OpenText(m_strFilePath);
            strTemp += sr.ReadToEnd();
            sr.Close();
            return strTemp;
        }
        return string.Empty;
    }
}
