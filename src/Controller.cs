/*
 * Keeps the game's progress and settings in persistent integer storage through KTPlayerPrefs, and
 * every read and write goes through GetValue and SetValue. Strength, speed and stamina grow by
 * fixed steps, each purchase doubles that stat's upgrade price, and point levels are derived from
 * the stored stat. Adventure levels, family members and bosses are unlocked by writing a nonzero
 * marker. Each new boss or family unlock runs the win check, which can show a one-time alert
 * through GameController. Init must run before the stored values are meaningful, because on the
 * first run it seeds the starting stats, prices and reward value.
 */
using System;
using Constants;
using UnityEngine;

public static class Controller {
    public static bool isProVersion;
    public static bool canPlayStartingAd;
    public static int battleEnemyCount = 3;
    public static int adventureNumber;
    /// <summary>
    /// Matches the twelve entries in each adventure table below; GetAdventuresData indexes those
    /// tables with adventureNumber, so it must stay within 1 to this value.
    /// </summary>
    public static int maxAdventures = 12;
    public static bool shouldSwitchToUpgrades;
    /// <summary>
    /// Set by the first Init call so that later calls do nothing.
    /// </summary>
    private static bool isInitialized;
    /// <summary>
    /// Game and battle type live only in these static fields and are never written to storage, so
    /// they reset when the app restarts.
    /// </summary>
    private static GameType gameType;
    private static EnemyType battleType;
    /// <summary>
    /// Per-purchase step for each stat; GetPoints divides by these, so none may be zero.
    /// </summary>
    private static int strengthIncreaseValue = 6;
    private static int speedIncreaseValue = 2;
    private static int staminaIncreaseValue = 120;
    /// <summary>
    /// Values written on the first run; GetPoints reports each of them as level 1.
    /// </summary>
    private static int strengthStartingValue = 20;
    private static int speedStartingValue = 15;
    private static int staminaStartingValue = 120;
    /// <summary>
    /// Written in place of doubling whenever a stored upgrade price is 0, which is how Init seeds
    /// all three prices.
    /// </summary>
    private static int upgradesStartingPrice = 100;
    /// <summary>
    /// Storage keys; renaming any of them leaves the values already saved under the old key unread.
    /// </summary>
    private static string strengthKey = "Sqwedas";
    private static string speedKey = "Spdddasdsadas";
    private static string staminaKey = "St;sadlwpadoasp";
    private static string firstRunKey = "Frjasdksajdaskjkj";
    private static string killsKey = "Kkalsdklasdkasl";
    private static string currencyKey = "Mlksdlasksalklk";
    private static string totalCurrencyKey = "Tkasldasjdasj";
    private static string strengthUpgradePrice = "Spdasl;dsalksadkl";
    private static string speedUpgradePrice = "St;dsalksadkl";
    private static string staminaUpgradePrice = "Sm;dsalksadkl";
    private static string rainKey = "Rkawldsak";
    private static string playerAttackKey = "PAalsdkasldjsa";
    private static string dayTimeKey = "dKTlwadjkasjaskjd";
    private static string levelKey = "Llaskdladaslj";
    private static string combinationKey = "CKsakdlaslx;;;;";
    private static string gamePlayCountKey = "GPKaldlwl;llk";
    private static string restartCountKey = "RSdkasldlPKaldlwl;llk";
    private static string rewardVideoKey = "RVKlasdpqwell;;l;l";
    private static string familyKey = "FLKasdpwpwoeop";
    private static string orcaBossKey = "CBSKLaskdlaskdk";
    private static string seagullBossKey = "BBlksldkasldksaldkaslk";
    private static string stingrayBossKey = "BBKLwadk2lqekwqleqleqweqwe223";
    private static string dolphinBossKey = "HBKLSDapwodqpweopqwowqpeo";
    private static string sharkBossKey = "DBKSdlkSDapwodqpweopqwowqpeo";
    private static string turtleBossKey = "OCTSdlkSDapwodqpweopqwowqpeo";
    /// <summary>
    /// Markers for the one-time alerts in IsGameWon; a nonzero stored value means that alert has
    /// already been shown.
    /// </summary>
    private static string gameWonKey = "GEWLEKW";
    private static string allBossesKey = "ABKLSDkasldk";
    private static string allFamilyKey = "FLDSKLkdaslkdskld";

