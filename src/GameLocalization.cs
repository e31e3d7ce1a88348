using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Texts from Resources/localization.json ("English" and "Chinese" tables). A key missing from the
/// current language falls back to English, then to the key itself.
/// </summary>
public static class GameLocalization
{
    public static string language = "English";
    private static Dictionary<string, object> tables;

    public static string Get(string key)
    {
        if (key == null)
        {
            return string.Empty;
        }
        if (tables == null)
        {
            TextAsset text = Resources.Load("localization") as TextAsset;
            tables = (text == null ? null : MiniJSON.Json.Deserialize(text.text) as Dictionary<string, object>) ?? new Dictionary<string, object>();
        }
        foreach (string lang in new string[] { language, "English" })
        {
            Dictionary<string, object> table = lang != null && tables.ContainsKey(lang) ? tables[lang] as Dictionary<string, object> : null;
            if (table != null && table.ContainsKey(key))
            {
                return table[key] as string;
            }
        }
        return key;
    }
}
