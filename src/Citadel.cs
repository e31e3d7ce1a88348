/*
 * Keeps up to four ally soldiers at a rally point on the map path. Start loads range, unit name
 * and sounds from the barrack config under the citadel's own name and puts the rally point at the
 * path point closest to the citadel. SpawUnit fills one empty slot per call, and SetSpawnPoint
 * moves the rally point along with the existing soldiers. A click opens the citadel board instead
 * of the upgrade boards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Citadel : Building
{
    public GameObject fireParticle;

    public bool movingFlag;

    public bool fix;

    public const int MAX_UNIT_COUNT = 4;

    protected string unitName = "CitadelSolider";
    protected AllyUnit[] units = new AllyUnit[MAX_UNIT_COUNT];
    protected Vector3[] deltaPos = new Vector3[MAX_UNIT_COUNT];
    public string displayName = string.Empty;
    public int unitCost;
    private Vector3 spawnPoint;

    public override void Start()
    {
        // base.Start must run first because it creates fogOfWarRevealer, which the next line
        // configures.
        base.Start();
        fogOfWarRevealer.radius = 10;

        UpdateCitadelConfig();

        for (int i = 0; i < MAX_UNIT_COUNT; i++)
        {
            // Because i / 2 is integer division, slots 0 to 3 get (-D,-D), (-D,D), (D,-D) and
            // (D,D), with D = Barrack.DELTA_POS, forming a square around the rally point.
            float x = (i / 2 - 0.5f) * Barrack.DELTA_POS * 2;
            float z = (i % 2 - 0.5f) * Barrack.DELTA_POS * 2;
            deltaPos[i] = new Vector3(x, 0, z);
        }

        spawnPoint = gameManager.GetMap().GetClosestPointInPath(transform.position);
    }

    /// <summary>
    /// Destroyed units compare equal to null in Unity, so a dead soldier frees its slot.
    /// </summary>
    public bool IsMax()
    {
        foreach (AllyUnit unit in units)
        {
            if (unit == null)
            {
                return false;
            }
        }

        return true;
    }

    public void SpawUnit()
    {
        bool firstUnit = true;

        for (int i = 0; i < MAX_UNIT_COUNT; i++)
        {
            if (units[i] == null)
            {
                GameObject newGO = (GameObject)GameObject.Instantiate(GameManager.GetPrefabs(unitName), transform.position, Quaternion.identity);
                AllyUnit unit = newGO.GetComponent<AllyUnit>();
                unit.name = unitName;
                units[i] = unit;

                Vector3 unitSpawnPoint = spawnPoint + deltaPos[i];
                unit.transform.LookAt(unitSpawnPoint);
                unit.SetSpawnPosition(unitSpawnPoint);
                unit.SetMoveRange(range);

                unit.transform.parent = gameManager.allyGroup;

                if (firstUnit)
                {
                    StartCoroutine(PlaySpawSound(unit));
                    firstUnit = false;
                }

                // Only the first empty slot is filled per call.
                break;
            }
        }

        return;
    }

    public void SetSpawnPoint(Vector3 spawPoint)
    {
        spawnPoint = spawPoint;
        for (int i = 0; i < MAX_UNIT_COUNT; i++)
        {
            if (units[i] != null)
            {
                units[i].SetSpawnPosition(spawnPoint + deltaPos[i]);
                units[i].PlaySound("move");
            }
        }
    }

    IEnumerator PlaySpawSound(Unit unit)
    {
        yield return new WaitForSeconds(0.05f);
        unit.PlaySound("ready");
    }

    public void SetFix()
    {
        fix = true;
        Destroy(fireParticle);
    }

    private void UpdateCitadelConfig()
    {
        config = UnitConfig.GetBarrackConfig(name);
        // Without a config the defaults stay: unit "CitadelSolider", range 0 and no sounds.
        if (config == null)
        {
            return;
        }

        Dictionary<string, object> display = config["display"] as Dictionary<string, object>;
        displayName = display["name"] as string;

        if (config.ContainsKey("sound"))
        {
            soundConfig = config["sound"] as Dictionary<string, object>;
        }

        unitName = UnitConfig.GetBarrackUnit(name);
        // Config numbers are boxed as long, so they are unboxed to long before being narrowed to
        // int.
        range = (int)(long)config["range"];
        unitCost = (int)(long)config["unitcost"];
    }

    public override void OnMouseUp()
    {
        if (mouseDown)
        {
            gameManager.ShowCitadelBoard(this);
            gameManager.OnBuildingClick(this);
        }

        mouseDown = false;
    }

    public void ShowMoveRange()
    {
        rangeRing.gameObject.SetActive(true);
        rangeRing.position = transform.position + new Vector3(0, 2, 0);
        // The ring scale is range / 7.4 * 100, so a range of 37 gives a scale of 500 on x and z.
        rangeRing.localScale = new Vector3(range / RANGE_RATE * 100, 1, range / RANGE_RATE * 100);

        movingFlag = true;
    }

    public string GetUnitName()
    {
        return unitName;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
