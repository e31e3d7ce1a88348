/*
 * Asemble keeps a squad of AllyUnits alive, with one slot per unit and the size taken from
 * "count". An empty slot counts down "respawn" seconds, then spawns the configured unit at the
 * spawn point plus a grid offset. The spawn point defaults to the path point nearest the skill.
 * SetSpawnPoint moves the whole squad, and OnDestroy removes it once.
 */
using UnityEngine;

public class Asemble : SpecialSkill
{
    protected AllyUnit[] units = new AllyUnit[0];
    protected float[] timers = new float[0];
    protected Vector3 spawnPoint;
    private bool destroyed;

    protected override void UpdateLevel()
    {
        base.UpdateLevel();
        int count = (int)GetValue("count", 2);
        // The arrays only grow; a lower count keeps existing slots.
        if (count > units.Length)
        {
            System.Array.Resize(ref units, count);
            System.Array.Resize(ref timers, count);
        }
    }

    public override void Update()
    {
        if (level == 0 || destroyed)
        {
            return;
        }
        // A zero vector is treated as unset, and the spawn point is resolved on the first update.
        if (spawnPoint == Vector3.zero)
        {
            spawnPoint = GameManager.instance.GetMap().GetClosestPointInPath(transform.position);
        }
        for (int i = 0; i < units.Length; i++)
        {
            if (units[i] != null)
            {
                // A living unit keeps its timer at the full delay, so the countdown starts only
                // after it dies. New slots start at 0 and spawn at once.
                timers[i] = GetValue("respawn", 10);
                continue;
            }
            timers[i] -= Time.deltaTime;
            if (timers[i] <= 0)
            {
                string unitName = (string)skillConfig["unit"];
                GameObject obj = Instantiate(GameManager.GetPrefabs(unitName), transform.position, Quaternion.identity) as GameObject;
                obj.name = unitName;
                obj.transform.parent = GameManager.instance.allyGroup;
                units[i] = obj.GetComponent<AllyUnit>();
                units[i].SetSpawnPosition(spawnPoint + Offset(i));
                GameManager.instance.OnSpawnAllyUnit();
            }
        }
    }

    Vector3 Offset(int i)
    {
        // i 0 to 3 give (-1,-1), (1,-1), (-1,1), (1,1) in x and z times DELTA_POS; i 4 gives
        // (-1,3).
        return new Vector3((i % 2) * 2 - 1, 0, i / 2 * 2 - 1) * Barrack.DELTA_POS;
    }

    public void SetSpawnPoint(Vector3 point)
    {
        spawnPoint = point;
        for (int i = 0; i < units.Length; i++)
        {
            if (units[i] != null)
            {
                units[i].SetSpawnPosition(spawnPoint + Offset(i));
                units[i].PlaySound("move");
            }
        }
    }

    public void OnDestroy()
    {
        if (destroyed)
        {
            return;
        }
        // The flag also stops Update from respawning.
        destroyed = true;
        foreach (AllyUnit unit in units)
        {
            if (unit != null)
            {
                unit.DestroySelf();
            }
        }
    }
}
