/*
 * Runs one battle. Start sets gold, lives, waves and the per-type level caps from the level config
 * and the player's bought tech. Update counts down between waves, starts each wave's spawn
 * coroutines, and ends the battle on zero lives or when every wave has spawned and no enemy
 * remains. The selected object drives the build, upgrade, skill and citadel boards. Every gold
 * change passes through AddGold, which refreshes the HUD and any open board. The result is written
 * into MapSelect.gameData and saved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Base citadel repair price. fixCost is this minus the bought "fixcost" tech; with levels
    /// giving 20 and 10 it becomes 70.
    /// </summary>
    const int FIX_COST = 100;
    int fixCost;

    /// <summary>
    /// OnDestroy clears this only while it still points at this manager, so an older manager being
    /// destroyed cannot wipe a newer one.
    /// </summary>
    public static GameManager instance;

    public GameObject selectRing;
    public SlotManager slotMan;
    public Transform allyGroup;
    public Transform enemyGroup;
    public LayerMask enemyLayer;
    public TowerDescription towerDescription;
    public GameObject selectedObject;
    public Map map;
    public UIRoot root;

    public BuildBoard buildBoard;
    public UpgradeBoard upgradeBoard;
    public SpecialSkillBoard specialSkillBoard;
    public MenuIngame menuIngame;
    public GameObject citadelBoard;
    public GameObject resultBoard;
    public GameObject incommingGroup;
    public Achievement achievement;
    public Transform skillGroup;
    public UILabel goldText;
    public UILabel livesText;
    public UILabel waveText;

    public int gold;
    public int lives;
    public int waveIndex;
    public float waveTimer;
    public bool gameOver;

    private LevelConfig levelConfig;
    private List<object> waves;
    private int startLives;
    /// <summary>
    /// Number of SpawnGroup coroutines still running. While it is above zero the wave timer is
    /// frozen and the win check cannot pass.
    /// </summary>
    private int spawning;
    /// <summary>
    /// Citadel button marked by a first click in Confirm. SetCitadelButton leaves this button's
    /// icon alone so the mark stays visible.
    /// </summary>
    private GameObject citadelMark;
    private Building movingBuilding;
    /// <summary>
    /// Frame on which move mode began, so the mouse-up of the same click is not taken as the target
    /// tap.
    /// </summary>
    private int moveFrame;
    /// <summary>
    /// Pointer position at mouse-down, compared at mouse-up to tell a tap from a drag.
    /// </summary>
    private Vector3 mouseDownPos;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    // The sum of an effect over the levels of a tech tree the player has bought.
    static int TechSum(string tree, string key)
    {
        // Sums the key over the first n level dicts, where n is the number of levels bought in
        // that tree. With two bought levels giving 50 and 100 gold, the result is 150. A missing
        // key counts as 0.
        int sum = 0;
        List<object> levels = UnitConfig.GetUpgradeConfig(tree);
        for (int i = 0; i < MapSelect.gameData.upgrades[UnitConfig.GetTechIdByName(tree)]; i++)
        {
            sum += (int)Unit.Num(levels[i] as Dictionary<string, object>, key, 0);
        }
        return sum;
    }

    void Start()
    {
        Time.timeScale = 1f;
        levelConfig = UnitConfig.GetLevelConfig(MapSelect.level);
        gold = levelConfig.gold + TechSum(TechTree.GOLD, "gold");
        fixCost = FIX_COST - TechSum("citadel", "fixcost");
        lives = levelConfig.lives;
        waves = levelConfig.waves;
        int[] allowed = levelConfig.GetUpgradeLevels();
        // Level cap per building type: heroic 4, iron 1, otherwise 5. The array is the config's
        // own array, so PlaceBuilding later sees the capped values when it sets max levels.
        int maxLevels = MapSelect.mode == MapSelect.HEROIC ? 4 : MapSelect.mode == MapSelect.IRON ? 1 : 5;
        for (int i = 0; i < allowed.Length; i++)
        {
            allowed[i] = Mathf.Min(allowed[i], maxLevels);
        }
        if (MapSelect.mode == MapSelect.HEROIC)
        {
            lives = 1;
        }
        // Kept for the star rating and the flawless check at the end.
        startLives = lives;
        // The first wave waits for its own "delay" before starting.
        waveTimer = WaveDelay(0);
        UpdateSkills();
        UpdateHud();
        BraroLinAnalytics.levelStartTracking("level_" + (MapSelect.level + 1), MapSelect.level + 1);
    }

    // Options toggled in the battle's menu are kept when the app pauses or quits here, as the menu scene does.
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            MenuScene.SaveOptions();
        }
    }

    void OnApplicationQuit()
    {
        // Quitting takes the same path as pausing, so options are saved either way.
        OnApplicationPause(true);
    }

    public static Object GetPrefabs(string name)
    {
        return Resources.Load(name);
    }

    public static Object GetParticlePrefabs(string name)
    {
        return Resources.Load("Particles/" + name);
    }

    public Map GetMap()
    {
        return map;
    }

    // ---- gold, lives, waves ----

    public void AddGold(int amount)
    {
        // Negative amounts are spending. Only income counts toward the "gold" achievement.
        gold += amount;
        if (amount > 0)
        {
            AddAchievement("gold", amount);
        }
        UpdateHud();
        // The open boards describe the selected building, so with nothing selected only the HUD is
        // refreshed.
        Building building = SelectedBuilding();
        if (building == null)
        {
            return;
        }
        if (buildBoard.gameObject.activeSelf)
        {
            buildBoard.UpdateStatus(levelConfig, gold);
        }
        if (upgradeBoard.gameObject.activeSelf)
        {
            upgradeBoard.UpdateStatus(building, levelConfig, gold);
        }
        if (specialSkillBoard.gameObject.activeSelf)
        {
            specialSkillBoard.UpdateStatus(building, gold);
        }
        if (citadelBoard.activeSelf)
        {
            UpdateCitadelBoard();
        }
    }

    void UpdateHud()
    {
        goldText.text = "" + gold;
        livesText.text = "" + lives;
        // waveIndex counts waves already started and is clamped to the total, e.g. "WAVE 3/10".
        waveText.text = GameLocalization.Get("WAVE") + " " + Mathf.Min(waveIndex, waves.Count) + "/" + waves.Count;
    }

    float WaveDelay(int index)
    {
        // There is no wait after the last wave. In iron mode every wave after the first also has
        // no wait, so each starts as soon as the previous one finishes spawning.
        if (index >= waves.Count || (MapSelect.mode == MapSelect.IRON && index > 0))
        {
            return 0;
        }
        return Unit.Num(waves[index] as Dictionary<string, object>, "delay", 0);
    }

    void StartWave()
    {
        // Each enemy group gets its own coroutine, so the groups of one wave spawn side by side.
        // count, interval and path default to 1, 1 and 0.
        Dictionary<string, object> wave = waves[waveIndex] as Dictionary<string, object>;
        foreach (object group in wave["enemies"] as List<object>)
        {
            Dictionary<string, object> g = group as Dictionary<string, object>;
            StartCoroutine(SpawnGroup((string)g["name"], (int)Unit.Num(g, "count", 1), Unit.Num(g, "interval", 1), (int)Unit.Num(g, "path", 0)));
        }
        // StartCoroutine runs each group up to its first yield right away, so spawning is already
        // above zero by the time the index advances.
        waveIndex++;
        waveTimer = WaveDelay(waveIndex);
        UpdateHud();
    }

    IEnumerator SpawnGroup(string unitName, int count, float interval, int pathIndex)
    {
        spawning++;
        // Stops early once the game is over. The wait comes only between spawns, so with count 3
        // and interval 2 enemies appear at 0, 2 and 4 seconds, and spawning drops right after the
        // last one.
        for (int i = 0; i < count && !gameOver; i++)
        {
            SpawnEnemy(unitName, pathIndex);
            if (i < count - 1)
            {
                yield return new WaitForSeconds(interval);
            }
        }
        spawning--;
    }

    public Enemy SpawnEnemy(string unitName, int pathIndex)
    {
        GameObject obj = Instantiate(GetPrefabs(unitName)) as GameObject;
        obj.name = unitName;
        obj.transform.parent = enemyGroup;
        Enemy enemy = obj.GetComponent<Enemy>();
        // An out-of-range path index is clamped. Index 5 on a map with 2 paths uses path 1. At
        // least one path is required.
        enemy.SetPath(map.paths[Mathf.Clamp(pathIndex, 0, map.paths.Length - 1)]);
        return enemy;
    }

    public void OnEnemyShowed(Enemy enemy)
    {
        // Marks every encyclopedia slot whose unit name matches the enemy's.
        bool[] seen = MapSelect.gameData.encyclopedia.units;
        for (int i = 0; i < seen.Length; i++)
        {
            if (UnitConfig.GetUnitNameById(i) == enemy.GetUnitName())
            {
                seen[i] = true;
            }
        }
    }

    public void OnEnemyKilled(Enemy enemy, Tower tower)
    {
        // The reward is the enemy's gold plus the killing tower's bonusGold. tower is null when no
        // tower made the kill.
        AddGold(enemy.GetGold() + (tower != null ? tower.bonusGold : 0));
        AddAchievement("kills", 1);
        if (enemy.IsBoss())
        {
            AddAchievement("bosses", 1);
        }
        if (enemy.IsFly())
        {
            AddAchievement("flyers", 1);
        }
    }

    public void OnEnemyLeak(Enemy enemy)
    {
        if (gameOver)
        {
            return;
        }
        // Removes the enemy's life cost and clamps at zero. Reaching zero ends the battle as a
        // defeat.
        lives = Mathf.Max(0, lives - enemy.GetLive());
        UpdateHud();
        if (lives <= 0)
        {
            ShowResultBoard(false);
        }
    }

    public void OnIncommingClick()
    {
        // Skips the rest of the countdown. If a wave is still spawning, the next wave starts as
        // soon as spawning reaches zero.
        if (!gameOver && waveIndex < waves.Count)
        {
            waveTimer = 0;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (menuIngame.gameObject.activeSelf)
            {
                HideMenuIngame();
            }
            else
            {
                OnPauseButtonClick();
            }
        }
        if (Input.GetMouseButtonDown(0))
        {
            mouseDownPos = Input.mousePosition;
        }
        // Taps are ignored while the game is paused (time scale 0).
        if (Input.GetMouseButtonUp(0) && Time.timeScale > 0)
        {
            OnMapTap();
        }
        // Escape and taps above are still handled after the battle ends. Only the wave logic
        // stops.
        if (gameOver)
        {
            return;
        }

        // The countdown runs only while a next wave exists and nothing is spawning, so each delay
        // is measured from the end of the previous wave's spawning.
        bool waiting = waveIndex < waves.Count && spawning == 0;
        if (waiting)
        {
            waveTimer -= Time.deltaTime;
            if (waveTimer <= 0)
            {
                StartWave();
                waiting = false;
            }
        }
        // The incoming indicator shows only while waiting. It is repositioned whenever it switches
        // on or off.
        if (incommingGroup.activeSelf != waiting)
        {
            incommingGroup.SetActive(waiting);
            UpdateIncommingGroup();
        }

        // Win condition: all waves started, no group still spawning and no enemy object left under
        // enemyGroup.
        if (waveIndex >= waves.Count && spawning == 0 && enemyGroup.childCount == 0)
        {
            ShowResultBoard(true);
        }
    }

    // ---- selection and boards ----

    Building SelectedBuilding()
    {
        return selectedObject != null ? selectedObject.GetComponent<Building>() : null;
    }

    void HideBoards()
    {
        buildBoard.gameObject.SetActive(false);
        upgradeBoard.gameObject.SetActive(false);
        specialSkillBoard.gameObject.SetActive(false);
        citadelBoard.SetActive(false);
        towerDescription.gameObject.SetActive(false);
        // Closing the boards also cancels any pending move, so a later tap cannot relocate a rally
        // point.
        StopMoving();
    }

    void Deselect()
    {
        HideBoards();
        selectRing.SetActive(false);
        selectedObject = null;
    }

    void Select(Component building)
    {
        HideBoards();
        selectedObject = building.gameObject;
        UpdateBoardPostion();
    }

    public void OnBuildingClick(Building building)
    {
        // Records the selection without closing boards. The range ring is hidden unless the
        // building is a Tower.
        selectedObject = building.gameObject;
        if (!(building is Tower))
        {
            selectRing.SetActive(false);
        }
    }

    public void ShowUpgradeBoard(Building building)
    {
        Select(building);
        // An empty slot opens the build board. Any other building opens the upgrade board.
        if (building is EmptySlot)
        {
            buildBoard.Show(levelConfig, gold);
        }
        else
        {
            upgradeBoard.Show(building, levelConfig, gold);
        }
    }

    public void ShowSpecialSkillBoard(Building building)
    {
        Select(building);
        specialSkillBoard.Show(building, gold);
    }

    public void ShowRangeRing(int range)
    {
        selectRing.SetActive(true);
        selectRing.transform.position = selectedObject.transform.position + new Vector3(0, 2, 0);
        // The ring sits 2 units above the building. Its x and z scale grow with range divided by
        // Building.RANGE_RATE, times 100.
        selectRing.transform.localScale = new Vector3(range / Building.RANGE_RATE * 100, 1, range / Building.RANGE_RATE * 100);
    }

    Vector3 ToUI(Vector3 world)
    {
        Vector3 pos = Camera.main.WorldToScreenPoint(world);
        // Converts screen pixels to UI units, whose height is root.manualHeight. With manualHeight
        // 640 on a 1280-pixel screen, pixel (800, 400) becomes (400, 200).
        float scale = root.manualHeight * 1f / Screen.height;
        return new Vector3(pos.x * scale, pos.y * scale, 0);
    }

    public void UpdateBoardPostion()
    {
        if (selectedObject == null)
        {
            return;
        }
        Vector3 pos = ToUI(selectedObject.transform.position);
        // All four boards share one anchor over the selected object, whichever board is shown.
        buildBoard.transform.localPosition = pos;
        upgradeBoard.transform.localPosition = pos;
        specialSkillBoard.transform.localPosition = pos;
        citadelBoard.transform.localPosition = pos;
    }

    public void UpdateIncommingGroup()
    {
        // The indicator sits at the first point of the first path, kept 40 units inside the UI
        // edges. At height 640 on 16:9 the width is about 1137.8, so x is held within 40 to about
        // 1097.8.
        Vector3 pos = ToUI(map.paths[0].points[0]);
        float width = root.manualHeight * 1f * Screen.width / Screen.height;
        pos.x = Mathf.Clamp(pos.x, 40, width - 40);
        pos.y = Mathf.Clamp(pos.y, 40, root.manualHeight - 40);
        incommingGroup.transform.localPosition = pos;
    }

    // ---- building ----

    GameObject PlaceBuilding(string buildingName, Transform slot, int cost, int level)
    {
        GameObject obj = Instantiate(GetPrefabs(buildingName)) as GameObject;
        obj.name = buildingName;
        obj.transform.parent = slot;
        // The building is placed at the slot's origin. SellCurrentBuilding finds the slot again
        // through this parent.
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        Building building = obj.GetComponent<Building>();
        int type = Building.GetBuildingType(buildingName);
        building.SetGameManager(this);
        building.SetCost(cost);
        building.SetLevel(level);
        building.SetBuildingType(type);
        // Types are 1-based. An allowed count of 3 gives a max level of 2 (levels 0 to 2).
        building.SetMaxLevel(levelConfig.GetUpgradeLevels()[type - 1] - 1);
        int[] towers = MapSelect.gameData.encyclopedia.towers;
        // The encyclopedia keeps the highest level reached per type, stored as level + 1.
        towers[type - 1] = Mathf.Max(towers[type - 1], level + 1);
        return obj;
    }

    public void SetNewBuilding(string buildingName)
    {
        EmptySlot slot = selectedObject != null ? selectedObject.GetComponent<EmptySlot>() : null;
        int cost = UnitConfig.GetBuildingCost(buildingName);
        // Building needs an empty slot selected and enough gold. Otherwise nothing happens.
        if (slot == null || cost > gold)
        {
            return;
        }
        Deselect();
        GameObject obj = PlaceBuilding(buildingName, slot.transform, cost, 0);
        // The slot stays disabled until the building on it is sold.
        slot.SetEnable(false);

        GameObject bar = Instantiate(GetPrefabs("BuildBar")) as GameObject;
        bar.transform.parent = root.transform;
        BuildBar buildBar = bar.GetComponent<BuildBar>();
        buildBar.root = root;
        // The progress bar follows the new building's world position for BUILD_TIME.
        buildBar.worldPos = obj.transform.position;
        buildBar.SetTime(Building.BUILD_TIME);

        AddGold(-cost);
        AddAchievement("builds", 1);
    }

    public void UpgradeCurrentBuilding()
    {
        ReplaceBuilding(SelectedBuilding(), SelectedBuilding().GetLevel() + 1);
    }

    public void UpgradeSpecial(int branch)
    {
        // Special branches sit after SPECIAL_LEVEL: branch 0 is SPECIAL_LEVEL + 1, branch 1 is
        // SPECIAL_LEVEL + 2.
        ReplaceBuilding(SelectedBuilding(), Building.SPECIAL_LEVEL + 1 + branch);
    }

    void ReplaceBuilding(Building old, int level)
    {
        string newName = Building.GetBuildingName(old.GetBuildingType(), level);
        int cost = UnitConfig.GetBuildingCost(newName);
        if (cost > gold)
        {
            return;
        }
        Deselect();
        // The new building's cost is the old total plus this step, e.g. 70 + 110 = 180, so a sale
        // refunds against everything spent.
        GameObject obj = PlaceBuilding(newName, old.transform.parent, old.GetCost() + cost, level);
        Building building = obj.GetComponent<Building>();
        // Runs before the old building is destroyed, so it can still read the old one's state.
        building.OnUpgradeSelf(old);
        // A barrack keeps its rally point. Any other building is handled as a Tower and carries
        // over its turret rotation.
        if (old is Barrack)
        {
            ((Barrack)building).SetSpawnPoint(((Barrack)old).GetSpawnPoint());
        }
        else
        {
            ((Tower)building).oldRotation = ((Tower)old).rotateJnt.localRotation;
        }
        Destroy(old.gameObject);
        AddGold(-cost);
        AddAchievement("upgrades", 1);
    }

    public void UpgradeSpecialSkill(int index)
    {
        Building building = SelectedBuilding();
        SpecialSkill skill = building.specialSkills[index];
        // Priced for the next skill level. The guard below blocks upgrades past the skill's max
        // level or beyond the gold on hand.
        int cost = UnitConfig.GetTowerSpecialCost(building.name, skill.skillName, skill.GetLevel() + 1);
        if (skill.level >= UnitConfig.GetSpecialMaxLevel(building.name, skill.skillName) || cost > gold)
        {
            return;
        }
        skill.Upgrade();
        // Skill spending joins the building's total, so selling refunds part of it too.
        building.SetCost(building.GetCost() + cost);
        AddGold(-cost);
        // Reshown so the board lists the new skill level and the next price.
        specialSkillBoard.Show(building, gold);
        AddAchievement("skills", 1);
    }

    public void SellCurrentBuilding()
    {
        Building building = SelectedBuilding();
        EmptySlot slot = building.transform.parent.GetComponent<EmptySlot>();
        Deselect();
        // The refund is the truncated total cost times the sell rate, e.g. 180 at 0.6 gives 108.
        int refund = (int)(building.GetCost() * UnitConfig.GetSellRate());
        building.SellSelf();
        // The slot is freed for a new building once the old one has sold itself.
        slot.SetEnable(true);
        AddGold(refund);
        AddAchievement("sells", 1);
    }

    // ---- moving soldiers ----

    public void OnMoveBarrackClick()
    {
        Building building = SelectedBuilding();
        if (building is Barrack)
        {
            ((Barrack)building).ShowMoveRange();
        }
        else if (building is Citadel)
        {
            ((Citadel)building).ShowMoveRange();
        }
        else
        {
            ShowRangeRing(building.GetRange());
        }
        movingBuilding = building;
        // The frame is stored so OnMapTap ignores the release of this same click.
        moveFrame = Time.frameCount;
    }

    void StopMoving()
    {
        // Clears the moving flag set by ShowMoveRange before forgetting the building.
        if (movingBuilding is Barrack)
        {
            ((Barrack)movingBuilding).movingFlag = false;
        }
        if (movingBuilding is Citadel)
        {
            ((Citadel)movingBuilding).movingFlag = false;
        }
        movingBuilding = null;
    }

    void OnMapTap()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // Counts as ground only when the ray hits, within 1000 units, a collider that carries a
        // CameraController.
        bool onGround = Physics.Raycast(ray.origin, ray.direction, out hit, 1000) && hit.collider.GetComponent<CameraController>() != null;
        if (movingBuilding != null)
        {
            // Skips taps within a frame of entering move mode, and rays that do not point
            // downward, since those never reach the ground plane.
            if (Time.frameCount <= moveFrame + 1 || ray.direction.y >= 0)
            {
                return;
            }
            // Intersects the ray with the plane y = 0. Origin (0,10,0) with direction (0,-1,1)
            // gives a factor of -10, so the point is (0,0,10).
            Vector3 point = ray.origin - ray.direction * (ray.origin.y / ray.direction.y);
            point.y = 0;
            Vector3 delta = point - movingBuilding.transform.position;
            delta.y = 0;
            // Targets beyond the building's range are dropped. Either way, move mode ends with the
            // deselect below.
            if (delta.magnitude <= movingBuilding.GetRange())
            {
                if (movingBuilding is Barrack)
                {
                    ((Barrack)movingBuilding).SetSpawnPoint(point);
                    ((Barrack)movingBuilding).UpdateSpawnPoint();
                }
                else if (movingBuilding is Citadel)
                {
                    ((Citadel)movingBuilding).SetSpawnPoint(point);
                }
                else
                {
                    // A building that is neither a barrack nor a citadel moves its spawn point
                    // through its Asemble component.
                    movingBuilding.GetComponent<Asemble>().SetSpawnPoint(point);
                }
            }
            Deselect();
        }
        else if (onGround && (Input.mousePosition - mouseDownPos).magnitude < 10)
        {
            Deselect();
        }
    }

    // ---- citadel ----

    Citadel SelectedCitadel()
    {
        return selectedObject.GetComponent<Citadel>();
    }

    public void ShowCitadelBoard(Citadel citadel)
    {
        Select(citadel);
        // Opening the board clears any earlier mark, so the first click always only marks.
        citadelMark = null;
        citadelBoard.SetActive(true);
        UpdateCitadelBoard();
    }

    void SetCitadelButton(string buttonName, bool show, bool enabled, int cost, string icon)
    {
        Transform button = citadelBoard.transform.FindChild(buttonName);
        button.gameObject.SetActive(show);
        button.GetComponent<UIImageButton>().enabled = enabled;
        if (button.gameObject != citadelMark)
        {
            // Disabled buttons show the "_disable" variant of their icon. The marked button keeps
            // its marked icon.
            button.FindChild("Icon").GetComponent<UISprite>().spriteName = enabled ? icon : icon + "_disable";
        }
        button.FindChild("cost").GetComponent<UILabel>().text = "" + cost;
    }

    void UpdateCitadelBoard()
    {
        Citadel citadel = SelectedCitadel();
        // Fix shows only while the citadel is broken. Buy and Move show only once it is fixed.
        SetCitadelButton("FixButton", !citadel.fix, fixCost <= gold, fixCost, "repair_icon");
        SetCitadelButton("BuyButton", citadel.fix, !citadel.IsMax() && citadel.unitCost <= gold, citadel.unitCost, "rent_icon");
        citadelBoard.transform.FindChild("MoveButton").gameObject.SetActive(citadel.fix);
    }

    // As on the other boards, a first click marks the button and describes it; a second click on it buys.
    bool Confirm(GameObject button, bool fix)
    {
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            return false;
        }
        // A second click on the marked button clears the mark and the description and confirms.
        if (citadelMark == button)
        {
            citadelMark = null;
            towerDescription.gameObject.SetActive(false);
            return true;
        }
        // The mark is cleared before the refresh so the previously marked button gets its normal
        // icon back.
        citadelMark = null;
        UpdateCitadelBoard();
        citadelMark = button;
        button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "mark_selected";
        if (fix)
        {
            towerDescription.ShowCitaldelFixDesctiption(citadelBoard.transform.localPosition);
        }
        else
        {
            towerDescription.ShowCitaldelBuyDesctiption(citadelBoard.transform.localPosition);
        }
        return false;
    }

    public void OnCitadelFixClick(GameObject button)
    {
        Citadel citadel = SelectedCitadel();
        // Gold is checked again at confirmation, since it may have changed between the two clicks.
        if (Confirm(button, true) && fixCost <= gold)
        {
            citadel.SetFix();
            AddGold(-fixCost);
        }
    }

    public void OnCitadelBuyClick(GameObject button)
    {
        Citadel citadel = SelectedCitadel();
        if (Confirm(button, false) && !citadel.IsMax() && citadel.unitCost <= gold)
        {
            citadel.SpawUnit();
            OnSpawnAllyUnit();
            AddGold(-citadel.unitCost);
        }
    }

    public void OnCitadelMoveClick()
    {
        OnMoveBarrackClick();
        towerDescription.ShowMoveDesctiption(citadelBoard.transform.localPosition);
    }

    // ---- pause, result ----

    public void OnPauseButtonClick()
    {
        if (gameOver)
        {
            return;
        }
        menuIngame.gameObject.SetActive(true);
        menuIngame.UpdateOptionsButtons();
        // A time scale of 0 freezes the battle. HideMenuIngame sets it back to 1.
        Time.timeScale = 0f;
        BraroLinAnalytics.pauseGameTracking();
    }

    public void HideMenuIngame()
    {
        menuIngame.gameObject.SetActive(false);
        Time.timeScale = 1f;
    }

    public void OnResultRestartClick()
    {
        menuIngame.OnRestartButtonClick();
    }

    public void OnResultMenuClick()
    {
        menuIngame.OnMenuButtonClick();
    }

    public void ShowResultBoard(bool win)
    {
        // Runs once, so a leak and the win check in the same frame cannot both settle the battle.
        if (gameOver)
        {
            return;
        }
        gameOver = true;
        Deselect();
        incommingGroup.SetActive(false);
        // 0 stars on defeat. Otherwise 3 at 90% or more of the starting lives, 2 at 30% or more,
        // else 1. With 20 lives: 18 gives 3, 6 gives 2, 5 gives 1.
        int stars = !win ? 0 : lives * 10 >= startLives * 9 ? 3 : lives * 10 >= startLives * 3 ? 2 : 1;
        resultBoard.SetActive(true);
        resultBoard.transform.FindChild("Title").GetComponent<UILabel>().text = GameLocalization.Get(win ? "VICTORY" : "DEFEAT");
        for (int i = 0; i < 3; i++)
        {
            resultBoard.transform.FindChild("Star" + (i + 1)).GetComponent<UISprite>().spriteName = i < stars ? "star" : "star_disable";
        }

        GameData data = MapSelect.gameData;
        if (win)
        {
            int level = MapSelect.level;
            MapData map = data.maps[level];
            if (MapSelect.mode == MapSelect.CAMPAIGN)
            {
                // The star total grows only by the improvement. A map at 2 stars won with 3 adds
                // 1.
                data.star += Mathf.Max(0, stars - map.star);
                map.star = Mathf.Max(map.star, stars);
                map.campaign = Mathf.Max(map.campaign, data.difficult);
            }
            else if (MapSelect.mode == MapSelect.HEROIC)
            {
                // Heroic and iron each add one star, on the map's first clear in that mode only.
                data.star += map.heroic > 0 ? 0 : 1;
                map.heroic = Mathf.Max(map.heroic, data.difficult);
                if (level == GameData.LEVEL_UNLOCK_2)
                {
                    data.enabledHeroes[1] = true;
                }
                if (level == GameData.LEVEL_UNLOCK_3)
                {
                    data.enabledHeroes[2] = true;
                }
                AddAchievement("heroic", 1);
            }
            else
            {
                data.star += map.iron > 0 ? 0 : 1;
                map.iron = Mathf.Max(map.iron, data.difficult);
                AddAchievement("iron", 1);
            }
            // A win unlocks the next map, if there is one.
            if (level + 1 < GameData.MAP_COUNT)
            {
                data.maps[level + 1].enabled = true;
            }
            GameData.completedMap = map;
            AddAchievement("wins", 1);
            if (lives == startLives)
            {
                AddAchievement("flawless", 1);
            }
            BraroLinAnalytics.levelCompleteTracking();
        }
        // Saved on defeat too, which keeps encyclopedia and achievement progress.
        MapSelect.SaveData();
    }

    // ---- skills, counters ----

    public void UpdateSkills()
    {
        foreach (Transform skill in skillGroup)
        {
            // A skill button is shown only when its object name is among the player's chosen
            // skills.
            skill.gameObject.SetActive(System.Array.IndexOf(MapSelect.gameData.skills, skill.name) >= 0);
        }
    }

    void AddAchievement(string counter, int amount)
    {
        // Every id returned by the counter update gets an achievement popup.
        foreach (int id in MapSelect.gameData.achievement.Add(counter, amount))
        {
            achievement.Show(id);
        }
    }

    public void OnSpawnAllyUnit()
    {
        AddAchievement("spawns", 1);
    }

    public void OnTeleportEnemies(int count)
    {
        AddAchievement("teleports", count);
    }

    public void PlaySound(string file, Vector3 pos)
    {
        // Plays nothing with no file or with sound off. Clips are loaded once and cached by file
        // name in AudioManager.audioClips.
        if (string.IsNullOrEmpty(file) || !Options.options.sound)
        {
            return;
        }
        AudioClip clip;
        if (!AudioManager.audioClips.TryGetValue(file, out clip))
        {
            clip = AudioManager.audioClips[file] = Resources.Load<AudioClip>(file);
        }
        AudioSource.PlayClipAtPoint(clip, pos);
    }
}
