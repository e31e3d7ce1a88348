using UnityEngine;

/// <summary>The SDK's log, used by game and SDK code alike.</summary>
public static class Out
{
    public static void Log(string s)
    {
        Debug.Log(s);
    }
}
