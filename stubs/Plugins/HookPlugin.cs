// Stand-in for HookPlugin, the iOS tracking bridge: every call is logged.
using UnityEngine;

public static class HookPlugin
{
    static void Log(string call, params object[] args) => Say("HookPlugin." + call, args);

    internal static void Say(string call, object[] args)
    {
        Debug.Log(call + "(" + string.Join(", ", System.Array.ConvertAll(args, a => System.Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture))) + ")");
    }

    public static void initGoPayHooBridge(string gameId, string appIdIos, string appId, string appName, string currency, bool flag, string versionIos) { Log("initGoPayHooBridge", gameId, appIdIos, appId, appName, currency, flag, versionIos); }
    public static void trackLogin(string user) { Log("trackLogin", user); }
    public static void trackRegistrationCompletes(string user, string countryCode) { Log("trackRegistrationCompletes", user, countryCode); }
    public static void trackTutorialStarts() { Log("trackTutorialStarts"); }
    public static void trackTutorialCompletes() { Log("trackTutorialCompletes"); }
    public static void trackPauseGame() { Log("trackPauseGame"); }
    public static void trackLevelStarts(string name, int number) { Log("trackLevelStarts", name, number); }
    public static void trackLevelCompletes() { Log("trackLevelCompletes"); }
    public static void trackAchievementCompletes(string name, string reward) { Log("trackAchievementCompletes", name, reward); }
    public static void trackSessionStarts() { Log("trackSessionStarts"); }
    public static void trackSessionEnds() { Log("trackSessionEnds"); }
    public static void purchaseTracking(string transactionId, string type, string optionId, string segregation, double value, int quantity, bool isFree) { Log("purchaseTracking", transactionId, type, optionId, segregation, value, quantity, isFree); }
    public static string getCurrentCountryCode() { Log("getCurrentCountryCode"); return ""; }
}
