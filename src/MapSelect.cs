/*
 * Runs the map selection screen and holds the static progress state (gameData, mode, slot, level)
 * that other screens read and write. When enabled it updates the star counter, restarts child
 * slide-in tweens, shows the settings group and rebuilds the row of map buttons from
 * gameData.maps. Each Show/Hide pair swaps this screen with another board by activating one object
 * and deactivating the other, and logs the entered screen to analytics. The inited flag makes
 * OnEnable do nothing until Start has run, because Unity calls OnEnable before Start. gameData
 * must be loaded before the screen is enabled, because UpdateStars reads it.
 */
using UnityEngine;
using MelveLor;
using Stores;

public class MapSelect : MonoBehaviour 
{
	/// <summary>
	/// Indexed by mode; positions 0 to 2 match the CAMPAIGN, HEROIC and IRON constants below.
	/// </summary>
	public static string[] GAME_MODE = {"Campaign","Heroic","Iron"};
	public static int mode = 0;
	public static int EASY = 1;
	public static int NORMAL = 2;
	public static int HARD = 3;
	/// <summary>
	/// The empty first entry lets EASY, NORMAL and HARD (1 to 3) index their names directly.
	/// </summary>
	public static string[] GAME_DIFFICULT = {"","Easy","Normal","Hard"};
	public static int CAMPAIGN = 0;
	public static int HEROIC = 1;
	public static int IRON = 2;

	public static int slot = 0;
	public static int level = 0;
	public static int LEVEL_COUNT = 12;
	public static GameData gameData;
	
	public GameObject mapBoard;
	public GameObject mapGroupPref;
	public GameObject menu;
	public GameObject heroBoard;
	public GameObject techTree;
	public GameObject buttonsGroup;
	public GameObject achievementsBoard;
    public GameObject encyclopediaBoard;
	public GameObject startGroup;	
	
	public GameObject settingGroup;

	public BattleBoard battleBoard;
		
	public Transform markLevel;
	public Transform mapSlots;
	public Transform spawTrans;
	
	public UILabel starText;
	public Achievement achievement;
	/// <summary>
	/// Set by InitMapGroup: the highest enabled map index, or MAP_COUNT once the last map has a
	/// star.
	/// </summary>
	public int maxLevel;

	public bool tween = false;
	
	private static Vector3[] mapPostions = 
	{
		new Vector3(100,200,0),
		new Vector3(300,400,0),
		new Vector3(500,600,0)
	}; 
	
	/// <summary>
	/// False until Start runs, so the engine's first OnEnable returns without touching unset data.
	/// </summary>
	private bool inited = false;
	// Use this for initialization
	void Start () 
	{
		inited = true;
		Time.timeScale = 1f;

		// The engine's own OnEnable call came before inited was set, so Start repeats it by hand.
		OnEnable();
	}
	
	// Update is called once per frame
	void Update () 
	{
        if (Input.GetKeyDown(KeyCode.Escape))
        {
        	// Escape behaves like the home button: it fades out, saves progress and logs out.
        	OnHomeButtonClick();
        }
	}

	void OnEnable() 
	{
		if (!inited) return;
		
		UpdateStars();
		
		if (inited)
		{
			// Reset before Play(true) rewinds each tween, so the slide-in plays from its start on
			// every enable.
			TweenPosition[] ani = GetComponentsInChildren <TweenPosition>();
			foreach (TweenPosition tweener in ani)
			{
				tweener.Reset ();
				tweener.Play(true);
			}
		}
		
		NGUITools.SetActive(settingGroup,true);
		UpdateSlotId();

		BraroLinAnalytics.trackEnterScreen( gameObject.name );
	}

	public void UpdateStars()
	{
		// Friend reward stars are added to both sides; with star 20, reward 3 and STAR_MAX 36 the
		// label reads "23/39".
		starText.text = gameData.star + SocialManager.instance.m_iRewardFriendStar +"/"+ (GameData.STAR_MAX + SocialManager.instance.m_iRewardFriendStar);
	}
	
	void OnDisable() 
	{
		NGUITools.SetActive(settingGroup,false);
	}

