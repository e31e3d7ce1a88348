/*
 * Slows an Enemy target, with the "slow" and "time" values, whenever the "rate" roll passes.
 */
using UnityEngine;

public class Entanglement : SpecialSkill
{
    public void Apply(Unit target)
    {
        Enemy enemy = target as Enemy;
        if (enemy != null && Roll("rate", 30))
        {
            enemy.Slow((int)GetValue("slow", 50), GetValue("time", 2));
        }
    }
}
