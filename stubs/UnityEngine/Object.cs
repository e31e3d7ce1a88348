// Stand-in for Unity's UnityEngine (Object, GameObject, Component, Behaviour, MonoBehaviour)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;
public partial class Object
{
    internal string _name = "";
    internal bool _destroyed;
    public string name
    {
        get { var c = this as Component; return c != null ? (c._go == null ? "" : c._go._name) : _name; }
        set { var c = this as Component; if (c != null) { if (c._go != null) c._go._name = value; } else _name = value; }
    }
    public override string ToString() => name + " (" + GetType().Name + ")";
    public override bool Equals(object o) => o is Object ob ? this == ob : (o == null && _destroyed);
    public override int GetHashCode() => base.GetHashCode();
    static bool IsNull(Object o) => (object)o == null || o._destroyed;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || IsNull(a) && IsNull(b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);

    public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
    public static void Destroy(Object obj, float t = 0) { if ((object)obj != null) Engine.destroyQueue.Add(new(obj, Time.time + t)); }
    public static void DontDestroyOnLoad(Object obj)
    {
        var go = obj as GameObject ?? (obj as Component)?._go;
        if (go != null) go.transform.root.gameObject._keep = true;
    }
    public static T FindObjectOfType<T>() where T : Object { var r = Engine.Components<T>(true); return r.Count > 0 ? r[0] : null; }
}

public partial class GameObject : Object
{
    internal List<Component> _components = new();
    internal bool _active = true, _asset, _keep;
    internal Transform _transform;
    public int layer;
    public string tag = "Untagged";

    public GameObject() : this("New Game Object") { }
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
        if (type == null) throw new ArgumentNullException("type");
        var c = (Component)Activator.CreateInstance(type, true);
        c._go = this;
        _components.Add(c);
        Engine.Refresh(c);
        return c;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type type) => _components.Find(type.IsInstanceOfType);
    public T GetComponentInChildren<T>() { var r = GetComponentsInChildren<T>(false); return r.Length > 0 ? r[0] : default(T); }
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

    public static GameObject Find(string name)
    {
        if (name == null) return null;
        var parts = name.Trim('/').Split('/');
        foreach (var go in Engine.all)
        {
            if (go._destroyed || go._name != parts[0] || (name.StartsWith("/") && go._transform._parent != null)) continue;
            var t = go._transform;
            for (int i = 1; i < parts.Length && t != null; i++) t = t.FindChild(parts[i]);
            if (t != null && t._go.activeInHierarchy) return t._go;
        }
        return null;
    }

    public void SendMessage(string methodName, object value = null)
    {
        if (_destroyed || !activeInHierarchy) return;
        foreach (var c in _components.ToArray())
            if (c is MonoBehaviour mb && !c._destroyed) Engine.Send(mb, methodName, value, true);
    }
}

public partial class Component : Object
{
    internal GameObject _go;
    internal bool _awoken, _started, _live, _queued;
    internal List<Engine.Routine> _routines;
    public GameObject gameObject => _go;
    public Transform transform => _go == null ? null : _go._transform;
    public string tag { get => _go.tag; set => _go.tag = value; }
    public T GetComponent<T>() => _go.GetComponent<T>();
    public Component GetComponent(Type type) => _go.GetComponent(type);
    public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
    public void SendMessage(string methodName, object value = null) => _go.SendMessage(methodName, value);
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
        if (routine == null) return null;
        if (_destroyed || _go == null || !_go.activeInHierarchy || _go._asset)
        {
            Debug.LogWarning("Coroutine couldn't be started: '" + name + "' is inactive");
            return null;
        }
        var r = new Engine.Routine { e = routine };
        (_routines ??= new()).Add(r);
        Engine.Advance(r);
        return r.co;
    }
    public void StopAllCoroutines() { if (_routines != null) foreach (var r in _routines) r.co.done = true; _routines = null; }
}
