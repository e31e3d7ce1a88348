/*
 * Enemy walks its path's points with a random offset, tracking stun, slow and burn set by tower
 * hits. When an ally holds it, it stands and fights. Passing the last point reports a leak to
 * GameManager, and death reports a kill; both destroy the object.
 */
using UnityEngine;

public class Enemy : Unit
{
    protected Path path;
    protected int pathIndex;
    protected Vector3 offset;
    protected Vector3 moveTarget;
    protected bool showed;
    protected bool boss;
    protected int gold;
    /// <summary>
    /// Defaults to one and is replaced from config in Awake.
    /// </summary>
    protected int live = 1;
    private float stunTime;
    private float slowTime;
    private int slowPercent;
    private float burnTime;
    private int burnDamage;
    private float burnTick;

    protected override void Awake()
    {
        base.Awake();
        boss = Num(config, "boss", 0) > 0;
        gold = (int)Num(config, "gold", 0);
        live = (int)Num(config, "live", 1);
    }

    public void SetPath(Path newPath)
    {
        path = newPath;
        // Each axis offset lies within half the path radian: radian 4 gives up to 2 either way.
        offset = new Vector3(Random.Range(-path.radian, path.radian), 0, Random.Range(-path.radian, path.radian)) / 2;
        transform.position = path.points[0] + offset;
        pathIndex = 0;
        ApplyPathIndex();
    }

    void Start()
    {
        showed = true;
        GameManager.instance.OnEnemyShowed(this);
    }

    public bool IsShowed()
    {
        return showed && !dead;
    }

    public bool IsBoss()
    {
        return boss;
    }

    public int GetGold()
    {
        return gold;
    }

    public int GetLive()
    {
        return live;
    }

    public int GetSpeed()
    {
        return speed;
    }

    public void SetSpeed(int speed)
    {
        this.speed = speed;
    }

    public Path GetPath()
    {
        return path;
    }

    public int GetPathIndex()
    {
        return pathIndex;
    }

    public void SetPathIndex(int index)
    {
        pathIndex = index;
    }

    public void ApplyPathIndex()
    {
        // Clamped so the final point stays the target.
        int next = Mathf.Min(pathIndex + 1, path.points.Length - 1);
        moveTarget = path.points[next] + offset;
    }

    public void Slow(int percent, float time)
    {
        // Capped at 90, so a slowed enemy keeps at least 10% of its speed.
        slowPercent = Mathf.Clamp(percent, 0, 90);
        slowTime = time;
    }

    protected override void OnHitBy(Tower tower)
    {
        if (tower.stunRate > 0 && Random.Range(0, 100) < tower.stunRate)
        {
            stunTime = tower.stunTime;
        }
        if (tower.slowRate > 0 && Random.Range(0, 100) < tower.slowRate)
        {
            Slow(tower.slowSpeed, tower.slowTime);
        }
        if (tower.burnDamage > 0)
        {
            burnDamage = tower.burnDamage;
            burnTime = tower.burnTime;
        }
    }

    void Update()
    {
        if (dead)
        {
            return;
        }
        float dt = Time.deltaTime;
        // These timers may go negative; only their sign is checked.
        stunTime -= dt;
        slowTime -= dt;
        if (burnTime > 0)
        {
            burnTime -= dt;
            // Burn deals burnDamage once per full second. A new hit resets the duration but keeps
            // the partial tick.
            burnTick += dt;
            if (burnTick >= 1)
            {
                burnTick -= 1;
                Damage(burnDamage, 1, null);
                if (dead)
                {
                    return;
                }
            }
        }

        if (target != null && (target.IsDead() || !target.gameObject.activeInHierarchy))
        {
            target = null;
        }
        // While it has a target the enemy stops walking, even out of reach, and a stun blocks its
        // attacks.
        if (target != null)
        {
            if (InReach(target) && stunTime <= 0)
            {
                Fight();
            }
            return;
        }
        if (stunTime > 0)
        {
            return;
        }

        // Speed 10 slowed by 30 gives 7.
        float moveSpeed = slowTime > 0 ? speed * (100 - slowPercent) / 100f : speed;
        MoveTo(moveTarget, moveSpeed);
        Vector3 d = moveTarget - transform.position;
        d.y = 0;
        // Arrival means within 0.1 units horizontally.
        if (d.sqrMagnitude < 0.01f)
        {
            pathIndex++;
            // With 5 points, reaching index 4 makes pathIndex 4, which is at least 4, so the enemy
            // leaks.
            if (pathIndex >= path.points.Length - 1)
            {
                dead = true;
                GameManager.instance.OnEnemyLeak(this);
                Destroy(gameObject);
                return;
            }
            ApplyPathIndex();
        }
    }

    protected override void Die(Tower tower)
    {
        dead = true;
        // An ally is freed only if it is fighting this enemy.
        if (target != null && target.GetTarget() == this)
        {
            target.SetTarget(null);
        }
        GameManager.instance.OnEnemyKilled(this, tower);
        Destroy(gameObject);
    }
}
