/*
 * A tower type that adds nothing to Tower and inherits all of its behaviour.
 */
using UnityEngine;

public class MobilTurret : Tower
{
}