    public static int GetGamePlayCount()
    {
        return GetValue(gamePlayCountKey);
    }

    public static void UpdateGamePlayCount()
    {
        SetValue(gamePlayCountKey, GetGamePlayCount() + 1);
    }

    public static int GetRestartCount()
    {
        return GetValue(restartCountKey);
    }

    public static void UpdateRestartCount()
    {
        SetValue(restartCountKey, GetRestartCount() + 1);
    }

    public static void UpdateCombinationValue()
    {
        // Flips the stored value between 0 and 1: 0 becomes 1, and 1 becomes 2, which wraps to 0.
        int i = GetCombinationValue();
        i++;
        if (i > 1)
            i = 0;
        SetValue(combinationKey, i);
    }

    public static int GetCombinationValue()
    {
        return GetValue(combinationKey);
    }

    public static void SetGameType(GameType type)
    {
        gameType = type;
    }

    public static GameType GetGameType()
    {
        return gameType;
    }

    public static void SetBattleType(EnemyType type)
    {
        battleType = type;
    }

    public static EnemyType GetBattleType()
    {
        return battleType;
    }

    public static int GetDayTimeValue()
    {
        return GetValue(dayTimeKey);
    }

    public static void SetDayTimeValue()
    {
        // Cycles 0, 1, 2, 3 and back to 0; a stored value above 3 also wraps to 0 on the next
        // call, for example 5 becomes 6 and then 0.
        int i = GetDayTimeValue();
        i++;
        if (i > 3)
            i = 0;
        SetValue(dayTimeKey, i);
    }

    public static int GetPlayerAttackType()
    {
        return GetValue(playerAttackKey);
    }

    public static void SetPlayerAttackType()
    {
        // Toggles the value: a stored 0 becomes 1, and any nonzero value becomes 0.
        int i = 0;
        if (GetValue(playerAttackKey) == 0)
        {
            i = 1;
        }

        SetValue(playerAttackKey, i);
    }

    public static int GetRainCount()
    {
        return GetValue(rainKey);
    }

    public static void SetRainCount()
    {
        // Counts scene starts; EffectsHandler reads the count before calling this, so its first
        // read sees the value from before the increment.
        SetValue(rainKey, GetValue(rainKey) + 1);
    }

    public static int GetRewardVideoValue()
    {
        return GetValue(rewardVideoKey);
    }

    public static void UpdateRewardVideoValue()
    {
        // Steps the reward through 0, 100, 200, 400, 600, 800 and 1000, and leaves it unchanged at
        // 1000 or above. Init calls this on the first run, so a fresh store starts at 100.
        int val = GetRewardVideoValue();
        if (val == 0)
        {
            val = 100;
        }
        else if (val == 100)
        {
            val = 200;
        }
        else if (val < 1000)
        {
            val += 200;
        }

        SetValue(rewardVideoKey, val);
    }

    public static int GetStrengthUpgradePrice()
    {
        return GetValue(strengthUpgradePrice);
    }

    public static int GetSpeedUpgradePrice()
    {
        return GetValue(speedUpgradePrice);
    }

    public static int GetStaminaUpgradePrice()
    {
        return GetValue(staminaUpgradePrice);
    }

    public static int GetStrengthPoints()
    {
        // Turns the raw stat into a level from 1 upward, capped at 10, as worked out in GetPoints.
        return GetPoints(GetStrength(), strengthIncreaseValue, strengthStartingValue);
    }

    public static int GetSpeedPoints()
    {
        return GetPoints(GetSpeed(), speedIncreaseValue, speedStartingValue);
    }

    public static int GetStaminaPoints()
    {
        return GetPoints(GetStamina(), staminaIncreaseValue, staminaStartingValue);
    }

