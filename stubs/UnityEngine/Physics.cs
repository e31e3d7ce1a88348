// Stand-in for Unity's UnityEngine (Collider, BoxCollider, Physics, Camera)
using System;
using System.Collections.Generic;

namespace UnityEngine;
public partial class Collider : Component
{
    public bool enabled = true;
}

public partial class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;
    /// <summary>
    /// This produces the world axis-aligned box that encloses the rotated collider, so queries
    /// built on it test that larger box. Unity tests the actual oriented box.
    /// </summary>
    internal void Box(out Vector3 min, out Vector3 max)
    {
        var t = transform;
        var c = t.TransformPoint(center);
        var e = Vector3.Scale(size, t.lossyScale) * 0.5f;
        var q = t.rotation;
        Vector3 ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward, h = Vector3.zero;
        for (int i = 0; i < 3; i++)
            h[i] = Math.Abs(ax[i] * e.x) + Math.Abs(ay[i] * e.y) + Math.Abs(az[i] * e.z);
        min = c - h; max = c + h;
    }
}

public static partial class Physics
{
    public const int DefaultRaycastLayers = ~4, AllLayers = -1;

    /// <summary>
    /// Only BoxCollider components take part in OverlapSphere and Raycast here; in Unity every
    /// collider type does.
    /// </summary>
    static List<BoxCollider> Live(int mask) => Engine.Components<BoxCollider>().FindAll(c => c.enabled && (mask & (1 << c._go.layer)) != 0);

    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
    {
        var r = new List<Collider>();
        foreach (var c in Live(layerMask))
        {
            c.Box(out var min, out var max);
            float d = 0;
            for (int i = 0; i < 3; i++) { float v = Mathf.Clamp(position[i], min[i], max[i]) - position[i]; d += v * v; }
            if (d <= radius * radius) r.Add(c);
        }
        return r.ToArray();
    }

    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
    {
        hit = new RaycastHit();
        var dir = direction.normalized;
        float best = maxDistance;
        bool found = false;
        foreach (var c in Live(layerMask))
        {
            c.Box(out var min, out var max);
            float t0 = 0, t1 = float.PositiveInfinity;
            int axis = -1;
            bool miss = false;
            for (int i = 0; i < 3 && !miss; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9f) { miss = origin[i] < min[i] || origin[i] > max[i]; continue; }
                float a = (min[i] - origin[i]) / dir[i], b = (max[i] - origin[i]) / dir[i];
                if (a > b) { var s = a; a = b; b = s; }
                if (a > t0) { t0 = a; axis = i; }
                if (b < t1) t1 = b;
                miss = t0 > t1;
            }
            if (miss || axis < 0 || t0 > best) continue;
            best = t0; found = true;
            hit = new RaycastHit { point = origin + dir * t0, collider = c };
        }
        return found;
    }
}

public partial class Camera : Behaviour
{
    public float fieldOfView = 60f, orthographicSize = 5f;
    public bool orthographic;
    public Rect rect = new Rect(0, 0, 1, 1);

    static List<Camera> Enabled() => Engine.Components<Camera>().FindAll(c => c.enabled);
    public static Camera main => Enabled().Find(c => c._go.tag == "MainCamera");
    public static Camera[] allCameras => Enabled().ToArray();
    public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
    public float aspect { get { var p = pixelRect; return p.height == 0 ? 1 : p.width / p.height; } }

    Vector2 Extent(float z)
    {
        float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        return new Vector2(h * aspect, h);
    }
    public Vector3 WorldToScreenPoint(Vector3 p)
    {
        var t = transform;
        var l = Quaternion.Inverse(t.rotation) * (p - t.position);
        var e = Extent(l.z);
        var px = pixelRect;
        return new Vector3(px.x + (l.x / e.x + 1) * 0.5f * px.width, px.y + (l.y / e.y + 1) * 0.5f * px.height, l.z);
    }
    public Vector3 ScreenToWorldPoint(Vector3 s)
    {
        var px = pixelRect;
        var e = Extent(s.z);
        var l = new Vector3(((s.x - px.x) / px.width * 2 - 1) * e.x, ((s.y - px.y) / px.height * 2 - 1) * e.y, s.z);
        return transform.position + transform.rotation * l;
    }
    public Ray ScreenPointToRay(Vector3 s)
    {
        s.z = 0.3f;
        var o = ScreenToWorldPoint(s);
        return new Ray(o, orthographic ? transform.forward : o - transform.position);
    }
}
