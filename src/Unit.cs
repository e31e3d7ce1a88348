/*
 * Base for combatants. Awake reads stats from the unit's config entry, found by its prefab name.
 * Every attack path ends in Damage, which applies armor or resist and calls Die once health
 * reaches zero. OnAttacked(Tower) rolls a tower's damage, adds its bonuses, strips armor and
 * splashes nearby ground units; the int overloads skip all of that. Fight and MoveTo advance by
 * Time.deltaTime on each call. After death the dead flag turns every damage path into a no-op.
 */
using UnityEngine;
using System.Collections.Generic;

public class Unit : MonoBehaviour
{
    public Unit target;
    public int health;
    public int maxHealth;
    public int armor;
    protected int resist;
    protected int damageMin;
    protected int damageMax;
    protected int speed;
    protected float rof = 1;
    protected float attackRange = 4;
    protected float attackTime;
    protected bool fly;
    protected bool dead;
    protected Dictionary<string, object> config;
    protected Dictionary<string, object> soundConfig;

    /// <summary>
    /// Missing, null or absent-dictionary values give the default, and a bool gives 1 or 0.
    /// Anything else goes through Convert.ToSingle, which accepts the long and double that JSON
    /// numbers become; a non-numeric string throws.
    /// </summary>
    public static float Num(Dictionary<string, object> dict, string key, float defaultValue)
    {
        object value;
        if (dict == null || !dict.TryGetValue(key, out value) || value == null)
        {
            return defaultValue;
        }
        if (value is bool)
        {
            return (bool)value ? 1 : 0;
        }
        return System.Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public string GetUnitName()
    {
        // Instantiated objects carry a "(Clone)" suffix, so stripping it makes the config lookup
        // use the prefab's name.
        return name.Replace("(Clone)", "").Trim();
    }

    protected virtual void Awake()
    {
        config = UnitConfig.GetUnitConfig(GetUnitName());
        health = maxHealth = (int)Num(config, "health", 100);
        damageMin = (int)Num(config, "damageMin", 5);
        // damageMax defaults to damageMin, so a config with only damageMin gives a fixed damage.
        damageMax = (int)Num(config, "damageMax", damageMin);
        armor = (int)Num(config, "armor", 0);
        resist = (int)Num(config, "resist", 0);
        speed = (int)Num(config, "speed", 10);
        // The 0.1 floor keeps Fight's 1/rof interval at no more than 10 seconds, and it rules out
        // dividing by zero.
        rof = Mathf.Max(0.1f, Num(config, "rof", 1));
        attackRange = Num(config, "range", 4);
        fly = Num(config, "fly", 0) > 0;
        if (config != null && config.ContainsKey("sound"))
        {
            soundConfig = config["sound"] as Dictionary<string, object>;
        }
    }

    public Unit GetTarget()
    {
        return target;
    }

    public void SetTarget(Unit unit)
    {
        target = unit;
    }

    public bool IsDead()
    {
        return dead;
    }

    public bool IsFly()
    {
        return fly;
    }

    public BoxCollider GetBoxCollider()
    {
        return GetComponent<BoxCollider>();
    }

    public float GetSize()
    {
        BoxCollider bc = GetBoxCollider();
        // Without a BoxCollider the unit counts as 2 wide. Otherwise the larger horizontal side is
        // used.
        return bc != null ? Mathf.Max(bc.size.x, bc.size.z) : 2;
    }

    public virtual void OnAttacked(Tower tower)
    {
        if (dead)
        {
            return;
        }
        // The int Random.Range excludes its upper bound, hence the +1 so damageMax can roll.
        int damage = Random.Range(tower.GetDamageMin(), tower.GetDamageMax() + 1);
        // Both bonuses are integer percents applied one after the other. A roll of 15 with
        // bonusDamage 20 gives 18, then bonusDamagePhysic 10 adds 1 (truncated) for 19.
        damage += damage * tower.bonusDamage / 100;
        if (tower.GetDamageType() == 0)
        {
            damage += damage * tower.bonusDamagePhysic / 100;
        }
        // The armor cut is permanent and happens before this hit's Damage, so it already lowers
        // this hit.
        armor = Mathf.Max(0, armor - tower.destroyArmor - tower.weaken);
        OnHitBy(tower);
        Damage(damage, tower.GetDamageType(), tower);
        // Splash uses the same post-bonus damage on every other non-flying Unit in the enemy
        // layer. It is skipped entirely when the struck unit itself flies.
        if (tower.GetAoe() > 0 && !fly)
        {
            Collider[] colliders = Physics.OverlapSphere(transform.position, tower.GetAoe(), GameManager.instance.enemyLayer.value);
            foreach (Collider collider in colliders)
            {
                Unit other = collider.GetComponent<Unit>();
                if (other != null && other != this && !other.IsFly())
                {
                    other.Damage(damage, tower.GetDamageType(), tower);
                }
            }
        }
    }

    public virtual void OnAttacked(int damage)
    {
        Damage(damage, 0, null);
    }

    public virtual void OnAttacked(int damage, int damageType)
    {
        Damage(damage, damageType, null);
    }

    protected virtual void OnHitBy(Tower tower)
    {
    }

    public void Damage(int damage, int damageType, Tower tower)
    {
        if (dead)
        {
            return;
        }
        // Type 0 uses armor and any other type uses resist, capped at 90 so at least 10% always
        // gets through.
        int defence = Mathf.Clamp(damageType == 0 ? armor : resist, 0, 90);
        // Each hit removes at least 1 health. Damage 19 against armor 30 removes 13, and against
        // armor 200 (capped at 90) it removes 1.
        health -= Mathf.Max(1, damage * (100 - defence) / 100);
        if (health <= 0)
        {
            health = 0;
            Die(tower);
        }
    }

    protected virtual void Die(Tower tower)
    {
        // Destroy takes effect at the end of the frame, so the flag is what stops further damage
        // and repeated Die calls in the meantime.
        dead = true;
        Destroy(gameObject);
    }

    protected void Fight()
    {
        // attackTime starts at 0, so the first hit lands on the first call. After that hits land
        // every 1/rof seconds, for example every 0.5 s at rof 2.
        attackTime -= Time.deltaTime;
        if (attackTime <= 0)
        {
            attackTime = 1 / rof;
            // target must be set before Fight runs, because Hit dereferences it.
            Hit(target);
        }
    }

    protected virtual void Hit(Unit unit)
    {
        // Melee hits go straight to Damage as type 0. They skip OnAttacked, its bonuses and
        // splash.
        unit.Damage(Random.Range(damageMin, damageMax + 1), 0, null);
    }

    protected bool InReach(Unit unit)
    {
        Vector3 d = unit.transform.position - transform.position;
        d.y = 0;
        // Only horizontal distance counts, and it is measured between edges. With range 4 and two
        // units of size 2, centres up to 6 apart are in reach.
        return d.magnitude <= attackRange + unit.GetSize() / 2 + GetSize() / 2;
    }

    protected void MoveTo(Vector3 point, float moveSpeed)
    {
        // Flattening the target's height keeps the unit at its own y and stops LookAt from tilting
        // it.
        point.y = transform.position.y;
        if (point != transform.position)
        {
            // The check skips LookAt when the unit already stands on the point.
            transform.LookAt(point);
        }
        // MoveTowards stops exactly at the point instead of overshooting.
        transform.position = Vector3.MoveTowards(transform.position, point, moveSpeed * Time.deltaTime);
    }

    public void PlaySound(string action)
    {
        if (soundConfig == null || !soundConfig.ContainsKey(action))
        {
            return;
        }
        List<object> files = soundConfig[action] as List<object>;
        if (files == null || files.Count == 0)
        {
            return;
        }
        string dir = soundConfig.ContainsKey("path") ? (string)soundConfig["path"] : "";
        // One file from the action's list is picked at random and prefixed with the optional
        // "path" entry.
        GameManager.instance.PlaySound(dir + (string)files[Random.Range(0, files.Count)], transform.position);
    }
}
