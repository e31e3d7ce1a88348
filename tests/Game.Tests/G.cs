using System;
using System.Collections.Generic;
using System.Net.Http;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the program as the host does, in this process: a fresh data folder, a fresh engine and the game's
// statics back to a first start. With server: true the server stand-in runs on a free local port; with
// serverData: true it keeps its records in the data folder, as start.sh runs it.
public static class G
{
    public static string DataDir;
    public static StandInServer Server;
    static string serverDataFile;

    public static void Start(bool server = false, bool serverData = false)
    {
        DataDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "td-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        G.serverDataFile = serverData ? System.IO.Path.Combine(DataDir, "server.json") : null;
        Environment.SetEnvironmentVariable("FB_USER", null);
        Environment.SetEnvironmentVariable("FB_FRIENDS", null);
        StartServer(server);
        Restart();
    }

    static void StartServer(bool server)
    {
        if (Server != null) { Server.Dispose(); Server = null; }
        if (server) Server = new StandInServer(0, serverDataFile);
        // Without a server every request is refused at once by a closed port on this machine.
        Environment.SetEnvironmentVariable("BRAROLIN_URL", "http://127.0.0.1:" + (server ? Server.Port : 9) + "/api/1/");
        Environment.SetEnvironmentVariable("EG_SERVER_URL", "http://127.0.0.1:" + (server ? Server.Port : 9) + "/KRC/index.php");
    }

    // The program started again on the same data folder; with newServer the server stand-in starts again too.
    public static void Restart(bool newServer = false)
    {
        if (newServer) StartServer(true);
        Engine.Reset();
        SetStatic(typeof(MenuScene), "loadedData", false);
        Options.options = null;
        MapSelect.gameData = null;
        MapSelect.level = 0;
        MapSelect.mode = 0;
        HTTP._loginResult = null;
        LoadingGroup.nextPanelId = 0;
        GameLocalization.language = "English";
        UnitConfig.buildCost.Clear();
        UnitConfig.specialCost.Clear();
        MelveLor.CanvasBraroLin.currentScreen = null;
        if (MelveLor.MyLanguage.sLang != null) MelveLor.MyLanguage.currentLang = MelveLor.MyLanguage.sLang[0];
        MelveLor.LoginBrarolinScr.me = null;
        MelveLor.RegisterBrarolinScr.me = null;
        SetStatic(typeof(MelveLor.SelectLanguagesPopup), "me", null);
        SetStatic(typeof(BraroLinAnalytics), "m_bInSession", false);
        SetStatic(typeof(Facebook.Unity.FB), "loggedIn", false);
        Host.Setup();
    }

    public static void SetStatic(Type t, string field, object value)
    {
        t.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
    }

    public static string Run(params string[] commands)
    {
        StringBuilder sb = new StringBuilder();
        foreach (string c in commands) sb.Append(Host.Execute(c));
        return sb.ToString();
    }

    // Host commands that must not end in a script's exception or a missing or inactive target.
    public static string Play(params string[] commands)
    {
        string s = Run(commands);
        Assert.DoesNotContain("Exception", s);
        Assert.DoesNotContain("not found or inactive", s);
        return s;
    }

    // A form POST to the server stand-in; the reply as MiniJSON reads it.
    public static Dictionary<string, object> Post(string endpoint, params string[] kv)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        for (int i = 0; i < kv.Length; i += 2) form[kv[i]] = kv[i + 1];
        using (HttpClient c = new HttpClient())
        {
            string text = c.PostAsync("http://127.0.0.1:" + Server.Port + "/api/1/" + endpoint,
                new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
            return MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;
        }
    }

    public static GameObject Find(string path)
    {
        return Host.Find(path);
    }

    public static T Get<T>(string path) where T : Component
    {
        GameObject g = Find(path);
        Assert.True(g != null, path + " not found");
        return g.GetComponent<T>();
    }

    public static string Label(string path)
    {
        return Get<UILabel>(path).text;
    }
}
