// The "defence" (battle) scene and its prefabs: map, path, slots, citadel, cameras, NGUI boards; blank art.
using UnityEngine;
using static SceneKit;

/// <summary>
/// Registers prefab factories and the "defence" scene with Engine, and builds that scene from empty
/// GameObjects and NGUI components with no art beyond sprite names. Register must run first: it
/// queues factories for buildings, ally and enemy units, particles and the build bar, then hands
/// Build to Engine under the scene name. Build lays out the top-down camera, ground, single path,
/// build slots and citadel, and stores each piece on one GameManager. BuildUI then hangs the HUD
/// and every board under the NGUI root and wires each button's message to its handler on the
/// GameManager or on the board's own script.
/// </summary>
public static class DefenceSceneBuilder
{
    /// <summary>
    /// Waypoints for the single enemy path, all at y 0 on the ground's top face, running from x -90
    /// to x 90 with four turns; Build assigns this array itself, not a copy, to Path0.
    /// </summary>
    public static readonly Vector3[] PATH = {
        new Vector3(-90, 0, 30), new Vector3(-30, 0, 30), new Vector3(-30, 0, -20),
        new Vector3(40, 0, -20), new Vector3(40, 0, 20), new Vector3(90, 0, 20) };
    /// <summary>
    /// Six build positions; Build creates one slot per entry, named Slot1 to Slot6, and only index
    /// 0 becomes the root slot and the SlotManager's generator.
    /// </summary>
    public static readonly Vector3[] SLOTS = {
        new Vector3(-45, 0, 18), new Vector3(-60, 0, 42), new Vector3(-18, 0, 10),
        new Vector3(5, 0, -8), new Vector3(28, 0, 5), new Vector3(55, 0, 8) };

    public static void Register()
    {
        // Each of the four fields is an array of building names, and every name gets a factory;
        // BuildingPrefab later splits barracks from towers by the name's building type.
        foreach (string[] names in new[] { Building.TOWER, Building.ENERGY, Building.ARTILLERY, Building.BARRACK })
            foreach (string n in names) { string name = n; Engine.CreatePrefab(name, () => BuildingPrefab(name)); }
        // One ally prefab for each barrack's unit, plus the citadel's; AllyPrefab skips a null
        // unit name.
        foreach (string b in Building.BARRACK) AllyPrefab(UnitConfig.GetBarrackUnit(b));
        AllyPrefab(UnitConfig.GetBarrackUnit("Citadel"));
        // Enemy prefabs are keyed by unit name for ids 0 to UNIT_COUNT - 1, sized 4 and put on the
        // "Enemy" layer, the same layer Build turns into GameManager.enemyLayer.
        for (int i = 0; i < EncyclopediaData.UNIT_COUNT; i++)
        {
            string name = UnitConfig.GetUnitNameById(i);
            Engine.CreatePrefab(name, () => UnitPrefab<Enemy>(name, 4, LayerMask.NameToLayer("Enemy")));
        }
        foreach (string p in new[] { "SkillOvercharge", "MortarImp", "Teleport" })
        {
            string name = p;
            // Particle gets a null parent here, so each particle prefab is a root object named
            // after the effect and registered under the "Particles/" prefix.
            Engine.CreatePrefab("Particles/" + name, () => Particle(null, name).gameObject);
        }
        Engine.CreatePrefab("BlobPlane", () => new GameObject("BlobPlane"));
        Engine.CreatePrefab("BuildBar", () =>
        {
            GameObject g = new GameObject("BuildBar");
            BuildBar bar = g.AddComponent<BuildBar>();
            // The bar sprite is a "Bar" child of the BuildBar object, and the component keeps a
            // reference to it.
            bar.bar = Sprite(g.transform, "Bar", "build_bar");
            return g;
        });
        Engine.RegisterScene("defence", Build);
    }

    // ---- helpers ----