	void UpdateSlotId()
	{
		UnitConfig.UpdateUpgradeConfig();
		InitMapGroup();
	}
	void ApplyChangeStatus()
	{
	}

	/// <summary>
	/// For each enabled map index i, reuses the MapGroup at child i of mapSlots or clones a new
	/// one, links it to this screen and the battle board, loads its map data and moves it onto
	/// spawn point i. Disabled maps hide their slot. Example with MAP_COUNT 12 and maps 0 to 4
	/// enabled: maxLevel ends at 4, the marker moves to spawn point 4, and spawn points 4 and up
	/// are deactivated.
	/// </summary>
	void InitMapGroup()
	{
		maxLevel = 0;
		tween = false;
		for (int i=0;i<GameData.MAP_COUNT;i++)
		{
			if (i < GameData.MAP_COUNT && gameData.maps[i] != null && gameData.maps[i].enabled)
			{
				bool needTween = false;
				if (!needTween)
				{
					MapGroup group = null;
					// Reusing an existing child means enabling the screen again does not add
					// duplicate groups.
					if (mapSlots.childCount>i)
					{
						group = mapSlots.GetChild(i).GetComponent<MapGroup>();
					}
					if (group == null)
					{
						group = CreateMap(i);
						// The clone is added as the last child of mapSlots, which is where the
						// next rebuild looks for index i.
						group.transform.parent = mapSlots;
					}
	
					spawTrans.GetChild(i).gameObject.SetActive(true);
					
					group.gameObject.SetActive(true);
					
					group.mapSelect = this;
					group.mapBoard = battleBoard;
					group.SetData(gameData.maps[i]);
					
					// Scale is reset to 1 because assigning a parent keeps the world scale and can
					// change the local scale.
					group.transform.localScale = new Vector3(1f,1f,1f);
					group.transform.position = spawTrans.GetChild(i).position;
					group.index = i;
				}
				
				maxLevel = i;
			}
			else
			{
				if (mapSlots.childCount>i)
				{
					mapSlots.GetChild(i).gameObject.SetActive(false);
				}
				spawTrans.GetChild(i-1).gameObject.SetActive(false);
			}
		}
		
		// Once the last map is reached and starred, maxLevel goes past the end. With MAP_COUNT 12
		// it becomes 12, so spawTrans needs a child at index 12 for the marker lookup below.
		if (maxLevel == GameData.MAP_COUNT-1 && gameData.maps[maxLevel].star>0)
		{
			maxLevel = GameData.MAP_COUNT;
		}
		
		markLevel.position = spawTrans.GetChild(maxLevel).position;
		if (!tween) 
		{
			// tween is still false here, so the marker is shown only while some map is left
			// unfinished.
			markLevel.gameObject.SetActive(maxLevel<GameData.MAP_COUNT);
		}
		for (int i=maxLevel;i<spawTrans.childCount;i++)
		{
			spawTrans.GetChild(i).gameObject.SetActive(false);
		}
	}
	
	void ClearMapSlots()
	{
		for (int i=0;i<mapSlots.childCount;i++)
		{
		}
	}
	
	public void ShowBattleBoard()
	{
		NGUITools.SetActive(battleBoard.gameObject,true);
		NGUITools.SetActive(gameObject,false);
		
		BraroLinAnalytics.trackEnterScreen( battleBoard.gameObject.name );
	}
	
	public void HideBattleBoard()
	{
		NGUITools.SetActive(battleBoard.gameObject,false);
		NGUITools.SetActive(gameObject,true);
	}
	
	/// <summary>
	/// Only clones the prefab; the caller parents the clone and sets it up.
	/// </summary>
	MapGroup CreateMap(int index)
	{
		GameObject clone = GameObject.Instantiate(mapGroupPref) as GameObject;
		
		return clone.GetComponent<MapGroup>();
	}

	void ShowTechTree()
	{
		NGUITools.SetActive(techTree.gameObject,true);
		NGUITools.SetActive(gameObject,false);
		
		BraroLinAnalytics.trackEnterScreen( techTree.gameObject.name );
	}
	
	public void HideTechTree()
	{
		NGUITools.SetActive(techTree.gameObject,false);
		NGUITools.SetActive(gameObject,true);
	}
	
