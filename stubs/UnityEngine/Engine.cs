// Stand-in for Unity's UnityEngine (the player loop: messages, cloning, destroys, coroutines, scenes; host driver API)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;
public static partial class Engine
{
    internal static List<GameObject> all = new();
    internal static List<KeyValuePair<GameObject, float>> destroyQueue = new();
    internal static int assetDepth;
    static string pendingLevel;
    static AsyncOperation pendingOp;
    static readonly Dictionary<string, Action> scenes = new();
    internal static readonly Dictionary<string, Object> resources = new();
    static readonly List<Component> toStart = new();
    static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new();
    static GameObject mouseTarget;
    static bool mouseOver;

    public static List<string> GuiDrawn = new();
    public static bool QuitRequested;

    public static void RegisterScene(string name, Action build) => scenes[name] = build;
    public static GameObject CreatePrefab(string path, Func<GameObject> build)
    {
        assetDepth++;
        try { var root = build(); resources[path] = root; return root; } finally { assetDepth--; }
    }

    public static List<GameObject> Roots() => all.FindAll(go => !go._destroyed && go._transform._parent == null);

    public static void LoadScene(string name)
    {
        if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
        foreach (var go in Roots()) if (!go._keep) DestroyNow(go);
        Time.timeSinceLevelLoad = 0;
        Application.loadedLevelName = name;
        build();
    }

    /// <summary>
    /// Each step calls only Update and OnGUI, and OnGUI just once per frame. Unity also runs
    /// FixedUpdate and LateUpdate, and calls OnGUI once per GUI event, often several times a frame.
    /// </summary>
    public static void Step(float dt)
    {
        Time.frameCount++;
        Time.deltaTime = dt * Time.timeScale;
        Time.time += Time.deltaTime;
        Time.timeSinceLevelLoad += Time.deltaTime;
        Time.realtimeSinceStartup += dt;
        Input.BeginFrame();
        RunStarts();
        Call("Update", true);
        RunCoroutines();
        // Mouse messages go out here after Update and the coroutines, whereas Unity sends them
        // before Update.
        MouseEvents();
        GuiDrawn = new();
        Call("OnGUI");
        EndOfFrame();
        Input.EndFrame();
    }

    public static void ApplicationPause(bool paused) => Call("OnApplicationPause", false, paused);
    public static void ApplicationQuit() => Call("OnApplicationQuit");
    static void Call(string msg, bool needStart = false, object arg = null) { foreach (var b in Components<MonoBehaviour>()) if (b._live && (b._started || !needStart)) Send(b, msg, arg); }

    public static void Reset()
    {
        foreach (var go in all) { go._destroyed = true; foreach (var c in go._components) { c._destroyed = true; c._routines = null; } }
        all.Clear(); destroyQueue.Clear(); toStart.Clear(); GuiDrawn = new();
        pendingLevel = null; pendingOp = null; mouseTarget = null; QuitRequested = false;
        Time.ResetAll(); Input.ResetAll(); Screen.width = 1280; Screen.height = 720;
        Purchasing.StandInStore.TestPaymentsAccepted = false;
        PlayerPrefs.Reload();
    }

    internal static List<T> Components<T>()
    {
        var r = new List<T>();
        foreach (var go in all.ToArray())
            if (!go._destroyed && go.activeInHierarchy)
                foreach (var c in go._components) if (c is T t) r.Add(t);
        return r;
    }

    static void RunStarts()
    {
        while (toStart.Count > 0)
        {
            var list = toStart.ToArray(); toStart.Clear();
            foreach (var b in list)
                if (b._started || b._destroyed) continue;
                else if (b._live) { b._started = true; Send((MonoBehaviour)b, "Start"); }
                else b._queued = false;
        }
    }

    internal static void RefreshTree(GameObject go)
    {
        foreach (var c in go._components.ToArray()) Refresh(c);
        foreach (var ch in go._transform._children.ToArray()) RefreshTree(ch._go);
    }

