/*
 * Connects the game to a remote account and game service. It attaches the MelveLor components,
 * subscribes to their login, register, logout and profile events, and keeps the session string in
 * PlayerPrefs under the BRAROLIN key. Every later request posts that saved session: profile check,
 * saving and loading progress, and unfulfilled exchanges. Each request starts in a public method
 * and finishes in a coroutine that waits on the WWW object, parses the JSON reply with LitJson and
 * hides the network loading bar. Update drives analytics: it starts the tracker once app info
 * arrives, tracks login once a profile exists, and restarts the session on a timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

public class HTTP : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key for the session string. Every request method reads it and returns early when
    /// it is empty.
    /// </summary>
    public const string BRAROLIN = "brarolin";

    /// <summary>
    /// Prefix of the per-user PlayerPrefs key, built as this value + "_" + user name. That key
    /// stores the server's saved_at from the last synced progress.
    /// </summary>
    public const string TIME_STAMP = "g_time_stamp";

    private const string BRAROLIN_URL_DEV = "https://dev.game-api.example/api/1/";

    private const string NOVA_DEF_GAME_ID_DEV = "YOUR_GAME_ID";

    private const string BRAROLIN_URL_PRODUCT = "https://game-api.example/api/1/";

    private const string NOVA_DEF_GAME_ID_PRODUCT = "YOUR_GAME_ID";

    public static bool isLoginFB;

    public static string fbToken = string.Empty;
    //brarolin
    private string BRAROLIN_URL;

    public string NOVA_DEF_GAME_ID;

    //HTTP
    public static HTTP instance;

    public GameObject networkLoadingBar;

    /// <summary>
    /// Exchanges from the last server reply. While it holds any entries, GetUnfulfilledExchanges
    /// sends no new request.
    /// </summary>
    private List<TransactionExchange> unfilledExchanges;

    /// <summary>
    /// Current signed-in profile. Login, register and profile replies set it, and Logout clears it.
    /// Update watches for it becoming non-null to trigger login tracking.
    /// </summary>
    public MelveLor.UserProfile userProfile;

    public string session;

    /// <summary>
    /// Static, so it outlives this component. Registration also fills it and creates it if no login
    /// came first.
    /// </summary>
    public static MelveLor.LoginResult _loginResult;

    public OAuthDataObject RequireOAuthData { get; set; }

    /// <summary>
    /// Start runs after Awake, so these components are already attached when Start reads
    /// MelveLor.Instance and subscribes to its events.
    /// </summary>
    private void Awake()
    {
        gameObject.AddComponent<MelveLor.MelveLor>();
        gameObject.AddComponent<MelveLor.MainBraroLin>();
    }

    void Start()
    {
        MelveLor.MelveLor.Instance.TYPE_DEVICE = 0;

        instance = this;

        // Keeps this object, and the MelveLor components attached to it, alive across scene loads.
        DontDestroyOnLoad(gameObject);

        FindNetworkLoadingBar();

        MelveLor.MelveLor.Instance.UseLiveServer = (true);

        // Login and register results reach this component only through these subscriptions. Each
        // handler returns early on a result of another type.
        MelveLor.MelveLor.Instance.OnLogin += HandleOnLogin;
        MelveLor.MelveLor.Instance.OnRegister += HandleOnRegister;
        MelveLor.MelveLor.Instance.OnLogOut += HandleOnLogOut;
        MelveLor.MelveLor.Instance.OnGetProfile += HandleOnGetProfile;
    }

    void HandleOnLogin(MelveLor.IResult result)
    {
        MelveLor.LoginResult res = result as MelveLor.LoginResult;

        if (res == null)
        {
            return;
        }

        // On success the session is written to PlayerPrefs so later requests can read it. A failed
        // login is only logged.
        if (res.Succeeded)
        {
            Out.Log("login BraroLin is done");

            _loginResult = res;
            Out.Log("_loginResult.Session: " + (string.IsNullOrEmpty(_loginResult.Session) ? "<empty>" : "<received>"));
            MelveLor.LoginBrarolinScr.gI().Close();

            gameObject.SetActive(true);
            userProfile = res.Profile;

            PlayerPrefs.SetString(BRAROLIN, res.Session);
            PlayerPrefs.Save();
            AccountBoard.instance.OnLoginSuccess();
        }
        else
        {
            Out.Log("login BraroLin is Fail");
        }
    }

    void HandleOnRegister(MelveLor.IResult result)
    {
        MelveLor.RegisterResult res = result as MelveLor.RegisterResult;

        if (res == null)
        {
            return;
        }

        if (res.Succeeded)
        {
            if (_loginResult == null)
            {
                _loginResult = new MelveLor.LoginResult();
            }

            // Copies the registration's session and profile fields into _loginResult, so code
            // reading it sees the same data as after a login.
            _loginResult.Session = res.Session;

            _loginResult.Profile = new MelveLor.UserProfile()
            {
                CountryCode = res.Profile.CountryCode,
                Email = res.Profile.Email,
                FreeBalance = res.Profile.FreeBalance,
                Gender = res.Profile.Gender,
                FenroRiaToken = res.Profile.FenroRiaToken,
                Id = res.Profile.Id,
                NickName = res.Profile.NickName,
                UserName = res.Profile.UserName,
                VipStatus = res.Profile.VipStatus
            };

            //track registration: user, country
            BraroLinAnalytics.registrationTracking(res.Profile.UserName, res.Profile.CountryCode);
            MelveLor.RegisterBrarolinScr.gI().Close();
            gameObject.SetActive(true);
            // Saving the session here lets the save, load and exchange requests run right after
            // registration.
            PlayerPrefs.SetString(BRAROLIN, _loginResult.Session);
            PlayerPrefs.Save();
            userProfile = res.Profile;

            AccountBoard.instance.OnLoginSuccess();
        }
    }

    void OnEnable()
    {
    }

    /// <summary>
    /// Searches for the object named "NetworkLoading" only when none was assigned, then hides it.
    /// If nothing is found the field stays null.
    /// </summary>
    public void FindNetworkLoadingBar()
    {
        if (networkLoadingBar == null)
        {
            networkLoadingBar = GameObject.Find("NetworkLoading");
        }
        if (networkLoadingBar != null)
        {
            networkLoadingBar.SetActive(false);
        }
    }

    public void Logout()
    {
        userProfile = null;

        // Clears the stored session, so later request methods stop at their empty-session check.
        PlayerPrefs.SetString(BRAROLIN, null);
        PlayerPrefs.Save();

        MelveLor.MelveLor.Instance.LogOut();
    }

    void HandleOnLogOut(MelveLor.IResult result)
    {
        BraroLinAnalytics.endSessionTracking();
    }

    void HandleOnGetProfile(MelveLor.IResult result)
    {
        MelveLor.ProfileResult profileRes = result as MelveLor.ProfileResult;
        if (profileRes == null)
        {
            return;
        }

        if (profileRes.Succeeded)
        {
            userProfile = profileRes.Profile;

            AccountBoard.instance.OnLoginSuccess();
        }
    }

    public void CheckUserProfile(string session)
    {
        string url = MelveLor.MelveLor.ToURL("account/profile", MelveLor.MelveLor.Instance.UseLiveServer);

        WWWForm form = new WWWForm();
        form.AddField("session", session);
        form.AddField("game_id", MelveLor.MelveLor.Instance.Game_ID);

        WWW www = new WWW(url, form);

        networkLoadingBar.SetActive(true);
        StartCoroutine(WaitForCheckUserProfile(www));
    }

    private IEnumerator WaitForCheckUserProfile(WWW www)
    {
        yield return www;

        if (www.error == null)
        {
            // The reply is read as HTTPRegisterResponse only for its success flag. On success it
            // is parsed again by WWWParser as a ProfileResult.
            HTTPRegisterResponse response = JsonMapper.ToObject<HTTPRegisterResponse>(www.text);

            if (response.success)
            {
                MelveLor.ProfileResult result = MelveLor.WWWParser.Parse<MelveLor.ProfileResult>(www);
                userProfile = result.Profile;
                AccountBoard.instance.OnLoginSuccess();
            }
            else
            {
                // When the server rejects the session, the account board is shown instead of the
                // login success path.
                AccountBoard.instance.gameObject.SetActive(true);
            }
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
        }

        networkLoadingBar.SetActive(false);
    }

    /// <summary>
    /// Sends no request when a non-empty list is already held or when no session is saved.
    /// </summary>
    public void GetUnfulfilledExchanges()
    {
        if (unfilledExchanges != null && unfilledExchanges.Count > 0)
        { 
            return; 
        }

        string session = PlayerPrefs.GetString(BRAROLIN, null);
        if (string.IsNullOrEmpty(session))
        {
            return;
        }

        string url = MelveLor.MelveLor.ToURL("transaction/get-unfulfilled-exchanges", MelveLor.MelveLor.Instance.UseLiveServer);

        WWWForm form = new WWWForm();
        form.AddField("session", session);
        form.AddField("game_id", MelveLor.MelveLor.Instance.Game_ID);

        WWW www = new WWW(url, form);

        networkLoadingBar.SetActive(true);
        StartCoroutine(WaitForGetUnfulfilledExchanges(www));
    }

    private IEnumerator WaitForGetUnfulfilledExchanges(WWW www)
    {
        yield return www;

        if (www.error == null)
        {
            Out.Log("WaitForGetUnfulfilledExchanges: " + www.text);

            HTTPGetUnfulfilledExchangesResponse response = JsonMapper.ToObject<HTTPGetUnfulfilledExchangesResponse>(www.text);

            if (!response.success)
            {
            }
            else
            {
                // The list is only replaced here. After a non-empty reply, later
                // GetUnfulfilledExchanges calls return early.
                unfilledExchanges = response.exchanges;

                for (int i=0;i < unfilledExchanges.Count;i++)
                {
                    // Only exchanges whose identifier matches one of the five store items are
                    // fulfilled. Each starts its own request, so several can run at once and each
                    // toggles the loading bar.
                    if (unfilledExchanges[i].exchange_option_identifier == MyStoreKitGUIManager.HERO_1 || unfilledExchanges[i].exchange_option_identifier == MyStoreKitGUIManager.HERO_2 || unfilledExchanges[i].exchange_option_identifier == MyStoreKitGUIManager.HERO_3 || unfilledExchanges[i].exchange_option_identifier == MyStoreKitGUIManager.SKILL_1 || unfilledExchanges[i].exchange_option_identifier == MyStoreKitGUIManager.SKILL_2)
                    {
                        FulfilledExchanges(unfilledExchanges[i].transaction_id);
                    }
                }
            }
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
        }

        networkLoadingBar.SetActive(false);
    }

    /// <summary>
    /// Asks the server to mark one exchange as fulfilled. The item is granted only when the reply
    /// reports success.
    /// </summary>
    public void FulfilledExchanges(string transactionId)
    {
        string session = PlayerPrefs.GetString(BRAROLIN, null);
        if (string.IsNullOrEmpty(session))
        {
            return;
        }

        string url = MelveLor.MelveLor.ToURL("transaction/fulfill-exchange", MelveLor.MelveLor.Instance.UseLiveServer);

        WWWForm form = new WWWForm();
        form.AddField("session", session);
        form.AddField("game_id", MelveLor.MelveLor.Instance.Game_ID);
        form.AddField("transaction_id", transactionId);

        WWW www = new WWW(url, form);

        networkLoadingBar.SetActive(true);
        StartCoroutine(WaitForFulfilledExchanges(www));
    }

    private IEnumerator WaitForFulfilledExchanges(WWW www)
    {
        yield return www;

        if (www.error == null)
        {
            HTTPFulfilledExchangesResponse response = JsonMapper.ToObject<HTTPFulfilledExchangesResponse>(www.text);

            if (!response.success)
            {
            }
            else
            {
                // Grants the item through the same MyStoreKitGUIManager call the store purchase
                // path uses. It then reports the exchange to analytics with its type, value and
                // quantity.
                MyStoreKitGUIManager.OnPurchaseSuccessfulTest(response.exchange.exchange_option_identifier);

                // Track transaction
                BraroLinAnalytics.purchaseTracking(response.exchange.transaction_id, response.exchange.exchange_option_type, response.exchange.exchange_option_identifier, response.exchange.brarolin_value, (int)response.exchange.quantity, response.exchange.is_free, string.Empty);
            }
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
        }

        networkLoadingBar.SetActive(false);
    }

    public void SaveGameProgress()
    {
        Debug.Log("SaveGameProgress");
        // Serializes the in-memory MapSelect.gameData and uploads it.
        string gameProgress = GameData.DataToString(MapSelect.gameData);
        SaveGameProgress(gameProgress);
    }

    public void SaveGameProgress(string data)
    {
        string session = PlayerPrefs.GetString(BRAROLIN, null);
        if (string.IsNullOrEmpty(session))
        {
            return;
        }

        string url = MelveLor.MelveLor.ToURL("game/save-progress", MelveLor.MelveLor.Instance.UseLiveServer);

        WWWForm form = new WWWForm();
        form.AddField("session", session);
        form.AddField("game_id", MelveLor.MelveLor.Instance.Game_ID);
        form.AddField("data", data);

        WWW www = new WWW(url, form);

        StartCoroutine(WaitForSaveGameProgress(www));
    }

    private IEnumerator WaitForSaveGameProgress(WWW www)
    {
        // The user name is read before waiting. The timestamp key then belongs to the user who
        // started the save, even if userProfile is replaced or cleared during the request.
        string userName = userProfile.UserName;
        yield return www;

        if (www.error == null)
        {
            HTTPSaveProgressResponse response = JsonMapper.ToObject<HTTPSaveProgressResponse>(www.text);

            if (!response.success)
            {
            }
            else
            {
                // Stores the server's saved_at so a later load can tell whether the server copy is
                // newer than local data.
                PlayerPrefs.SetString(TIME_STAMP + "_" + userName, "" + response.saved_at);
                Debug.Log("success: " + response.saved_at);
            }
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
        }

        networkLoadingBar.SetActive(false);
    }

    public delegate void Handler(string data);

    public void GetGameProgress(bool send_data)
    {
        // Local data is loaded before the session check, so without a session the game keeps
        // working on local data.
        MapSelect.gameData = GameData.Load(userProfile.UserName);

        string session = PlayerPrefs.GetString(BRAROLIN, null);
        if (string.IsNullOrEmpty(session))
        {
            return;
        }

        string url = MelveLor.MelveLor.ToURL("game/get-progress", MelveLor.MelveLor.Instance.UseLiveServer);
        WWWForm form = new WWWForm();
        form.AddField("session", session);
        form.AddField("game_id", MelveLor.MelveLor.Instance.Game_ID);
        // bool.ToString sends "True" or "False".
        form.AddField("send_data", send_data.ToString());

        Debug.Log("game progress: " + url);
        WWW www = new WWW(url, form);

        networkLoadingBar.SetActive(true);

        StartCoroutine(WaitForGetGameProgress(www));
    }

    private IEnumerator WaitForGetGameProgress(WWW www)
    {
        yield return www;

        if (www.error == null)
        {
            HTTPGetProgressResponse response = JsonMapper.ToObject<HTTPGetProgressResponse>(www.text);

            // When the server reports failure, the loading group moves on to panel 1 without
            // server data. A network error below does the same.
            if (!response.success)
            {
                //continue flow
                LoadingGroup.nextPanelId = 1;
                LoadingGroup.instance.FadeIn();
            }
            else
            {
                if (!string.IsNullOrEmpty(response.data))
                {
                    string timeStamp = PlayerPrefs.GetString(TIME_STAMP + "_" + userProfile.UserName, null);
                    // Server data wins when no local timestamp exists or the stored one is not
                    // newer. Example: stored 100 and saved_at 150 give a negative CompareTo, so
                    // server data is parsed. Stored 200 and saved_at 150 give a positive result,
                    // so the local data loaded earlier stays.
                    if (string.IsNullOrEmpty(timeStamp) || int.Parse(timeStamp).CompareTo(response.saved_at) <= 0)
                    {
                        MapSelect.gameData = GameData.ParseGameData(response.data);
                        // If the server data cannot be parsed, local data is reloaded and uploaded
                        // over the server copy. Otherwise the server data is saved locally and its
                        // saved_at becomes the local timestamp.
                        if (MapSelect.gameData == null)
                        {
                            MapSelect.gameData = GameData.Load(userProfile.UserName);
                            //upload local -> brarolin
                            SaveGameProgress();
                        }
                        else
                        {
                            //dowload brarolin -> local
						    MapSelect.SaveData();
                            PlayerPrefs.SetString(TIME_STAMP + "_" + userProfile.UserName, "" + response.saved_at);
                        }
                    }
                }
                // Runs after every successful reply, even one with empty data, so pending
                // exchanges are fetched once progress is settled.
                GetUnfulfilledExchanges();
            }
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
            LoadingGroup.nextPanelId = 1;
            LoadingGroup.instance.FadeIn();
        }

        networkLoadingBar.SetActive(false);
    }

    private void UpdateUnfilledExchanges()
    {
        if (unfilledExchanges != null && unfilledExchanges.Count > 0)
        {
            FulfilledExchanges(unfilledExchanges[0].transaction_id);
        }
    }

    /// <summary>
    /// On resume, fetches unfulfilled exchanges and restarts the analytics session if app info has
    /// arrived. On pause, ends the session.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            GetUnfulfilledExchanges();
        }

        if (pause)
        {
            BraroLinAnalytics.endSessionTracking();
        }
        else
        {
            if (MelveLor.MelveLor.Instance != null && MelveLor.MelveLor.Instance.isGetAppInfo)
            {
                BraroLinAnalytics.startSessionTracking();
            }
        }
    }

    /// <summary>
    /// Both flags only ever go from false to true, so tracker setup and login tracking each happen
    /// at most once for this component.
    /// </summary>
    private bool isInitTracker = false;
    private bool bLoginTracking = false;

    private void Update()
    {
        if (MelveLor.MelveLor.Instance.isGetAppInfo && !isInitTracker)
        {
            isInitTracker = true;
            Debug.Log("init App");
            BraroLinAnalytics.StartGoPlayTracker("USD");
        }

        // Login tracking starts only when the tracker is set up and a profile exists, whichever
        // comes later.
        if (isInitTracker && !bLoginTracking && instance.userProfile != null)
        {
            bLoginTracking = true;
            StartCoroutine(TrackLoginAndStartSessionAfterAHalfSecond());
        }

        // Once isCheckTimePlayed is set, timePlay counts down by frame time. At zero or below the
        // analytics session is ended and restarted and the timer reset. Example: the first restart
        // comes after about 600 s, later ones every 300 s.
        if (isCheckTimePlayed)
        {
            //check time played
            if (timePlay > 0)
            {
                timePlay -= Time.deltaTime;
            }
            else
            {
                BraroLinAnalytics.endSessionTracking();
                BraroLinAnalytics.startSessionTracking();
                timePlay = 300.0f;
            }
        }
    }

    public static bool isCheckTimePlayed = false;

    float timePlay = 600.0f;

    /// <summary>
    /// Waits half a second, then sends login tracking and starts the session. Finally it enables
    /// the play-time countdown in Update.
    /// </summary>
    IEnumerator TrackLoginAndStartSessionAfterAHalfSecond()
    {
        yield return new WaitForSeconds(0.5f);
        
        BraroLinAnalytics.loginTracking(instance.userProfile.UserName);
        BraroLinAnalytics.startSessionTracking();

        isCheckTimePlayed = true;
    }
}
