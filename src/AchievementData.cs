using System.Collections.Generic;

/// <summary>
/// Achievement progress. Each config achievement names a counter; the battle raises counters with
/// Add ("wins", "kills", "bosses", "flyers", "spawns", "teleports", "builds", "upgrades", "skills",
/// "sells", "gold", "flawless", "heroic", "iron"). The "stars" ones are checked by MapSelect.
/// </summary>
[System.Serializable]
public class AchievementData
{
    public const int STARRY = 12;
    public const int SUPPER_MARIO = 13;
    public const int SUPER_STAR = 14;

    public static int ACHIEVEMENT_COUNT
    {
        get
        {
            UnitConfig.LoadConfig();
            return UnitConfig.achievementValue.Length;
        }
    }

    public bool[] completed;
    public Dictionary<string, int> counters = new Dictionary<string, int>();

    public AchievementData()
    {
        completed = new bool[ACHIEVEMENT_COUNT];
    }

    /// <summary>Adds to a counter and returns the ids it completes now (for Achievement.Show).</summary>
    public List<int> Add(string counter, int amount)
    {
        int value;
        counters.TryGetValue(counter, out value);
        value += amount;
        counters[counter] = value;
        List<int> done = new List<int>();
        for (int i = 0; i < completed.Length; i++)
        {
            if (!completed[i] && UnitConfig.GetAchievementCounter(i) == counter && value >= UnitConfig.achievementValue[i])
            {
                completed[i] = true;
                done.Add(i);
            }
        }
        return done;
    }

    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic["completed"] = new List<bool>(completed);
        Dictionary<string, object> c = new Dictionary<string, object>();
        foreach (KeyValuePair<string, int> pair in counters)
        {
            c[pair.Key] = pair.Value;
        }
        dic["counters"] = c;
        return dic;
    }

    public void SetDictionary(Dictionary<string, object> data)
    {
        if (data == null)
        {
            return;
        }
        List<object> done = data.ContainsKey("completed") ? data["completed"] as List<object> : null;
        for (int i = 0; done != null && i < done.Count && i < completed.Length; i++)
        {
            completed[i] = (bool)done[i];
        }
        Dictionary<string, object> c = data.ContainsKey("counters") ? data["counters"] as Dictionary<string, object> : null;
        if (c != null)
        {
            foreach (KeyValuePair<string, object> pair in c)
            {
                counters[pair.Key] = (int)(long)pair.Value;
            }
        }
    }
}
