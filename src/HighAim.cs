/*
 * Returns damage scaled by the "damage" percent (default 200) when the "rate" roll passes.
 */
using UnityEngine;

public class HighAim : SpecialSkill
{
    public int Apply(int damage)
    {
        return Roll("rate", 20) ? (int)(damage * GetValue("damage", 200) / 100f) : damage;
    }
}
