/*
 * Keeps the game's social state in one persistent object: a friend list read from Facebook and a
 * leaderboard list returned by a score server. The connect button starts a chain of calls: login,
 * a Graph call for the player, another for their friends, then a coroutine. That coroutine posts
 * the player's per-level scores and friend ids and replaces m_PlayFriends with the server's JSON
 * reply. After the reply it computes the friend reward and asks the registered SocialViewer to
 * redraw. Callers reach it through the static instance, which creates the object on first use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using LitJson;


public class SocialManager : MonoBehaviour {

    public enum ERactionFriendStatus { }

    /// <summary>
    /// Holds one Graph friend; OnConnectBtnClick fills id and name only, so avatar stays null.
    /// </summary>
    public class Friend
    {
        public string id;
        public string name;
        public string avatar;

        public Friend() {
        }

        public string GetString()
        {
            return string.Format("[{0}, {1}, {2} ]", this.id, this.name, this.avatar);
        }
    }

    public class PlayFriend
    {
        public string id;
        public string name;
        public string avatar;
        public bool isMe;
        /// <summary>
        /// Sized max_level so that every slot below 90 has room; a PlayFriend built with the
        /// constructor starts with all zeros.
        /// </summary>
        public int[] scores = new int[max_level];

        public PlayFriend() {
        }

        public string GetString()
        {
            return string.Format("[{0}, {1}, {2} ]", this.id, this.name, this.avatar);
        }
    }

    /// <summary>
    /// Upper bound on score slots; SortByLevel and the viewer skip any slot at or above it.
    /// </summary>
    public const int max_level = 90;

    string m_EGServerURL = "http://203.0.113.18/KRC/index.php";
    public MenuScene menuScene;

    // Singleton
    internal static SocialManager mInst = null;

    /// <summary>
    /// Reward tier set by CheckFriendReward, one of 1, 3, 5 or 10 once earned.
    /// </summary>
    public int m_iRewardFriendStar = 0;

    public List<Friend> m_Friends = new List<Friend>();
    public List<PlayFriend> m_PlayFriends = new List<PlayFriend>();

    public SocialViewer m_SocialViewer;

    /// <summary>
    /// Counts leaderboard rows less one, and each later check overwrites the earlier ones, so the
    /// highest tier reached wins. 4 rows give count 3 and reward 3; 12 rows give 10. With fewer
    /// than 2 rows the previous value stays. menuScene must be assigned before this runs.
    /// </summary>
    public void CheckFriendReward()
    {
        int count = m_PlayFriends.Count-1;

        if (count >= 1) {
            m_iRewardFriendStar = 1;
        }
        if (count >= 3) {
            m_iRewardFriendStar = 3;
        }
        if (count >= 5) {
            m_iRewardFriendStar = 5;
        }
        if (count >= 10) {
            m_iRewardFriendStar = 10;
        }

        menuScene.OnCheckFiendRewardComplete();
    }

    /// <summary>
    /// Creates a persistent object carrying this component when none exists yet; Start also stores
    /// itself, so a manager placed in a scene becomes the instance once started.
    /// </summary>
    public static SocialManager instance
    {
        get
        {
            if (mInst == null)
            {
                GameObject managerObject = new GameObject("__EGSocialManager");
                DontDestroyOnLoad(managerObject);
                mInst = managerObject.AddComponent<SocialManager>();
            }        
            return mInst;
        }
    }

    /// <summary>
    /// Orders m_PlayFriends in place by the given slot, highest score first; a slot at or past
    /// max_level leaves the order untouched.
    /// </summary>
    public void SortByLevel(int level)
    {
        if (level >= max_level) {
            return;
        }
        m_PlayFriends.Sort(delegate(PlayFriend a, PlayFriend b) {
            return b.scores[level].CompareTo(a.scores[level]);
        });
    }

    // Use this for initialization
    void Start () {
        StartCoroutine(InitFB());

        // Registers this component as the singleton and keeps it alive across scene loads; InitFB
        // only yields one frame.
        mInst = this;
        DontDestroyOnLoad(this.gameObject);
    }

    IEnumerator InitFB()
    {
        yield return null;  
    }

    // Update is called once per frame
    void Update () {
    
    }

    /// <summary>
    /// m_SocialViewer is set by SocialViewer.OnEnable, so nothing is redrawn until a viewer has
    /// been enabled.
    /// </summary>
    public void RefreshLeaderBoard()
    {
        if (m_SocialViewer) {
            m_SocialViewer.CheckFBUI();
        }
    }

    // UI stuff

    // Signs in with the friends permission, reads me and my friends, sends my scores to the friends' score
    // server (the setting EG_SERVER_URL points at another one) and fills the leaderboard from its rows.
    public void OnConnectBtnClick()
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, delegate(ILoginResult login) {
            // The login callback returns here when sign-in did not succeed, so no Graph calls
            // follow.
            if (!FB.IsLoggedIn) {
                return;
            }
            FB.API("me", HttpMethod.GET, delegate(IGraphResult me) {
                FB.API("me/friends", HttpMethod.GET, delegate(IGraphResult friends) {
                    m_Friends.Clear();
                    // Each entry of the response's data list is a dictionary with id and name
                    // strings; the list is rebuilt from scratch on every connect.
                    foreach (object o in friends.ResultDictionary["data"] as List<object>) {
                        Dictionary<string, object> f = o as Dictionary<string, object>;
                        m_Friends.Add(new Friend { id = (string)f["id"], name = (string)f["name"] });
                    }
                    StartCoroutine(SendScores((string)me.ResultDictionary["id"], (string)me.ResultDictionary["name"]));
                });
            });
        });
    }

    // My score at level*3+mode is the map's campaign, heroic or iron value.
    IEnumerator SendScores(string myId, string myName)
    {
        int[] scores = new int[max_level];
        // The map index times three plus the mode constant gives the slot, so map 2 uses slots
        // from 6 upward.
        for (int level = 0; level < GameData.MAP_COUNT; level++) {
            MapData map = MapSelect.gameData.maps[level];
            scores[level*3 + MapSelect.CAMPAIGN] = map.campaign;
            scores[level*3 + MapSelect.HEROIC] = map.heroic;
            scores[level*3 + MapSelect.IRON] = map.iron;
        }
        List<string> ids = new List<string>();
        foreach (Friend f in m_Friends) {
            ids.Add(f.id);
        }

        WWWForm form = new WWWForm();
        form.AddField("id", myId);
        form.AddField("name", myName);
        // Scores and friend ids travel as comma-separated lists in the form fields scores and
        // friends.
        form.AddField("scores", string.Join(",", scores));
        form.AddField("friends", string.Join(",", ids.ToArray()));
        // A non-empty EG_SERVER_URL environment variable replaces the built-in endpoint; an unset
        // or empty one falls back to m_EGServerURL.
        string url = Environment.GetEnvironmentVariable("EG_SERVER_URL");
        WWW www = new WWW(string.IsNullOrEmpty(url) ? m_EGServerURL : url, form);
        yield return www;

        // On a network error the old leaderboard, reward and view are left unchanged.
        if (www.error != null) {
            Debug.Log("WWW Error: " + www.error);
            yield break;
        }
        m_PlayFriends.Clear();
        // The reply must be a JSON array of objects with PlayFriend fields; the row whose id
        // matches the player's is flagged isMe.
        foreach (PlayFriend f in JsonMapper.ToObject<PlayFriend[]>(www.text)) {
            f.isMe = f.id == myId;
            m_PlayFriends.Add(f);
        }
        CheckFriendReward();
        RefreshLeaderBoard();
    }
}
