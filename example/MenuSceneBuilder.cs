// The "menu" scene and its prefabs: the NGUI objects the menu scripts expect, with blank art.
using System;
using UnityEngine;
using MelveLor;
using static SceneKit;

/// <summary>
/// Builds the NGUI menu scene from empty GameObjects, matching the names, children and fields the
/// menu scripts look for, with sprite names in place of art. Register must run before the scene is
/// built: it creates the prefabs used later, keeps them in static fields, and registers Build under
/// "menu". Build makes one MenuScene, reuses or creates a SocialManager, and builds every board
/// under a UI root that stays inactive until all references are set. The Build* helpers each return
/// their board so later steps can wire it into MapSelect, Menu and the social panels.
/// </summary>
public static class MenuSceneBuilder
{
    /// <summary>
    /// Filled by Register and read by Build and the board builders, so they hold null until
    /// Register has run.
    /// </summary>
    static GameObject storePrefab, analyticsPrefab, mapGroupPrefab, achievementItemPrefab, friendScorePrefab, friendItemPrefab;

    public static void Register()
    {
        // CreatePrefab returns the prefab object, and that object is stored for the MenuScene
        // fields set in Build.
        storePrefab = Engine.CreatePrefab("StoreKitManager", () =>
        {
            GameObject g = new GameObject("StoreKitManager");
            g.AddComponent<MyStoreKitGUIManager>();
            g.AddComponent<Purchaser>();
            return g;
        });
        analyticsPrefab = Engine.CreatePrefab("AnalyticsManager", () =>
        {
            GameObject g = new GameObject("AnalyticsManager");
            g.AddComponent<AnalyticsManager>();
            return g;
        });
        // MapGroupObject with a null parent, so the prefab's label text is "MapGroup"; MapSelect
        // receives it as mapGroupPref.
        mapGroupPrefab = Engine.CreatePrefab("MapGroup", () => MapGroupObject(null, "MapGroup").gameObject);
        // The Background sprite is added before the AchievementItem script; the script keeps
        // references to the icon and both labels.
        achievementItemPrefab = Engine.CreatePrefab("AchievementItem", () =>
        {
            GameObject g = new GameObject("AchievementItem");
            Sprite(g.transform, "Background", "achievement_bg");
            AchievementItem item = g.AddComponent<AchievementItem>();
            item.icon = Sprite(g.transform, "Icon", "1");
            item.name = Label(g.transform, "Name", "");
            item.description = Label(g.transform, "Description", "");
            return g;
        });
        friendScorePrefab = Engine.CreatePrefab("FriendScoreDV", () =>
        {
            GameObject g = new GameObject("FriendScoreDV");
            FriendScoreDV dv = g.AddComponent<FriendScoreDV>();
            dv.m_FriendRank = Label(g.transform, "Rank", "");
            dv.m_FriendName = Label(g.transform, "Name", "");
            dv.m_FriendScore = Label(g.transform, "Score", "");
            return g;
        });
        // The checkbox, avatar texture and name label are created before FriendSelectItem is
        // added, and only the checkbox and texture are components rather than children.
        friendItemPrefab = Engine.CreatePrefab("FriendSelectItem", () =>
        {
            GameObject g = new GameObject("FriendSelectItem");
            g.AddComponent<UICheckbox>();
            Go(g.transform, "Avatar").AddComponent<UITexture>();
            Label(g.transform, "Name", "");
            g.AddComponent<FriendSelectItem>();
            return g;
        });
        // Registers the scene last, after every static prefab field has been assigned.
        Engine.RegisterScene("menu", Build);
    }

    // ---- helpers ----

    // One empty UILabel child per name.
    static void Labels(Transform parent, params string[] names)
    {
        foreach (string n in names) Label(parent, n, "");
    }

