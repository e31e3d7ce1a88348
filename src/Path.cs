/*
 * Holds a polyline of points and finds the spot on it nearest a position by projecting that
 * position onto each segment in turn.
 */
using UnityEngine;

public class Path : MonoBehaviour
{
    public Vector3[] points;
    public float radian = 6;

    public Vector3 GetClosestPoint(Vector3 pos)
    {
        // With a single point the loop never runs and points[0] comes back; an empty array throws
        // here.
        Vector3 best = points[0];
        float bestDistance = float.MaxValue;
        for (int i = 0; i + 1 < points.Length; i++)
        {
            Vector3 a = points[i];
            Vector3 ab = points[i + 1] - a;
            // t is the projection of pos onto ab, clamped to 0..1 so p stays on the segment; a
            // zero-length segment uses its start. For a=(0,0,0), b=(10,0,0), pos=(4,0,3), t=0.4
            // and p=(4,0,0).
            float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(pos - a, ab) / ab.sqrMagnitude) : 0;
            Vector3 p = a + ab * t;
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