    public static void UpdateStrength()
    {
        // Raises the stat by one step and then doubles its price, so after the seeded 100 the
        // prices run 200, 400 and so on. Currency is not touched here.
        SetStrength(strengthIncreaseValue + GetStrength());
        UpdateStrengthUpgradePrice();
    }

    public static void UpdateSpeed()
    {
        SetSpeed(speedIncreaseValue + GetSpeed());
        UpdateSpeedUpgradePrice();
    }

    public static void UpdateStamina()
    {
        SetStamina(staminaIncreaseValue + GetStamina());
        UpdateStaminaUpgradePrice();
    }

    public static void UpdateKills(int type, int units)
    {
        // Each enemy type has its own counter, made from the kills prefix plus the type; units is
        // added, so a negative value lowers the count.
        string key = string.Concat(killsKey, killsKey.GetHashCode(), type, type.GetHashCode());
        SetValue(key, units + GetValue(key));
    }

    public static void SetAdventureStars(int level, int stars)
    {
        // Shares its key with UnlockAdventure, IsAdventureUnlocked and GetLevelStars. A value of
        // -1 means unlocked with no stars yet and a positive value is the star count. Writing 0
        // makes the level read as locked again, except level 1.
        string key = string.Concat(levelKey, levelKey.GetHashCode(), level, level.GetHashCode());
        SetValue(key, stars);
    }

    public static void UnlockAdventure(int level)
    {
        // The check stops an unlocked level's star count from being overwritten with -1.
        if (!IsAdventureUnlocked(level))
        {
            string key = string.Concat(levelKey, levelKey.GetHashCode(), level, level.GetHashCode());
            SetValue(key, -1);
        }
    }

    public static bool IsAdventureUnlocked(int level)
    {
        string key = string.Concat(levelKey, levelKey.GetHashCode(), level, level.GetHashCode());
        int val = GetValue(key);
        // Level 1 is always open even with nothing stored; any other level needs a nonzero value,
        // either the -1 marker or a star count.
        if (val != 0 || level == 1)
            return true;
        return false;
    }

    public static void UnlockFamilyMember(int num)
    {
        if (!IsFamilyMemberUnlocked(num))
        {
            // Only a new unlock runs the win check; repeat calls for a member that is already
            // unlocked skip it.
            string key = string.Concat(familyKey, familyKey.GetHashCode(), num, num.GetHashCode());
            SetValue(key, -1);
            CheckForWonGame();
        }
    }

    public static bool IsFamilyMemberUnlocked(int num)
    {
        string key = string.Concat(familyKey, familyKey.GetHashCode(), num, num.GetHashCode());
        int val = GetValue(key);
        if (val != 0)
            return true;
        return false;
    }

    public static void UnlockOrcaBoss()
    {
        if (!IsOrcaBossUnlocked())
        {
            // Every boss follows the same pattern: -1 marks it, any nonzero value reads as
            // unlocked, and only a new unlock runs the win check.
            string key = orcaBossKey + orcaBossKey.GetHashCode();
            SetValue(key, -1);
            CheckForWonGame();
        }
    }

    public static bool IsOrcaBossUnlocked()
    {
        string key = orcaBossKey + orcaBossKey.GetHashCode();
        int val = GetValue(key);
        if (val != 0)
            return true;
        return false;
    }

    public static void UnlockSeaGullBoss()
    {
        if (!IsSeaGullBossUnlocked())
        {
            string key = seagullBossKey + seagullBossKey.GetHashCode();
            SetValue(key, -1);
            CheckForWonGame();
        }
    }

    public static bool IsSeaGullBossUnlocked()
    {
        string key = seagullBossKey + seagullBossKey.GetHashCode();
        int val = GetValue(key);
        if (val != 0)
            return true;
        return false;
    }

    public static void UnlockStingRayBoss()
    {
        if (!IsStingRayBossUnlocked())
        {
            string key = stingrayBossKey + stingrayBossKey.GetHashCode();
            SetValue(key, -1);
            CheckForWonGame();
        }
    }

    public static bool IsStingRayBossUnlocked()
    {
        string key = stingrayBossKey + stingrayBossKey.GetHashCode();
        int val = GetValue(key);
        if (val != 0)
            return true;
        return false;
    }

