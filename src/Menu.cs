/*
 * Runs the title menu and stores itself as the static Instance in Start. On enable it hides the
 * logo and restarts its child slide-in tweens. The start button opens the login panel when no
 * saved token exists, or else asks the server to check the profile for that token. Escape ends the
 * analytics session and quits.
 */
using UnityEngine;
using MelveLor;

public class Menu : MonoBehaviour 
{
	public static Menu Instance;
	
	public AccountBoard accountBoard;

	public static int slot = 0;
	
	public GameObject startButton;
	public GameObject creditButton;
	public GameObject logo;
	
	public MapSelect mapSelect;
	
	string filePath;
	public UISprite background;
	public Transform slotsGroup;
	private GameObject[] deleteButtons;
	private GameObject[] slotButtons;
	
	public GameObject deletePopup;
	
	public SettingGroup settingGroup;

	public UIToggleButton soundButton;
	public UIToggleButton musicButton;
		
	private int deleteSlotId;

	public GameData gameData;
	
	private bool inited = false;
	
	// Use this for initialization
	void Start () 
	{		
		Instance = this; 
		inited = true;
	
		
		// The first engine OnEnable ran before inited was set, so Start runs it again.
		OnEnable();
	}

	public void OnEnable() 
	{
		if (inited)
		{
			logo.SetActive(false);
			TweenPosition[] ani = GetComponentsInChildren <TweenPosition>();
			foreach (TweenPosition tweener in ani)
			{
				tweener.Reset ();
				tweener.Play(true);
			}			
		}
	}
	
	public void OnStartButtonClick( GameObject button )
	{
        // A missing or empty stored token hides the start button and opens the login panel instead
        // of a profile check.
        string tokenId = PlayerPrefs.GetString("brarolin", null);

        if (string.IsNullOrEmpty(tokenId))
        {
            startButton.SetActive(false);
            LoginBrarolinScr.gI().Show();
        }
        else
        {
            HTTP.instance.CheckUserProfile(tokenId);
            Out.Log("GetProfile");
        }
	}
	
	public void OnCloseButtonClick( GameObject button )
	{
		startButton.SetActive(true);
		creditButton.SetActive(true);
	}

	void Update () 
	{
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BraroLinAnalytics.endSessionTracking();
            Application.Quit();
        }
	}
	
	public void OnShowLogo()
	{
		logo.SetActive(true);
	}
}
