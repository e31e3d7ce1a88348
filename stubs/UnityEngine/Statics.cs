// Stand-in for Unity's UnityEngine (Debug, Time, Screen, SystemInfo, Application, Input, GUI, PlayerPrefs, Resources)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine;
public static partial class Debug
{
    public static void Log(object message) => Console.Out.WriteLine(message == null ? "Null" : message.ToString());
    public static void LogWarning(object message) => Log("Warning: " + message);
    public static void LogError(object message) => Log("Error: " + message);
}

public static partial class Time
{
    public static float deltaTime, unscaledDeltaTime, time, timeSinceLevelLoad, realtimeSinceStartup, timeScale = 1f;
    public static int frameCount;
    internal static void ResetAll() { deltaTime = unscaledDeltaTime = time = timeSinceLevelLoad = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1f; }
}

public static partial class Screen
{
    public static int width { get; set; } = 1280;
    public static int height { get; set; } = 720;
}

public enum DeviceType { Unknown, Handheld, Console, Desktop }
public static partial class SystemInfo
{
    public static DeviceType deviceType => DeviceType.Desktop;
}

public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }
public static partial class Application
{
    static string dataDir;
    public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    public static string loadedLevelName { get; internal set; } = "";
    public static string persistentDataPath
    {
        get
        {
            var env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            dataDir ??= !string.IsNullOrEmpty(env) ? env : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".towerdefence");
            Directory.CreateDirectory(dataDir);
            return dataDir;
        }
    }
    internal static void ForgetDataPath() => dataDir = null;
    public static void Quit() => Engine.QuitRequested = true;
    public static void LoadLevel(string name) => Engine.RequestLevel(name, null);
    public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); Engine.RequestLevel(name, op); return op; }
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
public partial struct Touch
{
    public Vector2 position { get; set; }
    public Vector2 deltaPosition { get; set; }
    public TouchPhase phase { get; set; }
}

public enum KeyCode
{
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323
}

public static partial class Input
{
    public static Vector3 mousePosition { get; set; }
    public static bool mouseHeld;
    public static string inputString { get; set; } = "";
    public static float scrollWheel;
    static bool lastHeld, down, up;
    static HashSet<KeyCode> pending = new(), keysDown = new(), keysUp = new();
    static List<Touch> touches = new(), nextTouches = new();

    public static void PressKey(KeyCode key) => pending.Add(key);

    internal static void BeginFrame()
    {
        down = mouseHeld && !lastHeld; up = !mouseHeld && lastHeld; lastHeld = mouseHeld;
        keysDown = pending; pending = new();
        touches = nextTouches; nextTouches = new();
    }
    internal static void EndFrame() { inputString = ""; scrollWheel = 0; down = up = false; keysUp = keysDown; keysDown = new(); touches.Clear(); }
    internal static void ResetAll() { mousePosition = Vector3.zero; mouseHeld = lastHeld = down = up = false; inputString = ""; scrollWheel = 0; pending.Clear(); keysDown.Clear(); keysUp.Clear(); touches.Clear(); nextTouches.Clear(); }

    public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
    public static bool GetMouseButtonDown(int button) => button == 0 && down;
    public static bool GetMouseButtonUp(int button) => button == 0 && up;
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scrollWheel : 0f;
    public static int touchCount => touches.Count;
    public static Touch GetTouch(int index) => touches[index];
}

public static partial class GUI
{
    public static Color color = Color.white;
    static string R(Rect r) => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", r.x, r.y, r.width, r.height);
    static void Record(string s) { if (Engine.inGui) Engine.GuiDrawn.Add(s); }
    public static void Label(Rect r, string text) => Record("label " + R(r) + ": " + text);
    public static void DrawTexture(Rect r, Texture image) => Record("texture " + R(r) + " " + (image == null ? "" : image.name));
    public static void Box(Rect r, string text) => Record("box " + R(r) + ": " + text);
    public static bool Button(Rect r, string text) { Record("button " + R(r) + ": " + text); return false; }
}

public static partial class PlayerPrefs
{
    class Store
    {
        public Dictionary<string, string> s { get; set; } = new();
        public Dictionary<string, int> i { get; set; } = new();
        public Dictionary<string, float> f { get; set; } = new();
    }
    static Store data;
    static string File_ => Path.Combine(Application.persistentDataPath, "playerprefs.json");
    static Store D
    {
        get
        {
            if (data == null)
                try { data = JsonSerializer.Deserialize<Store>(File.ReadAllText(File_)); } catch (Exception) { }
            return data ??= new Store();
        }
    }
    internal static void Reload() { Application.ForgetDataPath(); data = null; }
    static void Remove(string key) { D.s.Remove(key); D.i.Remove(key); D.f.Remove(key); }

    public static string GetString(string key, string defaultValue = "") => D.s.TryGetValue(key, out var v) ? v : defaultValue;
    public static void SetString(string key, string value) { Remove(key); D.s[key] = value ?? ""; Save(); }
    public static int GetInt(string key, int defaultValue = 0) => D.i.TryGetValue(key, out var v) ? v : defaultValue;
    public static void SetInt(string key, int value) { Remove(key); D.i[key] = value; Save(); }
    public static float GetFloat(string key, float defaultValue = 0f) => D.f.TryGetValue(key, out var v) ? v : defaultValue;
    public static void SetFloat(string key, float value) { Remove(key); D.f[key] = value; Save(); }
    public static bool HasKey(string key) => D.s.ContainsKey(key) || D.i.ContainsKey(key) || D.f.ContainsKey(key);
    public static void DeleteAll() { data = new Store(); Save(); }
    public static void Save()
    {
        var opts = new JsonSerializerOptions { NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals };
        File.WriteAllText(File_, JsonSerializer.Serialize(D, opts));
    }
}

public static partial class Resources
{
    public static Object Load(string path)
    {
        if (Engine.resources.TryGetValue(path, out var o) && o) return o;
        foreach (var ext in new[] { ".json", ".txt", ".bytes" })
        {
            var f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
            if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(path) };
        }
        return null;
    }
    public static Object Load(string path, Type type)
    {
        var o = Load(path);
        if (o != null && !type.IsInstanceOfType(o)) o = null;
        if (o == null && (type == typeof(AudioClip) || typeof(Texture).IsAssignableFrom(type)))
            o = type == typeof(AudioClip) ? (Object)new AudioClip() : new Texture2D(2, 2);
        if (o != null && o.name == "") o.name = Path.GetFileName(path);
        return o;
    }
    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
}