    static ParticleSystem Particle(Transform parent, string name)
    {
        // The renderer is added first, and the ParticleSystem is returned so callers can place it
        // or take its gameObject.
        GameObject g = Go(parent, name);
        g.AddComponent<ParticleSystemRenderer>();
        return g.AddComponent<ParticleSystem>();
    }

    // An NGUI button sending functionName to target, with an "Icon" sprite and, with cost, the Background/CostBg/cost the boards read.
    static GameObject Button(Transform parent, string name, Component target, string functionName, string icon = null, bool cost = false, bool toggle = false)
    {
        GameObject g = Go(parent, name);
        // A toggle carries its own "on" sprite and a UIToggleButton, while any other button gets a
        // UIImageButton; BuildBoard reads UIImageButton back, so its buttons must stay non-toggle.
        if (toggle)
        {
            g.AddComponent<UISprite>().spriteName = "on";
            g.AddComponent<UIToggleButton>();
        }
        else
        {
            g.AddComponent<UIImageButton>();
        }
        g.AddComponent<UIButtonSound>();
        Message(g, target, functionName);
        // Children are added in the order Background, Icon, CostBg, cost; an empty but non-null
        // icon still creates the Icon child, and the "cost" label is what the upgrade wiring finds
        // with Find.
        if (cost) Sprite(g.transform, "Background", "button_bg");
        if (icon != null) Sprite(g.transform, "Icon", icon);
        if (cost)
        {
            Sprite(g.transform, "CostBg", "cost_bg");
            Label(g.transform, "cost");
        }
        return g;
    }

    // A settings toggle: the option flips, then a second message redraws the toggles (as in the menu scene).
    static UIToggleButton Toggle(MenuIngame menu, string name, string functionName)
    {
        // No icon and no cost, so the toggle has no children; both messages sit on the same button
        // object.
        GameObject b = Button(menu.transform, name, menu, functionName, null, false, true);
        Message(b, menu, "UpdateOptionsButtons");
        return b.GetComponent<UIToggleButton>();
    }

    static GameObject BuildingPrefab(string name)
    {
        GameObject g = new GameObject(name);
        // The 8 by 1 by 8 collider matches the box that Build gives each slot.
        g.AddComponent<BoxCollider>().size = new Vector3(8, 1, 8);
        Animation anim = g.AddComponent<Animation>();
        anim.AddClip("idle");
        anim.AddClip("attack");
        // Barracks, Bunker included, return here without a turret; only Bunker gets its own
        // component instead of Barrack.
        if (Building.GetBuildingType(name) == Building.BUILDING_BARRACK)
        {
            if (name == "Bunker") g.AddComponent<Bunker>(); else g.AddComponent<Barrack>();
            return g;
        }
        // The turret joint sits 3 units up, and the attack particle is its child offset 3 along
        // local -x, so the effect moves with whatever rotation Tower applies to rotateJnt.
        Transform joint = Go(g.transform, "Turret").transform;
        joint.localPosition = new Vector3(0, 3, 0);
        Particle(joint, "attack").transform.localPosition = new Vector3(-3, 0, 0);
        g.AddComponent<Tower>().rotateJnt = joint;
        return g;
    }

    static void AllyPrefab(string name)
    {
        // Registers only for a non-null name that Resources.Load does not already resolve; allies
        // go on "Ignore Raycast" with size 3.
        if (name != null && Resources.Load(name) == null)
            Engine.CreatePrefab(name, () => UnitPrefab<AllyUnit>(name, 3, LayerMask.NameToLayer("Ignore Raycast")));
    }

    /// <summary>
    /// The box is centred at y 2 and 4 tall, so it spans y 0 to 4 with its base on the ground; size
    /// 4 gives a 4 by 4 by 4 box, size 3 a 3 by 4 by 3 one.
    /// </summary>
    static GameObject UnitPrefab<T>(string name, float size, int layer) where T : Unit
    {
        GameObject g = new GameObject(name);
        g.layer = layer;
        BoxCollider bc = g.AddComponent<BoxCollider>();
        bc.size = new Vector3(size, 4, size);
        bc.center = new Vector3(0, 2, 0);
        g.AddComponent<T>();
        return g;
    }

