// Stand-in for BrarolinAndroidPlugin, the Android tracking bridge: every call is logged.

public static class BrarolinAndroidPlugin
{
    static void Log(string call, params object[] args) => HookPlugin.Say("BrarolinAndroidPlugin." + call, args);

    public static void startGoPlayUnityBridgeWithTracker(string currency) { Log("startGoPlayUnityBridgeWithTracker", currency); }
    public static void loginTracking(string user) { Log("loginTracking", user); }
    public static void registrationTracking(string user, string countryCode) { Log("registrationTracking", user, countryCode); }
    public static void startTutorialCompleteTracking() { Log("startTutorialCompleteTracking"); }
    public static void endTutorialCompleteTracking() { Log("endTutorialCompleteTracking"); }
    public static void pauseGameTracking() { Log("pauseGameTracking"); }
    public static void levelStartTracking(string name, int number) { Log("levelStartTracking", name, number); }
    public static void levelCompleteTracking() { Log("levelCompleteTracking"); }
    public static void achievementCompleteTracking(string name, string reward) { Log("achievementCompleteTracking", name, reward); }
    public static void startSessionTracking() { Log("startSessionTracking"); }
    public static void endSessionTracking() { Log("endSessionTracking"); }
    public static void purchaseTracking(string transactionId, string type, string optionId, double value, int quantity, bool isFree, string segregation) { Log("purchaseTracking", transactionId, type, optionId, value, quantity, isFree, segregation); }
    public static string getCurrentCountryCode() { Log("getCurrentCountryCode"); return ""; }
}
