/*
 * Base for a levelled skill on a building. Upgrade raises the level and reloads that level's
 * settings from the Building config's special table under skillName. GetValue and Roll then read
 * those settings, falling back to their defaults.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialSkill : MonoBehaviour
{
    public string skillName;
    public int level;
    protected Dictionary<string, object> skillConfig;

    public int GetLevel()
    {
        return level;
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public void Upgrade()
    {
        level++;
        UpdateLevel();
    }

    protected virtual void UpdateLevel()
    {
        Building building = GetComponent<Building>();
        Dictionary<string, object> config = building != null ? building.GetConfig() : null;
        if (config == null || !config.ContainsKey("special"))
        {
            return;
        }
        Dictionary<string, object> special = config["special"] as Dictionary<string, object>;
        List<object> levels = special.ContainsKey(skillName) ? special[skillName] as List<object> : null;
        if (levels == null || level <= 0 || level > levels.Count)
        {
            return;
        }
        // Levels are 1-based, so level 2 reads the second entry. If any lookup above fails,
        // skillConfig keeps whatever it held before.
        skillConfig = levels[level - 1] as Dictionary<string, object>;
    }

    protected float GetValue(string key, float defaultValue)
    {
        // Before any level is loaded, skillConfig is null and Num returns the default.
        return Unit.Num(skillConfig, key, defaultValue);
    }

    protected bool Roll(string key, float defaultChance)
    {
        // The chance is a percent. A value of 25 succeeds when the roll in [0,100) falls under 25,
        // and level 0 never succeeds.
        return level > 0 && Random.Range(0f, 100f) < GetValue(key, defaultChance);
    }
}
