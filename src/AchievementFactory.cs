/*
 * Builds the default set of achievements for both sides and registers them in an
 * AchievementsCollection. GetDefaultAchievementsCollection creates an empty collection and fills
 * it through SetupOrderAchievements and then SetupChaosAchievements, each of which calls
 * AddNewAchievement once per achievement. AddNewAchievement derives text keys from the side and
 * the enum value, looks up the title and task text through Texts, builds an Achievement and hands
 * it to the collection, which files it by enum type. Texts must be ready before these calls,
 * because every text is read once here and passed to the Achievement constructor.
 */
using System;

public static class AchievementFactory
{
    /// <summary>
    /// Creates one achievement and adds it to the collection. The struct and IConvertible
    /// constraints let Convert.ToInt32 read the enum's numeric value, and the collection only
    /// stores values whose runtime type is EOrderAchievementType or EChaosAchievementType.
    /// nObjective is passed through unchanged as the achievement's target, and strGameCenterID
    /// becomes the key under which UpdateGameCenter later reports its percentage.
    /// </summary>
    public static void AddNewAchievement<TAvhievementType>(AchievementsCollection achievements, Texts texts, ESide eSide, EAchievmentGroup eGroup, TAvhievementType eType, int nObjective, string strGameCenterID) where TAvhievementType : struct, IConvertible
    {
        // Text keys are numbered from 1 while enum values are used as they are, so one is added;
        // an enum member whose underlying value is 4 yields index 5.
        int nIndex = Convert.ToInt32(eType) + 1;
        // The prefix joins the side's enum name with the index, so ESide.Chaos and index 5 give
        // "ChaosAchievement5"; Order and Chaos members with the same numeric value still get
        // distinct keys.
        string strAchivmentTextKeyPrefix = eSide.ToString() + "Achievement" + nIndex.ToString();

        // With the prefix above this becomes "ChaosAchievement5Title".
        string strTitleKey = strAchivmentTextKeyPrefix + "Title";
        // The title text is what the constructor receives as the short task.
        string strTask = texts.GetText(strTitleKey);

        // The "Task" key supplies the longer description passed as the detailed task.
        string strTaskKey = strAchivmentTextKeyPrefix + "Task";
        string strDetailedTask = texts.GetText(strTaskKey);

        // eType.ToString() gives the enum member's name, for example "Sage", which is passed as
        // the achievement's type string.
        Achievement achievement = new Achievement(eSide, eType.ToString(), eGroup, nObjective, strTask, strDetailedTask, strGameCenterID);
        // The collection sets the achievement's back-reference and files it by enum type; adding
        // the same enum value twice makes the underlying Dictionary.Add throw ArgumentException.
        achievements.Add(eType, achievement);
    }

