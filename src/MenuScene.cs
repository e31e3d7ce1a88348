/*
 * Prepares the menu scene. It loads unit config and saved game data once per process, creates the
 * HTTP object if none exists, and instantiates the store manager prefab if it is missing. Options
 * are built from PlayerPrefs with defaults on first load. Options and game data are saved on pause
 * and on quit, and the language button switches GameLocalization between two languages.
 */
using UnityEngine;
using UInt = System.UInt32;
using Stores;
using MelveLor;

public class MenuScene : MonoBehaviour 
{
	public GameObject analyticsPrefab;
	public GameObject storekitManagerPref;
	public GameObject socialManagerPref;
	
	public AudioManager audioManager;
	
	public MapSelect mapSelect;
	public TechTree techTree;
	
	public GameData gameData;	
			
	// Use this for initialization
	void Start () 
	{
		// loadedData is static, so it lasts across scene reloads; returning to the menu does not
		// replace the in-memory MapSelect.gameData with the saved copy.
		if ( loadedData == false )
		{
			UnitConfig.LoadConfig();
			LoadGameData();
        }
      	
		if (HTTP.instance==null)
		{
			GameObject http = new GameObject("HTTP");
			http.AddComponent<HTTP>();
		}
        else
        {
            // An HTTP object left by an earlier scene is kept and only re-links to this scene's
            // loading bar.
            HTTP.instance.FindNetworkLoadingBar();
		}


        if (MyStoreKitGUIManager.instance == null )
        {
			GameObject.Instantiate( storekitManagerPref );
        }
	}

	private static bool loadedData = false;
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public static void SaveOptions()
	{
		PlayerPrefs.SetInt("sound",Options.options.sound?1:0);
		PlayerPrefs.SetInt("music",Options.options.music?1:0);
        PlayerPrefs.SetInt("vibrate", Options.options.vibrate ? 1 : 0);
		PlayerPrefs.SetString("Language",Options.options.language);
	}
	
	public void LoadGameData()
	{
		if ( loadedData == false )
		{
			MapSelect.gameData = GameData.Load();
			
			if (Options.options==null)
			{
				Options.options = new Options();
				// When a key is absent, sound and music default to on (1), vibrate to off (0) and
				// language to English.
				Options.options.sound = PlayerPrefs.GetInt("sound",1)>0;
				Options.options.music = PlayerPrefs.GetInt("music",1)>0;
                Options.options.vibrate = PlayerPrefs.GetInt("vibrate", 0) > 0;
				Options.options.language = PlayerPrefs.GetString("Language","English");
	
				GameLocalization.language = Options.options.language;
			}
	
			loadedData = true;
		}
	}
	
	public void OnCheckFiendRewardComplete()
	{
		if( mapSelect.gameObject.activeSelf == true )
		{
			mapSelect.UpdateStars();
		}
		
		if( techTree.gameObject.activeSelf == true )
		{
			techTree.UpdateData();
		}
	}
	
	public void OnSoundButtonClick()
	{
		Options.options.sound = !Options.options.sound;
		audioManager.UpdateSound();
	}
	
	public void OnMusicButtonClick()
	{
		Options.options.music = !Options.options.music;
		audioManager.UpdateMusic();
	}

    public void OnVibrateButtonClick()
    {
        Options.options.vibrate = !Options.options.vibrate;
    }
	
	void OnApplicationPause(bool pause)
	{
		// Saving happens only when the app goes into the background, not when it resumes.
		if( pause )
		{
			Debug.Log("Save Data pause");
			
			if (Options.options!=null)
			{
				SaveOptions();
			}
			
			if( MapSelect.gameData != null )
			{
				MapSelect.SaveData();
			}
		}
	}
	
	void OnApplicationQuit()
	{
		Debug.Log("Save Data Quit");
			
		if (Options.options!=null)
		{
			SaveOptions();
		}
		
		if( MapSelect.gameData != null )
		{
			MapSelect.SaveData();
		}
	}
	
	public void OnChangeLanguageButtonClick()
	{
    	// Any language other than English, including unknown values, switches to English; English
    	// switches to Chinese.
    	if (string.Compare( Options.options.language, "English" ) == 0)
    	{
    		Options.options.language = "Chinese";
    	}
    	else
    	{
    		Options.options.language = "English";
    	}
    	GameLocalization.language = Options.options.language;
	}
}
