/*
 * Checks the title menu, the SDK login and sign-up screens, the account board, the settings
 * toggles and per-account progress by running input commands with G.Run and G.Play, then asserting
 * on scene objects, PlayerPrefs and the replies of G.Post. The SDK screens are drawn in OnGUI, so
 * their messages are read back from Engine.GuiDrawn, either by position (Drawn) or by exact text
 * (Shown). Scene UI is checked with Active and G.Label. Accounts and saved progress are set up and
 * read back with G.Post on paths such as account/register, account/login and game/get-progress.
 * This lets a test compare what the client stored locally with what the account holds.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The menu and account screens and the rules they rest on, driven through the host.
public class AccountTests
{
    /// <summary>
    /// These are the input commands shared by the tests. The tap points sit on the SDK layout, so
    /// User, Pass and Confirm focus a text field that a following "type" command fills. Back leaves
    /// one SDK page.
    /// </summary>
    const string Open = "click UI/Menu/StartButton", LoginBtn = "tap 640 585", SignUpLink = "tap 640 675",
        User = "tap 600 330", Pass = "tap 600 410", Confirm = "tap 600 490", SignUpBtn = "tap 640 655",
        Back = "tap 40 40", LangBox = "tap 1180 30", Home = "click UI/MapSelect/Buttons/HomeButton";

    static string Str(Dictionary<string, object> e, string key) { return e[key].ToString(); }

    /// <summary>
    /// The cast throws if the reply has no "success" entry or holds a non-bool there.
    /// </summary>
    static bool Ok(Dictionary<string, object> e) { return (bool)e["success"]; }

    /// <summary>
    /// Creates the account and returns the session from the reply, so a test can act as that user
    /// without going through the UI.
    /// </summary>
    static string Register(string user, string pw) { return Str(G.Post("account/register", "username", user, "password", pw), "session"); }

    /// <summary>
    /// A session counts as valid while account/profile accepts it. The logout test uses this to
    /// show that a token stops working once the session ends.
    /// </summary>
    static bool SessionValid(string session) { return Ok(G.Post("account/profile", "session", session)); }

    /// <summary>
    /// Builds the serialized string that game/save-progress takes: a fresh GameData with the given
    /// stars and barrackLevel in the first upgrade slot. The cloud progress test reads that slot
    /// back after buying the barrack tech.
    /// </summary>
    static string Progress(int star, int barrackLevel = 0)
    {
        GameData d = new GameData();
        d.star = star;
        d.upgrades[0] = barrackLevel;
        return GameData.DataToString(d);
    }

    /// <summary>
    /// Reads the saved progress through a separate login, independent of the client's own session.
    /// The logout test expects null here before anything has been uploaded.
    /// </summary>
    static GameData ServerProgress(string user, string pw)
    {
        string s = Str(G.Post("account/login", "username", user, "password", pw), "session");
        return GameData.ParseGameData(Str(G.Post("game/get-progress", "session", s), "data"));
    }

    /// <summary>
    /// Stores data for the account and returns the reply's saved_at stamp. The entry is unboxed as
    /// long first, because a direct (int) unbox of a boxed long throws.
    /// </summary>
    static int Saved(string user, string pw, string data)
    {
        string s = Str(G.Post("account/login", "username", user, "password", pw), "session");
        return (int)(long)G.Post("game/save-progress", "session", s, "data", data)["saved_at"];
    }

    /// <summary>
    /// Fills the SDK login form from the title menu and waits a second for the reply. The returned
    /// run log is what the analytics test searches for tracking calls.
    /// </summary>
    static string SdkLogin(string user, string pw)
    {
        return G.Run(Open, User, "type " + user, Pass, "type " + pw, LoginBtn, "wait 1");
    }

    /// <summary>
    /// An object counts only when it is active in the hierarchy, so a child under an inactive
    /// parent reads as hidden.
    /// </summary>
    static bool Active(string path)
    {
        GameObject g = G.Find(path);
        return g != null && g.activeInHierarchy;
    }

    /// <summary>
    /// Returns the session the client stored under HTTP.BRAROLIN. An empty string means no one is
    /// logged in, which every refusal case checks.
    /// </summary>
    static string Session() { return PlayerPrefs.GetString(HTTP.BRAROLIN, ""); }

    // The SDK text OnGUI drew at x,y in the last frame ("" when none).
    static string Drawn(int x, int y)
    {
        // Takes the first entry drawn at exactly x,y and returns what follows its first ": ". The
        // tests compare the result with Equal or StartsWith.
        string head = "label " + x + "," + y + ",";
        foreach (string s in Engine.GuiDrawn)
            if (s.StartsWith(head)) return s.Substring(s.IndexOf(": ") + 2);
        return "";
    }

    /// <summary>
    /// The label must end with ": " plus the whole text, so "Login" does not match a label reading
    /// "Login failed". The position is not checked.
    /// </summary>
    static bool Shown(string text)
    {
        return Engine.GuiDrawn.Exists(s => s.StartsWith("label ") && s.EndsWith(": " + text));
    }

    /// <summary>
    /// This is the state after a successful login: map select open, menu hidden, the star label as
    /// given (for example "3/75" after 3 stars were saved), and no SDK screen left open in
    /// CanvasBraroLin.
    /// </summary>
    static void AtMapSelect(string stars)
    {
        Assert.True(Active("UI/MapSelect"), "map select not shown");
        Assert.False(Active("UI/Menu"));
        Assert.Equal(stars, G.Label("UI/MapSelect/Stars"));
        Assert.Null(MelveLor.CanvasBraroLin.currentScreen);
    }

    [Fact]
    public void Start_ShowsTitleMenu_RestartLoadsSavedOptionsAndProgress()
    {
        // At start the title menu is up, OnGUI has drawn nothing yet, and the singletons that live
        // on the HTTP object are in place.
        G.Start(server: true);
        Assert.True(Active("UI/Menu/StartButton"));
        Assert.False(Active("UI/MapSelect"));
        Assert.Empty(Engine.GuiDrawn);
        Assert.NotNull(HTTP.instance.GetComponent<MelveLor.MainBraroLin>());
        Assert.Same(HTTP.instance.gameObject, MelveLor.MelveLor.Instance.gameObject);
        Assert.True(MyStoreKitGUIManager.instance != null && MelveLor.Purchaser.instance != null);
        // isGetAppInfo must be set within the first two frames.
        G.Run("frames 2");
        Assert.True(MelveLor.MelveLor.Instance.isGetAppInfo);

        // Options, language and progress written before the restart must be loaded by the next
        // start. Only music is switched off, so sound keeps its default of on.
        PlayerPrefs.SetInt("music", 0);
        PlayerPrefs.SetString("Language", "Chinese");
        GameData.Save(new GameData { star = 4 });
        G.Restart();
        Assert.True(Active("UI/Menu/StartButton"));
        Assert.False(Options.options.music);
        Assert.True(Options.options.sound);
        Assert.Equal("Chinese", GameLocalization.language);
        Assert.Equal(4, MapSelect.gameData.star);
    }

    [Fact]
    public void SdkLogin_ShortNameRefused_ValidAccountOpensMapSelect()
    {
        G.Start(server: true);
        Register("alice", "secret1");
        // "al" is below the 3-20 length range, so the SDK refuses it on the page and no session is
        // stored.
        G.Run(Open, User, "type al", Pass, "type secret1", LoginBtn);
        Assert.StartsWith("Username: 3-20", Drawn(65, 440));
        Assert.Equal("", Session());

        G.Run(Back);
        // A fresh account has no stars, hence "0/75", and the profile takes the logged-in user's
        // name.
        SdkLogin("alice", "secret1");
        AtMapSelect("0/75");
        Assert.True(SessionValid(Session()));
        Assert.Equal("alice", HTTP.instance.userProfile.UserName);
    }

    [Fact]
    public void SdkSignUp_MismatchedPasswordsRefused_MatchingOnesCreateTheAccount()
    {
        G.Start(server: true);
        // Because pw1 and pw2 differ, sign-up is refused on the page. The full-screen backdrop is
        // still drawn, and no account named bob exists.
        G.Run(Open, SignUpLink, User, "type bob", Pass, "type pw1", Confirm, "type pw2", SignUpBtn);
        Assert.Equal("The passwords do not match", Drawn(70, 525));
        Assert.Contains("texture 0,0,1280,720 fill", Engine.GuiDrawn);
        Assert.False(Ok(G.Post("account/login", "username", "bob", "password", "pw1")));

        // Backspace removes the trailing 2 from the confirm field and "1" turns it into pw1. Both
        // fields now match, so the account is created and logged in.
        G.Run(Confirm, "key Backspace", "type 1", SignUpBtn, "wait 1");
        AtMapSelect("0/75");
        Assert.True(SessionValid(Session()));
        Assert.True(Ok(G.Post("account/login", "username", "bob", "password", "pw1")));
    }

    [Fact]
    public void StoredSession_ResumedAfterRestart_RefusedOneOpensAccountBoardLogin()
    {
        // Progress with 3 stars is saved straight to the new account before the UI login takes
        // place.
        G.Start(server: true, serverData: true);
        G.Post("game/save-progress", "session", Register("alice", "secret1"), "data", Progress(3));
        SdkLogin("alice", "secret1");
        G.Run("quit");
        // After quitting and restarting with newServer: true, Open goes straight to map select
        // with the 3 saved stars. The stored session is resumed and the SDK draws nothing.
        G.Restart(newServer: true);
        G.Run(Open, "wait 1");
        AtMapSelect("3/75");
        Assert.Empty(Engine.GuiDrawn);

        // Home logs out. Storing an unknown token afterwards makes Open fall back to the account
        // board's login group instead of the SDK screen.
        G.Run(Home, "wait 1");
        PlayerPrefs.SetString(HTTP.BRAROLIN, "refused");
        G.Run(Open, "wait 1");
        Assert.True(Active("UI/AccountBoard/LoginGroup"));
        Assert.False(Active("UI/MapSelect"));
        // Logging in on the account board closes the board and stores a new session that is valid.
        G.Run("click UI/AccountBoard/LoginGroup/UserName", "type alice",
              "click UI/AccountBoard/LoginGroup/Password", "type secret1",
              "click UI/AccountBoard/LoginGroup/OkButton", "wait 1");
        AtMapSelect("3/75");
        Assert.False(Active("UI/AccountBoard"));
        Assert.True(SessionValid(Session()));
    }

    [Fact]
    public void SdkLanguageBox_SwitchesLoginAndSignUpTexts()
    {
        G.Start(server: true);
        G.Run(Open, LangBox);
        Assert.True(Shown("中文") && Shown("English"));
        // The option at 640,390 switches the SDK to the texts checked next and closes the box, so
        // its options are no longer drawn.
        G.Run("tap 640 390");
        Assert.True(Shown("登录") && Shown("ZH") && Shown("用户名"));
        Assert.False(Shown("中文") || Shown("Login"));

        // A tap at 100,600, outside the open box, closes it without changing the language. The
        // choice carries over to the sign-up page.
        G.Run(LangBox, "tap 100 600");
        Assert.True(Shown("登录"));
        G.Run(SignUpLink);
        Assert.True(Shown("注册") && Shown("确认密码"));

        // The option at 640,330 switches back to the English texts, here on the sign-up page
        // itself.
        G.Run(LangBox, "tap 640 330");
        Assert.True(Shown("Sign up") && Shown("Confirm password") && Shown("EN"));
    }

    [Fact]
    public void HomeButton_LogsOut_UploadsProgressAndEndsTheSession()
    {
        G.Start(server: true);
        Register("alice", "secret1");
        SdkLogin("alice", "secret1");
        string session = Session();
        // No progress exists for the account before the first logout.
        Assert.Null(ServerProgress("alice", "secret1"));
        // Home logs out: the client returns to the title menu, clears its stored session, ends
        // that session, and uploads its progress (0 stars here).
        G.Play(Home, "wait 1");
        Assert.True(Active("UI/Menu/StartButton"));
        Assert.False(Active("UI/MapSelect"));
        Assert.Equal("", Session());
        Assert.False(SessionValid(session));
        Assert.Equal(0, ServerProgress("alice", "secret1").star);
        string s = Str(G.Post("account/login", "username", "alice", "password", "secret1"), "session");
        // The local stamp is kept under HTTP.TIME_STAMP plus "_" and the user name. It must equal
        // the saved_at recorded for that upload.
        Assert.Equal("" + G.Post("game/get-progress", "session", s)["saved_at"], PlayerPrefs.GetString(HTTP.TIME_STAMP + "_alice"));

        // After logout, Open shows the SDK login page again.
        G.Run(Open);
        Assert.True(Shown("Login"));
    }

    [Fact]
    public void CloudProgress_ServerCopyLoadedAtLogin_UpgradesUploadedOnLogout()
    {
        // The account holds 6 stars and carol's local save only 1, with no local stamp set. Login
        // takes the account's copy and writes it over the local save.
        G.Start(server: true);
        G.Post("game/save-progress", "session", Register("carol", "pw1"), "data", Progress(6));
        GameData.Save(new GameData { star = 1 }, "carol");
        SdkLogin("carol", "pw1");
        AtMapSelect("6/75");
        Assert.Equal(6, GameData.Load("carol").star);

        // Buying the first barrack tech level and then going Home uploads it. The account's copy
        // gets upgrades[0] = 1 and keeps its 6 stars.
        G.Run("click UI/MapSelect/Buttons/UpgradeButton", "click UI/TechTree/Techs/barrack/1",
              "click UI/TechTree/UpgradeButton", "click UI/TechTree/DoneButton", Home, "wait 1");
        GameData server = ServerProgress("carol", "pw1");
        Assert.Equal(1, server.upgrades[0]);
        Assert.Equal(6, server.star);
    }

    [Fact]
    public void SettingsToggles_FlipOptions_SavedOnPauseAndQuit()
    {
        G.Start(server: true);
        Register("alice", "secret1");
        SdkLogin("alice", "secret1");
        // One click flips each toggle, turning sound and music off and vibrate on. PlayerPrefs
        // still holds the old sound value until the app pauses.
        G.Run("click UI/Settings/SoundButton", "click UI/Settings/MusicButton", "click UI/Settings/VibrateButton");
        Assert.False(G.Get<UIToggleButton>("UI/Settings/SoundButton").isActive);
        Assert.False(G.Get<UIToggleButton>("UI/Settings/MusicButton").isActive);
        Assert.True(G.Get<UIToggleButton>("UI/Settings/VibrateButton").isActive);
        Assert.Equal(1, PlayerPrefs.GetInt("sound", 1));

        // The pause writes all three options.
        Engine.ApplicationPause(true);
        Assert.Equal(0, PlayerPrefs.GetInt("sound", 1));
        Assert.Equal(0, PlayerPrefs.GetInt("music", 1));
        Assert.Equal(1, PlayerPrefs.GetInt("vibrate", 0));

        // A change made after the pause is written again on quit.
        G.Run("click UI/Settings/SoundButton");
        Assert.True(G.Get<UIToggleButton>("UI/Settings/SoundButton").isActive);
        Engine.ApplicationQuit();
        Assert.Equal(1, PlayerPrefs.GetInt("sound", 0));
    }

    [Fact]
    public void LanguageButton_SwitchesGameTexts_SavedOnPause()
    {
        G.Start(server: true);
        Register("alice", "secret1");
        SdkLogin("alice", "secret1");
        // The first click switches the game to the other language: the barrack tech's name is
        // shown in it and the toggle reads inactive.
        G.Run("click UI/Settings/LanguageButton", "click UI/MapSelect/Buttons/UpgradeButton", "click UI/TechTree/Techs/barrack/1");
        Assert.Equal("野战口粮", G.Label("UI/TechTree/Name"));
        G.Run("click UI/TechTree/DoneButton");
        Assert.False(G.Get<UIToggleButton>("UI/Settings/LanguageButton").isActive);

        // A second click switches back to English, and the pause stores "English" under Language.
        G.Run("click UI/Settings/LanguageButton", "click UI/MapSelect/Buttons/UpgradeButton", "click UI/TechTree/Techs/barrack/1");
        Assert.Equal("Field Rations", G.Label("UI/TechTree/Name"));
        Engine.ApplicationPause(true);
        Assert.Equal("English", PlayerPrefs.GetString("Language", ""));
    }

    [Fact]
    public void Analytics_TracksSignUpLoginSessionsPurchasesAndAchievements()
    {
        G.Start(server: true);
        // Sign-up through the SDK writes registration, login and session-start tracking calls into
        // the run log. The registration call's second argument is empty.
        string log = G.Run(Open, SignUpLink, User, "type bob", Pass, "type pw1", Confirm, "type pw1", SignUpBtn, "wait 1");
        Assert.Contains("BrarolinAndroidPlugin.registrationTracking(bob, )", log);
        Assert.Contains("BrarolinAndroidPlugin.loginTracking(bob)", log);
        Assert.Contains("BrarolinAndroidPlugin.startSessionTracking()", log);
        // Logging out ends the tracked session.
        Assert.Contains("BrarolinAndroidPlugin.endSessionTracking()", G.Run(Home, "wait 1"));

        // Bob gets 10 saved stars and a purchase record T9 for HERO_1. The next login reports that
        // purchase with the arguments asserted below.
        Saved("bob", "pw1", Progress(10));
        G.Post("test/add-exchange", "username", "bob", "exchange_option_identifier", MyStoreKitGUIManager.HERO_1, "transaction_id", "T9");
        log = SdkLogin("bob", "pw1");
        Assert.Contains("BrarolinAndroidPlugin.purchaseTracking(T9, item, " + MyStoreKitGUIManager.HERO_1 + ", 0, 1, False, )", log);
        // Four upgrade clicks on the first barrack tech complete the STARRY achievement, which is
        // reported with its name and description keys.
        log = G.Run("click UI/MapSelect/Buttons/UpgradeButton", "click UI/TechTree/Techs/barrack/1", "click UI/TechTree/UpgradeButton",
                    "click UI/TechTree/UpgradeButton", "click UI/TechTree/UpgradeButton", "click UI/TechTree/UpgradeButton");
        Assert.Contains("BrarolinAndroidPlugin.achievementCompleteTracking(STARRY, STARRY_DESC)", log);
    }

    [Fact]
    public void LoginScreen_RefusesBadInputLocally()
    {
        G.Start(server: true);
        Register("alice", "secret1");
        // Each row holds a username, a password and the start of the expected message at 65,440.
        // "al!ce" has the right length but contains a character the rule refuses. The last
        // password has 21 characters, one over the limit.
        string[][] cases =
        {
            new[] { "ab", "secret1", "Username: 3-20" },
            new[] { "al!ce", "secret1", "Username: 3-20" },
            new[] { "alice", "pw", "Password: 3-20" },
            new[] { "alice", "secret1secret1secret1", "Password: 3-20" },
        };
        foreach (string[] c in cases)
        {
            G.Run(Open, User, "type " + c[0], Pass, "type " + c[1], LoginBtn, "frames 2");
            Assert.StartsWith(c[2], Drawn(65, 440));
            Assert.Equal("", Session());
            // Back leaves the login page so the next row starts again from Open.
            G.Run(Back);
        }
    }

    [Fact]
    public void RegisterScreen_RefusesBadInputLocally()
    {
        G.Start(server: true);
        // Each row holds a username, a password, a confirmation and the expected message at
        // 70,525. "bo b" fails on its space, and "pW1" differs from "pw1" only in case, which
        // still counts as a mismatch.
        string[][] cases =
        {
            new[] { "bo", "pw1", "pw1", "Username: 3-20" },
            new[] { "bo b", "pw1", "pw1", "Username: 3-20" },
            new[] { "bob", "p1", "p1", "Password: 3-20" },
            new[] { "bob", "pw1", "pW1", "The passwords do not match" },
        };
        foreach (string[] c in cases)
        {
            G.Run(Open, SignUpLink, User, "type " + c[0], Pass, "type " + c[1], Confirm, "type " + c[2], SignUpBtn, "frames 2");
            Assert.StartsWith(c[3], Drawn(70, 525));
            Assert.Equal("", Session());
            // Two Backs are needed: one off the sign-up page, one off the login page it was opened
            // from.
            G.Run(Back, Back);
        }
        // Because every row was refused on the page, bob was never created and login is refused.
        Assert.Equal("wrong username or password", Str(G.Post("account/login", "username", "bob", "password", "pw1"), "message"));
    }

    [Fact]
    public void ProgressTimestamp_NewerCopyWins()
    {
        G.Start(server: true);
        Register("dan", "pw1");
        // Case dan: the local stamp is one less than the account's saved_at. Login therefore loads
        // the account's 5 stars and adopts its stamp.
        int t = Saved("dan", "pw1", Progress(5));
        GameData.Save(new GameData { star = 2 }, "dan");
        PlayerPrefs.SetString(HTTP.TIME_STAMP + "_dan", "" + (t - 1));
        SdkLogin("dan", "pw1");
        AtMapSelect("5/75");
        Assert.Equal(5, GameData.Load("dan").star);
        Assert.Equal("" + t, PlayerPrefs.GetString(HTTP.TIME_STAMP + "_dan", ""));
        G.Run(Home, "wait 1");

        Register("eve", "pw1");
        // Case eve: the local stamp is 100 newer, so the local 2 stars are kept and the local
        // stamp stays as it was.
        t = Saved("eve", "pw1", Progress(5));
        GameData.Save(new GameData { star = 2 }, "eve");
        PlayerPrefs.SetString(HTTP.TIME_STAMP + "_eve", "" + (t + 100));
        SdkLogin("eve", "pw1");
        AtMapSelect("2/75");
        Assert.Equal("" + (t + 100), PlayerPrefs.GetString(HTTP.TIME_STAMP + "_eve", ""));
        G.Run(Home, "wait 1");

        Register("fay", "pw1");
        // Case fay: the stored copy does not parse. The local 2 stars are kept, uploaded by the
        // time login finishes, and a stamp is recorded.
        Saved("fay", "pw1", "not a save");
        GameData.Save(new GameData { star = 2 }, "fay");
        SdkLogin("fay", "pw1");
        AtMapSelect("2/75");
        Assert.Equal(2, ServerProgress("fay", "pw1").star);
        Assert.NotEqual("", PlayerPrefs.GetString(HTTP.TIME_STAMP + "_fay", ""));
    }

    [Fact]
    public void ServerRefusals_ShowTheServersMessage()
    {
        G.Start(server: true);
        Register("alice", "secret1");
        // A wrong password passes the local checks, so the refusal text from the reply is shown at
        // the login message spot and no session is stored.
        SdkLogin("alice", "wrong1");
        Assert.Equal("wrong username or password", Drawn(65, 440));
        Assert.Equal("", Session());
        Assert.False(Active("UI/MapSelect"));
        // Four Backspaces cut "wrong1" down to "wr", which fails the local length rule.
        G.Run(Pass, "key Backspace", "key Backspace", "key Backspace", "key Backspace", LoginBtn, "frames 2");
        Assert.StartsWith("Password: 3-20", Drawn(65, 440));

        // Signing up a name that is already registered shows the reply's message on the sign-up
        // page.
        G.Run(SignUpLink, User, "type alice", Pass, "type pw1", Confirm, "type pw1", SignUpBtn, "wait 1");
        Assert.Equal("username is already taken", Drawn(70, 525));
        Assert.Equal("", Session());

        // An unknown stored session routes Open to the account board. Its login failures show the
        // reply's message at the same 65,440 spot as the SDK page.
        PlayerPrefs.SetString(HTTP.BRAROLIN, "refused");
        G.Restart();
        G.Run(Open, "wait 1", "click UI/AccountBoard/LoginGroup/UserName", "type alice",
              "click UI/AccountBoard/LoginGroup/Password", "type nope1", "click UI/AccountBoard/LoginGroup/OkButton", "frames 2");
        Assert.Equal("wrong username or password", Drawn(65, 440));
        Assert.False(Active("UI/MapSelect"));
    }
}