    internal static void Refresh(Component c)
    {
        var go = c._go;
        if (c._destroyed || go == null || go._asset) return;
        bool active = go.activeInHierarchy;
        var mb = c as MonoBehaviour;
        if (active && !c._awoken)
        {
            c._awoken = true;
            if (mb != null) Send(mb, "Awake");
            if (c._destroyed) return;
        }
        var b = c as Behaviour;
        if (b == null) return;
        if (!active && mb != null && mb._routines != null) mb.StopAllCoroutines();
        bool live = active && b._enabled && !go._destroyed;
        if (live == b._live) return;
        b._live = live;
        if (live && mb != null && !b._started && !b._queued) { b._queued = true; toStart.Add(b); }
        if (mb != null) Send(mb, live ? "OnEnable" : "OnDisable");
    }

    static MethodInfo[] FindMethods(Type t, string name)
    {
        if (methodCache.TryGetValue((t, name), out var found)) return found;
        for (var bt = t; bt != null && bt != typeof(MonoBehaviour) && found == null; bt = bt.BaseType)
            foreach (var m in bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && m.GetParameters().Length <= 1)
                    found = found == null ? new[] { m } : new[] { found[0], m };
        return methodCache[(t, name)] = found;
    }

    internal static void Send(MonoBehaviour target, string name, object arg = null)
    {
        MethodInfo zero = null, one = null;
        foreach (var m in FindMethods(target.GetType(), name) ?? new MethodInfo[0])
            if (m.GetParameters().Length == 0) zero = m;
            else if (m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) one = m;
        // A Start or other message declared as IEnumerator only creates its iterator here, so its
        // body never runs; Unity runs such a message as a coroutine.
        try { if (one != null) one.Invoke(target, new[] { arg }); else zero?.Invoke(target, null); }
        catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
    }

    internal static void Advance(Coroutine r)
    {
        bool more = false;
        try { more = r.e.MoveNext(); } catch (Exception e) { Debug.LogError(e); }
        r.wait = more ? r.e.Current : null; r.done = !more; r.frame = Time.frameCount;
        if (r.wait is WaitForSeconds w) r.until = Time.time + w.seconds;
    }

    static void RunCoroutines()
    {
        foreach (var mb in Components<MonoBehaviour>())
        {
            if (mb._routines == null) continue;
            foreach (var r in mb._routines.ToArray())
            {
                if (r.done || mb._destroyed || mb._routines == null) continue;
                // Any yielded value other than WaitForSeconds, a yielded Coroutine included,
                // resumes on the next frame; Unity waits for a yielded coroutine to finish.
                if (r.wait is WaitForSeconds ? Time.time >= r.until : Time.frameCount > r.frame) Advance(r);
            }
            if (mb._routines != null) mb._routines.RemoveAll(x => x.done);
        }
    }

    /// <summary>
    /// The only messages sent here are OnMouseDown, OnMouseDrag, OnMouseExit during a drag, and
    /// OnMouseUp, all for the left button. Unity also sends OnMouseEnter, OnMouseOver and
    /// OnMouseExit while hovering, and OnMouseUpAsButton.
    /// </summary>
    static void MouseEvents()
    {
        var ray = Camera.main?.ScreenPointToRay(Input.mousePosition);
        GameObject under = null;
        if (ray != null && Physics.Raycast(ray.Value.origin, ray.Value.direction, out var hit)) under = hit.collider.gameObject;
        if (Input.GetMouseButtonDown(0))
        {
            mouseTarget = under; mouseOver = true;
            Broadcast(under, "OnMouseDown");
        }
        else if (Input.mouseHeld && mouseTarget != null)
        {
            if (mouseOver && under != mouseTarget) { mouseOver = false; Broadcast(mouseTarget, "OnMouseExit"); }
            else if (under == mouseTarget) mouseOver = true;
            Broadcast(mouseTarget, "OnMouseDrag");
        }
        else if (Input.GetMouseButtonUp(0) && mouseTarget != null)
        {
            var t = mouseTarget; mouseTarget = null;
            Broadcast(t, "OnMouseUp");
        }
    }