    public static void UnlockDolphinBoss()
    {
        if (!IsDolphinBossUnlocked())
        {
            string key = dolphinBossKey + dolphinBossKey.GetHashCode();
            SetValue(key, -1);
            CheckForWonGame();
        }
    }

    public static bool IsDolphinBossUnlocked()
    {
        string key = dolphinBossKey + dolphinBossKey.GetHashCode();
        int val = GetValue(key);
        if (val != 0)
            return true;
        return false;
    }

    public static void UnlockSharkBoss()
    {
        if (!IsSharkBossUnlocked())
        {
            string key = sharkBossKey + sharkBossKey.GetHashCode();
            SetValue(key, -1);
            CheckForWonGame();
        }
    }

    public static bool IsSharkBossUnlocked()
    {
        string key = sharkBossKey + sharkBossKey.GetHashCode();
        int val = GetValue(key);
        if (val != 0)
            return true;
        return false;
    }

    public static void UnlockTurtleBoss()
    {
        if (!IsTurtleBossUnlocked())
        {
            string key = turtleBossKey + turtleBossKey.GetHashCode();
            SetValue(key, -1);
            CheckForWonGame();
        }
    }

    public static bool IsTurtleBossUnlocked()
    {
        string key = turtleBossKey + turtleBossKey.GetHashCode();
        int val = GetValue(key);
        if (val != 0)
            return true;
        return false;
    }

    private static void CheckForWonGame()
    {
        // Called for the alerts IsGameWon may show; its boolean result is discarded.
        IsGameWon();
    }

    public static bool IsGameWon()
    {
        // The full win needs all six bosses and family members 1 to 4.
        bool won = IsTurtleBossUnlocked() && IsSharkBossUnlocked() && IsDolphinBossUnlocked() &&
                   IsStingRayBossUnlocked() && IsSeaGullBossUnlocked() && IsOrcaBossUnlocked() &&
                   IsFamilyMemberUnlocked(1) && IsFamilyMemberUnlocked(2) && IsFamilyMemberUnlocked(3) &&
                   IsFamilyMemberUnlocked(4);
        if (won)
        {
            // The stored marker makes the alert one-time; once set, won is forced false so a
            // repeat call reports no new win.
            if (GetValue(gameWonKey) == 0)
            {
                SetValue(gameWonKey, 123);
                GameController.SharedController().ShowGameWonAlert();
            }
            else
                won = false;
        }

        // At most one alert shows per call, in priority order: the full win, then all family, then
        // all bosses. A lesser alert is checked only when no full-win alert fired on this call,
        // and all-bosses only when no all-family alert fired. Example: when one unlock completes
        // both the bosses and the family at once, only the full-win alert shows.
        if (!won)
        {
            bool allFamilyFound = IsFamilyMemberUnlocked(1) && IsFamilyMemberUnlocked(2) && IsFamilyMemberUnlocked(3) &&
                        IsFamilyMemberUnlocked(4);
            if (allFamilyFound)
            {
                if (GetValue(allFamilyKey) == 0)
                {
                    SetValue(allFamilyKey, 123);
                    GameController.SharedController().ShowAllFamilyAlert();
                }
                else
                    allFamilyFound = false;
            }

            if (!allFamilyFound)
            {
                bool allBossesBeaten = IsTurtleBossUnlocked() && IsSharkBossUnlocked() && IsDolphinBossUnlocked() &&
                            IsStingRayBossUnlocked() && IsSeaGullBossUnlocked() && IsOrcaBossUnlocked();
                if (allBossesBeaten)
                {
                    if (GetValue(allBossesKey) == 0)
                    {
                        SetValue(allBossesKey, 123);
                        GameController.SharedController().ShowAllBossesAlert();
                    }
                    else
                        allBossesBeaten = false;
                }
            }
        }

        // True only on the call that first records the win; later calls return false even though
        // everything stays unlocked.
        return won;
    }