    // An NGUI button: UIImageButton (or UIToggleButton), a click sound,
    // a UIButtonMessage to target.functionName and, with text, a "Label" child.
    static GameObject Button(Transform parent, string name, Component target, string functionName, string text = null, bool toggle = false)
    {
        GameObject g = Go(parent, name);
        if (toggle) g.AddComponent<UIToggleButton>();
        else g.AddComponent<UIImageButton>();
        g.AddComponent<UIButtonSound>();
        // A null functionName, as on the credit button, adds no message at all, so that button
        // only plays its click sound.
        if (functionName != null) Message(g, target, functionName);
        // An empty string still creates the Label child; only null skips it, which ButtonLabel
        // relies on.
        if (text != null) Label(g.transform, "Label", text);
        return g;
    }

    static UILabel ButtonLabel(GameObject button)
    {
        // Needs a button created with non-null text, since only then does a "Label" child exist
        // for Find.
        return button.transform.Find("Label").GetComponent<UILabel>();
    }

    static T Panel<T>(Transform parent, string name, bool active = false) where T : Component
    {
        // Panels start inactive unless active is passed true.
        return Go(parent, name, active).AddComponent<T>();
    }

    static MapGroup MapGroupObject(Transform parent, string name)
    {
        GameObject g = Go(parent, name);
        Sprite(g.transform, "Background", "map_flag");
        Label(g.transform, "Label", name);
        g.AddComponent<UIImageButton>();
        MapGroup m = g.AddComponent<MapGroup>();
        m.starGroup = Go(g.transform, "Stars").transform;
        // Five stars named "1" to "5": stars 1 to 3 use "star", 4 uses "star_heroic" and 5 uses
        // "star_iron".
        for (int i = 1; i <= 5; i++) Sprite(m.starGroup, "" + i, i <= 3 ? "star" : i == 4 ? "star_heroic" : "star_iron");
        return m;
    }

    // ---- the scene ----

    static void Build()
    {
        MenuScene menuScene = new GameObject("MenuScene").AddComponent<MenuScene>();
        menuScene.storekitManagerPref = storePrefab;
        menuScene.analyticsPrefab = analyticsPrefab;

        // Looks for a root object named "SocialManager" with that component, so one already
        // present in Engine's roots is reused and only its menuScene link is updated.
        SocialManager social = null;
        foreach (GameObject r in Engine.Roots())
            if (r.name == "SocialManager" && r.GetComponent<SocialManager>() != null) social = r.GetComponent<SocialManager>();
        if (social == null) social = new GameObject("SocialManager").AddComponent<SocialManager>();
        social.menuScene = menuScene;

        GameObject ui = new GameObject("UI");
        // The whole UI tree is built while its root is inactive, so Unity runs no Awake or
        // OnEnable on the boards until the last step turns it on with every field set.
        ui.SetActive(false);
        Transform root = ui.transform;
        ui.AddComponent<UIRoot>().manualHeight = 720;
        ui.AddComponent<NGUIConfig>();
        ui.AddComponent<AudioSource>();
        menuScene.audioManager = ui.AddComponent<AudioManager>();

        GameObject cam = Go(root, "Camera");
        cam.AddComponent<Camera>();
        cam.AddComponent<RatioFix>();

        // The LoadingIcon script goes on the "Icon" sprite itself, not on the NetworkLoading
        // parent.
        Sprite(Go(root, "NetworkLoading").transform, "Icon", "loading").gameObject.AddComponent<LoadingIcon>();

        // MapSelect is created empty here so Menu, settings and MenuScene can point at it; its
        // children are built later in BuildMapSelect.
        Menu menu = BuildMenu(root);
        MapSelect mapSelect = Panel<MapSelect>(root, "MapSelect");
        menuScene.mapSelect = mapSelect;
        menu.mapSelect = mapSelect;
        SettingGroup settings = BuildSettings(root, menuScene);
        menu.settingGroup = settings;
        mapSelect.settingGroup = settings.gameObject;
        menu.accountBoard = BuildAccountBoard(root);

        // The battle board, tech tree and achievement popup are built before BuildMapSelect, which
        // stores all three on MapSelect.
        BattleBoard battleBoard = BuildBattleBoard(root, mapSelect);
        TechTree techTree = BuildTechTree(root, mapSelect);
        menuScene.techTree = techTree;
        Achievement popup = BuildAchievementPopup(root);
        BuildMapSelect(mapSelect, menu, battleBoard, techTree, popup);
        mapSelect.heroBoard = BuildHeroBoard(root, mapSelect).gameObject;
        mapSelect.achievementsBoard = BuildAchievementsBoard(root, mapSelect).gameObject;
        mapSelect.encyclopediaBoard = BuildEncyclopedia(root, mapSelect).gameObject;
        // The social viewer is parented to the battle board, so BuildBattleBoard must have run
        // first.
        BuildSocial(root, battleBoard.transform);
        BuildLoadingGroup(root, menu, mapSelect);

        // Activating the root last lets each board's startup code find the references set above.
        ui.SetActive(true);
    }

