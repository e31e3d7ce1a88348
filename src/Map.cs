/*
 * Finds the nearest point on any of the paths by squared distance. With no paths, it returns the
 * given position.
 */
using UnityEngine;

public class Map : MonoBehaviour
{
    public Path[] paths;

    public Vector3 GetClosestPointInPath(Vector3 pos)
    {
        Vector3 best = pos;
        float bestDistance = float.MaxValue;
        foreach (Path path in paths)
        {
            Vector3 p = path.GetClosestPoint(pos);
            float d = (p - pos).sqrMagnitude;
            if (d < bestDistance)
            {
                bestDistance = d;
                best = p;
            }
        }
        return best;
    }
}
