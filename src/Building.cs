/*
 * Serves as the base component for placed structures and holds the static tables that turn type
 * codes and levels into building names. Start sets up a click collider, a fog revealer and a
 * ground blob; without a generator it turns the building into an inert support structure. A press
 * that starts on the building and is released over it opens the upgrade board or the special skill
 * board, depending on level. Sound names come from soundConfig, with a random pick when an action
 * has several files.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Building : MonoBehaviour
{
    /// <summary>
    /// Each array is ordered by level, so index 0 is the first level built; GetBuildingName and the
    /// build board read level 0 from here.
    /// </summary>
    public static string[] TOWER = new string[] { "LMGTurret", "MMGTurret", "HMGTurret", "FlakCanon", "SniperTower" };
    public static string[] ENERGY = new string[] { "LaserTurret", "LaserTower", "LaserCanon", "IonCanon", "TeslaPort" };
    public static string[] ARTILLERY = new string[] { "Mortar", "Bombard", "Howitzer", "RocketPlatform", "RailGun" };
    public static string[] BARRACK = new string[] { "Bunker", "Barrack", "Garrison", "Robotic", "SpecialForces" };

    public static int BUILD_TIME = 1;
    /// <summary>
    /// ArrayList copies of the name arrays, used for the membership tests in GetBuildingType.
    /// </summary>
    public static ArrayList TOWER_LIST = new ArrayList(TOWER);
    public static ArrayList ENERGY_LIST = new ArrayList(ENERGY);
    public static ArrayList BARRACK_LIST = new ArrayList(BARRACK);
    public static ArrayList ARTILLERY_LIST = new ArrayList(ARTILLERY);

    /// <summary>
    /// These are the type codes; 1 to 4 also fix the build board's slot order, where slot i is type
    /// i + 1.
    /// </summary>
    public static int BUILDING_EMPTY_SLOT = 0;
    public static int BUILDING_BARRACK = 1;
    public static int BUILDING_RANGED = 2;
    public static int BUILDING_ARTILLERY = 3;
    public static int BUILDING_ENERGY = 4;

    /// <summary>
    /// This is the highest level that still opens the upgrade board; from level 3 on, a click opens
    /// the special skill board.
    /// </summary>
    public const int SPECIAL_LEVEL = 2;
    public const float RANGE_RATE = 7.4f;
    public const float RANGE_FOG = 10;

    protected Dictionary<string, object> config;
    protected Dictionary<string, object> soundConfig;
    protected int cost;
    protected int maxLevel;
    protected GameManager gameManager;

    protected int range;

    public int buildingType = BUILDING_EMPTY_SLOT;

    protected int level = -1;

    public Transform rangeRing;

	public SpecialSkill[] specialSkills;

    protected bool mouseDown;
    protected FogOfWarRevealer fogOfWarRevealer;

    /// <summary>
    /// Checks the name against each list in turn; no name appears in two lists, so the order of the
    /// checks does not change the result. An unknown name or null gives BUILDING_EMPTY_SLOT.
    /// </summary>
    public static int GetBuildingType(string name)
    {
        if (TOWER_LIST.Contains(name))
        {
            return BUILDING_RANGED;
        }

        if (ENERGY_LIST.Contains(name))
        {
            return BUILDING_ENERGY;
        }

        if (ARTILLERY_LIST.Contains(name))
        {
            return BUILDING_ARTILLERY;
        }

        if (BARRACK_LIST.Contains(name))
        {
            return BUILDING_BARRACK;
        }

        return BUILDING_EMPTY_SLOT;
    }

    /// <summary>
    /// Indexes the type's array by level, so level must be 0 to 4 or the array access throws; an
    /// unknown type returns null.
    /// </summary>
    public static string GetBuildingName(int buildingType, int level)
    {
        if (buildingType == BUILDING_BARRACK)
        {
            return BARRACK[level];
        }
        else if (buildingType == BUILDING_RANGED)
        {
            return TOWER[level];
        }
        else if (buildingType == BUILDING_ENERGY)
        {
            return ENERGY[level];
        }
        else if (buildingType == BUILDING_ARTILLERY)
        {
            return ARTILLERY[level];
        }

        return null;
    }

    /// <summary>
    /// Returns the shared static array itself, so changing its elements changes the names seen
    /// everywhere.
    /// </summary>
    public static string[] GetBuildingArray(int buildingType)
    {
        if (buildingType == BUILDING_BARRACK)
        {
            return BARRACK;
        }
        else if (buildingType == BUILDING_RANGED)
        {
            return TOWER;
        }
        else if (buildingType == BUILDING_ENERGY)
        {
            return ENERGY;
        }
        else if (buildingType == BUILDING_ARTILLERY)
        {
            return ARTILLERY;
        }

        return null;
    }

    // Use this for initialization
    public virtual void Start()
    {
        gameManager = GameManager.instance;

        rangeRing = gameManager.selectRing.transform;

        // A collider is needed for the OnMouse callbacks, so buildings without one get an 8 x 1 x
        // 8 box.
        BoxCollider bc = GetComponent<BoxCollider>();
        if (bc == null)
        {
            bc = gameObject.AddComponent<BoxCollider>();
            bc.size = new Vector3(8, 1, 8);
        }

        fogOfWarRevealer = gameObject.AddComponent<FogOfWarRevealer>();

        // set Building blob
        if (GetComponent<EmptySlot>() == null && !(this is MobilTurret))
        {
            GameObject blob = (GameObject)GameObject.Instantiate(GameManager.GetPrefabs("BlobPlane"));
            blob.transform.parent = transform;
            blob.transform.localPosition = Vector3.zero;
            // The blob is 80% of the collider size, so the default 8 x 1 x 8 box gives a 6.4 x 0.8
            // x 6.4 plane.
            blob.transform.localScale = bc.size * 0.8f;

            if (gameManager.slotMan.generator == null)
            {
                SetSupportBuilding();
            }
        }

    }

    public virtual void OnDisable()
    {
    }

    /// <summary>
    /// Requires a parent carrying EmptySlot. Disables the slot, its "Slot" child, the fog revealer,
    /// the collider and this component, so the building reveals no fog, takes no clicks and stops
    /// running Update.
    /// </summary>
    protected void SetSupportBuilding()
    {
        EmptySlot emptySlot = transform.parent.GetComponent<EmptySlot>();
        emptySlot.SetEnable(false);

        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        rangeRing = gameManager.selectRing.transform;

        fogOfWarRevealer.enabled = false;
        GetComponent<BoxCollider>().enabled = false;
        emptySlot.SetEnable(false);
        emptySlot.transform.FindChild("Slot").gameObject.SetActive(false);

        enabled = false;
    }

    public virtual void OnUpgradeSelf(Building oldBuilding)
    {

    }

    public int GetBuildingType()
    {
        return buildingType;
    }

    public void SetBuildingType(int type)
    {
        buildingType = type;
    }

    // Update is called once per frame
    public virtual void Update()
    {
    }

    void OnMouseDown()
    {
        // Casts along +z from 5 units behind the pointer's world point, up to RANGE_FOG units,
        // against the UI layer only. A hit means the press landed on UI covering the building, so
        // the press is ignored.
        Vector3 mouseInWorld = Camera.allCameras[1].ScreenToWorldPoint(Input.mousePosition);
        int layerMask = 1 << LayerMask.NameToLayer("UI");
        RaycastHit hit;
        if (Physics.Raycast(mouseInWorld + Vector3.forward * -5, Vector3.forward, out hit, RANGE_FOG, layerMask))
        {
            return;
        }

        mouseDown = true;
    }

    public virtual void SellSelf()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Moving the pointer off the building clears the press, so a release elsewhere opens no board.
    /// </summary>
    public void OnMouseExit()
    {
        mouseDown = false;
    }

    /// <summary>
    /// Acts only on a press that began on this building. Level 2 or below, including the unset -1,
    /// opens the upgrade board, and level 3 or above opens the special skill board; GameManager is
    /// told of the click in both cases.
    /// </summary>
    public virtual void OnMouseUp()
    {
        if (mouseDown)
        {
            if (buildingType >= 0)
            {
                if (level <= SPECIAL_LEVEL)
                {
                    gameManager.ShowUpgradeBoard(this);
                }
                else
                {
                    gameManager.ShowSpecialSkillBoard(this);
                }
            }

            gameManager.OnBuildingClick(this);
        }

        mouseDown = false;
    }

    public void SetGameManager(GameManager gameManager)
    {
        this.gameManager = gameManager;
    }

    public void SetCost(int cost)
    {
        this.cost = cost;
    }

    public int GetCost()
    {
        return cost;
    }

    public int GetLevel()
    {
        return level;
    }

    public void SetLevel(int level)
    {
        this.level = level;
    }

    public int GetRange()
    {
        return range;
    }

    public void SetRange(int range)
    {
        this.range = range;
    }

    public Dictionary<string, object> GetConfig()
    {
        return config;
    }

    public GameManager GetGameManager()
    {
        return gameManager;
    }

    public int GetMaxLevel()
    {
        return maxLevel;
    }

    public void SetMaxLevel(int maxLevel)
    {
        this.maxLevel = maxLevel;
    }

    public void PlaySound(string action)
    {
        string file = GetAudioName(action);
        if (file == null)
        {
            return;
        }

        gameManager.PlaySound(file, transform.position);
    }

    /// <summary>
    /// Needs a "path" entry and a list under the action key, since a missing key makes the
    /// dictionary indexer throw. A single file is returned as is; otherwise Random.Range(0, Count)
    /// picks an index, with the upper bound excluded.
    /// </summary>
    public string GetAudioName(string action)
    {
        if (soundConfig == null)
        {
            return null;
        }

        List<object> detailList = soundConfig[action] as List<object>;
        string dir = (string)soundConfig["path"];

        if (detailList.Count == 1)
        {
            return dir + (string)detailList[0];
        }
        else
        {
            return dir + (string)detailList[UnityEngine.Random.Range(0, detailList.Count)];
        }
    }
}