    static Menu BuildMenu(Transform root)
    {
        Menu menu = Panel<Menu>(root, "Menu", true);
        Transform t = menu.transform;
        menu.background = Sprite(t, "Background", "menu_bg");
        menu.logo = Sprite(t, "Logo", "logo").gameObject;
        menu.startButton = Button(t, "StartButton", menu, "OnStartButtonClick", "START");
        // The credit button gets a null handler, so it shows text and plays a sound but sends no
        // message.
        menu.creditButton = Button(t, "CreditButton", menu, null, "CREDITS");
        return menu;
    }

    static SettingGroup BuildSettings(Transform root, MenuScene menuScene)
    {
        GameObject g = Go(root, "Settings", false);
        TweenPosition tween = g.AddComponent<TweenPosition>();
        tween.duration = 0.3f;
        // Settings starts inactive with its 0.3-second position tween disabled; the SettingButton
        // messages the SettingGroup, while the option toggles target MenuScene.
        tween.enabled = false;
        SettingGroup s = g.AddComponent<SettingGroup>();
        Button(g.transform, "SettingButton", s, "OnSettingButtonClick");
        s.soundButton = Toggle(g.transform, "SoundButton", menuScene, "OnSoundButtonClick", s);
        s.musicButton = Toggle(g.transform, "MusicButton", menuScene, "OnMusicButtonClick", s);
        s.vibrateButton = Toggle(g.transform, "VibrateButton", menuScene, "OnVibrateButtonClick", s);
        // Language is wired the same way as the audio and vibrate options, including the
        // UpdateOptionsButtons redraw on the SettingGroup.
        s.languageButton = Toggle(g.transform, "LanguageButton", menuScene, "OnChangeLanguageButtonClick", s);
        return s;
    }

    // A settings toggle: the option flips in MenuScene, then a second message redraws the toggles.
    static UIToggleButton Toggle(Transform parent, string name, Component target, string functionName, SettingGroup settings)
    {
        GameObject b = Button(parent, name, target, functionName, null, true);
        Message(b, settings, "UpdateOptionsButtons");
        return b.GetComponent<UIToggleButton>();
    }

    static AccountBoard BuildAccountBoard(Transform root)
    {
        AccountBoard board = Panel<AccountBoard>(root, "AccountBoard", true);
        Transform t = board.transform;
        // The login group starts active and the registration group inactive, so login is shown
        // first; both keep a link back to the board.
        LoginGroup login = Panel<LoginGroup>(t, "LoginGroup", true);
        login.accountBoard = board;
        login.userNameInput = Field(login.transform, "UserName");
        login.passwordInput = Field(login.transform, "Password");
        Button(login.transform, "OkButton", login, "OnOkBtnClick", "OK");
        Button(login.transform, "CancelButton", login, "OnCancelBtnClick", "CANCEL");
        Button(login.transform, "FacebookButton", login, "OnFacebookBtnClick", "FACEBOOK");
        RegGroup reg = Panel<RegGroup>(t, "RegGroup");
        reg.accountBoard = board;
        reg.userNameInput = Field(reg.transform, "UserName");
        reg.passwordInput = Field(reg.transform, "Password");
        reg.emailInput = Field(reg.transform, "Email");
        reg.referralInput = Field(reg.transform, "Referral");
        Button(reg.transform, "OkButton", reg, "OnOkBtnClick", "OK");
        Button(reg.transform, "CancelButton", reg, "OnCancelBtnClick", "CANCEL");
        board.loginGroup = login;
        board.regGroup = reg;
        // The switch button sits on the account board itself and messages the board, not either
        // group.
        Button(t, "SwitchButton", board, "OnSwitchButtonClick", "LOGIN / REGISTER");
        return board;
    }