    /// <summary>
    /// Registers fifty Order achievements, ten per group, in the order Novice, Duke, Emperor,
    /// Crusade, Duelist. The order of these calls matters beyond display: GetProgressValues and
    /// SetProgressValues store progress as a positional array built by enumerating the collection's
    /// dictionary, so moving, inserting or removing a call here can make previously saved values
    /// land on different achievements. Each entry's enum value also fixes its text keys, so
    /// renumbering the enum changes which texts are read.
    /// </summary>
    public static void SetupOrderAchievements(AchievementsCollection achievements, Texts texts)
    {
        // Every Novice entry uses an objective of 1; on the Order side, larger targets appear only
        // in the Crusade group and in two Duelist entries.
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Novice, EOrderAchievementType.Sage, 1, "com.talritec.battletowersuni.sage");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Novice, EOrderAchievementType.Architect, 1, "com.talritec.battletowersuni.architect");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Novice, EOrderAchievementType.Recruiter, 1, "com.talritec.battletowersuni.recruiter");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Novice, EOrderAchievementType.Enchanter, 1, "com.talritec.battletowersuni.enchanter");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Novice, EOrderAchievementType.Broker, 1, "com.talritec.battletowersuni.broker");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Novice, EOrderAchievementType.SolarPowered, 1, "com.talritec.battletowersuni.solarp");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Novice, EOrderAchievementType.SafetyFirst, 1, "com.talritec.battletowersuni.safetyf");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Novice, EOrderAchievementType.Avalanche, 1, "com.talritec.battletowersuni.avalanche");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Novice, EOrderAchievementType.Garrison, 1, "com.talritec.battletowersuni.garrison");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Novice, EOrderAchievementType.Splendid, 1, "com.talritec.battletowersuni.splendid");

        // Duke entries also use an objective of 1 throughout.
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duke, EOrderAchievementType.OneManArmy, 1, "com.talritec.battletowersuni.oneman");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duke, EOrderAchievementType.Survivor, 1, "com.talritec.battletowersuni.survivor");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duke, EOrderAchievementType.NightWatch, 1, "com.talritec.battletowersuni.nightwatch");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duke, EOrderAchievementType.TowerDefence, 1, "com.talritec.battletowersuni.td");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duke, EOrderAchievementType.SquadTactics, 1, "com.talritec.battletowersuni.st");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duke, EOrderAchievementType.Victor, 1, "com.talritec.battletowersuni.victor");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duke, EOrderAchievementType.Phoenix, 1, "com.talritec.battletowersuni.phoenix");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duke, EOrderAchievementType.UltimatePower, 1, "com.talritec.battletowersuni.ultimatep");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duke, EOrderAchievementType.Savior, 1, "com.talritec.battletowersuni.savior");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duke, EOrderAchievementType.Antidote, 1, "com.talritec.battletowersuni.antidote");

        // Each ID string must differ from every other one on the same side, because
        // UpdateGameCenter collects them as keys of one Dictionary, and a repeated ID would throw
        // there once both achievements are sent together.
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Emperor, EOrderAchievementType.TooEasy, 1, "com.talritec.battletowersuni.tooeasy");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Emperor, EOrderAchievementType.YourMajesty, 1, "com.talritec.battletowersuni.ymajesty");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Emperor, EOrderAchievementType.BandOfThugs, 1, "com.talritec.battletowersuni.bandoft");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Emperor, EOrderAchievementType.KnightlyCouple, 1, "com.talritec.battletowersuni.knightly");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Emperor, EOrderAchievementType.Hero, 1, "com.talritec.battletowersuni.hero");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Emperor, EOrderAchievementType.RoyalArmy, 1, "com.talritec.battletowersuni.royalarmy");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Emperor, EOrderAchievementType.AFK, 1, "com.talritec.battletowersuni.afk");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Emperor, EOrderAchievementType.FlawlessTactics, 1, "com.talritec.battletowersuni.flawless");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Emperor, EOrderAchievementType.YouShallNotPass, 1, "com.talritec.battletowersuni.yshall");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Emperor, EOrderAchievementType.BringItOn, 1, "com.talritec.battletowersuni.bringiton");

        // Crusade entries carry large cumulative objectives, from 10 up to 10000000; the objective
        // is an int, so any new target must stay within int range (at most 2147483647).
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Crusade, EOrderAchievementType.GrandArchitect, 1000, "com.talritec.battletowersuni.granda");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Crusade, EOrderAchievementType.RoyalRecruiter, 5000, "com.talritec.battletowersuni.royalr");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Crusade, EOrderAchievementType.Harbinger, 10, "com.talritec.battletowersuni.harbinger");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Crusade, EOrderAchievementType.HighPriest, 10000000, "com.talritec.battletowersuni.highp");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Crusade, EOrderAchievementType.Healer, 1000, "com.talritec.battletowersuni.healer");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Crusade, EOrderAchievementType.Tutor, 5000, "com.talritec.battletowersuni.tutor");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Crusade, EOrderAchievementType.Improver, 1000, "com.talritec.battletowersuni.improver");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Crusade, EOrderAchievementType.Indoctrinated, 180000, "com.talritec.battletowersuni.indoct");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Crusade, EOrderAchievementType.MightyTwins, 2000, "com.talritec.battletowersuni.mightyt");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Crusade, EOrderAchievementType.Liberator, 100, "com.talritec.battletowersuni.liberator");

        // Duelist mixes objectives of 1 with two counted ones, Lucky at 3 and Veteran at 100.
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duelist, EOrderAchievementType.Braveheart, 1, "com.talritec.battletowersuni.braveheart");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duelist, EOrderAchievementType.Lucky, 3, "com.talritec.battletowersuni.lucky");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duelist, EOrderAchievementType.Perfectionist, 1, "com.talritec.battletowersuni.perfect");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duelist, EOrderAchievementType.Unstoppable, 1, "com.talritec.battletowersuni.unstop");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duelist, EOrderAchievementType.Immortals, 1, "com.talritec.battletowersuni.immort");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duelist, EOrderAchievementType.OutOfAmmunition, 1, "com.talritec.battletowersuni.outofammo");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duelist, EOrderAchievementType.MasterCamper, 1, "com.talritec.battletowersuni.masterc");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duelist, EOrderAchievementType.Protector, 1, "com.talritec.battletowersuni.protector");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duelist, EOrderAchievementType.Fanatic, 1, "com.talritec.battletowersuni.fan");
        AddNewAchievement(achievements, texts, ESide.Order, EAchievmentGroup.Duelist, EOrderAchievementType.Veteran, 100, "com.talritec.battletowersuni.veteran");
    }

    /// <summary>
    /// Registers fifty Chaos achievements, ten per group, in the order Greenhorn, Brute, Warlord,
    /// Carnage, Brawler, mirroring the Order layout. The same rules on call order, unique enum
    /// values and unique ID strings apply. These entries go into the separate Chaos dictionary, so
    /// they are saved and loaded as their own positional array.
    /// </summary>
    public static void SetupChaosAchievements(AchievementsCollection achievements, Texts texts)
    {
        // Demolisher is the only Greenhorn entry with an objective above 1, namely 6.
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Greenhorn, EChaosAchievementType.Demolisher, 6, "com.talritec.battletowersuni.demolish");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Greenhorn, EChaosAchievementType.Killer, 1, "com.talritec.battletowersuni.killer");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Greenhorn, EChaosAchievementType.Shaman, 1, "com.talritec.battletowersuni.shaman");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Greenhorn, EChaosAchievementType.Glory, 1, "com.talritec.battletowersuni.glory");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Greenhorn, EChaosAchievementType.Trivial, 1, "com.talritec.battletowersuni.trivial");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Greenhorn, EChaosAchievementType.NightCrawlers, 1, "com.talritec.battletowersuni.nightcrawl");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Greenhorn, EChaosAchievementType.Siege, 1, "com.talritec.battletowersuni.siege");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Greenhorn, EChaosAchievementType.Onslaught, 1, "com.talritec.battletowersuni.onslaught");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Greenhorn, EChaosAchievementType.EvilishConfidence, 1, "com.talritec.battletowersuni.evilish");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Greenhorn, EChaosAchievementType.CannonFodder, 1, "com.talritec.battletowersuni.cannonf");

        // Brute and Warlord entries all use an objective of 1.
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brute, EChaosAchievementType.HordeOfOne, 1, "com.talritec.battletowersuni.horde");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brute, EChaosAchievementType.Savage, 1, "com.talritec.battletowersuni.savage");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brute, EChaosAchievementType.Everstrong, 1, "com.talritec.battletowersuni.everstrong");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brute, EChaosAchievementType.DeadlyPoison, 1, "com.talritec.battletowersuni.dpoison");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brute, EChaosAchievementType.Blitz, 1, "com.talritec.battletowersuni.blitz");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brute, EChaosAchievementType.Piranhas, 1, "com.talritec.battletowersuni.piranha");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brute, EChaosAchievementType.Conqueror, 1, "com.talritec.battletowersuni.conq");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brute, EChaosAchievementType.SecondWind, 1, "com.talritec.battletowersuni.secondw");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brute, EChaosAchievementType.CatchEmAll, 1, "com.talritec.battletowersuni.catchem");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brute, EChaosAchievementType.DeadTired, 1, "com.talritec.battletowersuni.deadt");

        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Warlord, EChaosAchievementType.PieceOfCake, 1, "com.talritec.battletowersuni.pok");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Warlord, EChaosAchievementType.GloriousOverlord, 1, "com.talritec.battletowersuni.overlord");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Warlord, EChaosAchievementType.ShadowWarriors, 1, "com.talritec.battletowersuni.shadoww");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Warlord, EChaosAchievementType.Overhauling, 1, "com.talritec.battletowersuni.overhaul");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Warlord, EChaosAchievementType.Nemesis, 1, "com.talritec.battletowersuni.nemesis");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Warlord, EChaosAchievementType.Purge, 1, "com.talritec.battletowersuni.purge");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Warlord, EChaosAchievementType.LurkingEvil, 1, "com.talritec.battletowersuni.lurk");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Warlord, EChaosAchievementType.Undying, 1, "com.talritec.battletowersuni.undying");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Warlord, EChaosAchievementType.Glutton, 1, "com.talritec.battletowersuni.glutton");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Warlord, EChaosAchievementType.WastedTalent, 1, "com.talritec.battletowersuni.wastedt");

        // Carnage holds the large cumulative Chaos targets, from 10 up to 100000.
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Carnage, EChaosAchievementType.Expansionist, 2000, "com.talritec.battletowersuni.expan");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Carnage, EChaosAchievementType.BloodyBreeder, 10000, "com.talritec.battletowersuni.breeder");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Carnage, EChaosAchievementType.Propaganda, 10, "com.talritec.battletowersuni.propaganda");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Carnage, EChaosAchievementType.Butcher, 100000, "com.talritec.battletowersuni.butcher");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Carnage, EChaosAchievementType.Overseer, 5000, "com.talritec.battletowersuni.overseer");
        // Demolisher1000 is a separate enum member from the Greenhorn Demolisher, so it gets its
        // own text keys and its own ID string.
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Carnage, EChaosAchievementType.Demolisher1000, 1000, "com.talritec.battletowersuni.demolisher");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Carnage, EChaosAchievementType.Possessed, 18000, "com.talritec.battletowersuni.poss");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Carnage, EChaosAchievementType.Inquisitor, 10000, "com.talritec.battletowersuni.inqui");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Carnage, EChaosAchievementType.Viperous, 1000, "com.talritec.battletowersuni.viper");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Carnage, EChaosAchievementType.Aggresiveness, 1000, "com.talritec.battletowersuni.aggresive");

        // Brawler ends with two counted objectives, 20 and 10; every entry before them uses 1.
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brawler, EChaosAchievementType.StoneGolem, 1, "com.talritec.battletowersuni.stoneg");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brawler, EChaosAchievementType.FastAndFurious, 1, "com.talritec.battletowersuni.fandf");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brawler, EChaosAchievementType.TotalChaos, 1, "com.talritec.battletowersuni.totalc");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brawler, EChaosAchievementType.MightyMinions, 1, "com.talritec.battletowersuni.mmin");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brawler, EChaosAchievementType.SpineChilling, 1, "com.talritec.battletowersuni.spine");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brawler, EChaosAchievementType.Berserk, 1, "com.talritec.battletowersuni.berserk");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brawler, EChaosAchievementType.Meatlovers, 1, "com.talritec.battletowersuni.meat");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brawler, EChaosAchievementType.NeedMoreBrains, 1, "com.talritec.battletowersuni.brains");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brawler, EChaosAchievementType.Hedgehog, 20, "com.talritec.battletowersuni.hedgehog");
        AddNewAchievement(achievements, texts, ESide.Chaos, EAchievmentGroup.Brawler, EChaosAchievementType.Anihilator, 10, "com.talritec.battletowersuni.anni");
    }

    /// <summary>
    /// Returns a fully populated collection that has not been initialized: callers still need Init
    /// before raising achievements, since RaiseOnNewAchievementEvent dereferences the Game stored
    /// there. Order is added before Chaos, but the two sides live in separate dictionaries and do
    /// not affect each other's positions.
    /// </summary>
    public static AchievementsCollection GetDefaultAchievementsCollection(Texts texts)
    {
        AchievementsCollection achievements = new AchievementsCollection();
        SetupOrderAchievements(achievements, texts);
        SetupChaosAchievements(achievements, texts);
        return achievements;
    }
}