    // ---- the scene ----

    static void Build()
    {
        // The camera sits 180 units up looking straight down with a 30 degree vertical field of
        // view: 180 × tan 15° ≈ 48, so about 96 units of ground show from top to bottom.
        GameObject mainCamera = Go(null, "MainCamera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>().fieldOfView = 30;
        mainCamera.transform.position = new Vector3(0, 180, 0);
        mainCamera.transform.rotation = Quaternion.Euler(90, 0, 0);

        // The NGUI root scales to a 720-unit height; its orthographic child camera with RatioFix
        // draws the boards, and the AudioManager is passed on to the in-game menu.
        GameObject ui = Go(null, "UI");
        UIRoot uiRoot = ui.AddComponent<UIRoot>();
        uiRoot.manualHeight = 720;
        ui.AddComponent<NGUIConfig>();
        ui.AddComponent<AudioSource>();
        AudioManager audioManager = ui.AddComponent<AudioManager>();
        GameObject uiCamera = Go(ui.transform, "Camera");
        uiCamera.AddComponent<Camera>().orthographic = true;
        uiCamera.AddComponent<RatioFix>();

        GameManager gm = Go(null, "GameManager").AddComponent<GameManager>();
        gm.root = uiRoot;
        // Shifts 1 by the "Enemy" layer index to get a one-bit mask matching the layer every enemy
        // prefab is placed on.
        gm.enemyLayer = 1 << LayerMask.NameToLayer("Enemy");

        GameObject ground = Go(null, "Ground");
        // A 400 by 400 box 1 unit thick, centred at y -0.5, so its top face is at y 0 where the
        // path, slots and units stand.
        BoxCollider groundBox = ground.AddComponent<BoxCollider>();
        groundBox.size = new Vector3(400, 1, 400);
        groundBox.center = new Vector3(0, -0.5f, 0);
        ground.AddComponent<CameraController>().gameManager = gm;

        GameObject map = Go(null, "Map");
        gm.map = map.AddComponent<Map>();
        Path path = Go(map.transform, "Path0").AddComponent<Path>();
        path.points = PATH;
        // The map holds exactly one path, built from PATH.
        gm.map.paths = new[] { path };

        SlotManager slotMan = Go(null, "Slots").AddComponent<SlotManager>();
        gm.slotMan = slotMan;
        for (int i = 0; i < SLOTS.Length; i++)
        {
            GameObject s = Go(slotMan.transform, "Slot" + (i + 1));
            s.transform.position = SLOTS[i];
            s.AddComponent<BoxCollider>().size = new Vector3(8, 1, 8);
            Slot slot = Go(s.transform, "Slot").AddComponent<Slot>();
            // Only the first slot is root, and that root slot becomes the generator; every outer
            // slot object gets an EmptySlot pointing at its inner Slot child.
            slot.root = i == 0;
            s.AddComponent<EmptySlot>().slot = slot;
            if (slot.root) slotMan.generator = slot;
        }

        GameObject citadel = Go(null, "Citadel");
        citadel.transform.position = new Vector3(75, 0, 0);
        citadel.AddComponent<BoxCollider>().size = new Vector3(10, 4, 10);
        // The fire particle is a child of the citadel, and only its GameObject is stored.
        citadel.AddComponent<Citadel>().fireParticle = Particle(citadel.transform, "Fire").gameObject;

        // The select ring is created with active set to false, and units are grouped under
        // separate ally and enemy roots.
        gm.selectRing = Go(null, "SelectRing", false);
        gm.allyGroup = Go(null, "Allies").transform;
        gm.enemyGroup = Go(null, "Enemies").transform;

        // Runs last because BuildUI fills more GameManager fields and needs the AudioManager
        // created above.
        BuildUI(ui.transform, gm, audioManager);
    }

    static void BuildUI(Transform ui, GameManager gm, AudioManager audioManager)
    {
        Transform hud = Go(ui, "HUD").transform;
        gm.goldText = Label(hud, "Gold");
        gm.livesText = Label(hud, "Lives");
        gm.waveText = Label(hud, "Wave");
        Button(hud, "PauseButton", gm, "OnPauseButtonClick");
        gm.skillGroup = Go(hud, "Skills").transform;
        foreach (string skill in new[] { "ShockTroop", "Bombard", "MobilTurret", "Overcharge" })
            Sprite(gm.skillGroup, skill, "skill_" + skill);

        // Each of the four buttons sits under the BuildBoard and sends the handler at the same
        // index, so buttonNames[i] and buildHandlers[i] must stay paired.
        BuildBoard build = Go(ui, "BuildBoard", false).AddComponent<BuildBoard>();
        build.gameManager = gm;
        string[] buildButtons = { "BarrackBtn", "TowerBtn", "ArtilleryBtn", "EnergyBtn" };
        string[] buildHandlers = { "OnBarrackBtnClick", "OnTowerBtnClick", "OnArtilleryBtnClick", "OnEnergyBtnClick" };
        build.buttons = new UIImageButton[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject b = Button(build.transform, buildButtons[i], build, buildHandlers[i], "", true);
            TweenPosition tp = b.AddComponent<TweenPosition>();
            // Each button tweens to one corner: i 0 to (-60, 60), 1 to (60, 60), 2 to (-60, -60),
            // 3 to (60, -60); every tween reports OnTweenFinish to the board.
            tp.to = new Vector3(i % 2 == 0 ? -60 : 60, i < 2 ? 60 : -60, 0);
            tp.duration = 0.2f;
            tp.eventReceiver = build.gameObject;
            tp.callWhenFinished = "OnTweenFinish";
            build.buttons[i] = b.GetComponent<UIImageButton>();
        }

        UpgradeBoard upgrade = Go(ui, "UpgradeBoard", false).AddComponent<UpgradeBoard>();
        upgrade.gameManager = gm;
        // Upgrade and both special buttons are built with cost true, so each has the "cost" label
        // that is looked up below; sell and move have no cost label.
        upgrade.upgradeButton = Button(upgrade.transform, "UpgradeButton", upgrade, "OnUpgradeBtnClick", "", true);
        upgrade.highButtons = new[] {
            Button(upgrade.transform, "SpecialLeft", upgrade, "OnSpecialBtnLeftClick", "", true),
            Button(upgrade.transform, "SpecialRight", upgrade, "OnSpecialBtnRightClick", "", true) };
        upgrade.sellButton = Button(upgrade.transform, "SellButton", upgrade, "OnSellBtnClick", "sell_icon");
        upgrade.moveButton = Button(upgrade.transform, "MoveButton", upgrade, "OnMoveBtnClick", "move_icon");
        upgrade.upgradeCostText = upgrade.upgradeButton.transform.Find("cost").GetComponent<UILabel>();
        upgrade.specialCostTexts = new[] {
            upgrade.highButtons[0].transform.Find("cost").GetComponent<UILabel>(),
            upgrade.highButtons[1].transform.Find("cost").GetComponent<UILabel>() };

        SpecialSkillBoard special = Go(ui, "SpecialSkillBoard", false).AddComponent<SpecialSkillBoard>();
        special.gameManager = gm;
        special.buttons = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // All three skill buttons send the same OnUpgradeBtnClick, and each gets three
            // UICheckbox children named Checkbox1 to Checkbox3.
            special.buttons[i] = Button(special.transform, "Skill" + (i + 1), special, "OnUpgradeBtnClick", "", true);
            for (int j = 1; j <= 3; j++) Go(special.buttons[i].transform, "Checkbox" + j).AddComponent<UICheckbox>();
        }
        special.sellButton = Button(special.transform, "SellButton", special, "OnSellBtnClick", "sell_icon");
        special.moveButton = Button(special.transform, "MoveButton", special, "OnMoveBtnClick", "move_icon");

        // The citadel board has no script of its own; its three buttons message the GameManager
        // directly.
        GameObject citadelBoard = Go(ui, "CitadelBoard", false);
        Button(citadelBoard.transform, "FixButton", gm, "OnCitadelFixClick", "repair_icon", true);
        Button(citadelBoard.transform, "BuyButton", gm, "OnCitadelBuyClick", "rent_icon", true);
        Button(citadelBoard.transform, "MoveButton", gm, "OnCitadelMoveClick", "move_icon");
        gm.citadelBoard = citadelBoard;

        TowerDescription td = Go(ui, "TowerDescription", false).AddComponent<TowerDescription>();
        td.bg = Sprite(td.transform, "Bg", "description_bg");
        td.name = Label(td.transform, "Name");
        td.desctiption = Label(td.transform, "Description");
        td.info = Label(td.transform, "Info");
        // The three description labels share a 300-unit line width and a 20 by 20 scale.
        foreach (UILabel l in new[] { td.name, td.desctiption, td.info })
        {
            l.lineWidth = 300;
            l.transform.localScale = new Vector3(20, 20, 1);
        }
        gm.towerDescription = td;

        // Made as a full button first and then deactivated, so it starts hidden but keeps its
        // click wiring to the GameManager.
        GameObject incomming = Button(ui, "IncommingGroup", gm, "OnIncommingClick", "incomming_icon");
        incomming.SetActive(false);
        gm.incommingGroup = incomming;

        // The result board's title and stars are children only; it carries no script, and its
        // buttons message the GameManager.
        GameObject result = Go(ui, "ResultBoard", false);
        Label(result.transform, "Title");
        for (int i = 1; i <= 3; i++) Sprite(result.transform, "Star" + i, "star_disable");
        Button(result.transform, "RestartButton", gm, "OnResultRestartClick");
        Button(result.transform, "MenuButton", gm, "OnResultMenuClick");
        gm.resultBoard = result;

        MenuIngame menu = Go(ui, "MenuIngame", false).AddComponent<MenuIngame>();
        menu.gameManager = gm;
        menu.audioManager = audioManager;
        Button(menu.transform, "ResumeButton", menu, "OnResumeButtonClick");
        Button(menu.transform, "RestartButton", menu, "OnRestartButtonClick");
        Button(menu.transform, "MenuButton", menu, "OnMenuButtonClick");
        Button(menu.transform, "CheatButton", menu, "OnCheatButtonClick");
        // Each option toggle sends its handler and UpdateOptionsButtons to the same MenuIngame.
        menu.soundButton = Toggle(menu, "SoundButton", "OnSoundButtonClick");
        menu.musicButton = Toggle(menu, "MusicButton", "OnMusicButtonClick");
        menu.vibrateButton = Toggle(menu, "VibrateButton", "OnVibrateButtonClick");
        gm.menuIngame = menu;

        GameObject popup = Go(ui, "Achievement", false);
        Achievement achievement = popup.AddComponent<Achievement>();
        achievement.nameLabel = Label(popup.transform, "Name");
        achievement.icon = Sprite(popup.transform, "Icon", "1");
        achievement.description = Label(popup.transform, "Description");
        // A one-second alpha tween sits on the achievement popup next to its Achievement script.
        popup.AddComponent<TweenAlpha>().duration = 1f;
        gm.achievement = achievement;

        Go(ui, "LoadingGroup").AddComponent<LoadingGroup>();

        // The three boards built above are stored on the GameManager here, after all their
        // children exist.
        gm.buildBoard = build;
        gm.upgradeBoard = upgrade;
        gm.specialSkillBoard = special;
    }
}