    static UIInput Field(Transform parent, string name)
    {
        GameObject g = Go(parent, name);
        UIInput input = g.AddComponent<UIInput>();
        // Each field's "Label" child becomes the UIInput's label, starting empty.
        input.label = Label(g.transform, "Label", "");
        return input;
    }

    static void BuildMapSelect(MapSelect m, Menu menu, BattleBoard battleBoard, TechTree techTree, Achievement popup)
    {
        Transform t = m.transform;
        m.menu = menu.gameObject;
        m.battleBoard = battleBoard;
        m.techTree = techTree.gameObject;
        m.achievement = popup;
        m.mapGroupPref = mapGroupPrefab;
        m.mapBoard = Sprite(t, "Map", "map_bg").gameObject;
        // One spawn point per map plus one for the mark once every map is done.
        m.spawTrans = Go(t, "Spawns").transform;
        // Runs MAP_COUNT + 1 times, placing spawn i at x -560 + 80i with y alternating -60 and 60;
        // i 0 gives (-560, -60) and i 1 gives (-480, 60), and the spawns are named from "1".
        for (int i = 0; i <= GameData.MAP_COUNT; i++)
            Go(m.spawTrans, "" + (i + 1)).transform.localPosition = new Vector3(-560 + 80 * i, (i % 2) * 120 - 60, 0);
        m.mapSlots = Go(t, "Maps").transform;
        // One map group per map, named "1" to MAP_COUNT, all starting inactive under "Maps".
        for (int i = 0; i < GameData.MAP_COUNT; i++)
            MapGroupObject(m.mapSlots, "" + (i + 1)).gameObject.SetActive(false);
        m.markLevel = Sprite(t, "Mark", "mark").transform;
        m.starText = Label(t, "Stars", "");
        GameObject buttons = Go(t, "Buttons");
        m.buttonsGroup = buttons;
        // Every map-select button sends its message to MapSelect, including RestoreButton, whose
        // handler is OnPurchasedButtonClick.
        Button(buttons.transform, "HeroButton", m, "OnHeroButtonClick", "HEROES");
        Button(buttons.transform, "UpgradeButton", m, "OnUpgradeButtonClick", "UPGRADES");
        Button(buttons.transform, "EncyclopediaButton", m, "OnEncyclopediaButtonClick", "ENCYCLOPEDIA");
        Button(buttons.transform, "AchievementButton", m, "OnAchievementButtonClick", "ACHIEVEMENTS");
        Button(buttons.transform, "HomeButton", m, "OnHomeButtonClick", "HOME");
        Button(buttons.transform, "RestoreButton", m, "OnPurchasedButtonClick", "RESTORE");
    }

    static Achievement BuildAchievementPopup(Transform root)
    {
        GameObject g = Go(root, "AchievementPopup", false);
        g.AddComponent<UISprite>().spriteName = "achievement_popup";
        TweenAlpha tween = g.AddComponent<TweenAlpha>();
        tween.duration = 1f;
        // The popup starts inactive with a disabled one-second alpha tween; its sprite
        // "achievement_popup" sits on the popup object itself.
        tween.enabled = false;
        Achievement a = g.AddComponent<Achievement>();
        a.icon = Sprite(g.transform, "Icon", "1");
        a.nameLabel = Label(g.transform, "Name", "");
        a.description = Label(g.transform, "Description", "");
        return a;
    }

