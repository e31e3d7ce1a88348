// Stand-in for the game's account/progress/exchange server and the friends' score server (KRC/index.php),
// on 127.0.0.1 only: in memory, or kept in a data file.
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
        public string Owner, Id, Identifier;
        public double Quantity;
        public bool Done;
    }

    sealed class Player
    {
        public string Name;
        public int[] Scores;
    }

    // Everything the server keeps; sessions map to user names, players are the score server's, by id.
    sealed class Records
    {
        public Dictionary<string, Player> Players = new Dictionary<string, Player>();
        public Dictionary<string, User> Users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Sessions = new Dictionary<string, string>();
        public List<Exchange> Exchanges = new List<Exchange>();
        public long LastSave;
        public int NextTransaction;
    }

    readonly HttpListener listener = new HttpListener();
    readonly Thread thread;
    readonly object gate = new object();
    readonly Records db = new Records();
    readonly string dataFile;
    string written;
    static readonly string[] SessionEndpoints = { "account/profile", "account/logout", "game/save-progress",
        "game/get-progress", "transaction/get-unfulfilled-exchanges", "transaction/fulfill-exchange" };
    static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, IncludeFields = true };

    public int Port { get; }

    // With a dataFile the records are loaded from it when it exists and written back after each change.
    public StandInServer(int port, string dataFile = null)
    {
        this.dataFile = dataFile;
        if (dataFile != null && File.Exists(dataFile))
        {
            written = File.ReadAllText(dataFile);
            db = JsonSerializer.Deserialize<Records>(written, Json);
            db.Users = new Dictionary<string, User>(db.Users, StringComparer.OrdinalIgnoreCase);
        }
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
            object reply;
            lock (gate)
            {
                reply = path == "KRC/index.php" ? Scores(form) : path.StartsWith("api/1/") ? Handle(path.Substring(6), form) : null;
                Write();
            }
            ctx.Response.StatusCode = reply == null ? 404 : 200;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.Close(JsonSerializer.SerializeToUtf8Bytes(reply ?? Fail("not found"), Json), false);
        }
        catch (Exception) { try { ctx.Response.Abort(); } catch (Exception) { } }
    }

    void Write()
    {
        if (dataFile == null) return;
        string json = JsonSerializer.Serialize(db, Json);
        if (json == written) return;
        File.WriteAllText(dataFile + ".tmp", json);
        File.Move(dataFile + ".tmp", dataFile, true);
        written = json;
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
        db.Sessions[s] = u.Name;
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

    // Keeps the sender's name and scores under its id; answers the rows of the sender and of each listed friend held.
    List<object> Scores(Dictionary<string, string> f)
    {
        string id = Get(f, "id");
        db.Players[id] = new Player
        {
            Name = Get(f, "name"),
            Scores = Array.ConvertAll(Get(f, "scores").Split(',', StringSplitOptions.RemoveEmptyEntries), int.Parse)
        };
        List<object> rows = new List<object>();
        foreach (string who in (id + "," + Get(f, "friends")).Split(',', StringSplitOptions.RemoveEmptyEntries))
            if (db.Players.TryGetValue(who, out Player p))
                rows.Add(new Dictionary<string, object> { ["id"] = who, ["name"] = p.Name, ["scores"] = p.Scores });
        return rows;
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
                if (db.Users.ContainsKey(name)) return Fail("username is already taken");
                u = new User
                {
                    Id = db.Users.Count + 1, Name = name, Password = Get(f, "password"), Email = Get(f, "email"),
                    Nick = Get(f, "nickname", name), Gender = Get(f, "gender"), Country = Get(f, "country_code")
                };
                db.Users[name] = u;
                return Signed(u, NewSession(u));
            case "account/login":
                if (!db.Users.TryGetValue(Get(f, "username").Trim(), out u) || u.Password != Get(f, "password"))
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
                if (!db.Users.TryGetValue(Get(f, "username"), out u)) return Fail("unknown user");
                Exchange added = new Exchange
                {
                    Owner = u.Name, Id = Get(f, "transaction_id", "T" + (++db.NextTransaction)),
                    Identifier = Get(f, "exchange_option_identifier"), Quantity = double.Parse(Get(f, "quantity", "1"), CultureInfo.InvariantCulture)
                };
                db.Exchanges.Add(added);
                r = Ok();
                r["exchange"] = Describe(added);
                return r;
        }
        if (Array.IndexOf(SessionEndpoints, endpoint) < 0) return null;
        string session = Get(f, "session");
        if (!db.Sessions.TryGetValue(session, out string owner)) return Fail("invalid session");
        u = db.Users[owner];
        switch (endpoint)
        {
            case "account/profile":
                return Signed(u, session);
            case "account/logout":
                db.Sessions.Remove(session);
                return Ok();
            case "game/save-progress":
                if (!f.ContainsKey("data")) return Fail("data is required");
                db.LastSave = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), db.LastSave + 1);
                u.Data = Get(f, "data");
                u.SavedAt = db.LastSave;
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
                foreach (Exchange x in db.Exchanges) if (x.Owner == u.Name && !x.Done) open.Add(Describe(x));
                r = Ok();
                r["exchanges"] = open;
                return r;
            case "transaction/fulfill-exchange":
                string id = Get(f, "transaction_id");
                Exchange found = db.Exchanges.Find(x => x.Owner == u.Name && x.Id == id && !x.Done);
                if (found == null) return Fail("unknown or already fulfilled transaction");
                found.Done = true;
                r = Ok();
                r["exchange"] = Describe(found);
                return r;
        }
        return null;
    }
}
