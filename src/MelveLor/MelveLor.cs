using System;
using System.Collections;
using LitJson;
using UnityEngine;

namespace MelveLor
{
    /// <summary>
    /// Client of the account server: login, register, logout and the app info. Every request is a
    /// POST to ToURL(path) carrying game_id; replies are JSON with success, message, session, profile.
    /// </summary>
    public class MelveLor : MonoBehaviour
    {
        private const string BRAROLIN_URL_DEV = "https://dev.game-api.example/api/1/";

        private const string BRAROLIN_URL_PRODUCT = "https://game-api.example/api/1/";

        public static MelveLor Instance { get; private set; }

        /// <summary>1 = iOS, 0 = Android, anything else = no native tracking.</summary>
        public int TYPE_DEVICE;

        public bool UseLiveServer;

        public string Game_ID = "YOUR_GAME_ID";

        public string AppId_iOS = string.Empty;

        public string VersionIOS = "1.0";

        public string App_ID = string.Empty;

        public string App_Name = string.Empty;

        public bool isGetAppInfo { get; private set; }

        public event Action<IResult> OnLogin;

        public event Action<IResult> OnRegister;

        public event Action<IResult> OnLogOut;

        public event Action<IResult> OnGetProfile;

        private string session;

        /// <summary>
        /// The base is the setting BRAROLIN_URL (environment variable) when set, else the live or
        /// dev address. Paths have no leading "/".
        /// </summary>
        public static string ToURL(string path, bool live)
        {
            string b = Environment.GetEnvironmentVariable("BRAROLIN_URL");
            if (string.IsNullOrEmpty(b))
            {
                b = live ? BRAROLIN_URL_PRODUCT : BRAROLIN_URL_DEV;
            }
            else if (!b.EndsWith("/"))
            {
                b += "/";
            }
            return b + path;
        }

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            // The session a previous run stored, so LogOut can end it after a resumed start.
            session = PlayerPrefs.GetString(HTTP.BRAROLIN, null);
            StartCoroutine(GetAppInfo());
        }

        private IEnumerator GetAppInfo()
        {
            // One frame later, so HTTP.Start has chosen the server first.
            yield return null;
            WWW www = new WWW(ToURL("game/get-app-info", UseLiveServer), NewForm());
            yield return www;
            if (www.error != null)
            {
                Out.Log("get-app-info failed: " + www.error);
                yield break;
            }
            JsonData d = JsonMapper.ToObject(www.text);
            if (WWWParser.Bool(d, "success"))
            {
                App_Name = WWWParser.Str(d, "app_name") ?? string.Empty;
                App_ID = WWWParser.Str(d, "id") ?? WWWParser.Str(d, "guid") ?? string.Empty;
                isGetAppInfo = true;
            }
        }

        public void Login(string userName, string password)
        {
            WWWForm form = NewForm();
            form.AddField("username", userName);
            form.AddField("password", password);
            StartCoroutine(Post("account/login", form, www =>
                Reply(WWWParser.Parse<LoginResult>(www), LoginBrarolinScr.gI(), LoginBrarolinScr.gI().ShowMesseage, OnLogin)));
        }

        public void Register(string userName, string password, string email, string nickName, string referralCode, string ipAddress, Gender gender, string countryCode)
        {
            WWWForm form = NewForm();
            form.AddField("username", userName);
            form.AddField("password", password);
            AddIfSet(form, "email", email);
            AddIfSet(form, "nickname", nickName);
            AddIfSet(form, "referral_code", referralCode);
            AddIfSet(form, "ip_address", ipAddress);
            form.AddField("gender", gender.ToString().ToLower());
            AddIfSet(form, "country_code", countryCode);
            StartCoroutine(Post("account/register", form, www =>
                Reply(WWWParser.Parse<RegisterResult>(www), RegisterBrarolinScr.gI(), RegisterBrarolinScr.gI().ShowMesseage, OnRegister)));
        }

        /// <summary>
        /// Keeps a success's session; a failure's message goes to the screen (shown first when
        /// none is current). Then raises the event.
        /// </summary>
        private void Reply(IResult res, MyScreen screen, Action<string> showMessage, Action<IResult> handler)
        {
            if (res.Succeeded)
            {
                session = res.Session;
            }
            else
            {
                if (CanvasBraroLin.currentScreen == null)
                {
                    screen.Show();
                }
                showMessage(string.IsNullOrEmpty(res.Message) ? "Request failed" : res.Message);
            }
            if (handler != null)
            {
                handler(res);
            }
        }

        /// <summary>
        /// Forgets the session and tells the server; OnLogOut is raised whether or not the server
        /// answers.
        /// </summary>
        public void LogOut()
        {
            string old = session;
            session = null;
            if (string.IsNullOrEmpty(old))
            {
                RaiseLogOut(new LoginResult { Succeeded = true });
                return;
            }
            WWWForm form = NewForm();
            form.AddField("session", old);
            StartCoroutine(Post("account/logout", form, www => RaiseLogOut(WWWParser.Parse<LoginResult>(www))));
        }

        private void RaiseLogOut(IResult res)
        {
            if (OnLogOut != null)
            {
                OnLogOut(res);
            }
        }

        private WWWForm NewForm()
        {
            WWWForm form = new WWWForm();
            form.AddField("game_id", Game_ID);
            return form;
        }

        private static void AddIfSet(WWWForm form, string key, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                form.AddField(key, value);
            }
        }

        private IEnumerator Post(string path, WWWForm form, Action<WWW> done)
        {
            WWW www = new WWW(ToURL(path, UseLiveServer), form);
            yield return www;
            done(www);
        }
    }
}
