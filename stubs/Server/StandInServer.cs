// Stand-in for the game's account/progress/exchange server: in memory, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

public sealed class StandInServer : IDisposable
{
    sealed class User
    {
        public int Id;
        public string Name, Password, Email, Nick, Gender, Country, Data;
        public long SavedAt;
    }

    sealed class Exchange
    {
        public User Owner;
        public string Id, Identifier;
        public double Quantity;
        public bool Done;
    }

    readonly HttpListener listener = new HttpListener();
    readonly Thread thread;
    readonly object gate = new object();
    readonly Dictionary<string, User> users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, User> sessions = new Dictionary<string, User>();
    readonly List<Exchange> exchanges = new List<Exchange>();
    static readonly string[] SessionEndpoints = { "account/profile", "account/logout", "game/save-progress",
        "game/get-progress", "transaction/get-unfulfilled-exchanges", "transaction/fulfill-exchange" };
    static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    long lastSave;
    int nextTransaction;

    public int Port { get; }

    public StandInServer(int port)
    {
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        thread = new Thread(Run) { IsBackground = true, Name = "StandInServer" };
        thread.Start();
    }

    public void Dispose()
    {
        try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        thread.Join(2000);
    }

    void Run()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
        }
    }

    void Serve(HttpListenerContext ctx)
    {
        try
        {
            string path = ctx.Request.Url.AbsolutePath.Trim('/');
            Dictionary<string, string> form = ReadForm(ctx.Request);
            Dictionary<string, object> reply;
            lock (gate) reply = path.StartsWith("api/1/") ? Handle(path.Substring(6), form) : null;
            ctx.Response.StatusCode = reply == null ? 404 : 200;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.Close(JsonSerializer.SerializeToUtf8Bytes(reply ?? Fail("not found"), Json), false);
        }
        catch (Exception) { try { ctx.Response.Abort(); } catch (Exception) { } }
    }

    static Dictionary<string, string> ReadForm(HttpListenerRequest req)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        using StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8);
        foreach (string pair in reader.ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return form;
    }

    static string Get(Dictionary<string, string> f, string key, string fallback = "")
    {
        return f.TryGetValue(key, out string v) ? v : fallback;
    }

    static Dictionary<string, object> Fail(string message)
    {
        return new Dictionary<string, object> { ["success"] = false, ["message"] = message };
    }

    static Dictionary<string, object> Ok()
    {
        return new Dictionary<string, object> { ["success"] = true };
    }

    Dictionary<string, object> Signed(User u, string session)
    {
        Dictionary<string, object> r = Ok();
        r["session"] = session;
        r["profile"] = new Dictionary<string, object>
        {
            ["id"] = u.Id, ["username"] = u.Name, ["email"] = u.Email, ["nickname"] = u.Nick,
            ["gender"] = u.Gender, ["country_code"] = u.Country, ["vip_status"] = 0,
            ["free_balance"] = 0.0, ["fenroria_token"] = 0.0
        };
        return r;
    }

    string NewSession(User u)
    {
        string s = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        sessions[s] = u;
        return s;
    }

    static Dictionary<string, object> Describe(Exchange x)
    {
        return new Dictionary<string, object>
        {
            ["transaction_id"] = x.Id, ["exchange_option_type"] = "item",
            ["exchange_option_identifier"] = x.Identifier, ["brarolin_value"] = 0.0,
            ["quantity"] = x.Quantity, ["is_free"] = false, ["segregation"] = ""
        };
    }

    Dictionary<string, object> Handle(string endpoint, Dictionary<string, string> f)
    {
        User u;
        Dictionary<string, object> r;
        switch (endpoint)
        {
            case "account/register":
                string name = Get(f, "username").Trim();
                if (name.Length == 0 || Get(f, "password").Length == 0) return Fail("username and password are required");
                if (users.ContainsKey(name)) return Fail("username is already taken");
                u = new User
                {
                    Id = users.Count + 1, Name = name, Password = Get(f, "password"), Email = Get(f, "email"),
                    Nick = Get(f, "nickname", name), Gender = Get(f, "gender"), Country = Get(f, "country_code")
                };
                users[name] = u;
                return Signed(u, NewSession(u));
            case "account/login":
                if (!users.TryGetValue(Get(f, "username").Trim(), out u) || u.Password != Get(f, "password"))
                    return Fail("wrong username or password");
                return Signed(u, NewSession(u));
            case "game/get-app-info":
                string game = Get(f, "game_id", "1");
                r = Ok();
                r["app_name"] = "Tower Defence";
                r["guid"] = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(game))).ToString();
                r["id"] = game;
                return r;
            case "test/add-exchange":
                if (!users.TryGetValue(Get(f, "username"), out u)) return Fail("unknown user");
                Exchange added = new Exchange
                {
                    Owner = u, Id = Get(f, "transaction_id", "T" + (++nextTransaction)),
                    Identifier = Get(f, "exchange_option_identifier"), Quantity = double.Parse(Get(f, "quantity", "1"), CultureInfo.InvariantCulture)
                };
                exchanges.Add(added);
                r = Ok();
                r["exchange"] = Describe(added);
                return r;
        }
        if (Array.IndexOf(SessionEndpoints, endpoint) < 0) return null;
        string session = Get(f, "session");
        if (!sessions.TryGetValue(session, out u)) return Fail("invalid session");
        switch (endpoint)
        {
            case "account/profile":
                return Signed(u, session);
            case "account/logout":
                sessions.Remove(session);
                return Ok();
            case "game/save-progress":
                if (!f.ContainsKey("data")) return Fail("data is required");
                lastSave = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), lastSave + 1);
                u.Data = Get(f, "data");
                u.SavedAt = lastSave;
                r = Ok();
                r["saved_at"] = u.SavedAt;
                return r;
            case "game/get-progress":
                r = Ok();
                r["data"] = Get(f, "send_data", "true").ToLowerInvariant() == "false" ? "" : u.Data ?? "";
                r["saved_at"] = u.SavedAt;
                return r;
            case "transaction/get-unfulfilled-exchanges":
                List<object> open = new List<object>();
                foreach (Exchange x in exchanges) if (x.Owner == u && !x.Done) open.Add(Describe(x));
                r = Ok();
                r["exchanges"] = open;
                return r;
            case "transaction/fulfill-exchange":
                string id = Get(f, "transaction_id");
                Exchange found = exchanges.Find(x => x.Owner == u && x.Id == id && !x.Done);
                if (found == null) return Fail("unknown or already fulfilled transaction");
                found.Done = true;
                r = Ok();
                r["exchange"] = Describe(found);
                return r;
        }
        return null;
    }
}