    public static int GetLevelStars(int level)
    {
        // Returns the raw value shared with the unlock methods, so an unlocked level without stars
        // gives -1 rather than 0.
        string key = string.Concat(levelKey, levelKey.GetHashCode(), level, level.GetHashCode());
        return GetValue(key);
    }

    public static void UpdateCurrency(int units)
    {
        // Negative units spend from the balance, and only positive units are added to the lifetime
        // total, so spending never lowers it. Example: with a balance of 300, earning 50 gives 350
        // and adds 50 to the total; spending 100 then gives 250 and leaves the total unchanged.
        SetValue(currencyKey, units + GetCurrency());
        if (units > 0)
            SetValue(totalCurrencyKey, units + GetTotalCurrency());
    }

    public static int GetTotalKills()
    {
        int total = 0;
        // Sums enemy types 1 through 9; kills stored under any other type number are not counted.
        for (int i = 1; i <= 9; i++)
        {
            total += GetKills(i);
        }

        return total;
    }

    public static int GetCurrency()
    {
        return GetValue(currencyKey);
    }

    public static int GetTotalCurrency()
    {
        return GetValue(totalCurrencyKey);
    }

    public static int GetKills(int type)
    {
        string key = string.Concat(killsKey, killsKey.GetHashCode(), type, type.GetHashCode());
        return GetValue(key);
    }

    private static bool IsFirstRun()
    {
        // Any non-empty stored string counts as a previous run. The first call writes the marker,
        // so the method returns true only once while that marker remains.
        string firstRun = KTPlayerPrefs.GetString(firstRunKey);
        if (firstRun == null || firstRun.Equals(string.Empty))
        {
            KTPlayerPrefs.SetString(firstRunKey, "asdlsdkasdsa");
            return true;
        }

        return false;
    }

    private static void UpdateStrengthUpgradePrice()
    {
        DoubleAmount(strengthUpgradePrice, GetStrengthUpgradePrice());
    }

    private static void UpdateSpeedUpgradePrice()
    {
        DoubleAmount(speedUpgradePrice, GetSpeedUpgradePrice());
    }

    private static void UpdateStaminaUpgradePrice()
    {
        DoubleAmount(staminaUpgradePrice, GetStaminaUpgradePrice());
    }

    private static int GetPoints(int currentValue, int increaseValue, int startingValue)
    {
        // Integer division gives one level per full step above the starting value. Example:
        // strength 32 with start 20 and step 6 gives 12 / 6 + 1 = 3. The cap of 10 is reached at
        // 20 + 9 × 6 = 74.
        int val = (currentValue - startingValue) / increaseValue + 1;
        if (val > 10)
            val = 10;
        return val;
    }

    private static void DoubleAmount(string key, int val)
    {
        // A stored 0 counts as unpriced and gets the starting price of 100 instead of being
        // doubled; otherwise 100 becomes 200, then 400, with no upper limit.
        if (val == 0)
            SetValue(key, upgradesStartingPrice);
        else
            SetValue(key, val * 2);
    }

    private static void SetStrength(int units)
    {
        SetValue(strengthKey, units);
    }

    private static void SetSpeed(int units)
    {
        SetValue(speedKey, units);
    }

    private static void SetStamina(int units)
    {
        SetValue(staminaKey, units);
    }

    private static void SetValue(string key, int val)
    {
        KTPlayerPrefs.SetInt(key, val);
    }

    private static int GetValue(string key)
    {
        return KTPlayerPrefs.GetInt(key);
    }

    public static void Init()
    {
        // The flag turns repeated Init calls into no-ops, so AdManager.Init and the first-run
        // seeding happen at most once per process.
        if (!isInitialized)
        {
            isInitialized = true;
            if (Application.platform == RuntimePlatform.Android)
            {
                isProVersion = false;
                canPlayStartingAd = true;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                isProVersion = false;
                canPlayStartingAd = true;
            }

            AdManager.Init();
            // Seeding runs only when IsFirstRun finds no marker. The stats get their starting
            // values, and each upgrade price still stored as 0 is set to 100 through DoubleAmount.
            if (IsFirstRun())
            {
                UpdateRewardVideoValue();
                SetStrength(strengthStartingValue);
                SetSpeed(speedStartingValue);
                SetStamina(staminaStartingValue);
                UpdateSpeedUpgradePrice();
                UpdateStrengthUpgradePrice();
                UpdateStaminaUpgradePrice();
            }
        }
    }

