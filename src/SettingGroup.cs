/*
 * Runs the slide-out settings panel. On enable it snaps to the hidden position (-534,0,0) and
 * rewinds its tween. The settings button plays the tween toward the shown origin or back, and
 * ignores clicks while a slide is running. The toggle buttons show the current Options values,
 * with the language button on for English.
 */
using UnityEngine;

public class SettingGroup : MonoBehaviour 
{
	public UIToggleButton soundButton;
	public UIToggleButton musicButton;
    public UIToggleButton vibrateButton;
	public UIToggleButton languageButton;
	private bool showing = false;

	public static Vector3 START_SETTING_GROUP_POS = new Vector3(-534, 0, 0);
    public static Vector3 STOP_SETTING_GROUP_POS = new Vector3(0, 0, 0);
	// Use this for initialization
	void Start () 
	{
		UpdateOptionsButtons();
	}
	
	void OnEnable()
	{
        transform.localPosition = START_SETTING_GROUP_POS;
        TweenPosition animation = GetComponent<TweenPosition>();
        animation.from = START_SETTING_GROUP_POS;
        animation.to = STOP_SETTING_GROUP_POS;
        animation.Reset();
        showing = false;
	}
	
	public void UpdateOptionsButtons()
	{
        soundButton.SetActive(Options.options.sound);
        musicButton.SetActive(Options.options.music);
        vibrateButton.SetActive(Options.options.vibrate);
        languageButton.SetActive(string.Compare(Options.options.language, "English") == 0);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void OnSettingTweenFinish()
	{
	}
	
	public void OnSettingButtonClick()
	{
		TweenPosition animation = GetComponent<TweenPosition>();
		// An enabled tween means a slide is still running, so the click is dropped and showing
		// cannot go out of step.
		if (animation.enabled)
		{
			return;
		}
		
		if (showing)
		{
			animation.from = STOP_SETTING_GROUP_POS;
			animation.to = START_SETTING_GROUP_POS;
		}
		else
		{
			animation.from = START_SETTING_GROUP_POS;
			animation.to = STOP_SETTING_GROUP_POS;

			// Only opening the panel is logged, under the parent object's name.
			BraroLinAnalytics.trackEnterScreen(gameObject.transform.parent.name);
		}
		animation.Reset();
		animation.enabled = true;
		
		// Flipped after the tween starts, so showing already means the state at the end of the
		// slide.
		showing = !showing;
		
	}
}
