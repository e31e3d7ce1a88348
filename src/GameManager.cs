using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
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
    private List<object> waves = new List<object>();
    private int startLives;
    private int spawning;
    private List<Enemy> enemies = new List<Enemy>();
    private GameObject citadelMark;
    private Building movingBuilding;
    private int moveFrame;
    private Vector3 mouseDownPos;
    private static GameObject particlePlaceholder;

    void Awake()
    {
        instance = this;
        if (enemyLayer.value == 0)
        {
            enemyLayer = 1 << LayerMask.NameToLayer("Enemy");
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    void Start()
    {
        Time.timeScale = 1f;
        levelConfig = UnitConfig.GetLevelConfig(MapSelect.level);
        gold = levelConfig.gold;
        lives = levelConfig.lives;
        waves = levelConfig.waves ?? new List<object>();
        int[] allowed = levelConfig.GetUpgradeLevels();
        for (int i = 0; i < allowed.Length; i++)
        {
            if (MapSelect.mode == MapSelect.HEROIC)
            {
                allowed[i] = Mathf.Min(allowed[i], 4);
            }
            else if (MapSelect.mode == MapSelect.IRON)
            {
                allowed[i] = Mathf.Min(allowed[i], 1);
            }
        }
        if (MapSelect.mode == MapSelect.HEROIC)
        {
            lives = 1;
        }
        startLives = lives;
        waveTimer = WaveDelay(0);

        HideBoards();
        menuIngame.gameObject.SetActive(false);
        resultBoard.SetActive(false);
        UpdateSkills();
        UpdateHud();
        if (MelveLor.MelveLor.Instance != null)
        {
            BraroLinAnalytics.levelStartTracking("level_" + (MapSelect.level + 1), MapSelect.level + 1);
        }
    }

    // Options toggled in the battle's menu are kept when the app pauses or quits here, as the menu scene does.
    void OnApplicationPause(bool pause)
    {
        if (pause && Options.options != null)
        {
            MenuScene.SaveOptions();
        }
    }

    void OnApplicationQuit()
    {
        OnApplicationPause(true);
    }

    public static Object GetPrefabs(string name)
    {
        return Resources.Load(name);
    }

    public static Object GetParticlePrefabs(string name)
    {
        Object prefab = Resources.Load("Particles/" + name);
        if (prefab != null)
        {
            return prefab;
        }
        if (particlePlaceholder == null)
        {
            particlePlaceholder = new GameObject("Particle");
            particlePlaceholder.AddComponent<ParticleSystem>();
            particlePlaceholder.AddComponent<ParticleSystemRenderer>();
            particlePlaceholder.SetActive(false);
        }
        return particlePlaceholder;
    }

    public Map GetMap()
    {
        return map;
    }

    // ---- gold, lives, waves ----

    public void AddGold(int amount)
    {
        gold += amount;
        if (amount > 0)
        {
            AddAchievement("gold", amount);
        }
        UpdateHud();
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

    bool Pay(int cost)
    {
        if (cost > gold)
        {
            return false;
        }
        AddGold(-cost);
        return true;
    }

    void UpdateHud()
    {
        goldText.text = "" + gold;
        livesText.text = "" + lives;
        waveText.text = GameLocalization.Get("WAVE") + " " + Mathf.Min(waveIndex, waves.Count) + "/" + waves.Count;
    }

    float WaveDelay(int index)
    {
        if (index >= waves.Count || (MapSelect.mode == MapSelect.IRON && index > 0))
        {
            return 0;
        }
        return Unit.Num(waves[index] as Dictionary<string, object>, "delay", 0);
    }

    void StartWave()
    {
        Dictionary<string, object> wave = waves[waveIndex] as Dictionary<string, object>;
        foreach (object group in wave["enemies"] as List<object>)
        {
            Dictionary<string, object> g = group as Dictionary<string, object>;
            StartCoroutine(SpawnGroup((string)g["name"], (int)Unit.Num(g, "count", 1), Unit.Num(g, "interval", 1), (int)Unit.Num(g, "path", 0)));
        }
        waveIndex++;
        waveTimer = WaveDelay(waveIndex);
        UpdateHud();
    }

    IEnumerator SpawnGroup(string unitName, int count, float interval, int pathIndex)
    {
        spawning++;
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
        enemy.SetPath(map.paths[Mathf.Clamp(pathIndex, 0, map.paths.Length - 1)]);
        enemies.Add(enemy);
        return enemy;
    }

    public void OnEnemyShowed(Enemy enemy)
    {
        if (MapSelect.gameData == null)
        {
            return;
        }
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
        enemies.Remove(enemy);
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
        enemies.Remove(enemy);
        if (gameOver)
        {
            return;
        }
        lives = Mathf.Max(0, lives - enemy.GetLive());
        UpdateHud();
        if (lives <= 0)
        {
            ShowResultBoard(false);
        }
    }

    public void OnIncommingClick()
    {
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
        if (Input.GetMouseButtonUp(0) && Time.timeScale > 0)
        {
            OnMapTap();
        }
        if (gameOver)
        {
            return;
        }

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
        if (incommingGroup.activeSelf != waiting)
        {
            incommingGroup.SetActive(waiting);
            UpdateIncommingGroup();
        }

        enemies.RemoveAll(e => e == null);
        if (waveIndex >= waves.Count && spawning == 0 && enemies.Count == 0)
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
        StopMoving();
    }

    void Deselect()
    {
        HideBoards();
        selectRing.SetActive(false);
        selectedObject = null;
    }

    public void OnBuildingClick(Building building)
    {
        selectedObject = building.gameObject;
        if (!(building is Tower))
        {
            selectRing.SetActive(false);
        }
        UpdateBoardPostion();
    }

    public void ShowUpgradeBoard(Building building)
    {
        HideBoards();
        selectedObject = building.gameObject;
        if (building is EmptySlot)
        {
            buildBoard.Show(levelConfig, gold);
        }
        else
        {
            upgradeBoard.Show(building, levelConfig, gold);
        }
        UpdateBoardPostion();
    }

    public void ShowSpecialSkillBoard(Building building)
    {
        HideBoards();
        selectedObject = building.gameObject;
        if (building.specialSkills == null)
        {
            building.specialSkills = new SpecialSkill[0];
        }
        specialSkillBoard.Show(building, gold);
        UpdateBoardPostion();
    }

    public void ShowRangeRing(int range)
    {
        if (selectedObject == null)
        {
            return;
        }
        selectRing.SetActive(true);
        selectRing.transform.position = selectedObject.transform.position + new Vector3(0, 2, 0);
        selectRing.transform.localScale = new Vector3(range / Building.RANGE_RATE * 100, 1, range / Building.RANGE_RATE * 100);
    }

    Vector3 ToUI(Vector3 world)
    {
        Vector3 pos = Camera.main.WorldToScreenPoint(world);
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
        buildBoard.transform.localPosition = pos;
        upgradeBoard.transform.localPosition = pos;
        specialSkillBoard.transform.localPosition = pos;
        citadelBoard.transform.localPosition = pos;
    }

    public void UpdateIncommingGroup()
    {
        if (map != null && map.paths.Length > 0)
        {
            Vector3 pos = ToUI(map.paths[0].points[0]);
            float width = root.manualHeight * 1f * Screen.width / Screen.height;
            pos.x = Mathf.Clamp(pos.x, 40, width - 40);
            pos.y = Mathf.Clamp(pos.y, 40, root.manualHeight - 40);
            incommingGroup.transform.localPosition = pos;
        }
    }

    // ---- building ----

    GameObject PlaceBuilding(string buildingName, Transform parent, Vector3 localPosition, int cost, int level)
    {
        GameObject obj = Instantiate(GetPrefabs(buildingName)) as GameObject;
        obj.name = buildingName;
        obj.transform.parent = parent;
        obj.transform.localPosition = localPosition;
        obj.transform.localRotation = Quaternion.identity;
        Building building = obj.GetComponent<Building>();
        int type = Building.GetBuildingType(buildingName);
        building.SetGameManager(this);
        building.SetCost(cost);
        building.SetLevel(level);
        building.SetBuildingType(type);
        building.SetMaxLevel(levelConfig.GetUpgradeLevels()[type - 1] - 1);
        if (MapSelect.gameData != null)
        {
            int[] towers = MapSelect.gameData.encyclopedia.towers;
            towers[type - 1] = Mathf.Max(towers[type - 1], level + 1);
        }
        return obj;
    }

    public void SetNewBuilding(string buildingName)
    {
        EmptySlot slot = selectedObject != null ? selectedObject.GetComponent<EmptySlot>() : null;
        int cost = UnitConfig.GetBuildingCost(buildingName);
        if (slot == null || cost > gold)
        {
            return;
        }
        Deselect();
        GameObject obj = PlaceBuilding(buildingName, slot.transform, Vector3.zero, cost, 0);
        slot.SetEnable(false);

        GameObject bar = Instantiate(GetPrefabs("BuildBar")) as GameObject;
        bar.transform.parent = root.transform;
        BuildBar buildBar = bar.GetComponent<BuildBar>();
        buildBar.root = root;
        buildBar.worldPos = obj.transform.position;
        buildBar.SetTime(Building.BUILD_TIME);

        Pay(cost);
        AddAchievement("builds", 1);
    }

    public void UpgradeCurrentBuilding()
    {
        Building building = SelectedBuilding();
        if (building != null && building.GetLevel() >= 0 && building.GetLevel() < Building.SPECIAL_LEVEL)
        {
            ReplaceBuilding(building, building.GetLevel() + 1);
        }
    }

    public void UpgradeSpecial(int branch)
    {
        Building building = SelectedBuilding();
        if (building != null && building.GetLevel() == Building.SPECIAL_LEVEL)
        {
            ReplaceBuilding(building, Building.SPECIAL_LEVEL + 1 + branch);
        }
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
        GameObject obj = PlaceBuilding(newName, old.transform.parent, old.transform.localPosition, old.GetCost() + cost, level);
        Building building = obj.GetComponent<Building>();
        building.OnUpgradeSelf(old);
        if (old is Barrack && building is Barrack)
        {
            ((Barrack)building).SetSpawnPoint(((Barrack)old).GetSpawnPoint());
        }
        Tower oldTower = old as Tower;
        Tower tower = building as Tower;
        if (oldTower != null && tower != null && oldTower.rotateJnt != null)
        {
            tower.oldRotation = oldTower.rotateJnt.localRotation;
        }
        Destroy(old.gameObject);
        Pay(cost);
        AddAchievement("upgrades", 1);
    }

    public void UpgradeSpecialSkill(int index)
    {
        Building building = SelectedBuilding();
        if (building == null || building.specialSkills == null || index >= building.specialSkills.Length)
        {
            return;
        }
        SpecialSkill skill = building.specialSkills[index];
        int cost = UnitConfig.GetTowerSpecialCost(building.name, skill.skillName, skill.GetLevel() + 1);
        if (skill.level >= UnitConfig.GetSpecialMaxLevel(building.name, skill.skillName) || !Pay(cost))
        {
            return;
        }
        skill.Upgrade();
        building.SetCost(building.GetCost() + cost);
        specialSkillBoard.Show(building, gold);
        AddAchievement("skills", 1);
    }

    public void SellCurrentBuilding()
    {
        Building building = SelectedBuilding();
        EmptySlot slot = building != null && building.transform.parent != null ? building.transform.parent.GetComponent<EmptySlot>() : null;
        if (slot == null || building is EmptySlot || slot.slot.IsRoot())
        {
            return;
        }
        Deselect();
        int refund = (int)(building.GetCost() * UnitConfig.GetSellRate());
        building.SellSelf();
        slot.SetEnable(true);
        AddGold(refund);
        AddAchievement("sells", 1);
    }

    // ---- moving soldiers ----

    public void OnMoveBarrackClick()
    {
        Building building = SelectedBuilding();
        Asemble asemble = building != null ? building.GetComponent<Asemble>() : null;
        if (building is Barrack)
        {
            ((Barrack)building).ShowMoveRange();
        }
        else if (building is Citadel)
        {
            ((Citadel)building).ShowMoveRange();
        }
        else if (asemble != null)
        {
            asemble.ShowMoveRange();
        }
        else
        {
            return;
        }
        movingBuilding = building;
        moveFrame = Time.frameCount;
    }

    void StopMoving()
    {
        if (movingBuilding != null)
        {
            if (movingBuilding is Barrack)
            {
                ((Barrack)movingBuilding).movingFlag = false;
            }
            if (movingBuilding is Citadel)
            {
                ((Citadel)movingBuilding).movingFlag = false;
            }
            Asemble asemble = movingBuilding.GetComponent<Asemble>();
            if (asemble != null)
            {
                asemble.movingFlag = false;
            }
        }
        movingBuilding = null;
    }

    bool IsMoving()
    {
        Asemble asemble = movingBuilding != null ? movingBuilding.GetComponent<Asemble>() : null;
        return movingBuilding != null && ((movingBuilding is Barrack && ((Barrack)movingBuilding).movingFlag)
            || (movingBuilding is Citadel && ((Citadel)movingBuilding).movingFlag)
            || (asemble != null && asemble.movingFlag));
    }

    void OnMapTap()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        bool onGround = Physics.Raycast(ray.origin, ray.direction, out hit, 1000) && hit.collider.GetComponent<CameraController>() != null;
        if (IsMoving())
        {
            if (Time.frameCount <= moveFrame + 1 || ray.direction.y >= 0)
            {
                return;
            }
            Vector3 point = ray.origin - ray.direction * (ray.origin.y / ray.direction.y);
            point.y = 0;
            Vector3 delta = point - movingBuilding.transform.position;
            delta.y = 0;
            Asemble asemble = movingBuilding.GetComponent<Asemble>();
            int range = asemble != null && !(movingBuilding is Barrack) ? asemble.GetRange() : movingBuilding.GetRange();
            if (delta.magnitude <= range)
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
                    asemble.SetSpawnPoint(point);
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
        return selectedObject != null ? selectedObject.GetComponent<Citadel>() : null;
    }

    int GetFixCost(Citadel citadel)
    {
        return (int)Unit.Num(citadel.GetConfig(), "fixcost", 100);
    }

    public void ShowCitadelBoard(Citadel citadel)
    {
        HideBoards();
        selectedObject = citadel.gameObject;
        citadelMark = null;
        citadelBoard.SetActive(true);
        UpdateCitadelBoard();
        UpdateBoardPostion();
    }

    void SetCitadelButton(string buttonName, bool show, bool enabled, int cost, string icon)
    {
        Transform button = citadelBoard.transform.FindChild(buttonName);
        button.gameObject.SetActive(show);
        button.GetComponent<UIImageButton>().enabled = enabled;
        if (button.gameObject != citadelMark)
        {
            button.FindChild("Icon").GetComponent<UISprite>().spriteName = enabled ? icon : icon + "_disable";
        }
        button.FindChild("cost").GetComponent<UILabel>().text = "" + cost;
    }

    void UpdateCitadelBoard()
    {
        Citadel citadel = SelectedCitadel();
        if (citadel == null)
        {
            return;
        }
        SetCitadelButton("FixButton", !citadel.fix, GetFixCost(citadel) <= gold, GetFixCost(citadel), "repair_icon");
        SetCitadelButton("BuyButton", citadel.fix, !citadel.IsMax() && citadel.unitCost <= gold, citadel.unitCost, "rent_icon");
        citadelBoard.transform.FindChild("MoveButton").gameObject.SetActive(citadel.fix);
    }

    bool MarkCitadelButton(GameObject button)
    {
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            return false;
        }
        if (citadelMark == button)
        {
            citadelMark = null;
            towerDescription.gameObject.SetActive(false);
            return true;
        }
        if (citadelMark != null)
        {
            citadelMark = null;
            UpdateCitadelBoard();
        }
        citadelMark = button;
        button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "mark_selected";
        return false;
    }

    public void OnCitadelFixClick(GameObject button)
    {
        Citadel citadel = SelectedCitadel();
        if (citadel == null || citadel.fix)
        {
            return;
        }
        if (!MarkCitadelButton(button))
        {
            if (citadelMark == button)
            {
                towerDescription.ShowCitaldelFixDesctiption(citadelBoard.transform.localPosition);
            }
            return;
        }
        if (Pay(GetFixCost(citadel)))
        {
            citadel.SetFix();
            UpdateCitadelBoard();
        }
    }

    public void OnCitadelBuyClick(GameObject button)
    {
        Citadel citadel = SelectedCitadel();
        if (citadel == null || !citadel.fix)
        {
            return;
        }
        if (!MarkCitadelButton(button))
        {
            if (citadelMark == button)
            {
                towerDescription.ShowCitaldelBuyDesctiption(citadelBoard.transform.localPosition);
            }
            return;
        }
        if (!citadel.IsMax() && Pay(citadel.unitCost))
        {
            citadel.SpawUnit();
            OnSpawnAllyUnit();
            UpdateCitadelBoard();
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
        Time.timeScale = 0f;
        if (MelveLor.MelveLor.Instance != null)
        {
            BraroLinAnalytics.pauseGameTracking();
        }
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
        if (gameOver)
        {
            return;
        }
        gameOver = true;
        Deselect();
        incommingGroup.SetActive(false);
        int stars = !win ? 0 : lives * 10 >= startLives * 9 ? 3 : lives * 10 >= startLives * 3 ? 2 : 1;
        resultBoard.SetActive(true);
        resultBoard.transform.FindChild("Title").GetComponent<UILabel>().text = GameLocalization.Get(win ? "VICTORY" : "DEFEAT");
        for (int i = 0; i < 3; i++)
        {
            resultBoard.transform.FindChild("Star" + (i + 1)).GetComponent<UISprite>().spriteName = i < stars ? "star" : "star_disable";
        }

        GameData data = MapSelect.gameData;
        if (win && data != null)
        {
            int level = MapSelect.level;
            MapData map = data.maps[level];
            if (MapSelect.mode == MapSelect.CAMPAIGN)
            {
                data.star += Mathf.Max(0, stars - map.star);
                map.star = Mathf.Max(map.star, stars);
                map.campaign = Mathf.Max(map.campaign, data.difficult);
            }
            else if (MapSelect.mode == MapSelect.HEROIC)
            {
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
            if (level + 1 < GameData.MAP_COUNT && data.maps[level + 1] != null)
            {
                data.maps[level + 1].enabled = true;
            }
            GameData.completedMap = map;
            AddAchievement("wins", 1);
            if (lives == startLives)
            {
                AddAchievement("flawless", 1);
            }
            if (MelveLor.MelveLor.Instance != null)
            {
                BraroLinAnalytics.levelCompleteTracking();
            }
        }
        if (data != null)
        {
            if (HTTP.instance != null)
            {
                MapSelect.SaveData();
            }
            else
            {
                GameData.Save(data);
            }
        }
    }

    // ---- skills, counters ----

    public void UpdateSkills()
    {
        if (skillGroup == null)
        {
            return;
        }
        foreach (Transform skill in skillGroup)
        {
            bool owned = false;
            if (MapSelect.gameData != null)
            {
                owned = System.Array.IndexOf(MapSelect.gameData.skills, skill.name) >= 0;
            }
            skill.gameObject.SetActive(owned);
        }
    }

    void AddAchievement(string counter, int amount)
    {
        if (MapSelect.gameData == null)
        {
            return;
        }
        foreach (int id in MapSelect.gameData.achievement.Add(counter, amount))
        {
            if (achievement != null)
            {
                achievement.Show(id);
            }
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
        if (string.IsNullOrEmpty(file) || Options.options == null || !Options.options.sound)
        {
            return;
        }
        AudioClip clip;
        if (!AudioManager.audioClips.TryGetValue(file, out clip) || clip == null)
        {
            clip = Resources.Load<AudioClip>(file);
            AudioManager.audioClips[file] = clip;
        }
        AudioSource.PlayClipAtPoint(clip, pos);
        int played;
        AudioManager.audioPlaying.TryGetValue(file, out played);
        AudioManager.audioPlaying[file] = played + 1;
    }
}