	void ShowHeroBoard()
	{
		NGUITools.SetActive(heroBoard.gameObject,true);
		NGUITools.SetActive(gameObject,false);
		
		BraroLinAnalytics.trackEnterScreen( heroBoard.gameObject.name );
	}
	
	public void HideHeroBoard()
	{
		NGUITools.SetActive(heroBoard.gameObject,false);
		NGUITools.SetActive(gameObject,true);
	}

	public void ShowAchievementsBoard()
	{
		NGUITools.SetActive(achievementsBoard.gameObject,true);
		NGUITools.SetActive(gameObject,false);
		
		BraroLinAnalytics.trackEnterScreen(achievementsBoard.gameObject.name);
	}
	
	public void HideAchievementsBoard()
	{
		NGUITools.SetActive(achievementsBoard.gameObject,false);
		NGUITools.SetActive(gameObject ,true);
	}

    public void ShowEncyclopediaBoard()
    {
        NGUITools.SetActive(encyclopediaBoard.gameObject, true);
        NGUITools.SetActive(gameObject, false);
        
        BraroLinAnalytics.trackEnterScreen(encyclopediaBoard.gameObject.name);
    }

    public void HideEncyclopediaBoard()
    {
        NGUITools.SetActive(encyclopediaBoard.gameObject, false);
        NGUITools.SetActive(gameObject, true);
    }
		
	public void OnHeroButtonClick()
	{
		ShowHeroBoard();
	}
	
	public void OnUpgradeButtonClick()
	{
		ShowTechTree();
	}
    public void OnEncyclopediaButtonClick()
    {
        ShowEncyclopediaBoard();
    }

	public void OnAchievementButtonClick()
	{
		ShowAchievementsBoard();
	}
	
	
	/// <summary>
	/// When a server profile is present, data is saved under that user name; otherwise it goes to
	/// the default file.
	/// </summary>
	public static void SaveData()
	{	
		if ( gameData != null )
		{
			if ( HTTP.instance.userProfile==null )
			{
				GameData.Save( gameData ); // save as default file name
			}
			else
				{
				GameData.Save( gameData,HTTP.instance.userProfile.UserName );	
			}
		}
	}
	
	public void OnHomeButtonClick()
	{
		// nextPanelId tells the loading group which panel to open after the fade.
		LoadingGroup.nextPanelId = 1;
		LoadingGroup.instance.FadeIn();

        HTTP.instance.SaveGameProgress();

        HTTP.instance.Logout();
	}

	public void OnPurchasedButtonClick()
	{
		Debug.Log("restore");
		// Restores store purchases and also asks the server for exchanges that have not been
		// fulfilled yet.
		Purchaser.instance.RestorePurchases();

		HTTP.instance.GetUnfulfilledExchanges();
	}

	/// <summary>
	/// Star tiers are checked in order against stars spent (star minus unused). Each call handles
	/// at most the first incomplete tier and returns, so a player past several thresholds unlocks
	/// only one tier per call.
	/// </summary>
	public void UpdateUseStarAchievement()
	{
		int unusedStars = gameData.GetUnusedStar();
		AchievementData achievements = gameData.achievement;
		if (!achievements.completed[AchievementData.STARRY])
		{
			if (gameData.star - unusedStars >= UnitConfig.achievementValue[AchievementData.STARRY])
			{
				achievements.completed[AchievementData.STARRY] = true;
				achievement.Show(AchievementData.STARRY);
			}
			return;
		}
		
		if (!achievements.completed[AchievementData.SUPPER_MARIO])
		{
			if (gameData.star - unusedStars >= UnitConfig.achievementValue[AchievementData.SUPPER_MARIO])
			{
				achievements.completed[AchievementData.SUPPER_MARIO] = true;
				achievement.Show(AchievementData.SUPPER_MARIO);
			}
			return;
		}
		
		if (!achievements.completed[AchievementData.SUPER_STAR])
		{
			if (gameData.star - unusedStars >= UnitConfig.achievementValue[AchievementData.SUPER_STAR])
			{
				achievements.completed[AchievementData.SUPER_STAR] = true;
				achievement.Show(AchievementData.SUPER_STAR);
			}
			return;
		}
	}
}
