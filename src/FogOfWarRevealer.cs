/*
 * Holds only a public radius value and has no behaviour of its own.
 */
using UnityEngine;

public class FogOfWarRevealer : MonoBehaviour
{
    public float radius;
}
