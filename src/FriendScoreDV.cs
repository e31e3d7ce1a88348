/*
 * Fills one row of a friends score list and places it 45 units below the previous row.
 */
using UnityEngine;

public class FriendScoreDV : MonoBehaviour
{
	
	public UILabel m_FriendRank;
	public UILabel m_FriendName;
	public UILabel m_FriendScore;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void Set(int idx, string rank, string name, string score, bool isMe)
	{
		// The row index sets the height: idx 2 gives y = -100 - 90 = -190.
		Vector3 tPos = new Vector3(36.0f, -100.0f - 45.0f * idx, 0.0f);
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = tPos;
		
		m_FriendRank.text = rank;
		m_FriendName.text = name;
		m_FriendScore.text = score;
		
		// Only the player's own row turns red. Other rows keep whatever colour their labels
		// already had.
		if (isMe) {
			m_FriendRank.color = new Color(1, 0, 0);
			m_FriendName.color = new Color(1, 0, 0);
			m_FriendScore.color = new Color(1, 0, 0);
		}
	}
}