    public static int GetGameTime()
    {
        // Game time is the stamina stat itself, so each stamina upgrade adds 120 to it.
        return GetStamina();
    }

    public static int GetStrength()
    {
        return GetValue(strengthKey);
    }

    public static int GetSpeed()
    {
        return GetValue(speedKey);
    }

    public static int GetStamina()
    {
        return GetValue(staminaKey);
    }

    /// <summary>
    /// Returns the data of adventure adventureNumber (1 to maxAdventures) from the table below.
    /// </summary>
    public static AdventuresData GetAdventuresData()
    {
        // adventureNumber is 1-based, so 0 or a value above 12 throws IndexOutOfRangeException.
        // Example: adventure 7 reads index 6, which is two clown fish and one sea horse for a
        // bonus of 400.
        int i = adventureNumber - 1;
        return new AdventuresData(adventureHeadings[i], adventureDescriptions[i], adventureKills[i], adventureBonus[i],
            adventureTargets[i], ExtraType.kExtraCount, 0);
    }

    private static string[] adventureHeadings =
    {
        "Puffed Up", "Jaws", "Flat Out", "Gull Trouble", "Smart Swimmers", "Shell Shock",
        "Reef Patrol", "Deep Water", "Sky and Sea", "Slow and Steady", "Open Ocean", "King of the Sea"
    };

    private static string[] adventureDescriptions =
    {
        "Kill 2 Puffer Fish", "Kill 1 Shark", "Kill 2 Stingrays", "Kill 2 Sea Gulls", "Kill 2 Dolphins",
        "Kill 2 Turtles", "Kill 2 Clown Fish and 1 Sea Horse", "Kill 2 Sharks and 2 Stingrays",
        "Kill 2 Sea Gulls and 2 Puffer Fish", "Kill 2 Turtles and 2 Dolphins",
        "Kill 2 Puffer Fish, 1 Shark and 1 Dolphin", "Kill 1 Shark, 1 Stingray, 1 Dolphin and 1 Turtle"
    };

    /// <summary>
    /// Parallel to adventureTargets: the count at position j is the kill target for the enemy type
    /// at the same position, so both inner arrays must keep equal lengths.
    /// </summary>
    private static int[][] adventureKills =
    {
        new[] {2}, new[] {1}, new[] {2}, new[] {2}, new[] {2}, new[] {2},
        new[] {2, 1}, new[] {2, 2}, new[] {2, 2}, new[] {2, 2}, new[] {2, 1, 1}, new[] {1, 1, 1, 1}
    };

    private static EnemyType[][] adventureTargets =
    {
        new[] {EnemyType.kEnemyPufferFish},
        new[] {EnemyType.kEnemyShark},
        new[] {EnemyType.kEnemyStingray},
        new[] {EnemyType.kEnemySeaGull},
        new[] {EnemyType.kEnemyDolphin},
        new[] {EnemyType.kEnemyTurtle},
        new[] {EnemyType.kEnemyClownFish, EnemyType.kEnemySeaHorse},
        new[] {EnemyType.kEnemyShark, EnemyType.kEnemyStingray},
        new[] {EnemyType.kEnemySeaGull, EnemyType.kEnemyPufferFish},
        new[] {EnemyType.kEnemyTurtle, EnemyType.kEnemyDolphin},
        new[] {EnemyType.kEnemyPufferFish, EnemyType.kEnemyShark, EnemyType.kEnemyDolphin},
        new[] {EnemyType.kEnemyShark, EnemyType.kEnemyStingray, EnemyType.kEnemyDolphin, EnemyType.kEnemyTurtle}
    };

    /// <summary>
    /// Reward for each adventure, indexed the same way as the other tables.
    /// </summary>
    private static int[] adventureBonus = {100, 150, 200, 250, 300, 350, 400, 500, 600, 700, 850, 1000};
}
