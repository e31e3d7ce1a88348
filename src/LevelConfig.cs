using System.Collections.Generic;

/// <summary>
/// One map's battle settings from config "levels": allowed level count per building type
/// (barrack, ranged, artillery, energy; 0 = locked), start gold, lives and the raw wave dicts.
/// </summary>
public class LevelConfig
{
    public int gold;
    public int lives;
    public List<object> waves = new List<object>();
    private int[] upgradeLevels = new int[4];

    public LevelConfig(Dictionary<string, object> data)
    {
        if (data == null)
        {
            return;
        }
        gold = System.Convert.ToInt32(data["gold"]);
        lives = System.Convert.ToInt32(data["lives"]);
        waves = data["waves"] as List<object>;
        List<object> levels = data["upgrades"] as List<object>;
        for (int i = 0; i < upgradeLevels.Length && i < levels.Count; i++)
        {
            upgradeLevels[i] = System.Convert.ToInt32(levels[i]);
        }
    }

    public int[] GetUpgradeLevels()
    {
        return upgradeLevels;
    }
}
