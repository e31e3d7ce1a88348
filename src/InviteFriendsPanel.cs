/*
 * Opening the panel destroys the rows built last time and adds one row per friend from
 * SocialManager, each 60 units below the last. Inviting gathers the ids of the selected rows,
 * clears their selection and sends one app request covering them all.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Lists SocialManager's friends as FriendSelectItems (rebuilt each time the panel opens) and sends
/// an app request to the selected ones.
/// </summary>
public class InviteFriendsPanel : MonoBehaviour
{
    public GameObject friendItemPref;
    public Transform grid;

    public List<FriendSelectItem> FriendList;

    void OnEnable()
    {
        // FriendList is null on the first opening, so there is nothing to destroy.
        if (FriendList != null)
        {
            foreach (FriendSelectItem old in FriendList)
            {
                if (old != null)
                {
                    Destroy(old.gameObject);
                }
            }
        }
        FriendList = new List<FriendSelectItem>();
        foreach (SocialManager.Friend friend in SocialManager.instance.m_Friends)
        {
            GameObject obj = GameObject.Instantiate(friendItemPref) as GameObject;
            obj.name = friend.id;
            obj.transform.parent = grid;
            // Row n sits at y = -60n, so the third friend is at -120.
            obj.transform.localPosition = new Vector3(0, -60 * FriendList.Count, 0);
            FriendSelectItem item = obj.GetComponent<FriendSelectItem>();
            item.FacebookId = friend.id;
            item.SetName(friend.name);
            if (!string.IsNullOrEmpty(friend.avatar))
            {
                item.SetAvatar(friend.avatar);
            }
            FriendList.Add(item);
        }
    }

    public void InviteSelectedFriends()
    {
        List<string> ids = new List<string>();
        foreach (FriendSelectItem item in FriendList)
        {
            // Rows destroyed elsewhere are skipped.
            if (item != null && item.IsSelected)
            {
                ids.Add(item.FacebookId);
                // Deselected so the next invite starts from an empty selection.
                item.setSelect(false);
            }
        }
        // No request is sent when nobody is selected.
        if (ids.Count > 0)
        {
            FB.AppRequest("Come and defend the citadel with me!", ids.ToArray());
        }
    }
}
