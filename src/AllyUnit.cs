/*
 * AllyUnit is a soldier that guards spawnPosition. Without a target it searches around its post
 * every 0.2 s. It prefers the nearest visible ground enemy not already engaged, then walks to it
 * and fights, or walks back to the post. Bonus stats are folded in once at Start. Skills installed
 * by the setters change Hit. UpgradeUnit swaps in a new prefab that carries the bonuses, post and
 * skills across.
 */
using UnityEngine;

public class AllyUnit : Unit
{
    /// <summary>
    /// This radius is used whenever moveRange is zero or less.
    /// </summary>
    const int ENGAGE_RANGE = 15;

    public float bonusRof;
    public int bonusArmor;
    public int bonusHealth;
    protected Vector3 spawnPosition;
    protected int moveRange;
    protected Barrack barrack;
    protected Splash splash;
    protected HighAim highAim;
    protected Entanglement entanglement;
    protected DualWield dualWield;
    private float searchTime;

    void Start()
    {
        // Bonuses are added once. bonusRof is a percent: rof 1 with bonusRof 20 becomes 1.2.
        health = maxHealth = maxHealth + bonusHealth;
        armor += bonusArmor;
        rof *= 1 + bonusRof / 100f;
    }

    public void SetSpawnPosition(Vector3 position)
    {
        spawnPosition = position;
        // The target is dropped so the unit heads to its new post.
        Release();
    }

    public void SetMoveRange(int range)
    {
        moveRange = range;
    }

    public void SetBarrack(Barrack barrack)
    {
        this.barrack = barrack;
    }

    public void SetSplash(Splash skill)
    {
        splash = skill;
    }

    public void SetHighAim(HighAim skill)
    {
        highAim = skill;
    }

    public void SetEntanglement(Entanglement skill)
    {
        entanglement = skill;
    }

    public void SetDualWield(DualWield skill)
    {
        dualWield = skill;
    }

    int GetEngageRange()
    {
        return moveRange > 0 ? moveRange : ENGAGE_RANGE;
    }

    void Release()
    {
        // The enemy is cleared only if it is fighting this unit, so an enemy held by another ally
        // keeps its opponent.
        if (target != null && target.GetTarget() == this)
        {
            target.SetTarget(null);
        }
        target = null;
    }

    void Update()
    {
        if (dead)
        {
            return;
        }
        // Leash: with engage range 15, a target more than 20 from the post is dropped.
        if (target != null && (target.IsDead() || Vector3.Distance(target.transform.position, spawnPosition) > GetEngageRange() + 5))
        {
            Release();
        }
        if (target == null)
        {
            searchTime -= Time.deltaTime;
            if (searchTime <= 0)
            {
                searchTime = 0.2f;
                FindEnemy();
            }
        }
        if (target == null)
        {
            MoveTo(spawnPosition, speed);
        }
        else if (InReach(target))
        {
            Fight();
        }
        else
        {
            MoveTo(target.transform.position, speed);
        }
    }

    void FindEnemy()
    {
        Enemy best = null;
        float bestScore = float.MaxValue;
        // The search is centred on the post, not on where the unit stands. Flying and
        // not-yet-shown enemies are skipped.
        foreach (Collider collider in Physics.OverlapSphere(spawnPosition, GetEngageRange(), GameManager.instance.enemyLayer.value))
        {
            Enemy enemy = collider.GetComponent<Enemy>();
            if (enemy == null || !enemy.IsShowed() || enemy.IsFly())
            {
                continue;
            }
            float score = Vector3.Distance(enemy.transform.position, transform.position);
            if (enemy.GetTarget() != null)
            {
                // Engaged enemies are only deprioritised; one is still picked if no free enemy is
                // in range.
                score += 1000;
            }
            if (score < bestScore)
            {
                bestScore = score;
                best = enemy;
            }
        }
        if (best != null)
        {
            target = best;
            // Only the first ally claims an enemy; later allies may attack it without holding it.
            if (best.GetTarget() == null)
            {
                best.SetTarget(this);
            }
        }
    }

    protected override void Hit(Unit unit)
    {
        // The integer Random.Range excludes its maximum, hence the +1.
        int damage = Random.Range(damageMin, damageMax + 1);
        if (highAim != null)
        {
            damage = highAim.Apply(damage);
        }
        // Splash uses the damage after high aim. Entanglement and the second dual-wield hit apply
        // only if the unit survived, and the second hit repeats the same damage.
        unit.Damage(damage, 0, null);
        if (splash != null)
        {
            splash.Apply(this, unit, damage);
        }
        if (entanglement != null && !unit.IsDead())
        {
            entanglement.Apply(unit);
        }
        if (dualWield != null && !unit.IsDead() && dualWield.Apply())
        {
            unit.Damage(damage, 0, null);
        }
    }

    /// <summary>
    /// The new unit gets bonuses, move range, post and three skills; its own Start then applies the
    /// bonuses to its prefab stats. The old unit is destroyed.
    /// </summary>
    public AllyUnit UpgradeUnit(string newUnitName)
    {
        GameObject obj = Instantiate(GameManager.GetPrefabs(newUnitName), transform.position, transform.rotation) as GameObject;
        obj.name = newUnitName;
        obj.transform.parent = transform.parent;
        AllyUnit unit = obj.GetComponent<AllyUnit>();
        unit.bonusRof = bonusRof;
        unit.bonusArmor = bonusArmor;
        unit.bonusHealth = bonusHealth;
        unit.moveRange = moveRange;
        unit.spawnPosition = spawnPosition;
        unit.SetHighAim(highAim);
        unit.SetEntanglement(entanglement);
        unit.SetDualWield(dualWield);
        DestroySelf();
        return unit;
    }

    protected override void Die(Tower tower)
    {
        DestroySelf();
    }

    /// <summary>
    /// Release first so the enemy is freed; dead then stops Update before the object is gone.
    /// </summary>
    public void DestroySelf()
    {
        Release();
        dead = true;
        Destroy(gameObject);
    }
}