    static BattleBoard BuildBattleBoard(Transform root, MapSelect mapSelect)
    {
        BattleBoard b = Panel<BattleBoard>(root, "BattleBoard");
        Transform t = b.transform;
        b.mapSelect = mapSelect;
        b.leftBoard = Sprite(t, "LeftBoard", "board").transform;
        b.starGroup = Go(t, "Stars").transform;
        // The same five-star naming and sprite scheme as MapGroupObject.
        for (int i = 1; i <= 5; i++) Sprite(b.starGroup, "" + i, i <= 3 ? "star" : i == 4 ? "star_heroic" : "star_iron");
        b.buttonGroup = Go(t, "Modes").transform;
        foreach (string mode in BattleBoard.BUTTON_LABELS)
        {
            // Keeps the first character and lowercases the rest, so a label "HEROIC" gives the
            // object "Heroic" and the message "OnHeroicButtonClick"; an empty label would make
            // Substring throw.
            string name = mode.Substring(0, 1) + mode.Substring(1).ToLower();
            GameObject button = Go(b.buttonGroup, name);
            UIToggleButton toggle = button.AddComponent<UIToggleButton>();
            button.AddComponent<UIButtonSound>();
            Message(button, b, "On" + name + "ButtonClick");
            Sprite(button.transform, "Label", "text_" + mode.ToLower());
            // The toggle's target is its "Background" sprite, while the mode text is a sprite
            // named from "text_" plus the lowercased label.
            toggle.target = Sprite(button.transform, "Background", "btn_mode");
        }
        b.completeLabel = Label(t, "Complete", "");
        // The empty text creates the "Label" child, which ButtonLabel then fetches for the
        // difficulty text.
        b.lbDifficultText = ButtonLabel(Button(t, "DifficultButton", b, "OnDifficultButtonClick", ""));
        b.nameText = Label(t, "Name", "");
        b.desctiptionText = Label(t, "Description", "");
        b.miniMap = Sprite(t, "MiniMap", "map1");
        // ShowMore has no text and so no Label child; a UILabel is added to the button object
        // itself and starts as "Show more".
        b.showMoreText = Button(t, "ShowMore", b, "OnShowMoreClick").AddComponent<UILabel>();
        b.showMoreText.text = "Show more";
        b.iconGroup = Go(t, "Icons");
        // Three mode icons named "1" to "3" under "Icons".
        for (int i = 1; i <= 3; i++) Sprite(b.iconGroup.transform, "" + i, "mode_icon_" + i);
        b.fullDesGroup = Go(t, "FullDescription");
        b.fullDesName = Label(b.fullDesGroup.transform, "Name", "");
        b.fullDesDescription = Label(b.fullDesGroup.transform, "Description", "");
        // The full description has its own close button, separate from the board's close button
        // below.
        Button(b.fullDesGroup.transform, "CloseButton", b, "OnCloseFullDesClick", "X");
        Button(t, "BattleButton", b, "OnBattleButtonClick", "BATTLE");
        Button(t, "CloseButton", b, "OnCloseButtonClick", "X");
        return b;
    }

