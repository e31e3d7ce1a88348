/*
 * Each call rolls the "rate" percent, default 30.
 */
using UnityEngine;

public class DualWield : SpecialSkill
{
    public bool Apply()
    {
        return Roll("rate", 30);
    }
}
