/*
 * Given a hit, deals a percent of its damage to the other ground enemies around the target.
 */
using UnityEngine;

public class Splash : SpecialSkill
{
    public void Apply(Unit attacker, Unit target, int damage)
    {
        if (level == 0)
        {
            return;
        }
        // For damage 40 and a "damage" setting of 50, this gives 20; the cast truncates fractions.
        int splashDamage = (int)(damage * GetValue("damage", 50) / 100f);
        Collider[] colliders = Physics.OverlapSphere(target.transform.position, GetValue("aoe", 5), GameManager.instance.enemyLayer.value);
        foreach (Collider collider in colliders)
        {
            Enemy enemy = collider.GetComponent<Enemy>();
            if (enemy != null && enemy != target && !enemy.IsFly())
            {
                // Splash is always dealt as type 0, so armor reduces it.
                enemy.OnAttacked(splashDamage, 0);
            }
        }
    }
}