    static TechTree BuildTechTree(Transform root, MapSelect mapSelect)
    {
        TechTree tree = Panel<TechTree>(root, "TechTree");
        Transform t = tree.transform;
        tree.mapSelect = mapSelect;
        tree.starText = Label(t, "Stars", "");
        tree.techBtnGroup = Go(t, "Techs");
        tree.rootIcons = Go(t, "RootIcons").transform;
        // Six columns, one per TECH_TREES entry, spaced 120 apart from x -300 to 300; each
        // column's root icon sits at the same x at y 240.
        for (int i = 0; i < 6; i++)
        {
            string tech = UnitConfig.TECH_TREES[i];
            Transform column = Go(tree.techBtnGroup.transform, tech).transform;
            column.localPosition = new Vector3(-300 + 120 * i, 0, 0);
            Sprite(tree.rootIcons, "" + i, tech + "_root").transform.localPosition = new Vector3(-300 + 120 * i, 240, 0);
            for (int level = 1; level <= GameData.TECH_LEVEL_MAX; level++)
            {
                GameObject b = Button(column, "" + level, tree, "OnTechButtonClick");
                // Level buttons step down 80 per level from y 80: level 1 at 80, level 2 at 0,
                // level 3 at -80; each is named by its level number.
                b.transform.localPosition = new Vector3(0, 160 - 80 * level, 0);
                // Each tech button gets a BoxCollider and a TechButton, with the Background sprite
                // named tech plus "_" plus level.
                b.AddComponent<BoxCollider>();
                Sprite(b.transform, "Background", tech + "_" + level);
                Sprite(b.transform, "Lock", "lock");
                Sprite(b.transform, "Sprite", "star_bar");
                Label(b.transform, "Label", "");
                b.AddComponent<TechButton>();
            }
        }
        tree.selectedIcon = Sprite(t, "Selected", "selected").transform;
        tree.upgradeButton = Button(t, "UpgradeButton", tree, "OnUpgradeButtonClick", "UPGRADE").GetComponent<UIImageButton>();
        tree.costText = Label(t, "Cost", "");
        tree.nameText = Label(t, "Name", "");
        tree.descriptionText = Label(t, "Description", "");
        tree.icon = Sprite(t, "Icon", "");
        tree.markIcon = Sprite(t, "Mark", "upgraded");
        Button(t, "ResetButton", tree, "OnResetButtonClick", "RESET");
        Button(t, "DoneButton", tree, "OnDoneButtonClick", "DONE");
        return tree;
    }

    static HeroBoard BuildHeroBoard(Transform root, MapSelect mapSelect)
    {
        HeroBoard h = Panel<HeroBoard>(root, "HeroBoard");
        Transform t = h.transform;
        h.mapSelect = mapSelect;
        h.topBoard = Sprite(t, "TopBoard", "board").transform;
        h.bottomBoard = Sprite(t, "BottomBoard", "board").transform;
        h.heroList = Go(t, "Heroes").transform;
        for (int i = 0; i < Hero.HERO_NAMES.Length; i++)
        {
            GameObject b = Button(h.heroList, Hero.HERO_NAMES[i], h, "OnHeroButtonClick");
            // Hero buttons run left to right from x -400 in steps of 120 at y 200, each named
            // after its hero with an icon and a lock sprite.
            b.transform.localPosition = new Vector3(-400 + 120 * i, 200, 0);
            Sprite(b.transform, "Icon", Hero.HERO_NAMES[i] + "_icon");
            Sprite(b.transform, "LockIcon", "lock");
        }
        // TECH_COUNT / 2 uses integer division, so an odd count rounds down; each group holds five
        // "power_star" sprites.
        h.powerGroups = new Transform[GameData.TECH_COUNT / 2];
        Transform powers = Go(t, "Powers").transform;
        for (int i = 0; i < h.powerGroups.Length; i++)
        {
            h.powerGroups[i] = Go(powers, "" + (i + 1)).transform;
            for (int j = 1; j <= 5; j++) Sprite(h.powerGroups[i], "" + j, "power_star");
        }
        h.markSprite = Sprite(t, "Mark", "selected_mark");
        h.rectSprite = Sprite(t, "Rect", "selected_rect");
        h.heroIcon = Sprite(t, "Portrait", "");
        h.nameText = Label(t, "Name", "");
        h.descriptionText = Label(t, "Description", "");
        h.specialText = Label(t, "Special", "");
        h.selectButton = Button(t, "SelectButton", h, "OnSelectButtonClick");
        // The select button carries a label sprite, a text label and a price label as children.
        h.labelSprite = Sprite(h.selectButton.transform, "Label", "text_select");
        h.labelText = Label(h.selectButton.transform, "Text", "");
        h.priceTagText = Label(h.selectButton.transform, "Price", "$0.99");
        Button(t, "DoneButton", h, "OnDoneButtonClick", "DONE");
        return h;
    }

