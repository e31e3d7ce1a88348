using System.Collections.Generic;

/// <summary>
/// What the encyclopedia shows: enemies seen (by id) and the highest level built per building
/// type (index = type - 1: barrack, ranged, artillery, energy).
/// </summary>
[System.Serializable]
public class EncyclopediaData
{
    public const int UNIT_COUNT = 41;
    public bool[] units = new bool[UNIT_COUNT];
    public int[] towers = new int[4];

    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic["units"] = new List<bool>(units);
        dic["towers"] = new List<int>(towers);
        return dic;
    }

    public void SetDictionary(Dictionary<string, object> data)
    {
        if (data == null)
        {
            return;
        }
        List<object> seen = data.ContainsKey("units") ? data["units"] as List<object> : null;
        for (int i = 0; seen != null && i < seen.Count && i < units.Length; i++)
        {
            units[i] = (bool)seen[i];
        }
        List<object> built = data.ContainsKey("towers") ? data["towers"] as List<object> : null;
        for (int i = 0; built != null && i < built.Count && i < towers.Length; i++)
        {
            towers[i] = (int)(long)built[i];
        }
    }
}
