/*
 * Drives the game's meta screens through host commands and checks what they show and what they
 * store in GameData, then checks the rules beneath them by calling GameData, UnitConfig and
 * SocialManager directly. Most tests begin with Login, which starts a fresh program and local
 * server, registers an account, saves the given progress and a session, and presses the title
 * start button. Later clicks go through G.Play, so any script exception or missing target fails
 * the test. State lives in statics such as session, MapSelect.gameData, SocialManager.instance and
 * PlayerPrefs, and the assembly turns off parallel runs, so each test restarts this state instead
 * of sharing it with another test running at the same time.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Map select, battle board, tech tree, heroes, achievements, encyclopedia, local progress, store,
// friends and achievement popups, and the rules they rest on.
public class MetaTests
{
    /// <summary>
    /// Session token of the account this test registered; Exchanges and the store test send it back
    /// to the server, so it is only meaningful after a register call in the same test.
    /// </summary>
    static string session;

    // A registered user with a stored session (and the saved progress given) resumes it from the
    // title menu's start button: map select opens. With restart the program starts again on the same server.
    static void Login(GameData saved = null, string user = "alice", bool restart = false)
    {
        // With restart the data folder and the running server are kept, so accounts and progress
        // uploaded earlier in the same test still exist; otherwise both are replaced.
        if (restart) G.Restart(); else G.Start(server: true);
        session = (string)G.Post("account/register", "username", user, "password", "secret1")["session"];
        // Saved locally under the user's name before start, so the login that follows loads this
        // progress instead of a fresh GameData.
        if (saved != null) GameData.Save(saved, user);
        // The stored session under HTTP.BRAROLIN is what lets the start button resume without
        // logging in again.
        PlayerPrefs.SetString(HTTP.BRAROLIN, session);
        G.Play("click UI/Menu/StartButton", "wait 1");
        Assert.True(On("UI/MapSelect"));
    }

    /// <summary>
    /// Only the star total is set; maps, upgrades, heroes and achievements keep what a new GameData
    /// starts with.
    /// </summary>
    static GameData Progress(int star)
    {
        GameData g = new GameData();
        g.star = star;
        return g;
    }

    /// <summary>
    /// The GameData the screens read and change, so asserting on it checks what a click stored and
    /// not just what a label shows.
    /// </summary>
    static GameData Data { get { return MapSelect.gameData; } }

    /// <summary>
    /// G.Find's result is used unchecked, so a missing path throws here rather than giving false.
    /// </summary>
    static bool On(string path) { return G.Find(path).activeInHierarchy; }
    /// <summary>
    /// The tests read this flag as locked or unaffordable when false.
    /// </summary>
    static bool Enabled(string path) { return G.Get<UIImageButton>(path).enabled; }
    /// <summary>
    /// Comparing serialized dictionaries compares whole GameData values as ToDictionary exposes
    /// them, so two fresh GameData objects compare equal.
    /// </summary>
    static string Json(GameData g) { return MiniJSON.Json.Serialize(g.ToDictionary()); }

    /// <summary>
    /// Exchanges still open on the server for the current session; the restore tests expect
    /// fulfilled ones to drop out of this list.
    /// </summary>
    static List<object> Exchanges()
    {
        return G.Post("transaction/get-unfulfilled-exchanges", "session", session)["exchanges"] as List<object>;
    }

    /// <summary>
    /// The score goes into level 0, the level that SortByLevel(0) and RefreshFriendScore(0, 0) rank
    /// by; me marks the player's own entry.
    /// </summary>
    static SocialManager.PlayFriend Player(string name, int score, bool me = false)
    {
        SocialManager.PlayFriend f = new SocialManager.PlayFriend { id = name, name = name, isMe = me };
        f.scores[0] = score;
        return f;
    }

    /// <summary>
    /// Four stars against a total of 75 show as "4/75". Map 1 has three stars plus one heroic, so
    /// its fourth star icon is lit and its fifth is not. Map 2 opens because maps[1].enabled is
    /// set, while map 3 stays hidden. Map buttons count from 1 but MapSelect.level counts from 0,
    /// so clicking Maps/2 gives level 1.
    /// </summary>
    [Fact]
    public void MapSelect_ShowsStarsAndOpenMaps_MapClickOpensItsBattleBoard()
    {
        GameData g = Progress(4);
        g.maps[0].star = 3;
        g.maps[0].heroic = 1;
        g.maps[1].enabled = true;
        Login(g);
        Assert.Equal("4/75", G.Label("UI/MapSelect/Stars"));
        Assert.True(On("UI/MapSelect/Maps/2"));
        Assert.False(On("UI/MapSelect/Maps/3"));
        Assert.True(On("UI/MapSelect/Maps/1/Stars/4"));
        Assert.False(On("UI/MapSelect/Maps/1/Stars/5"));
        G.Play("click UI/MapSelect/Maps/2");
        Assert.True(On("UI/BattleBoard"));
        Assert.False(On("UI/MapSelect"));
        Assert.Equal(1, MapSelect.level);
        Assert.Equal("Outpost 2", G.Label("UI/BattleBoard/Name"));
    }

    /// <summary>
    /// Heroic mode needs a star on the map. Map 2 has none, so clicking Heroic leaves the mode at
    /// CAMPAIGN and the description unchanged. Map 1, with three stars, switches to HEROIC. The
    /// difficulty button alternates between NORMAL and HARD, and Battle loads the "defence" scene
    /// with level 0 for map 1.
    /// </summary>
    [Fact]
    public void BattleBoard_HeroicNeedsAStar_DifficultyToggles_BattleLoadsTheDefenceScene()
    {
        GameData g = Progress(3);
        g.maps[0].star = 3;
        g.maps[1].enabled = true;
        Login(g);
        G.Play("click UI/MapSelect/Maps/2");
        string campaign = G.Label("UI/BattleBoard/Description");
        G.Play("click UI/BattleBoard/Modes/Heroic");   // locked: the map has no star yet
        Assert.Equal(MapSelect.CAMPAIGN, MapSelect.mode);
        Assert.Equal(campaign, G.Label("UI/BattleBoard/Description"));

        G.Play("click UI/BattleBoard/CloseButton", "click UI/MapSelect/Maps/1");
        // Map 1's campaign text is long enough to be cut, so it ends in "..." until ShowMore opens
        // the full text.
        Assert.EndsWith("...", G.Label("UI/BattleBoard/Description"));
        G.Play("click UI/BattleBoard/ShowMore");
        Assert.Equal(GameLocalization.Get("MAP_1_DESC"), G.Label("UI/BattleBoard/FullDescription/Description"));
        Assert.True(On("UI/BattleBoard/FullDescription"));
        G.Play("click UI/BattleBoard/Modes/Heroic");
        Assert.Equal(MapSelect.HEROIC, MapSelect.mode);
        Assert.StartsWith("Only one life.", G.Label("UI/BattleBoard/Description"));

        Assert.Equal("NORMAL", G.Label("UI/BattleBoard/DifficultButton/Label"));
        G.Play("click UI/BattleBoard/DifficultButton");
        Assert.Equal("HARD", G.Label("UI/BattleBoard/DifficultButton/Label"));
        G.Play("click UI/BattleBoard/DifficultButton");
        Assert.Equal("NORMAL", G.Label("UI/BattleBoard/DifficultButton/Label"));

        G.Play("click UI/BattleBoard/BattleButton", "wait 1");
        Assert.Equal("defence", Application.loadedLevelName);
        Assert.Equal(0, MapSelect.level);
    }

    /// <summary>
    /// Ten stars. Energy level 2 cannot be bought before energy level 1, so upgrades[3] stays 0.
    /// Ranged levels 1 to 4 cost 1 + 2 + 3 + 4 = 10 stars, leaving 0. The selected level 5 then
    /// costs 5, so a further click changes nothing. Spending the ten stars completes Starry and
    /// shows its popup, and Reset returns all ten stars and clears the ranged levels.
    /// </summary>
    [Fact]
    public void TechTree_LevelNeedsTheOneBelowAndEnoughStars_ResetRefunds()
    {
        Login(Progress(10));
        G.Play("click UI/MapSelect/Buttons/UpgradeButton");
        Assert.Equal("10", G.Label("UI/TechTree/Stars"));
        G.Play("click UI/TechTree/Techs/energy/2", "click UI/TechTree/UpgradeButton");   // needs energy 1 first
        Assert.Equal("Capacitors", G.Label("UI/TechTree/Name"));
        Assert.False(Enabled("UI/TechTree/UpgradeButton"));
        Assert.Equal(0, Data.upgrades[3]);

        G.Play("click UI/TechTree/Techs/ranged/1");
        for (int i = 0; i < 4; i++) G.Play("click UI/TechTree/UpgradeButton");   // 1+2+3+4 stars
        // upgrades[1] holds the ranged tree's level.
        Assert.Equal(4, Data.upgrades[1]);
        Assert.Equal("0", G.Label("UI/TechTree/Stars"));
        Assert.Equal("Marksmanship", G.Label("UI/TechTree/Name"));   // level 5 selected: 5 stars, unaffordable
        Assert.False(Enabled("UI/TechTree/UpgradeButton"));
        G.Play("click UI/TechTree/UpgradeButton");
        Assert.Equal(4, Data.upgrades[1]);
        Assert.True(Data.achievement.completed[AchievementData.STARRY]);
        Assert.Equal("Starry", G.Label("UI/AchievementPopup/Name"));

        G.Play("click UI/TechTree/ResetButton");
        Assert.Equal("10", G.Label("UI/TechTree/Stars"));
        Assert.Equal(0, Data.upgrades[1]);
    }

    /// <summary>
    /// Assault starts selected as hero 1, and the select button toggles it between 0 and 1. Recon
    /// is earned by play, so its button is disabled and no purchase is tried. Support is bought
    /// instead; the store declines the payment, so Support stays locked and hero 1 stays chosen.
    /// </summary>
    [Fact]
    public void HeroBoard_SelectToggles_EarnedHeroLocked_DeclinedPurchaseKeepsPaidHeroLocked()
    {
        Login();
        G.Play("click UI/MapSelect/Buttons/HeroButton");
        Assert.Equal("Assault", G.Label("UI/HeroBoard/Name"));
        Assert.Equal("Deselect", G.Label("UI/HeroBoard/SelectButton/Text"));
        G.Play("click UI/HeroBoard/SelectButton");
        Assert.Equal(0, Data.hero);
        Assert.Equal("Select", G.Label("UI/HeroBoard/SelectButton/Text"));
        G.Play("click UI/HeroBoard/SelectButton");
        Assert.Equal(1, Data.hero);

        string log = G.Play("click UI/HeroBoard/Heroes/Recon", "click UI/HeroBoard/SelectButton");   // locked, earned by play
        Assert.DoesNotContain("purchase", log);
        Assert.Equal("Recon", G.Label("UI/HeroBoard/Name"));
        Assert.False(Enabled("UI/HeroBoard/SelectButton"));
        Assert.Equal(1, Data.hero);

        log = G.Play("click UI/HeroBoard/Heroes/Support", "click UI/HeroBoard/SelectButton");
        Assert.Contains("PaymentDeclined", log);
        Assert.False(Data.enabledHeroes[3]);
        Assert.Equal(1, Data.hero);
    }

    /// <summary>
    /// Only achievement 0 is completed, so its icon uses sprite "1" while the next item's icon uses
    /// "2_disable". Prev on page 1 wraps to page 3, which shows only three items, and Next on page
    /// 3 wraps back to 1. Page buttons count from 0, so Pages/1 opens page 2, whose first item is
    /// Army.
    /// </summary>
    [Fact]
    public void AchievementsBoard_CompletedIconsLit_PagesWrapAround()
    {
        GameData g = Progress(0);
        g.achievement.completed[0] = true;
        Login(g);
        G.Play("click UI/MapSelect/Buttons/AchievementButton");
        Transform items = G.Find("UI/AchievementsBoard/Items").transform;
        Assert.Equal("1/3", G.Label("UI/AchievementsBoard/Page"));
        Assert.Equal("First Victory", items.GetChild(0).Find("Name").GetComponent<UILabel>().text);
        Assert.Equal("1", items.GetChild(0).Find("Icon").GetComponent<UISprite>().spriteName);
        Assert.Equal("2_disable", items.GetChild(1).Find("Icon").GetComponent<UISprite>().spriteName);

        G.Play("click UI/AchievementsBoard/PrevButton");
        Assert.Equal("3/3", G.Label("UI/AchievementsBoard/Page"));
        int shown = 0;
        for (int i = 0; i < items.childCount; i++) if (items.GetChild(i).gameObject.activeSelf) shown++;
        Assert.Equal(3, shown);
        G.Play("click UI/AchievementsBoard/NextButton");
        Assert.Equal("1/3", G.Label("UI/AchievementsBoard/Page"));
        G.Play("click UI/AchievementsBoard/Pages/1");
        Assert.Equal("2/3", G.Label("UI/AchievementsBoard/Page"));
        Assert.Equal("Army", items.GetChild(0).Find("Name").GetComponent<UILabel>().text);
    }

    /// <summary>
    /// towers[1] = 2 enables tower cell 2/2 but not 2/3 or 1/1, and units[1] = true enables enemy
    /// cell 2/1 but not 3/1. Clicking a closed cell keeps the previous entry's info. Towers span
    /// two pages and enemies four, and Prev on enemy page 1 wraps to page 4, where fewer cells are
    /// visible.
    /// </summary>
    [Fact]
    public void Encyclopedia_OnlyDiscoveredEntriesOpen_PagesWrapAround()
    {
        GameData g = Progress(0);
        g.encyclopedia.towers[1] = 2;
        g.encyclopedia.units[1] = true;
        Login(g);
        G.Play("click UI/MapSelect/Buttons/EncyclopediaButton");
        const string T = "UI/EncyclopediaBoard/TowersBoard/", E = "UI/EncyclopediaBoard/EnemiesBoard/";
        Assert.True(Enabled(T + "Grid/2/2"));
        Assert.False(Enabled(T + "Grid/2/3"));
        Assert.False(Enabled(T + "Grid/1/1"));
        G.Play("click " + T + "Grid/2/2");
        Assert.Equal("MMG Turret", G.Label(T + "Info/Name"));
        G.Play("click " + T + "Grid/1/1");   // locked
        Assert.Equal("MMG Turret", G.Label(T + "Info/Name"));
        G.Play("click UI/EncyclopediaBoard/NextButton");
        Assert.Equal("2/2", G.Label(T + "Page"));
        Assert.True(On(T + "Grid/2/4"));
        Assert.False(On(T + "Grid/2/1"));

        G.Play("click UI/EncyclopediaBoard/Buttons/EnemiesButton");
        Assert.True(On("UI/EncyclopediaBoard/EnemiesBoard"));
        Assert.Equal("1/4", G.Label(E + "Page"));
        Assert.False(Enabled(E + "Grid/3/1"));
        G.Play("click " + E + "Grid/2/1");
        Assert.Equal("Trooper", G.Label(E + "Info/Name"));
        G.Play("click UI/EncyclopediaBoard/PrevButton");
        Assert.Equal("4/4", G.Label(E + "Page"));
        Assert.True(On(E + "Grid/1/2"));
        Assert.False(On(E + "Grid/2/2"));
    }

    /// <summary>
    /// An unreadable record under alice's key does not stop login, and progress starts fresh at
    /// 0/75 with map 2 closed. Pausing saves the difficulty just chosen: the stored text hides the
    /// field name, yet GameData.Load recovers HARD.
    /// </summary>
    [Fact]
    public void LocalProgress_CorruptSaveStartsFresh_SavedEncryptedOnPause()
    {
        G.Start(server: true);
        session = (string)G.Post("account/register", "username", "alice", "password", "secret1")["session"];
        PlayerPrefs.SetString("data_alice", "corrupt{");
        PlayerPrefs.SetString(HTTP.BRAROLIN, session);
        G.Play("click UI/Menu/StartButton", "wait 1");
        Assert.Equal("0/75", G.Label("UI/MapSelect/Stars"));
        Assert.False(On("UI/MapSelect/Maps/2"));

        G.Play("click UI/MapSelect/Maps/1", "click UI/BattleBoard/DifficultButton");
        // The pause call saves at once, without a frame having to run.
        Engine.ApplicationPause(true);
        Assert.DoesNotContain("difficult", PlayerPrefs.GetString("data_alice"));
        Assert.Equal(MapSelect.HARD, GameData.Load("alice").difficult);
    }

    /// <summary>
    /// An exchange for SKILL_1 added on the server is fulfilled by the restore button. This fills
    /// skill slot 2 with MobilTurret and leaves no open exchange. Once
    /// StandInStore.TestPaymentsAccepted is set, buying Marksman unlocks hero slot 5 and enables
    /// its select button.
    /// </summary>
    [Fact]
    public void RestoreButton_FulfilsExchanges_AcceptedPurchaseUnlocksPaidHero()
    {
        Login();
        G.Post("test/add-exchange", "username", "alice", "exchange_option_identifier", MyStoreKitGUIManager.SKILL_1, "quantity", "1");
        G.Play("click UI/MapSelect/Buttons/RestoreButton", "frames 3");
        Assert.Equal("MobilTurret", Data.skills[2]);
        Assert.Empty(Exchanges());

        StandInStore.TestPaymentsAccepted = true;
        G.Play("click UI/MapSelect/Buttons/HeroButton", "click UI/HeroBoard/Heroes/Marksman", "click UI/HeroBoard/SelectButton");
        Assert.True(Data.enabledHeroes[5]);
        Assert.True(Enabled("UI/HeroBoard/SelectButton"));
        Assert.Equal("Select", G.Label("UI/HeroBoard/SelectButton/Text"));
    }

    /// <summary>
    /// Bob, at HARD on map 1, connects first. The program then restarts on the same server as Ann,
    /// whose friend is Bob's id 11. The list ranks Bob's 3 above Ann's 1, with Ann's rank padded to
    /// "02". The invite dialog counts one friend, an invite with nobody selected sends nothing, and
    /// selecting cell 11 sends one request ending in that id.
    /// </summary>
    [Fact]
    public void Friends_ConnectShowsRankedScores_InviteSendsToTheSelected_RewardAddsAStar()
    {
        GameData bob = Progress(3);
        bob.maps[0].campaign = MapSelect.HARD;
        Login(bob, "bob");
        // Each value is an id and a name joined by a colon.
        Environment.SetEnvironmentVariable("FB_USER", "11:Bob");
        Environment.SetEnvironmentVariable("FB_FRIENDS", "10:Ann");
        G.Play("click UI/MapSelect/Maps/1", "click UI/BattleBoard/Friends/ConnectButton", "wait 1");

        GameData ann = Progress(1);
        ann.maps[0].campaign = MapSelect.EASY;
        Environment.SetEnvironmentVariable("FB_USER", "10:Ann");
        Environment.SetEnvironmentVariable("FB_FRIENDS", "11:Bob");
        Login(ann, "ann", restart: true);
        G.Play("click UI/MapSelect/Maps/1");
        Assert.True(On("UI/BattleBoard/Friends/ConnectButton"));
        Assert.False(On("UI/BattleBoard/Friends/List"));
        G.Play("click UI/BattleBoard/Friends/ConnectButton", "wait 1");
        Assert.False(On("UI/BattleBoard/Friends/ConnectButton"));
        Assert.Equal("Bob", G.Label("UI/BattleBoard/Friends/List/0000_FriendDV/Name"));
        Assert.Equal("3", G.Label("UI/BattleBoard/Friends/List/0000_FriendDV/Score"));
        Assert.Equal("02", G.Label("UI/BattleBoard/Friends/List/0001_FriendDV/Rank"));
        Assert.Equal("Ann", G.Label("UI/BattleBoard/Friends/List/0001_FriendDV/Name"));
        Assert.Equal("1", G.Label("UI/BattleBoard/Friends/List/0001_FriendDV/Score"));

        G.Play("click UI/BattleBoard/Friends/InviteButton");
        Assert.Equal("1", G.Label("UI/InviteDialog/FriendCount"));
        Assert.True(On("UI/InviteDialog/Friend1Done"));
        // Counting from the current number keeps requests sent earlier in the test out of the
        // check.
        int sent = FB.Requests.Count;
        G.Play("click UI/InviteDialog/InviteButton");   // nobody selected
        Assert.Equal(sent, FB.Requests.Count);
        G.Play("click UI/InviteDialog/Friends/Grid/11", "click UI/InviteDialog/InviteButton");
        Assert.Equal(sent + 1, FB.Requests.Count);
        Assert.EndsWith("-> 11", FB.Requests[sent]);
        G.Play("click UI/BattleBoard/CloseButton");
        // One playing friend gives one reward star, so Ann's 1 star shows as 2, and the total
        // rises by the same star from 75 to 76.
        Assert.Equal("2/76", G.Label("UI/MapSelect/Stars"));
    }

    /// <summary>
    /// Thirty stars. Ranged levels 1 to 5 cost 1+2+3+4+5 = 15 and complete Starry along the way,
    /// and barrack levels 1 to 5 spend the other 15 and complete Star Spender. The popups queue:
    /// Starry shows first, Star Spender replaces it after 2 seconds, and 2.5 seconds later the
    /// popup is hidden.
    /// </summary>
    [Fact]
    public void AchievementPopups_QueuedOneAfterAnother_ThenHidden()
    {
        Login(Progress(30));
        G.Play("click UI/MapSelect/Buttons/UpgradeButton", "click UI/TechTree/Techs/ranged/1");
        for (int i = 0; i < 5; i++) G.Play("click UI/TechTree/UpgradeButton");   // 15 stars: Starry at 10
        G.Play("click UI/TechTree/Techs/barrack/1");
        for (int i = 0; i < 5; i++) G.Play("click UI/TechTree/UpgradeButton");   // 30 stars: Star Spender
        // SUPPER_MARIO is the achievement whose popup reads Star Spender.
        Assert.True(Data.achievement.completed[AchievementData.SUPPER_MARIO]);
        Assert.Equal("Starry", G.Label("UI/AchievementPopup/Name"));
        G.Play("wait 2");
        Assert.Equal("Star Spender", G.Label("UI/AchievementPopup/Name"));
        Assert.True(On("UI/AchievementPopup"));
        G.Play("wait 2.5");
        Assert.False(On("UI/AchievementPopup"));
    }

    // ---- rules ----

    [Fact]
    public void Progress_SavedEncryptedPerAccount_RoundTrips_AndBadTextGivesFreshOrNull()
    {
        // A save under a user name is stored at PlayerPrefs key data_ plus that name, in a form
        // that does not contain the field name star. Loading by name, parsing DataToString's text,
        // and the unnamed Save and Load all bring back an equal GameData, and a name never saved
        // loads as a fresh one.
        G.Start();
        GameData g = Progress(7);
        g.difficult = MapSelect.EASY;
        g.maps[0].star = 3;
        g.maps[1].enabled = true;
        g.maps[1].heroic = 2;
        g.upgrades[2] = 3;
        g.hero = 4;
        g.enabledHeroes[3] = true;
        g.skills[3] = "Overcharge";
        g.achievement.completed[5] = true;
        g.achievement.Add("kills", 7);
        g.encyclopedia.units[9] = true;
        g.encyclopedia.towers[1] = 3;
        g.bCompleteTutorial = true;

        GameData.Save(g, "ann");
        string stored = PlayerPrefs.GetString("data_ann");
        Assert.DoesNotContain("star", stored);
        Assert.Equal(Json(g), Json(GameData.Load("ann")));
        Assert.Equal(Json(g), Json(GameData.ParseGameData(GameData.DataToString(g))));
        GameData.Save(g);
        Assert.Equal(Json(g), Json(GameData.Load()));
        Assert.Equal(Json(new GameData()), Json(GameData.Load("bob")));

        // Text that is not base64 cannot be decrypted, and Load falls back to a fresh GameData.
        PlayerPrefs.SetString("data_ann", "not base64!");
        Assert.Equal(Json(new GameData()), Json(GameData.Load("ann")));
        // Properly encrypted JSON that is an array rather than an object also loads as fresh.
        PlayerPrefs.SetString("data_ann", GameData.Encrypt("[1,2]"));
        Assert.Equal(Json(new GameData()), Json(GameData.Load("ann")));
        // Dropping four characters breaks the stored text; ParseGameData then gives null, where
        // Load would give a fresh GameData.
        Assert.Null(GameData.ParseGameData(stored.Substring(4)));

        // An older save without a map slot: the slot comes back, open if the map before it has a star.
        Dictionary<string, object> dic = g.ToDictionary();
        List<object> maps = (List<object>)dic["maps"];
        maps[1] = null;
        maps[2] = null;
        GameData old = GameData.ParseGameData(GameData.Encrypt(MiniJSON.Json.Serialize(dic)));
        // maps[0] has three stars, so the rebuilt slot 1 opens; slot 2 follows the rebuilt slot 1,
        // which has no star, so it stays closed.
        Assert.True(old.maps[1].enabled);
        Assert.False(old.maps[2].enabled);
    }

    [Fact]
    public void UnusedStars_CountSpentLevels_AndFriendRewardStarsOnlyInTheStaticCount()
    {
        // Ten stars less ranged levels 1 and 2 (1 + 2 = 3) and skill tree level 1 (1) leaves 6.
        // With nothing earned or spent the instance count is 0 and the static count is just the
        // reward.
        G.Start();
        GameData g = Data;
        g.star = 10;
        g.upgrades[1] = 2;   // 1 + 2
        g.upgrades[7] = 1;   // skill tree 1
        Assert.Equal(6, g.GetUnusedStar());
        Assert.Equal(6, GameData.GetUnusedStar(0));
        // The reward lives on the SocialManager singleton, so only the static
        // GameData.GetUnusedStar(0) adds it: 6 + 5 = 11.
        SocialManager.instance.m_iRewardFriendStar = 5;
        Assert.Equal(6, g.GetUnusedStar());
        Assert.Equal(11, GameData.GetUnusedStar(0));
        g.star = 0;
        g.upgrades[1] = g.upgrades[7] = 0;
        Assert.Equal(0, g.GetUnusedStar());
        Assert.Equal(5, GameData.GetUnusedStar(0));
    }

    [Fact]
    public void TechTree_SavedLevelsLockTheRest_LastLevelAffordableAtExactCost_ResetDropsDiscounts()
    {
        // Fifteen stars with ranged levels 1 and 2 already saved (3 stars) shows 12. Level 2
        // counts as bought, level 3 is open and level 4 is locked. Buying levels 3 and 4 (3 + 4 =
        // 7) leaves 5, exactly level 5's price, so the button stays enabled, and the click after
        // that purchase changes nothing. Reset returns all 15 stars and locks level 2 again.
        GameData g = Progress(15);
        g.upgrades[1] = 2;   // ranged 1-2: 3 stars, 12 left
        Login(g);
        G.Play("click UI/MapSelect/Buttons/UpgradeButton");
        const string R = "UI/TechTree/Techs/ranged/";
        Assert.Equal("12", G.Label("UI/TechTree/Stars"));
        Assert.False(On(R + "2/Sprite"));
        Assert.False(On(R + "3/Lock"));
        Assert.True(On(R + "4/Lock"));
        G.Play("click " + R + "2");
        Assert.False(Enabled("UI/TechTree/UpgradeButton"));   // bought already
        G.Play("click " + R + "3", "click UI/TechTree/UpgradeButton", "click UI/TechTree/UpgradeButton");
        Assert.Equal(4, Data.upgrades[1]);
        Assert.Equal("5", G.Label("UI/TechTree/Stars"));
        Assert.True(Enabled("UI/TechTree/UpgradeButton"));   // level 5 costs exactly the 5 left
        G.Play("click UI/TechTree/UpgradeButton", "click UI/TechTree/UpgradeButton");
        Assert.Equal(5, Data.upgrades[1]);
        Assert.Equal("Marksmanship", G.Label("UI/TechTree/Name"));
        Assert.False(Enabled("UI/TechTree/UpgradeButton"));

        // Recomputing the config here makes the cost read next include the levels bought above, so
        // the check after Reset compares against a discounted value.
        UnitConfig.UpdateUpgradeConfig();
        int discounted = UnitConfig.GetBuildingCost("LMGTurret");
        G.Play("click UI/TechTree/ResetButton");
        Assert.Equal("15", G.Label("UI/TechTree/Stars"));
        Assert.True(UnitConfig.GetBuildingCost("LMGTurret") > discounted);
        Assert.True(On(R + "2/Lock"));
    }

    [Fact]
    public void FriendReward_Thresholds_AndSortByLevel()
    {
        // The player's own entry is not counted: 1 or 2 friends give 1 reward star, 3 or 4 give 3,
        // 5 or 9 give 5, and 10 or 14 give 10. With 2 friends the list holds three entries, yet
        // the reward is still 1. SortByLevel orders by the given level's score, highest first.
        G.Start();
        SocialManager sm = SocialManager.instance;
        int[] friends = { 1, 2, 3, 4, 5, 9, 10, 14 };
        int[] stars = { 1, 1, 3, 3, 5, 5, 10, 10 };
        for (int i = 0; i < friends.Length; i++)
        {
            sm.m_PlayFriends.Clear();
            sm.m_PlayFriends.Add(Player("me", 0, true));
            for (int f = 0; f < friends[i]; f++) sm.m_PlayFriends.Add(Player("f" + f, f));
            sm.CheckFriendReward();
            Assert.Equal(stars[i], sm.m_iRewardFriendStar);
        }

        sm.m_PlayFriends.Clear();
        sm.m_PlayFriends.AddRange(new[] { Player("a", 5), Player("b", 20), Player("c", 10) });
        sm.m_PlayFriends[0].scores[4] = 1;
        sm.SortByLevel(SocialManager.max_level);   // out of range: left as is
        Assert.Equal("a", sm.m_PlayFriends[0].name);
        // Level 0 scores are 5, 20 and 10, so the order becomes b (20), c (10), a (5).
        sm.SortByLevel(0);
        Assert.Equal("b,c,a", string.Join(",", sm.m_PlayFriends.ConvertAll(f => f.name)));
        // Only a has a level 4 score (1), so a moves to the front.
        sm.SortByLevel(4);
        Assert.Equal("a", sm.m_PlayFriends[0].name);
    }

    [Fact]
    public void FriendBoard_PlayerBelowTopNine_Row8Dots_Row9PlayerWithRank_ThenEnds()
    {
        // Eleven friends scoring 3 and 2, with the player at 0, put the player 12th. The board
        // then shows ten rows: the top eight, a "..." row, and the player with rank 12. When the
        // player ranks ninth (score 2 behind eight friends at 3), all twelve rows appear, with the
        // rank padded to "09".
        G.Start();
        SocialManager sm = SocialManager.instance;
        sm.m_PlayFriends.Clear();
        for (int f = 0; f < 11; f++) sm.m_PlayFriends.Add(Player("f" + f, f < 6 ? 3 : 2));
        sm.m_PlayFriends.Add(Player("me", 0, true));
        G.Get<SocialViewer>("UI/BattleBoard/Friends").RefreshFriendScore(0, 0);
        const string L = "UI/BattleBoard/Friends/List/";
        Assert.Equal(10, G.Find("UI/BattleBoard/Friends/List").transform.childCount);
        Assert.Equal("f7", G.Label(L + "0007_FriendDV/Name"));
        Assert.Equal("...", G.Label(L + "0008_FriendDV/Rank"));
        Assert.Equal("12", G.Label(L + "0009_FriendDV/Rank"));
        Assert.Equal("me", G.Label(L + "0009_FriendDV/Name"));

        sm.m_PlayFriends.Clear();
        for (int f = 0; f < 11; f++) sm.m_PlayFriends.Add(Player("f" + f, f < 8 ? 3 : 1));
        sm.m_PlayFriends.Add(Player("me", 2, true));
        G.Get<SocialViewer>("UI/BattleBoard/Friends").RefreshFriendScore(0, 0);
        G.Run("frames 1");
        Assert.Equal(12, G.Find("UI/BattleBoard/Friends/List").transform.childCount);
        Assert.Equal("09", G.Label(L + "0008_FriendDV/Rank"));
        Assert.Equal("me", G.Label(L + "0008_FriendDV/Name"));
    }

    [Fact]
    public void BattleBoard_LongCampaignTextCutAtABreakWithShowMore_PerLanguageLimit()
    {
        // English text is cut at the last space at or before index 80 and ends in "..." with
        // ShowMore shown, while map 2's text appears whole without it. After the language button
        // switches to Chinese, the cut falls at the last '。' or '，' at or before index 50.
        GameData g = Progress(0);
        g.maps[1].enabled = true;
        Login(g);
        // Read in English, the language each restart sets; the text is read again after the
        // language changes.
        string full = GameLocalization.Get("MAP_1_DESC");
        G.Play("click UI/MapSelect/Maps/1");
        Assert.Equal(full.Substring(0, full.LastIndexOf(' ', 80)) + "...", G.Label("UI/BattleBoard/Description"));
        Assert.True(On("UI/BattleBoard/ShowMore"));
        G.Play("click UI/BattleBoard/CloseButton", "click UI/MapSelect/Maps/2");
        Assert.Equal(GameLocalization.Get("MAP_2_DESC"), G.Label("UI/BattleBoard/Description"));
        Assert.False(On("UI/BattleBoard/ShowMore"));

        G.Play("click UI/BattleBoard/CloseButton", "click UI/Settings/LanguageButton", "click UI/MapSelect/Maps/1");
        full = GameLocalization.Get("MAP_1_DESC");
        Assert.Equal(full.Substring(0, full.LastIndexOfAny(new[] { '。', '，' }, 50)) + "...", G.Label("UI/BattleBoard/Description"));
        Assert.Equal("前哨 1", G.Label("UI/BattleBoard/Name"));
    }

    [Fact]
    public void Store_PaidPurchaseIsUploaded_UnpaidAndUnknownProductsChangeNothing()
    {
        // While payments are declined, a SKILL_2 purchase changes nothing, and with payments
        // accepted an unknown product id changes nothing either. The accepted SKILL_2 purchase
        // then fills skill slot 3 with Overcharge, and after two frames the server's progress
        // equals the local GameData.
        Login();
        string before = Json(Data);
        MyStoreKitGUIManager.instance.PurchaseProduct(MyStoreKitGUIManager.SKILL_2);
        StandInStore.TestPaymentsAccepted = true;
        MyStoreKitGUIManager.instance.PurchaseProduct("com.example.unknown");
        Assert.Equal(before, Json(Data));
        MyStoreKitGUIManager.instance.PurchaseProduct(MyStoreKitGUIManager.SKILL_2);
        G.Play("frames 2");
        Assert.Equal("Overcharge", Data.skills[3]);
        // The server returns the progress under "data" in the text form that ParseGameData reads.
        Assert.Equal(Json(Data), Json(GameData.ParseGameData((string)G.Post("game/get-progress", "session", session)["data"])));
    }

    [Fact]
    public void Restore_AtLoginFulfilsKnownExchanges_LeavesOthersOpen()
    {
        // At login, with no restore click, the HERO_1 exchange unlocks hero slot 3 and is
        // fulfilled. The "coins" exchange matches no product the game handles, so it remains the
        // only open exchange.
        G.Start(server: true);
        session = (string)G.Post("account/register", "username", "alice", "password", "secret1")["session"];
        G.Post("test/add-exchange", "username", "alice", "exchange_option_identifier", MyStoreKitGUIManager.HERO_1);
        G.Post("test/add-exchange", "username", "alice", "exchange_option_identifier", "coins");
        PlayerPrefs.SetString(HTTP.BRAROLIN, session);
        G.Play("click UI/Menu/StartButton", "wait 1");
        Assert.True(Data.enabledHeroes[3]);
        List<object> open = Exchanges();
        Assert.Single(open);
        Assert.Equal("coins", ((Dictionary<string, object>)open[0])["exchange_option_identifier"]);
    }
}