    static void Broadcast(GameObject go, string msg)
    {
        if (go == null || !go.activeInHierarchy) return;
        foreach (var c in go._components.ToArray()) if (c is MonoBehaviour mb && mb._live) Send(mb, msg);
    }

    static void EndOfFrame()
    {
        var due = destroyQueue.FindAll(p => p.Value <= Time.time);
        destroyQueue.RemoveAll(p => p.Value <= Time.time);
        foreach (var p in due) DestroyNow(p.Key);
        if (pendingLevel != null)
        {
            var lvl = pendingLevel; var op = pendingOp;
            pendingLevel = null; pendingOp = null;
            LoadScene(lvl);
            if (op != null) { op.isDone = true; op.progress = 1; }
        }
    }

    static void DestroyNow(GameObject go)
    {
        if (go._destroyed) return;
        foreach (var ch in go._transform._children.ToArray()) DestroyNow(ch._go);
        foreach (var c in go._components.ToArray())
        {
            if (c is MonoBehaviour mb)
            {
                if (mb._live) { mb._live = false; Send(mb, "OnDisable"); }
                if (mb._awoken) Send(mb, "OnDestroy");
            }
            c._destroyed = true;
            c._routines = null;
        }
        go._destroyed = true;
        go._transform._parent?._children.Remove(go._transform);
        all.Remove(go);
    }

    internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
    {
        // Only a GameObject can be cloned here; Unity's Instantiate also takes a component and
        // returns the matching component on the copy.
        if (!(original is GameObject srcGo)) throw new ArgumentException("The Object you want to instantiate is null.");
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var copy = CloneTree(srcGo, map);
        copy._name = srcGo._name + "(Clone)";
        var t = copy._transform;
        t.localPosition = pos ?? srcGo._transform.position;
        t.localRotation = rot ?? srcGo._transform.rotation;
        foreach (var kv in map)
            if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
        if (!copy._asset) RefreshTree(copy);
        return copy;
    }

    static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
    {
        var go = new GameObject(src._name) { layer = src.layer, tag = src.tag, _active = src._active };
        map[src] = go;
        var st = src._transform; var t = go._transform;
        map[st] = t;
        t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
        foreach (var c in src._components)
            if (!(c is Transform) && !c._destroyed)
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc._go = go;
                go._components.Add(nc);
                map[c] = nc;
            }
        foreach (var ch in st._children)
            if (!ch._destroyed) { var ct = CloneTree(ch._go, map)._transform; ct._parent = t; t._children.Add(ct); }
        return go;
    }

    /// <summary>
    /// Copies every instance field, private and non-serialized ones too, while Unity's Instantiate
    /// copies only serialized fields.
    /// </summary>
    static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
    {
        for (var ty = src.GetType(); ty != typeof(Component) && ty != null; ty = ty.BaseType)
            foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                f.SetValue(dst, Remap(f.GetValue(src), map));
    }

    static object Remap(object v, Dictionary<object, object> map)
    {
        if (v == null) return null;
        if ((v is GameObject || v is Component) && map.TryGetValue(v, out var o)) return o;
        if (v is Array a)
        {
            var na = (Array)a.Clone();
            if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
            return na;
        }
        var ty = v.GetType();
        if (ty.IsGenericType && ty.GetGenericTypeDefinition() == typeof(List<>))
        {
            var nl = (IList)Activator.CreateInstance(ty);
            foreach (var e in (IList)v) nl.Add(Remap(e, map));
            return nl;
        }
        return v;
    }

    internal static void RequestLevel(string name, AsyncOperation op) { pendingLevel = name; pendingOp = op; }
}

public partial class Coroutine { internal IEnumerator e; internal object wait; internal float until; internal int frame; internal bool done; }
public partial class WaitForSeconds
{
    internal float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}
public partial class AsyncOperation
{
    public bool isDone { get; internal set; }
    public float progress { get; internal set; }
}
