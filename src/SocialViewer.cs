using UnityEngine;

public class SocialViewer : MonoBehaviour {

    public UIButton m_FBConnect;
    public GameObject m_FriendList;
    public GameObject friendDVPrefabs;
    public GameObject friendListRoot;
    public GameObject inviteFriendDialog;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    // The connect button shows until signed in, then the friends' leaderboard for the board's level and mode.
    public void CheckFBUI()
    {
        bool loggedIn = Facebook.Unity.FB.IsLoggedIn;
        NGUITools.SetActive(m_FBConnect.gameObject, !loggedIn);
        NGUITools.SetActive(m_FriendList, loggedIn);
        if (loggedIn) {
            RefreshFriendScore(MapSelect.level, MapSelect.mode);
        }
    }

    void OnEnable()
    {
        SocialManager.instance.m_SocialViewer = this;
        NGUITools.SetActive(inviteFriendDialog, false);      
    }
    
    public void OnConnectBtnClick()
    {
        SocialManager.instance.OnConnectBtnClick();
    }

    public void OnShowInviteBtnClick()
    {
        NGUITools.SetActive(inviteFriendDialog, true);
    }

    public void RefreshFriendScore(int level, int mode)
    {
        Debug.Log("RefreshFriendScore : " + level + " " + mode);
        // Clean
        int finalLevel = level*3 + mode;
        // Old rows are destroyed before the range check, so an out-of-range level leaves the list
        // empty.
        foreach (Transform t in this.friendListRoot.transform)
        {
            GameObject.Destroy(t.gameObject);
        }

        if (finalLevel >= SocialManager.max_level) return;

        SocialManager.instance.SortByLevel(finalLevel);

        bool lateAdded = false;
        int friendIdx = 0;
        int idx = 0;
        SocialManager.PlayFriend myFriend = null;
        // If no entry has isMe set, myFriend stays null and idx stays 0.
        for(int i=0;i<SocialManager.instance.m_PlayFriends.Count;i++) {
            if (SocialManager.instance.m_PlayFriends[i].isMe) {
                myFriend = SocialManager.instance.m_PlayFriends[i];
                idx = i;
            }
        }

        foreach(SocialManager.PlayFriend f in SocialManager.instance.m_PlayFriends) 
        {
            Debug.Log("Start Create DV for : " + f.GetString());
            GameObject newFriend = Instantiate(friendDVPrefabs) as GameObject;
            newFriend.transform.parent = this.friendListRoot.transform;
            newFriend.name = string.Format("{0:D4}_FriendDV", friendIdx);

            FriendScoreDV dv = newFriend.GetComponent<FriendScoreDV>();

            // When the player ranks below the top nine, row 8 is overwritten to read "..." and row
            // 9 shows the player with their real rank, idx+1; a player ninth keeps row 8.
            if (!lateAdded && friendIdx == 8 && !f.isMe) {
                dv.Set(friendIdx, "...", string.Empty, string.Empty, false);
            }

            // The row-9 branch reads myFriend and assumes the player is in the list. Once the
            // player's own row has been drawn earlier, lateAdded is set and this substitution is
            // skipped; after it, the list ends.
            else if (!lateAdded && friendIdx == 9) { 
                dv.Set(friendIdx, (idx+1).ToString("00"), myFriend.name, myFriend.scores[finalLevel].ToString(), true);        
                break;
            }
            else {
                dv.Set(friendIdx, (friendIdx+1).ToString("00"), f.name, f.scores[finalLevel].ToString(), f.isMe);    
            }

            if (f.isMe) {
                lateAdded = true;
            }

            friendIdx++;
            Debug.Log("Finish Create DV for : " + f.GetString());
        }
    }
}
