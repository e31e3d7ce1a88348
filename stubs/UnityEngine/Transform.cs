// Stand-in for Unity's UnityEngine (Transform)
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;
public partial class Transform : Component, IEnumerable
{
    internal Transform _parent;
    internal List<Transform> _children = new();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Transform parent { get => _parent; set => SetParent(value, true); }
    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        if (p == _parent) return;
        for (var t = p; t != null; t = t._parent) if (t == this) return;
        Vector3 pos = position, ls = lossyScale; Quaternion rot = rotation;
        _parent?._children.Remove(this);
        _parent = p;
        p?._children.Add(this);
        if (worldPositionStays)
        {
            position = pos; rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            localScale = new Vector3(Div(ls.x, ps.x), Div(ls.y, ps.y), Div(ls.z, ps.z));
        }
        Engine.RefreshTree(_go);
    }
    static float Div(float a, float b) => b == 0 ? a : a / b;

    public Transform root => _parent == null ? this : _parent.root;
    public int childCount => _children.Count;
    public Transform GetChild(int index) => _children[index];
    public Transform FindChild(string n) => Find(n);
    /// <summary>
    /// Only direct children are matched by exact name; Unity's Find also accepts a slash-separated
    /// path to deeper descendants.
    /// </summary>
    public Transform Find(string n) => _children.Find(c => c._go._name == n);
    public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

    public Vector3 position
    {
        get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
        set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
    }
    public Quaternion rotation
    {
        get => _parent == null ? localRotation : _parent.rotation * localRotation;
        set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }
    public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
    public Vector3 forward => rotation * Vector3.forward;

    public Vector3 TransformPoint(Vector3 p)
    {
        p = localRotation * Vector3.Scale(localScale, p) + localPosition;
        return _parent == null ? p : _parent.TransformPoint(p);
    }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
        if (_parent != null) p = _parent.InverseTransformPoint(p);
        p = Quaternion.Inverse(localRotation) * (p - localPosition);
        return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
    }
    public void LookAt(Vector3 target)
    {
        var d = target - position;
        if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, Vector3.up);
    }
    public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
}
