/*
 * Runs the friend invite dialog. Start sets inited and calls OnEnable, and each enable after that
 * refreshes the UI. RefreshUI shows the friend count and lights the reward marks for 1, 3, 5 and
 * 10 friends from the current friend reward star value. The close button deactivates the dialog.
 */
using UnityEngine;
using STATUS = SocialManager.ERactionFriendStatus;

public class SocialInviteDialog : MonoBehaviour 
{
	private bool inited = false;
	
	public UISprite friend1Done;
	public UISprite friend3Done;
	public UISprite friend5Done;
	public UISprite friend10Done;
	public UILabel totalFriendCount;
	// Use this for initialization
	void Start () 
	{
		inited = true;
		
		OnEnable();
	}
		
	void OnEnable() 
	{
		if (!inited) return;
		
		RefreshUI();
	}

	// Update is called once per frame
	void Update () 
	{
	}

	void RefreshUI()
	{
		// One entry is taken off the friend list count and the result is clamped at zero; 1 entry
		// shows 0, and 4 entries show 3.
		int friendTotalCounts = SocialManager.instance.m_PlayFriends.Count - 1;
		if( friendTotalCounts < 0 )
		{
			friendTotalCounts = 0;
		}
		
		totalFriendCount.text = friendTotalCounts.ToString(); 
		
		// Marks build up: a value of 5 lights the 1, 3 and 5 marks. Any value that is not exactly
		// 1, 3, 5 or 10, such as 0 or 4, hides every mark.
		if( SocialManager.instance.m_iRewardFriendStar == 1 )
		{
			NGUITools.SetActive( friend1Done.gameObject, true );
			NGUITools.SetActive( friend3Done.gameObject, false );
			NGUITools.SetActive( friend5Done.gameObject, false );
			NGUITools.SetActive( friend10Done.gameObject, false );
		}
		else if( SocialManager.instance.m_iRewardFriendStar == 3 )
		{
			NGUITools.SetActive( friend1Done.gameObject, true );
			NGUITools.SetActive( friend3Done.gameObject, true );
			NGUITools.SetActive( friend5Done.gameObject, false );
			NGUITools.SetActive( friend10Done.gameObject, false );
		}
		else if( SocialManager.instance.m_iRewardFriendStar == 5 )
		{
			NGUITools.SetActive( friend1Done.gameObject, true );
			NGUITools.SetActive( friend3Done.gameObject, true );
			NGUITools.SetActive( friend5Done.gameObject, true );
			NGUITools.SetActive( friend10Done.gameObject, false );
		}
		else if( SocialManager.instance.m_iRewardFriendStar == 10 )
		{
			NGUITools.SetActive( friend1Done.gameObject, true );
			NGUITools.SetActive( friend3Done.gameObject, true );
			NGUITools.SetActive( friend5Done.gameObject, true );
			NGUITools.SetActive( friend10Done.gameObject, true );
		}
		else
		{
			NGUITools.SetActive( friend1Done.gameObject, false );
			NGUITools.SetActive( friend3Done.gameObject, false );
			NGUITools.SetActive( friend5Done.gameObject, false );
			NGUITools.SetActive( friend10Done.gameObject, false );
		}
	}
	
	public void OnCloseBtnClick()
	{
		NGUITools.SetActive( gameObject, false );
	}
	
	public void OnInviteBtnClick()
	{
	}
}
