/*
 * Runs the in-game pause menu. Restart and menu buttons start a fade through the loading group to
 * different panels. Resume hides the menu, and the cheat button hides it and shows the result
 * board with true. Sound, music and vibrate buttons flip the shared Options flags, do nothing if
 * Options is not loaded, and refresh audio where needed.
 */
using UnityEngine;
using UInt = System.UInt32;

public class MenuIngame : MonoBehaviour 
{
	public AudioManager audioManager;
	public GameManager gameManager;
	
	public UIToggleButton soundButton;
	public UIToggleButton musicButton;
	public UIToggleButton vibrateButton;
	// Use this for initialization
	void Start () 
	{
		UpdateOptionsButtons();

        audioManager.UpdateSound();
        audioManager.UpdateMusic();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
		
	public void OnRestartButtonClick()
	{
        // Ignored while the loading overlay is active, so repeated taps cannot start a second
        // fade; panel 8 is the restart target.
        if (LoadingGroup.instance != null && LoadingGroup.instance.gameObject.activeSelf) return;
		
        LoadingGroup.nextPanelId = 8;
		LoadingGroup.instance.FadeIn();
	}

    public void OnMenuButtonClick()
    {
        if (LoadingGroup.instance != null && LoadingGroup.instance.gameObject.activeSelf) return;

        // Same guard; panel 2 is the target for returning to the menu.
        LoadingGroup.nextPanelId = 2;
        LoadingGroup.instance.FadeIn();
    }
		
	public void OnResumeButtonClick()
	{
		gameManager.HideMenuIngame();
	}
	
	public void OnCheatButtonClick()
	{
		gameManager.HideMenuIngame();
		gameManager.ShowResultBoard(true);
	}
	
	public void OnSoundButtonClick()
	{
		if (Options.options==null) return;
		Options.options.sound = !Options.options.sound;
		audioManager.UpdateSound();
	}
	
	public void OnMusicButtonClick()
	{
		if (Options.options==null) return;
		Options.options.music = !Options.options.music;
		audioManager.UpdateMusic();
	}

    public void OnVibrateButtonClick()
    {
        if (Options.options == null) return;
        // Vibrate has no audio side, so only the flag changes.
        Options.options.vibrate = !Options.options.vibrate;
	}
	
	public void UpdateOptionsButtons()
	{
        if (Options.options == null) return;
        soundButton.SetActive(Options.options.sound);
        musicButton.SetActive(Options.options.music);
        vibrateButton.SetActive(Options.options.vibrate);
	}
}