    static AchievementsBoard BuildAchievementsBoard(Transform root, MapSelect mapSelect)
    {
        AchievementsBoard a = Panel<AchievementsBoard>(root, "AchievementsBoard");
        Transform t = a.transform;
        a.mapSelect = mapSelect;
        a.achievementItemPref = achievementItemPrefab;
        a.centerBoard = Sprite(t, "CenterBoard", "board").transform;
        a.achievementItems = Go(t, "Items").transform;
        a.pageText = Label(t, "Page", "");
        a.pageButtons = Go(t, "Pages").transform;
        // One page button per ten achievements, rounded up: a count of 25 gives pages p 0, 1 and 2
        // with names "0" to "2" and labels "1" to "3"; a count of 0 gives none.
        for (int p = 0; p * 10 < AchievementData.ACHIEVEMENT_COUNT; p++) Button(a.pageButtons, "" + p, a, "OnPageButtonClick", "" + (p + 1));
        Button(t, "PrevButton", a, "OnPrevButtonClick", "<");
        Button(t, "NextButton", a, "OnNextButtonClick", ">");
        Button(t, "CloseButton", a, "OnCloseButtonClick", "X");
        return a;
    }

    static EncyclopediaBoard BuildEncyclopedia(Transform root, MapSelect mapSelect)
    {
        EncyclopediaBoard e = Panel<EncyclopediaBoard>(root, "EncyclopediaBoard");
        Transform t = e.transform;
        e.mapSelect = mapSelect;
        e.buttons = Go(t, "Buttons");
        // Both tab buttons are toggles, so they get UIToggleButton instead of UIImageButton.
        e.towersButton = Button(e.buttons.transform, "TowersButton", e, "OnTowersButtonClick", "TOWERS", true).GetComponent<UIToggleButton>();
        e.enemiesButton = Button(e.buttons.transform, "EnemiesButton", e, "OnEnemiesButtonClick", "ENEMIES", true).GetComponent<UIToggleButton>();
        Button(t, "PrevButton", e, "OnPrevButtonClick", "<");
        Button(t, "NextButton", e, "OnNextButtonClick", ">");
        Button(t, "CloseButton", e, "OnCloseButtonClick", "X");

        // The towers board starts active and the enemies board inactive, and each links back to
        // the encyclopedia.
        TowersBoard towers = Panel<TowersBoard>(t, "TowersBoard", true);
        Transform tt = towers.transform;
        towers.encyclopediaBoard = e;
        towers.selectedRect = Sprite(tt, "Selected", "selected").transform;
        // A 4 by 5 grid with no extra component; the tower and barrack info groups each get their
        // own set of stat labels.
        towers.buttonsGroup = Grid(tt, towers, "OnTowerButtonClick", 4, 5, null);
        towers.towerInfo = Go(tt, "TowerInfo");
        Labels(towers.towerInfo.transform, "DamageText", "RangeText", "ReloadText");
        towers.barrackInfo = Go(tt, "BarrackInfo");
        Labels(towers.barrackInfo.transform, "DamageText", "RebornText", "ArmorText", "HealthText");
        towers.pageText = Label(tt, "Page", "");
        towers.infoGroup = Info(tt);
        towers.descriptionGroup = Description(tt);
        Button(tt, "BackButton", towers, "OnBackButtonClick", "BACK");
        e.towersBoard = towers;

        EnemiesBoard enemies = Panel<EnemiesBoard>(t, "EnemiesBoard");
        Transform et = enemies.transform;
        enemies.encyclopediaBoard = e;
        enemies.selectedRect = Sprite(et, "Selected", "selected").transform;
        // The enemy grid takes its size from EnemiesBoard's COLUMNS and ROWS, and every button
        // gets an EnemyButton.
        enemies.buttonsGroup = Grid(et, enemies, "OnEnemiesButtonClick", EnemiesBoard.COLUMNS, EnemiesBoard.ROWS, typeof(EnemyButton));
        enemies.pageText = Label(et, "Page", "");
        enemies.infoGroup = Info(et);
        enemies.powerGroup = Go(et, "Power").transform;
        Labels(enemies.powerGroup, "DamageText", "ResistText", "ArmorText", "HealthText", "SpeedText", "LifeText");
        enemies.descriptionGroup = Description(et);
        Button(et, "BackButton", enemies, "OnBackButtonClick", "BACK");
        e.enemiesBoard = enemies;
        return e;
    }

