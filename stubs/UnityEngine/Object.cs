// Stand-in for Unity's UnityEngine (Object, GameObject, Component, Behaviour, MonoBehaviour)
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;
public partial class Object
{
    internal string _name = "";
    internal bool _destroyed;
    public string name
    {
        get => this is Component c ? c._go._name : _name;
        set { if (this is Component c) c._go._name = value; else _name = value; }
    }
    public override bool Equals(object o) => o is Object ob ? this == ob : (o == null && _destroyed);
    public override int GetHashCode() => base.GetHashCode();
    static bool IsNull(Object o) => (object)o == null || o._destroyed;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || IsNull(a) && IsNull(b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);

    public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
    /// <summary>
    /// The argument is cast to GameObject, so passing a component throws InvalidCastException here,
    /// whereas Unity's Destroy removes just that component.
    /// </summary>
    public static void Destroy(Object obj, float t = 0) { if ((object)obj != null) Engine.destroyQueue.Add(new((GameObject)obj, Time.time + t)); }
    /// <summary>
    /// This also casts to GameObject, so a component argument throws here, while Unity accepts a
    /// component and keeps its root object.
    /// </summary>
    public static void DontDestroyOnLoad(Object obj) => ((GameObject)obj).transform.root.gameObject._keep = true;
}

public partial class GameObject : Object
{
    internal List<Component> _components = new();
    internal bool _active = true, _asset, _keep;
    internal Transform _transform;
    public int layer;
    public string tag = "Untagged";

    public GameObject(string name)
    {
        _name = name;
        _asset = Engine.assetDepth > 0;
        _transform = new Transform();
        _transform._go = this;
        _components.Add(_transform);
        if (!_asset) Engine.all.Add(this);
    }

    public Transform transform => _transform;
    public GameObject gameObject => this;
    public bool activeSelf => _active;
    public bool activeInHierarchy { get { for (var t = _transform; t != null; t = t._parent) if (!t._go._active) return false; return true; } }

    public void SetActive(bool value) { if (_active != value) { _active = value; Engine.RefreshTree(this); } }

    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
    public Component AddComponent(Type type)
    {
        var c = (Component)Activator.CreateInstance(type, true);
        c._go = this;
        _components.Add(c);
        Engine.Refresh(c);
        return c;
    }

    public T GetComponent<T>() { foreach (var c in _components) if (c is T t) return t; return default; }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var r = new List<T>();
        Collect(this, includeInactive, r);
        return r.ToArray();
    }
    static void Collect<T>(GameObject g, bool inactive, List<T> r)
    {
        if (!inactive && !g.activeInHierarchy) return;
        foreach (var c in g._components) if (c is T t) r.Add(t);
        foreach (var ch in g._transform._children) Collect(ch._go, inactive, r);
    }

    public static GameObject Find(string name) => Engine.all.Find(go => !go._destroyed && go._name == name && go.activeInHierarchy);

    public void SendMessage(string methodName, object value = null)
    {
        if (_destroyed || !activeInHierarchy) return;
        foreach (var c in _components.ToArray())
            if (c is MonoBehaviour mb) Engine.Send(mb, methodName, value);
    }
}

public partial class Component : Object
{
    internal GameObject _go;
    internal bool _awoken, _started, _live, _queued;
    internal List<Coroutine> _routines;
    public GameObject gameObject => _go;
    public Transform transform => _go._transform;
    public T GetComponent<T>() => _go.GetComponent<T>();
    public T GetComponentInChildren<T>() { var r = GetComponentsInChildren<T>(); return r.Length > 0 ? r[0] : default; }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
}

public partial class Behaviour : Component
{
    internal bool _enabled = true;
    public bool enabled
    {
        get => _enabled;
        set { if (_enabled != value) { _enabled = value; Engine.Refresh(this); } }
    }
}

public partial class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (_destroyed || !_go.activeInHierarchy || _go._asset)
        {
            Debug.Log("Warning: Coroutine couldn't be started: '" + name + "' is inactive");
            return null;
        }
        var r = new Coroutine { e = routine };
        (_routines ??= new()).Add(r);
        Engine.Advance(r);
        return r;
    }
    public void StopAllCoroutines() { if (_routines != null) foreach (var r in _routines) r.done = true; _routines = null; }
}
