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
    /// <summary>
    /// This writes to standard output with an "Error: " prefix through Log, rather than logging at
    /// error severity as Unity does.
    /// </summary>
    public static void LogError(object message) => Log("Error: " + message);
}

public static partial class Time
{
    public static float deltaTime, time, timeSinceLevelLoad, realtimeSinceStartup, timeScale = 1f;
    public static int frameCount;
    internal static void ResetAll() { deltaTime = time = timeSinceLevelLoad = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1f; }
}

public static partial class Screen
{
    public static int width { get; set; } = 1280;
    public static int height { get; set; } = 720;
}

public enum DeviceType { Desktop }
public static partial class SystemInfo
{
    public static DeviceType deviceType => DeviceType.Desktop;
}

public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }
public static partial class Application
{
    static string dataDir;
    /// <summary>
    /// The platform is always LinuxPlayer, and deviceType above is always Desktop, whatever machine
    /// runs the code.
    /// </summary>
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

public enum TouchPhase { Moved = 1 }
public partial struct Touch
{
    public Vector2 position, deltaPosition;
    public TouchPhase phase;
}

public enum KeyCode { Backspace = 8, Return = 13, Escape = 27, Menu = 319 }

public static partial class Input
{
    public static Vector3 mousePosition { get; set; }
    public static bool mouseHeld;
    public static string inputString { get; set; } = "";
    public static float scrollWheel;
    static bool lastHeld, down, up;
    static HashSet<KeyCode> pending = new(), keysDown = new();

    public static void PressKey(KeyCode key) => pending.Add(key);

    internal static void BeginFrame()
    {
        down = mouseHeld && !lastHeld; up = !mouseHeld && lastHeld; lastHeld = mouseHeld;
        keysDown = pending; pending = new();
    }
    internal static void EndFrame() { inputString = ""; scrollWheel = 0; down = up = false; keysDown.Clear(); }
    internal static void ResetAll() { mousePosition = Vector3.zero; mouseHeld = lastHeld = down = up = false; inputString = ""; scrollWheel = 0; pending.Clear(); keysDown.Clear(); }

    /// <summary>
    /// Only button 0 is tracked, so any other button always reads as not pressed.
    /// </summary>
    public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
    public static bool GetMouseButtonDown(int button) => button == 0 && down;
    public static bool GetMouseButtonUp(int button) => button == 0 && up;
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    /// <summary>
    /// Every axis name other than the scroll wheel returns 0 here, where Unity throws an
    /// ArgumentException for an axis it does not define.
    /// </summary>
    public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scrollWheel : 0f;
    public static int touchCount => 0;
    public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
}

public static partial class GUI
{
    public static Color color = Color.white;
    static string R(Rect r) => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", r.x, r.y, r.width, r.height);
    public static void Label(Rect r, string text) => Engine.GuiDrawn.Add("label " + R(r) + ": " + text);
    public static void DrawTexture(Rect r, Texture image) => Engine.GuiDrawn.Add("texture " + R(r) + " " + (image == null ? "" : image.name));
}

public static partial class PlayerPrefs
{
    class Store
    {
        public Dictionary<string, string> s { get; set; } = new();
        public Dictionary<string, int> i { get; set; } = new();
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

    public static string GetString(string key, string defaultValue = "") => D.s.TryGetValue(key, out var v) ? v : defaultValue;
    public static void SetString(string key, string value) { D.s[key] = value ?? ""; Save(); }
    public static int GetInt(string key, int defaultValue = 0) => D.i.TryGetValue(key, out var v) ? v : defaultValue;
    public static void SetInt(string key, int value) { D.i[key] = value; Save(); }
    public static void Save() => File.WriteAllText(File_, JsonSerializer.Serialize(D));
}

public static partial class Resources
{
    public static Object Load(string path)
    {
        if (Engine.resources.TryGetValue(path, out var o)) return o;
        var f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
        return File.Exists(f) ? new TextAsset(File.ReadAllText(f)) : null;
    }
    /// <summary>
    /// When nothing is found, a request for an AudioClip returns a new empty AudioClip instead of
    /// the null Unity would return.
    /// </summary>
    public static T Load<T>(string path) where T : Object => Load(path) as T ?? (typeof(T) == typeof(AudioClip) ? new AudioClip() as T : null);
}