    // Buttons named "1".."outer" / "1".."inner", each with an "Icon" child.
    static Transform Grid(Transform parent, Component target, string functionName, int outer, int inner, Type extra)
    {
        Transform grid = Go(parent, "Grid").transform;
        for (int i = 1; i <= outer; i++)
        {
            Transform column = Go(grid, "" + i).transform;
            for (int j = 1; j <= inner; j++)
            {
                GameObject b = Button(column, "" + j, target, functionName);
                // With i and j starting at 1, x runs from -200 in steps of 100 and y from 100
                // downward; a 4 by 5 grid spans x -200 to 100 and y 100 to -300.
                b.transform.localPosition = new Vector3(-300 + 100 * i, 200 - 100 * j, 0);
                Sprite(b.transform, "Icon", "");
                // The extra component is added by Type, so it must be a Component type.
                if (extra != null) b.AddComponent(extra);
            }
        }
        return grid;
    }

    static InfoGroup Info(Transform parent)
    {
        InfoGroup info = Panel<InfoGroup>(parent, "Info", true);
        info.sprite = Sprite(info.transform, "Icon", "");
        info.name = Label(info.transform, "Name", "");
        // Both fields point at the single "Name" label.
        info.descrition = info.name;
        return info;
    }

    static Transform Description(Transform parent)
    {
        Transform d = Go(parent, "Description").transform;
        // Description and SpecialText labels under a "Description" child, shared by the towers and
        // enemies boards.
        Labels(d, "Description", "SpecialText");
        return d;
    }

    static void BuildSocial(Transform root, Transform battleBoard)
    {
        // The invite dialog starts inactive, while its friends panel inside is active, so the
        // panel shows whenever the dialog does.
        SocialInviteDialog dialog = Panel<SocialInviteDialog>(root, "InviteDialog");
        Transform d = dialog.transform;
        dialog.friend1Done = Sprite(d, "Friend1Done", "done");
        dialog.friend3Done = Sprite(d, "Friend3Done", "done");
        dialog.friend5Done = Sprite(d, "Friend5Done", "done");
        dialog.friend10Done = Sprite(d, "Friend10Done", "done");
        dialog.totalFriendCount = Label(d, "FriendCount", "0");
        InviteFriendsPanel panel = Panel<InviteFriendsPanel>(d, "Friends", true);
        panel.friendItemPref = friendItemPrefab;
        panel.grid = Go(panel.transform, "Grid").transform;
        // The InviteButton script on the invite button is given the friends panel.
        Button(d, "InviteButton", dialog, "OnInviteBtnClick", "INVITE").AddComponent<InviteButton>().panel = panel;
        Button(d, "CloseButton", dialog, "OnCloseBtnClick", "X");

        // The friends viewer is a child of the battle board and starts active; its invite button
        // opens the dialog built above through inviteFriendDialog.
        SocialViewer viewer = Panel<SocialViewer>(battleBoard, "Friends", true);
        Transform v = viewer.transform;
        viewer.m_FBConnect = Button(v, "ConnectButton", viewer, "OnConnectBtnClick", "CONNECT").AddComponent<UIButton>();
        viewer.friendListRoot = Go(v, "List");
        // Both list fields reference the same "List" object.
        viewer.m_FriendList = viewer.friendListRoot;
        viewer.friendDVPrefabs = friendScorePrefab;
        viewer.inviteFriendDialog = dialog.gameObject;
        Button(v, "InviteButton", viewer, "OnShowInviteBtnClick", "INVITE FRIENDS");
    }

    static void BuildLoadingGroup(Transform root, Menu menu, MapSelect mapSelect)
    {
        // The loading group starts active with its background and holds the menu and map-select
        // GameObjects.
        LoadingGroup g = Panel<LoadingGroup>(root, "LoadingGroup", true);
        Sprite(g.transform, "Background", "loading_bg");
        g.menu = menu.gameObject;
        g.mapSelect = mapSelect.gameObject;
    }
}
