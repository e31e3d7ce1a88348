/*
 * Plays battles end to end. Battle starts the game, lets an optional setup change saved tech
 * levels, sets MapSelect's level and mode, and fades in the loading panel, after which a
 * GameManager must exist. A "mouse" command on a slot, building or the citadel opens its board,
 * and board buttons act only on the second click, since the first one describes and marks; this is
 * why Build and Upgrade click twice. State is read back from GameManager (gold, lives, waves),
 * from buildings found by slot path, and from living units under Allies and Enemies. The rule
 * tests place enemies directly with Put, either frozen or walking a chosen path segment.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The battle driven through the host: the loading scene, world clicks, board buttons.
public class BattleTests
{
    static GameManager Gm { get { return GameManager.instance; } }

    static void Battle(int level = 0, int mode = 0, System.Action setup = null)
    {
        G.Start();
        // setup runs after G.Start and before the fade, so tech levels it writes into
        // MapSelect.gameData are in place when the battle loads.
        if (setup != null) setup();
        MapSelect.level = level;
        MapSelect.mode = mode;
        LoadingGroup.nextPanelId = 8;
        LoadingGroup.instance.FadeIn();
        G.Play("wait 2");
        Assert.NotNull(Gm);
    }

    /// <summary>
    /// The first click describes and marks the button; the second one acts.
    /// </summary>
    static void Twice(string button)
    {
        G.Play("click " + button, "click " + button);
    }

    static void Build(int slot, string button)
    {
        // A mouse press on the slot opens its build board.
        G.Play("mouse Slots/Slot" + slot);
        Twice("UI/BuildBoard/" + button);
    }

    static void Upgrade(int slot, string building, string button = "upgrade_icon")
    {
        // button defaults to the single upgrade button. Branch names such as upgrade_2_4_1 choose
        // a branch at the top level.
        G.Play("mouse Slots/Slot" + slot + "/" + building);
        Twice("UI/UpgradeBoard/" + button);
    }

    static Building At(int slot, string building)
    {
        // Buildings are found by name under their slot. Once a building is replaced, its old name
        // yields null.
        GameObject g = G.Find("Slots/Slot" + slot + "/" + building);
        return g != null ? g.GetComponent<Building>() : null;
    }

    /// <summary>
    /// Only children that carry T and are not dead are counted, optionally filtered by exact name.
    /// Each such child must also carry a Unit, because IsDead is read from it.
    /// </summary>
    static List<T> All<T>(string group, string name = null) where T : Component
    {
        List<T> list = new List<T>();
        foreach (Transform t in G.Find(group).transform)
            if ((name == null || t.name == name) && t.GetComponent<T>() != null && !t.GetComponent<Unit>().IsDead()) list.Add(t.GetComponent<T>());
        return list;
    }

    // A pointer press and release at the screen point showing this ground position.
    static void Tap(Vector3 world)
    {
        // The tap command counts y from the top, so the camera's bottom-up screen y is flipped.
        // Coordinates are truncated to whole pixels.
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        G.Play("tap " + (int)p.x + " " + (int)(Screen.height - p.y));
    }

    static bool Active(string path)
    {
        GameObject g = G.Find(path);
        return g != null && g.activeInHierarchy;
    }

    static string Icon(string button)
    {
        return Sprite(button + "/Icon");
    }

    static string Sprite(string path)
    {
        return G.Get<UISprite>(path).spriteName;
    }

    // ---- features ----

    [Fact]
    public void BattleStart_HudShowsGoldLivesAndWaves_FirstWaveArrives()
    {
        // Level 1 starts with 415 gold, 20 lives and 3 waves. The energy tower is still locked
        // there, so two clicks on it only describe it and spend nothing.
        Battle(level: 1);
        Assert.Null(G.Find("Loading"));
        Assert.Equal("415", G.Label("UI/HUD/Gold"));
        Assert.Equal("20", G.Label("UI/HUD/Lives"));
        Assert.Equal("Wave 0/3", G.Label("UI/HUD/Wave"));
        G.Play("mouse Slots/Slot3");
        Assert.Equal("build_arttilery_icon", Icon("UI/BuildBoard/ArtilleryBtn"));
        Assert.Equal("lock_icon", Icon("UI/BuildBoard/EnergyBtn"));
        Twice("UI/BuildBoard/EnergyBtn");
        Assert.Equal("Locked", G.Label("UI/TowerDescription/Name"));
        Assert.Equal(415, Gm.gold);
        // After six seconds the first wave of three Troopers is in play.
        G.Play("wait 6");
        Assert.Equal("Wave 1/3", G.Label("UI/HUD/Wave"));
        Assert.Equal(3, All<Enemy>("Enemies", "Trooper").Count);
    }

    [Fact]
    public void Build_FirstClickDescribes_SecondBuilds_TapOpensUpgradeBoard()
    {
        Battle();
        // One click gives the description and the mark, but no building yet.
        G.Play("mouse Slots/Slot3", "click UI/BuildBoard/TowerBtn");
        Assert.Equal("LMG Turret", G.Label("UI/TowerDescription/Name"));
        Assert.Equal("mark_selected", Icon("UI/BuildBoard/TowerBtn"));
        Assert.Null(At(3, "LMGTurret"));
        // The second click builds: 400 gold minus the turret's 70 leaves 330. The board closes and
        // the slot marker hides while the build bar fills.
        G.Play("click UI/BuildBoard/TowerBtn", "wait 0.5");
        Assert.Equal(0, At(3, "LMGTurret").GetLevel());
        Assert.Equal("330", G.Label("UI/HUD/Gold"));
        Assert.False(Active("UI/BuildBoard"));
        Assert.False(Active("Slots/Slot3/Slot"));
        // Half a second into the build the bar is partly filled; a second later it is gone.
        Assert.InRange(G.Get<UISprite>("UI/BuildBar(Clone)/Bar").fillAmount, 0.3f, 0.8f);
        G.Play("wait 1");
        Assert.Null(G.Find("UI/BuildBar(Clone)"));
        // A tap on the built slot reaches the building, not a second build board.
        Tap(DefenceSceneBuilder.SLOTS[2]);
        Assert.True(Active("UI/UpgradeBoard"));
        Assert.False(Active("UI/BuildBoard"));
        // A tap on open ground closes the upgrade board.
        Tap(new Vector3(0, 0, 30));
        Assert.False(Active("UI/UpgradeBoard"));
    }

    [Fact]
    public void Upgrade_SecondClickUpgrades_BranchAtTheTopLevel()
    {
        Battle();
        // This brings gold to 1000.
        Gm.AddGold(600);
        Build(3, "TowerBtn");
        // One click only describes the next level, so the LMG turret stays in place.
        G.Play("mouse Slots/Slot3/LMGTurret", "click UI/UpgradeBoard/upgrade_icon");
        Assert.Equal("MMG Turret", G.Label("UI/TowerDescription/Name"));
        Assert.NotNull(At(3, "LMGTurret"));
        G.Play("click UI/UpgradeBoard/upgrade_icon");
        Assert.Equal(1, At(3, "MMGTurret").GetLevel());
        Upgrade(3, "MMGTurret");
        // At the HMG level the single upgrade button gives way to the two branch buttons.
        G.Play("mouse Slots/Slot3/HMGTurret");
        Assert.False(Active("UI/UpgradeBoard/upgrade_icon"));
        Assert.True(Active("UI/UpgradeBoard/upgrade_2_4_1"));
        Twice("UI/UpgradeBoard/upgrade_2_4_2");
        Building sniper = At(3, "SniperTower");
        Assert.Equal(4, sniper.GetLevel());
        // LMG 70, MMG 110, HMG 160 and the sniper branch 250 add up to 590. The sniper reports
        // that sum as its cost, and 410 gold is left.
        Assert.Equal(70 + 110 + 160 + 250, sniper.GetCost());
        Assert.Equal(1000 - 590, Gm.gold);
        Assert.Null(At(3, "HMGTurret"));
    }

    [Fact]
    public void SpecialSkill_SecondClickBuysALevel_RefusedAtMaximum()
    {
        Battle();
        // This brings gold to 1400. The FlakCanon path costs 570 in all.
        Gm.AddGold(1000);
        Build(3, "TowerBtn");
        Upgrade(3, "LMGTurret");
        Upgrade(3, "MMGTurret");
        Upgrade(3, "HMGTurret", "upgrade_2_4_1");
        G.Play("mouse Slots/Slot3/FlakCanon", "click UI/SpecialSkillBoard/ic_special_2_1_1");
        Assert.Equal("Teleport", G.Label("UI/TowerDescription/Name"));
        SpecialSkill teleport = At(3, "FlakCanon").specialSkills[0];
        Assert.Equal(0, teleport.level);
        // The second click buys level 1 for 150 and ticks the first level checkbox.
        G.Play("click UI/SpecialSkillBoard/ic_special_2_1_1");
        Assert.Equal(1, teleport.level);
        Assert.Equal(1400 - 570 - 150, Gm.gold);
        Assert.True(G.Get<UICheckbox>("UI/SpecialSkillBoard/ic_special_2_1_1/Checkbox1").isChecked);
        // Two more double clicks take the skill to level 3, and the three levels cost 600 in all.
        Twice("UI/SpecialSkillBoard/ic_special_2_1_1");
        Twice("UI/SpecialSkillBoard/ic_special_2_1_1");
        Assert.Equal(3, teleport.level);
        Assert.Equal(1400 - 570 - 600, Gm.gold);
        // At its maximum the button refuses.
        Twice("UI/SpecialSkillBoard/ic_special_2_1_1");
        Assert.Equal(3, teleport.level);
        // 230 = 1400 - 570 - 600, so the refused click cost nothing.
        Assert.Equal(230, Gm.gold);
    }

    [Fact]
    public void Sell_SecondClickRefundsAndFreesTheSlot_RootBuildingCannotBeSold()
    {
        Battle();
        // The bunker costs 60 and sends out three Guardmen.
        Build(3, "BarrackBtn");
        G.Play("wait 1.5");
        Assert.Equal(3, All<AllyUnit>("Allies", "Guardmen").Count);
        // The first Sell click only shows the refund, 36, which is 60 × 0.6.
        G.Play("mouse Slots/Slot3/Bunker", "click UI/UpgradeBoard/SellButton");
        Assert.Contains("36", G.Label("UI/TowerDescription/Description"));
        Assert.NotNull(At(3, "Bunker"));
        G.Play("click UI/UpgradeBoard/SellButton");
        // 376 = 400 - 60 + 36. The bunker's soldiers go with it and the slot marker returns.
        Assert.Equal(400 - 60 + 36, Gm.gold);
        Assert.Null(At(3, "Bunker"));
        Assert.Empty(All<AllyUnit>("Allies"));
        Assert.True(Active("Slots/Slot3/Slot"));
        // The root slot's building stays.
        Build(1, "TowerBtn");
        // Slot1 holds the root building: its sell icon is disabled, a second click only explains
        // why, and the 70 spent stays spent (376 - 70).
        G.Play("mouse Slots/Slot1/LMGTurret");
        Assert.Equal("sell_icon_disable", Icon("UI/UpgradeBoard/SellButton"));
        Twice("UI/UpgradeBoard/SellButton");
        Assert.Contains("cannot be sold", G.Label("UI/TowerDescription/Description"));
        Assert.NotNull(At(1, "LMGTurret"));
        Assert.Equal(376 - 70, Gm.gold);
    }

    [Fact]
    public void MoveSoldiers_TapInRangeMovesThem_OutOfRangeIgnored()
    {
        Battle();
        Build(3, "BarrackBtn");
        // The Move button arms a map tap for the bunker's soldiers.
        G.Play("wait 2", "mouse Slots/Slot3/Bunker", "click UI/UpgradeBoard/MoveButton");
        Assert.Equal("Click a point on the map to move the soldiers.", G.Label("UI/TowerDescription/Description"));
        // Out of the barrack's range: ignored.
        Tap(DefenceSceneBuilder.SLOTS[2] + new Vector3(30, 0, 0));
        G.Play("wait 1");
        // The refused tap left the rally point at (-30,0,10).
        Assert.True(Vector3.Distance(((Barrack)At(3, "Bunker")).GetSpawnPoint(), new Vector3(-30, 0, 10)) < 0.01f);
        G.Play("mouse Slots/Slot3/Bunker", "click UI/UpgradeBoard/MoveButton");
        Vector3 point = new Vector3(-10, 0, 14);
        // A tap within range brings all three soldiers to within 5 units of it in five seconds.
        Tap(point);
        G.Play("wait 5");
        List<AllyUnit> soldiers = All<AllyUnit>("Allies", "Guardmen");
        Assert.Equal(3, soldiers.Count);
        foreach (AllyUnit s in soldiers) Assert.InRange(Vector3.Distance(s.transform.position, point), 0, 5);
    }

    [Fact]
    public void Citadel_RepairEnablesBuyingUpToFourSoldiers_MoveSendsThem()
    {
        Battle();
        // The damaged citadel only offers repair. The first click describes it; the second pays
        // 100, removes the Fire effect and unlocks buying.
        G.Play("mouse Citadel");
        Assert.True(Active("UI/CitadelBoard/FixButton"));
        Assert.False(Active("UI/CitadelBoard/BuyButton"));
        G.Play("click UI/CitadelBoard/FixButton");
        Assert.Equal("Repair", G.Label("UI/TowerDescription/Name"));
        Assert.Equal(400, Gm.gold);
        G.Play("click UI/CitadelBoard/FixButton");
        Assert.Equal(300, Gm.gold);
        Assert.True(Active("UI/CitadelBoard/BuyButton"));
        Assert.Null(G.Find("Citadel/Fire"));
        // Each soldier costs 50, so four take gold from 300 to 100. A fifth is refused and the
        // icon shows as disabled.
        for (int i = 0; i < 4; i++) Twice("UI/CitadelBoard/BuyButton");
        Assert.Equal(4, All<AllyUnit>("Allies", "CitadelSolider").Count);
        Assert.Equal(100, Gm.gold);
        Assert.Equal("rent_icon_disable", Icon("UI/CitadelBoard/BuyButton"));
        Twice("UI/CitadelBoard/BuyButton");
        Assert.Equal(4, All<AllyUnit>("Allies", "CitadelSolider").Count);
        Assert.Equal(100, Gm.gold);
        // Move sends the citadel soldiers, the only allies here, to the tapped point.
        G.Play("click UI/CitadelBoard/MoveButton");
        Vector3 point = new Vector3(60, 0, 10);
        Tap(point);
        G.Play("wait 5");
        foreach (AllyUnit s in All<AllyUnit>("Allies")) Assert.InRange(Vector3.Distance(s.transform.position, point), 0, 5);
    }

    [Fact]
    public void Fight_TwoTowersHoldTheFirstWaves_KillsPayGold()
    {
        Battle();
        Build(3, "TowerBtn");
        Build(4, "TowerBtn");
        // Clicking the incoming group calls the next wave early. After 28 seconds two waves have
        // come, every Scout is dead and no life has been lost.
        G.Play("click UI/IncommingGroup", "wait 28");
        Assert.Equal(2, Gm.waveIndex);
        Assert.Empty(All<Enemy>("Enemies", "Scout"));
        Assert.Equal(20, Gm.lives);
        // 260 remains after two 70-gold turrets, plus 4 gold for each of three kills.
        Assert.Equal(260 + 3 * 4, Gm.gold);
    }

    [Fact]
    public void Victory_SavesStars_OpensNextMap()
    {
        Battle();
        Build(1, "TowerBtn");
        Build(3, "TowerBtn");
        Build(4, "TowerBtn");
        Build(5, "TowerBtn");
        Build(6, "BarrackBtn");
        // Up to 120 steps: call the next wave whenever it is offered, otherwise play one frame,
        // then play a second. The loop stops at game over.
        for (int i = 0; i < 120 && !Gm.gameOver; i++) G.Play(Active("UI/IncommingGroup") ? "click UI/IncommingGroup" : "frames 1", "wait 1");
        Assert.True(Gm.gameOver);
        Assert.Equal("Victory", G.Label("UI/ResultBoard/Title"));
        // Three stars are saved for map 0, and map 1 becomes enabled.
        Assert.Equal("star", Sprite("UI/ResultBoard/Star3"));
        GameData saved = GameData.Load();
        Assert.Equal(3, saved.maps[0].star);
        Assert.True(saved.maps[1].enabled);
        // The pause button does nothing once the battle is over.
        G.Play("click UI/HUD/PauseButton");
        Assert.False(Active("UI/MenuIngame"));
    }

    [Fact]
    public void Camera_ZoomAndPanStayWithinLimits_OpenBoardFollows()
    {
        Battle();
        Transform cam = Camera.main.transform;
        float top = cam.position.y;
        // One scroll step lowers the camera by 20. Scrolling back five steps stops at the starting
        // height, which is the upper limit.
        G.Play("scroll 1");
        Assert.Equal(top - 20, cam.position.y, 2);
        G.Play("scroll -5");
        Assert.Equal(top, cam.position.y, 2);
        G.Play("mouse Slots/Slot3");
        Vector3 board = G.Find("UI/BuildBoard").transform.localPosition;
        // Dragging left by 300 pixels pans the camera to the right.
        G.Play("drag 640 600 340 600");
        Assert.True(cam.position.x > 5);
        // The ray through the right screen edge meets the ground (y = 0) where cam.y + t * dir.y =
        // 0. That gives x = cam.x - dir.x * cam.y / dir.y, which must stay within 0..100.5.
        Vector3 edge = Camera.main.ScreenPointToRay(new Vector3(Screen.width, Screen.height / 2, 0)).direction;
        Assert.InRange(cam.position.x - edge.x * cam.position.y / edge.y, 0, 100.5f);
        Assert.True(Active("UI/BuildBoard"));
        // The open build board stays active and moves with its slot on screen, more than 20 to the
        // left.
        Vector3 moved = G.Find("UI/BuildBoard").transform.localPosition;
        Assert.True(moved.x < board.x - 20);
    }

    [Fact]
    public void InGameMenu_PausesTheBattle_RestartCheatAndMenuButtonsWork()
    {
        Battle();
        Build(3, "TowerBtn");
        // Pausing sets timeScale to 0, so the wave timer stands still through a second of play.
        G.Play("click UI/HUD/PauseButton");
        Assert.True(Active("UI/MenuIngame"));
        Assert.Equal(0f, Time.timeScale);
        float timer = Gm.waveTimer;
        G.Play("click UI/MenuIngame/SoundButton", "wait 1");
        Assert.Equal(timer, Gm.waveTimer);
        Assert.False(Options.options.sound);
        Assert.False(G.Get<UIToggleButton>("UI/MenuIngame/SoundButton").isActive);
        // An application pause writes the sound option chosen in the in-game menu.
        Engine.ApplicationPause(true);
        Assert.Equal(0, PlayerPrefs.GetInt("sound", 1));
        // After Resume the wave timer runs down again, and Escape reopens the menu.
        G.Play("click UI/MenuIngame/ResumeButton", "wait 1");
        Assert.True(Gm.waveTimer < timer);
        G.Play("key Escape");
        Assert.True(Active("UI/MenuIngame"));
        // Restart rebuilds the battle: gold is back to 400 and the turret is gone.
        G.Play("click UI/MenuIngame/RestartButton", "wait 2");
        Assert.Equal(400, Gm.gold);
        Assert.Null(At(3, "LMGTurret"));
        // Cheat wins at once and sets timeScale back to 1. The Menu button then leaves the battle
        // for map select.
        G.Play("click UI/HUD/PauseButton", "click UI/MenuIngame/CheatButton");
        Assert.Equal("Victory", G.Label("UI/ResultBoard/Title"));
        Assert.Equal(1f, Time.timeScale);
        G.Play("click UI/ResultBoard/MenuButton", "wait 2");
        Assert.Null(Gm);
        Assert.True(Active("UI/MapSelect"));
    }

    // ---- rules ----

    // An enemy placed at a ground point on the path segment that starts at pathIndex; still = it stands (speed 0).
    static Enemy Put(string unit, Vector3 at, int pathIndex = 2, bool still = true)
    {
        // ApplyPathIndex follows SetPathIndex so the given segment takes effect. One frame runs
        // before the speed is set to 0.
        Enemy e = Gm.SpawnEnemy(unit, 0);
        e.transform.position = at;
        e.SetPathIndex(pathIndex);
        e.ApplyPathIndex();
        G.Play("frames 1");
        if (still) e.SetSpeed(0);
        return e;
    }

    static void Leak(int count)
    {
        // Walking Scouts start at (88,0,20) on path segment 4. After 1.5 seconds each has reached
        // the end and cost lives.
        for (int i = 0; i < count; i++) Put("Scout", new Vector3(88, 0, 20), 4, false);
        G.Play("wait 1.5");
    }

    [Fact]
    public void BuildBoard_LockedAndUnaffordableRefused_SecondClickBuildsOnlyTheMarkedButton()
    {
        Battle();
        // Gold is set to 65: below the turret's 70, but enough for the 60-gold barrack.
        Gm.AddGold(65 - 400);
        G.Play("mouse Slots/Slot3");
        Assert.Equal("build_ranged_icon_disable", Icon("UI/BuildBoard/TowerBtn"));
        Assert.Equal("build_barrack_icon", Icon("UI/BuildBoard/BarrackBtn"));
        // Double clicks on the unaffordable turret and on the artillery show no description and
        // build nothing.
        Twice("UI/BuildBoard/TowerBtn");
        Twice("UI/BuildBoard/ArtilleryBtn");
        Assert.False(Active("UI/TowerDescription"));
        Assert.Null(At(3, "LMGTurret"));
        Assert.Null(At(3, "Mortar"));
        Assert.Equal(65, Gm.gold);
        // Gold earned while the board is open enables the button.
        Gm.AddGold(5);
        Assert.Equal("build_ranged_icon", Icon("UI/BuildBoard/TowerBtn"));
        // Marking another button takes the mark away: the next click only describes.
        G.Play("click UI/BuildBoard/TowerBtn", "click UI/BuildBoard/BarrackBtn", "click UI/BuildBoard/TowerBtn");
        Assert.Null(At(3, "LMGTurret"));
        Assert.Null(At(3, "Bunker"));
        Assert.Equal("build_barrack_icon", Icon("UI/BuildBoard/BarrackBtn"));
        // The previous click marked the turret again, so this one builds it and spends all 70.
        G.Play("click UI/BuildBoard/TowerBtn");
        Assert.NotNull(At(3, "LMGTurret"));
        Assert.Equal(0, Gm.gold);
    }

    [Fact]
    public void Upgrade_BranchesFollowTheModesMaxLevel_AndNeedGold()
    {
        // Heroic mode gives buildings a maximum level of 3.
        Battle(mode: MapSelect.HEROIC);
        Gm.AddGold(1000);
        Build(3, "TowerBtn");
        Upgrade(3, "LMGTurret");
        Upgrade(3, "MMGTurret");
        Assert.Equal(3, At(3, "HMGTurret").GetMaxLevel());
        G.Play("mouse Slots/Slot3/HMGTurret");
        // Heroic allows four levels: the right branch (level 4) is locked.
        Assert.True(Active("UI/UpgradeBoard/upgrade_2_4_1"));
        Twice("UI/UpgradeBoard/lock_icon");
        Assert.Equal("Locked", G.Label("UI/TowerDescription/Name"));
        Assert.NotNull(At(3, "HMGTurret"));
        // With exactly 200 gold the left branch is shown disabled and cannot be bought. Another 30
        // (230 in all) buys it and leaves 0.
        Gm.AddGold(200 - Gm.gold);
        Assert.True(Active("UI/UpgradeBoard/upgrade_2_4_1_disable"));
        Twice("UI/UpgradeBoard/upgrade_2_4_1_disable");
        Assert.NotNull(At(3, "HMGTurret"));
        Gm.AddGold(30);
        Twice("UI/UpgradeBoard/upgrade_2_4_1");
        Assert.Equal(3, At(3, "FlakCanon").GetLevel());
        Assert.Equal(0, Gm.gold);

        // Iron allows one level: nothing above the first building.
        Battle(mode: MapSelect.IRON);
        Build(3, "TowerBtn");
        G.Play("mouse Slots/Slot3/LMGTurret");
        Assert.Equal("lock_icon", Icon("UI/UpgradeBoard/lock_icon"));
        // The refused click cost nothing: 400 - 70 = 330.
        Twice("UI/UpgradeBoard/lock_icon");
        Assert.NotNull(At(3, "LMGTurret"));
        Assert.Equal(330, Gm.gold);
    }

    [Fact]
    public void Sell_RefundsSellRateOfAllPaid_RootRefusedOnSkillBoard()
    {
        Battle();
        Gm.AddGold(1000);
        // Both slots are taken up to the FlakCanon; slot 1 is the root slot.
        foreach (int slot in new[] { 3, 1 })
        {
            Build(slot, "TowerBtn");
            Upgrade(slot, "LMGTurret");
            Upgrade(slot, "MMGTurret");
            Upgrade(slot, "HMGTurret", "upgrade_2_4_1");
        }
        G.Play("mouse Slots/Slot3/FlakCanon");
        // The second skill costs 120, adds to the building's cost and brings out one Guardmen.
        Twice("UI/SpecialSkillBoard/ic_special_2_1_2");
        Assert.Equal(570 + 120, At(3, "FlakCanon").GetCost());
        G.Play("wait 0.5");
        Assert.Single(All<AllyUnit>("Allies", "Guardmen"));
        // The refund is 60% of everything paid, truncated: (int)(690 * 0.6f) = 414.
        int gold = Gm.gold + (int)(690 * 0.6f);
        G.Play("mouse Slots/Slot3/FlakCanon");
        // Selling from the skill board refunds the building and removes the skill's soldier.
        Twice("UI/SpecialSkillBoard/SellButton");
        Assert.Equal(gold, Gm.gold);
        Assert.Null(At(3, "FlakCanon"));
        Assert.Empty(All<AllyUnit>("Allies"));
        // The root slot's FlakCanon refuses the sale and gold stays unchanged.
        G.Play("mouse Slots/Slot1/FlakCanon");
        Assert.Equal("sell_icon_disable", Icon("UI/SpecialSkillBoard/SellButton"));
        Twice("UI/SpecialSkillBoard/SellButton");
        Assert.Contains("cannot be sold", G.Label("UI/TowerDescription/Description"));
        Assert.NotNull(At(1, "FlakCanon"));
        Assert.Equal(gold, Gm.gold);
    }

    [Fact]
    public void Towers_TargetVisibleEnemiesInRangeOfTheirKind_ChainHitsUpToTargetCount()
    {
        Battle();
        Gm.AddGold(1000);
        Build(4, "TowerBtn");
        Upgrade(4, "LMGTurret");
        Upgrade(4, "MMGTurret");
        Upgrade(4, "HMGTurret", "upgrade_2_4_2");
        G.Play("wait 1.5");
        // The sniper shoots ground only; a flyer, an enemy out of range and one not shown (fogged) are left alone.
        Tower sniper = (Tower)At(4, "SniperTower");
        Enemy drone = Put("Drone", new Vector3(5, 0, -20));
        Enemy far = Put("Scout", new Vector3(5, 0, -40));
        Enemy hidden = Put("Scout", new Vector3(12, 0, -20));
        // showed is private, so reflection clears it on this one enemy.
        typeof(Enemy).GetField("showed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(hidden, false);
        G.Play("wait 1");
        Assert.Null(sniper.target);
        Assert.Equal(drone.maxHealth, drone.health);
        Assert.Equal(hidden.maxHealth, hidden.health);
        Assert.Equal(far.maxHealth, far.health);
        int gold = Gm.gold;
        // Once moved into range, far is killed within a second and pays 4 gold. A destroyed Unity
        // object compares equal to null.
        far.transform.position = new Vector3(5, 0, -25);
        G.Play("wait 1");
        Assert.True(far == null);
        Assert.Equal(gold + 4, Gm.gold);

        // A Tesla port hits its target and three more in range; a fifth enemy is spared.
        Battle(level: 3);
        Gm.AddGold(1000);
        Build(4, "EnergyBtn");
        Upgrade(4, "LaserTurret");
        Upgrade(4, "LaserTower");
        Upgrade(4, "LaserCanon", "upgrade_4_4_2");
        G.Play("wait 2");
        List<Enemy> brutes = new List<Enemy>();
        // Five Brutes spawn, run one frame, and are then stood 3 apart along z = -20 from x = -3
        // to x = 9.
        for (int i = 0; i < 5; i++) brutes.Add(Gm.SpawnEnemy("Brute", 0));
        G.Play("frames 1");
        for (int i = 0; i < 5; i++)
        {
            brutes[i].SetSpeed(0);
            brutes[i].transform.position = new Vector3(-3 + 3 * i, 0, -20);
        }
        G.Play("wait 0.6");
        Assert.Equal(4, brutes.FindAll(b => b.health < b.maxHealth).Count);
    }

    [Fact]
    public void Teleport_PushesWalkingEnemiesBack_BossesImmune()
    {
        Battle();
        Gm.AddGold(1000);
        Build(4, "TowerBtn");
        Upgrade(4, "LMGTurret");
        Upgrade(4, "MMGTurret");
        Upgrade(4, "HMGTurret", "upgrade_2_4_1");
        G.Play("mouse Slots/Slot4/FlakCanon");
        Twice("UI/SpecialSkillBoard/ic_special_2_1_1");
        G.Play("wait 11.6");
        Enemy walker = Put("Juggernaut", new Vector3(0, 0, -20), 2, false);
        Enemy boss = Put("Overlord", new Vector3(0, 0, -22), 2, false);
        // For each enemy, track the largest single-frame drop in x over 45 frames, which is how
        // far it was pushed back.
        float walkerBack = 0, bossBack = 0, lastW = walker.transform.position.x, lastB = boss.transform.position.x;
        for (int i = 0; i < 45; i++)
        {
            G.Play("frames 1");
            walkerBack = Mathf.Max(walkerBack, lastW - walker.transform.position.x);
            bossBack = Mathf.Max(bossBack, lastB - boss.transform.position.x);
            lastW = walker.transform.position.x;
            lastB = boss.transform.position.x;
        }
        // The walker was pushed back 5 to 8 units, with 2.1 allowed either side for one frame of
        // walking. The boss never moved backwards. The walker keeps its segment and keeps moving.
        Assert.InRange(walkerBack, 5 - 2.1f, 8 + 2.1f);
        Assert.Equal(0, bossBack);
        Assert.Equal(2, walker.GetPathIndex());
        Assert.True(walker.GetSpeed() > 0);
    }

    [Fact]
    public void Barrack_SoldiersEngage_RespawnAfterDeath_CarryOverOnUpgrade()
    {
        // The barrack tech is set to level 1 before the battle loads. Each soldier's health then
        // shows 20 above the base value.
        Battle(setup: () => MapSelect.gameData.upgrades[UnitConfig.GetTechIdByName("barrack")] = 1);
        Build(3, "BarrackBtn");
        G.Play("wait 2");
        // A walking Scout near the bunker is engaged by a soldier within half a second.
        Enemy scout = Put("Scout", new Vector3(-30, 0, 22), 1, false);
        G.Play("wait 0.5");
        Assert.IsType<AllyUnit>(scout.GetTarget());
        G.Play("wait 6");
        Assert.True(scout == null);
        // 340 remains after the 60-gold bunker, plus 4 for the kill.
        Assert.Equal(340 + 4, Gm.gold);
        List<AllyUnit> soldiers = All<AllyUnit>("Allies", "Guardmen");
        Assert.Equal(3, soldiers.Count);
        Assert.Equal(UnitConfig.GetUnitHealth("Guardmen") + 20, soldiers[0].maxHealth);
        // A killed soldier is still missing after nine seconds and is back after 10.5.
        soldiers[0].Damage(1000, 0, null);
        G.Play("wait 9");
        Assert.Equal(2, All<AllyUnit>("Allies", "Guardmen").Count);
        G.Play("wait 1.5");
        Assert.Equal(3, All<AllyUnit>("Allies", "Guardmen").Count);
        // Upgrading the bunker replaces the Guardmen with three Riflemen.
        Upgrade(3, "Bunker");
        G.Play("frames 2");
        Assert.Empty(All<AllyUnit>("Allies", "Guardmen"));
        Assert.Equal(3, All<AllyUnit>("Allies", "Rifleman").Count);
    }

    [Fact]
    public void TechBonuses_KillsPayGold_LeaksCostTheEnemysLives()
    {
        int energy = UnitConfig.GetTechIdByName("energy");
        // The energy, gold and citadel techs are set to 5, 2 and 1 before loading.
        Battle(level: 3, setup: () =>
        {
            MapSelect.gameData.upgrades[energy] = 5;
            MapSelect.gameData.upgrades[UnitConfig.GetTechIdByName("gold")] = 2;
            MapSelect.gameData.upgrades[UnitConfig.GetTechIdByName("citadel")] = 1;
        });
        try
        {
            // Start gold is the level's gold plus 40, the repair costs 90, and a kill pays its 4
            // plus 2.
            Assert.Equal(UnitConfig.GetLevelConfig(3).gold + 40, Gm.gold);
            G.Play("mouse Citadel");
            Assert.Equal("90", G.Label("UI/CitadelBoard/FixButton/cost"));
            Build(4, "EnergyBtn");
            G.Play("wait 2");
            int gold = Gm.gold;
            Enemy scout = Put("Scout", new Vector3(5, 0, -20));
            G.Play("wait 3");
            Assert.True(scout == null);
            Assert.Equal(gold + 4 + 2, Gm.gold);
        }
        finally
        {
            // The tower wrote the tech's cost discounts into UnitConfig's statics; later tests start without them.
            MapSelect.gameData.upgrades[energy] = 0;
            UnitConfig.UpdateUpgradeConfig();
        }
        // A walking Striker at the path end leaks after 1.5 seconds. It takes 2 of the 20 lives
        // without ending the game.
        Put("Striker", new Vector3(88, 0, 20), 4, false);
        G.Play("wait 1.5");
        Assert.Equal("18", G.Label("UI/HUD/Lives"));
        Assert.False(Gm.gameOver);
    }

    [Fact]
    public void ResultStars_FollowLivesLeft_BestKept_DefeatSavesNone()
    {
        Battle();
        int stars = MapSelect.gameData.star;
        // Four runs of the same map, each restarted from the result board. Leaking 2, 3, 15 and 14
        // Scouts must show 3, 2, 1 and 2 stars.
        int[] leaks = { 2, 3, 15, 14 };
        int[] expected = { 3, 2, 1, 2 };
        for (int i = 0; i < leaks.Length; i++)
        {
            if (i > 0) G.Play("click UI/ResultBoard/RestartButton", "wait 2");
            Leak(leaks[i]);
            G.Play("click UI/HUD/PauseButton", "click UI/MenuIngame/CheatButton");
            for (int s = 1; s <= 3; s++)
                Assert.Equal(s <= expected[i] ? "star" : "star_disable", Sprite("UI/ResultBoard/Star" + s));
        }
        // The total rises only by the best result, 3. The saved map keeps 3 stars although later
        // runs earned fewer.
        Assert.Equal(stars + 3, MapSelect.gameData.star);
        Assert.Equal(3, GameData.Load().maps[0].star);

        // In heroic mode on level 1 a single leak ends in defeat. That saves no heroic result and
        // leaves map 2 disabled.
        Battle(level: 1, mode: MapSelect.HEROIC);
        Leak(1);
        Assert.True(Gm.gameOver);
        Assert.Equal("Defeat", G.Label("UI/ResultBoard/Title"));
        Assert.Equal("star_disable", Sprite("UI/ResultBoard/Star1"));
        Assert.Equal(0, GameData.Load().maps[1].heroic);
        Assert.False(GameData.Load().maps[2].enabled);
    }
}
