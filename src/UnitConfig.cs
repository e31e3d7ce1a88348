/*
 * Loads config.json once into a shared MiniJSON tree and answers lookups on it for towers,
 * barracks, units, tech upgrades, heroes, maps, levels and achievements. Lookups go through Root,
 * which loads on first use, and most missing names or keys give null or 0. The display and hero
 * getters index into their result and throw instead. UpdateUpgradeConfig turns learned tech levels
 * into percent discounts for GetBuildingCost and GetTowerSpecialCost. UpdateGameDifficulty
 * rewrites enemy stats in the shared unit entries from base values captured at load, so Unit.Awake
 * reads the scaled numbers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Game data from Resources/config.json. Integers come back as long, reals as double, so the
/// getters convert; the dictionaries handed out keep MiniJSON's types for (int)(long) readers.
/// </summary>
public static class UnitConfig
{
    /// <summary>
    /// The order matters: index i here is the same index into MapSelect.gameData.upgrades, and
    /// GetTechIdByName returns positions in this array.
    /// </summary>
    public static string[] TECH_TREES = { "barrack", "ranged", "artillery", "energy", "gold", "citadel", "hero", "skill" };
    /// <summary>
    /// One entry per achievement in config order, holding its integer "value".
    /// </summary>
    public static int[] achievementValue;
    /// <summary>Percent discounts per tech name, from the highest learned level that sets them.</summary>
    public static Dictionary<string, int> buildCost = new Dictionary<string, int>();
    /// <summary>
    /// Filled the same way as buildCost from "specialcost", and applied to skill level costs.
    /// </summary>
    public static Dictionary<string, int> specialCost = new Dictionary<string, int>();

    /// <summary>
    /// Stays null until the first LoadConfig. After that it is the single tree every getter reads,
    /// and UpdateGameDifficulty writes into it.
    /// </summary>
    static Dictionary<string, object> config;
    /// <summary>
    /// Health, damageMin and damageMax of each enemy as loaded, in STAT_KEYS order. Rescaling
    /// always starts from these values, so repeated difficulty changes do not compound.
    /// </summary>
    static Dictionary<string, long[]> baseStats = new Dictionary<string, long[]>();
    static readonly string[] STAT_KEYS = { "health", "damageMin", "damageMax" };
    /// <summary>
    /// Indexed by Building.GetBuildingType. Type 0 maps to null, which means no discount applies.
    /// </summary>
    static readonly string[] TYPE_TECH = { null, "barrack", "ranged", "artillery", "energy" };
    /// <summary>
    /// Indexed by the difficulty value. Out-of-range values are clamped to the first or last entry.
    /// </summary>
    static readonly int[] DIFFICULTY_PERCENT = { 100, 80, 100, 130 };

    public static void LoadConfig()
    {
        // config is set before any Root call below. Root calls LoadConfig, and this early return
        // is what keeps that from recursing.
        if (config != null)
        {
            return;
        }
        // The file must exist and contain the "achievements" and "enemies" arrays, or loading
        // throws.
        TextAsset text = Resources.Load("config") as TextAsset;
        config = MiniJSON.Json.Deserialize(text.text) as Dictionary<string, object>;

        List<object> achievements = config["achievements"] as List<object>;
        achievementValue = new int[achievements.Count];
        for (int i = 0; i < achievements.Count; i++)
        {
            achievementValue[i] = Int(achievements[i] as Dictionary<string, object>, "value");
        }
        foreach (object name in Root("enemies") as List<object>)
        {
            Dictionary<string, object> unit = GetUnitConfig((string)name);
            long[] stats = new long[STAT_KEYS.Length];
            for (int i = 0; i < stats.Length; i++)
            {
                // These values are captured before UpdateGameDifficulty can overwrite the unit
                // entries, so they stay unscaled.
                stats[i] = Int(unit, STAT_KEYS[i]);
            }
            baseStats[(string)name] = stats;
        }
    }

    static object Root(string key)
    {
        LoadConfig();
        object value;
        // A missing key leaves value null.
        config.TryGetValue(key, out value);
        return value;
    }

    static Dictionary<string, object> Entry(string table, string name)
    {
        Dictionary<string, object> t = Root(table) as Dictionary<string, object>;
        object value = null;
        if (t != null && name != null)
        {
            t.TryGetValue(name, out value);
        }
        // A null table, null name, unknown name or a value that is not an object all give null.
        return value as Dictionary<string, object>;
    }

    static int Int(Dictionary<string, object> d, string key)
    {
        // Convert.ToInt32 accepts MiniJSON's long and double. A double rounds to nearest with ties
        // to even, so 2.5 gives 2. A missing key gives 0.
        return d != null && d.ContainsKey(key) ? Convert.ToInt32(d[key]) : 0;
    }

    static string Str(Dictionary<string, object> d, string key)
    {
        return d != null && d.ContainsKey(key) ? d[key] as string : null;
    }

    static Dictionary<string, object> Item(List<object> list, int index)
    {
        // The index is bounds-checked, so anything outside the list gives null instead of
        // throwing.
        return list != null && index >= 0 && index < list.Count ? list[index] as Dictionary<string, object> : null;
    }

    static string TechOf(string buildingName)
    {
        return TYPE_TECH[Building.GetBuildingType(buildingName)];
    }

    static int Discount(Dictionary<string, int> table, string buildingName, int cost)
    {
        string tech = TechOf(buildingName);
        int percent;
        if (tech != null && table.TryGetValue(tech, out percent))
        {
            // The discount truncates. Cost 200 at 25% becomes 150, and cost 99 at 10% becomes 90,
            // because 9.9 drops to 9.
            cost -= cost * percent / 100;
        }
        return cost;
    }

    public static void UpdateUpgradeConfig()
    {
        // Both tables are rebuilt from scratch, so with no game data loaded no discount applies.
        buildCost.Clear();
        specialCost.Clear();
        if (MapSelect.gameData == null)
        {
            return;
        }
        for (int i = 0; i < TECH_TREES.Length; i++)
        {
            List<object> levels = GetUpgradeConfig(TECH_TREES[i]);
            // Levels are walked in order, so a later learned level that sets a key overwrites an
            // earlier one. The walk stops at the first level the config does not define.
            for (int l = 0; l < MapSelect.gameData.upgrades[i]; l++)
            {
                Dictionary<string, object> level = Item(levels, l);
                if (level == null)
                {
                    break;
                }
                if (level.ContainsKey("buildcost"))
                {
                    buildCost[TECH_TREES[i]] = Int(level, "buildcost");
                }
                if (level.ContainsKey("specialcost"))
                {
                    specialCost[TECH_TREES[i]] = Int(level, "specialcost");
                }
            }
        }
    }

    /// <summary>Scales enemy health and damage by difficulty: easy 80 %, normal 100 %, hard 130 %.</summary>
    public static void UpdateGameDifficulty()
    {
        // Without game data MapSelect.NORMAL is used.
        int difficult = MapSelect.gameData == null ? MapSelect.NORMAL : MapSelect.gameData.difficult;
        int percent = DIFFICULTY_PERCENT[Mathf.Clamp(difficult, 0, DIFFICULTY_PERCENT.Length - 1)];
        LoadConfig();
        foreach (KeyValuePair<string, long[]> pair in baseStats)
        {
            Dictionary<string, object> unit = GetUnitConfig(pair.Key);
            for (int i = 0; i < STAT_KEYS.Length; i++)
            {
                // The product stays a long, which keeps the type MiniJSON gives integers. Base
                // health 500 at 130% stores 650. Only units named in "enemies" are touched.
                unit[STAT_KEYS[i]] = pair.Value[i] * percent / 100;
            }
        }
    }

    // Towers
    public static Dictionary<string, object> GetTowerConfig(string name) { return Entry("towers", name); }
    /// <summary>
    /// An unknown name makes GetTowerConfig return null, and the indexer then throws; so does a
    /// missing "display" key.
    /// </summary>
    public static Dictionary<string, object> GetTowerDisplay(string name) { return GetTowerConfig(name)["display"] as Dictionary<string, object>; }
    public static int GetTowerDamageMin(string name) { return Int(GetTowerConfig(name), "damageMin"); }
    public static int GetTowerDamageMax(string name) { return Int(GetTowerConfig(name), "damageMax"); }
    public static int GetTowerRange(string name) { return Int(GetTowerConfig(name), "range"); }
    public static float GetTowerRof(string name)
    {
        Dictionary<string, object> d = GetTowerConfig(name);
        // Unlike the Int getters, a missing rate defaults to 1 rather than 0.
        return d != null && d.ContainsKey("rof") ? Convert.ToSingle(d["rof"]) : 1f;
    }
    public static int GetTowerAoe(string name) { return Int(GetTowerConfig(name), "aoe"); }
    /// <summary>
    /// Any nonzero value counts as true, and a missing key counts as false.
    /// </summary>
    public static bool IsTowerAttackGround(string name) { return Int(GetTowerConfig(name), "ground") != 0; }
    public static bool IsTowerAttackAir(string name) { return Int(GetTowerConfig(name), "air") != 0; }
    public static int GetTowerDamageType(string name) { return Int(GetTowerConfig(name), "damageType"); }
    public static int GetTowerTargetCount(string name) { return Int(GetTowerConfig(name), "targetCount"); }
    public static int GetTowerWeaken(string name) { return Int(GetTowerConfig(name), "weaken"); }
    public static int GetTowerBulletType(string name) { return Int(GetTowerConfig(name), "bulletType"); }

    static Dictionary<string, object> GetSpecial(string buildingName)
    {
        Dictionary<string, object> d = GetBuildingConfig(buildingName);
        return d != null && d.ContainsKey("special") ? d["special"] as Dictionary<string, object> : null;
    }

    /// <summary>Special skill class names of a tower or barrack, in display order; null if none.</summary>
    public static string[] GetTowerSpecialSkills(string buildingName)
    {
        Dictionary<string, object> special = GetSpecial(buildingName);
        if (special == null)
        {
            return null;
        }
        // The array has exactly one name per key of the special table.
        string[] names = new string[special.Count];
        special.Keys.CopyTo(names, 0);
        return names;
    }

    static List<object> GetSpecialLevels(string buildingName, string skillName)
    {
        Dictionary<string, object> special = GetSpecial(buildingName);
        return special != null && special.ContainsKey(skillName) ? special[skillName] as List<object> : null;
    }

    /// <summary>Cost of a skill level (1-based) after the tech discount; 0 past the last level.</summary>
    public static int GetTowerSpecialCost(string buildingName, string skillName, int level)
    {
        // level is 1-based here, so level 1 reads list index 0. A level of 0 or below also gives
        // cost 0. The discount comes from specialCost under the building's tech.
        return Discount(specialCost, buildingName, Int(Item(GetSpecialLevels(buildingName, skillName), level - 1), "cost"));
    }

    public static int GetSpecialMaxLevel(string buildingName, string skillName)
    {
        List<object> levels = GetSpecialLevels(buildingName, skillName);
        // A building without that skill reports 0 levels.
        return levels == null ? 0 : levels.Count;
    }

    // Barracks (the citadel lives in the same table)
    public static Dictionary<string, object> GetBarrackConfig(string name) { return Entry("barracks", name); }
    public static Dictionary<string, object> GetBarrackDisplay(string name) { return GetBarrackConfig(name)["display"] as Dictionary<string, object>; }
    public static string GetBarrackUnit(string name) { return Str(GetBarrackConfig(name), "unit"); }
    public static int GetBarrackRespawn(string name) { return Int(GetBarrackConfig(name), "respawn"); }
    public static int GetBarrackRange(string name) { return Int(GetBarrackConfig(name), "range"); }

    // Any building
    static Dictionary<string, object> GetBuildingConfig(string name) { return GetTowerConfig(name) ?? GetBarrackConfig(name); }
    public static Dictionary<string, object> GetBuildingDisplay(string name) { return GetBuildingConfig(name)["display"] as Dictionary<string, object>; }
    /// <summary>
    /// Missing cost gives 0, and discounting leaves 0 unchanged.
    /// </summary>
    public static int GetBuildingCost(string name) { return Discount(buildCost, name, Int(GetBuildingConfig(name), "cost")); }
    /// <summary>
    /// A missing "sellRate" reaches Convert.ToSingle as null and gives 0.
    /// </summary>
    public static float GetSellRate() { return Convert.ToSingle(Root("sellRate")); }

    // Units: allies and enemies
    public static Dictionary<string, object> GetUnitConfig(string name) { return Entry("units", name); }
    public static Dictionary<string, object> GetUnitDisplay(string name) { return GetUnitConfig(name)["display"] as Dictionary<string, object>; }
    public static int GetUnitHealth(string name) { return Int(GetUnitConfig(name), "health"); }
    public static int GetUnitDamageMin(string name) { return Int(GetUnitConfig(name), "damageMin"); }
    public static int GetUnitDamageMax(string name) { return Int(GetUnitConfig(name), "damageMax"); }
    public static int GetUnitArmor(string name) { return Int(GetUnitConfig(name), "armor"); }
    public static int GetUnitResist(string name) { return Int(GetUnitConfig(name), "resist"); }
    public static int GetUnitSpeed(string name) { return Int(GetUnitConfig(name), "speed"); }
    public static int GetUnitLive(string name) { return Int(GetUnitConfig(name), "live"); }
    /// <summary>
    /// id is a position in the "enemies" list, and an out-of-range id throws.
    /// </summary>
    public static string GetUnitNameById(int id) { return (Root("enemies") as List<object>)[id] as string; }

    // Tech trees
    public static List<object> GetUpgradeConfig(string techName)
    {
        Dictionary<string, object> upgrades = Root("upgrades") as Dictionary<string, object>;
        // The "upgrades" table must exist, or this throws. A null or unknown tech gives null.
        return techName != null && upgrades.ContainsKey(techName) ? upgrades[techName] as List<object> : null;
    }
    /// <summary>
    /// An unknown name gives -1.
    /// </summary>
    public static int GetTechIdByName(string techName) { return Array.IndexOf(TECH_TREES, techName); }
    /// <summary>
    /// level is 0-based here, unlike GetTowerSpecialCost.
    /// </summary>
    public static int GetUpgradeStar(string techName, int level) { return Int(Item(GetUpgradeConfig(techName), level), "star"); }
    public static string GetUpgradeNameByLevel(string techName, int level) { return Str(Item(GetUpgradeConfig(techName), level), "name"); }
    public static string GetUpgradeDescriptionByLevel(string techName, int level) { return Str(Item(GetUpgradeConfig(techName), level), "description"); }

    // Heroes, maps, levels, achievements
    public static Dictionary<string, object> GetHeroDescription(string heroName) { return Entry("heroes", heroName); }
    public static List<object> GetHeroStars(string heroName) { return GetHeroDescription(heroName)["stars"] as List<object>; }
    public static List<object> GetMapConfig() { return Root("maps") as List<object>; }
    /// <summary>
    /// An out-of-range map index hands LevelConfig a null entry instead of throwing.
    /// </summary>
    public static LevelConfig GetLevelConfig(int mapIndex) { return new LevelConfig(Item(Root("levels") as List<object>, mapIndex)); }
    public static string GetAchievementName(int id) { return Str(Item(Root("achievements") as List<object>, id), "name"); }
    public static string GetAchievementDescription(int id) { return Str(Item(Root("achievements") as List<object>, id), "description"); }
    public static string GetAchievementCounter(int id) { return Str(Item(Root("achievements") as List<object>, id), "counter"); }
}
