/*
 * Displays achievement popups one at a time by fading a TweenAlpha in and then out. Show either
 * starts a popup or queues its id in waiting. OnTweenFinish moves status from fade-in to fade-out
 * to idle (0), then shows the next queued id or deactivates the object when none remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * Achievement View
 * When an achievement is unlocked, show a message on the screen.
 * Show messages one by one.
 * When a message is showing, queue the new one and show it after the current one fades out.
 * 
 * */
public class Achievement : MonoBehaviour
{
    public UILabel nameLabel;
    public UISprite icon;
    public UILabel description;
    private TweenAlpha tweenAlpha;
    private ArrayList waiting = new ArrayList();
    private static int FADE_IN = 1;
    private static int FADE_OUT = 2;
    /// <summary>
    /// Starts as FADE_IN rather than 0, so Show calls that arrive before Start only queue their
    /// ids, since tweenAlpha is not set until Start runs.
    /// </summary>
    private int status = FADE_IN;
    
	// Use this for initialization
	void Start ()
    {
        tweenAlpha = GetComponent<TweenAlpha>();
        tweenAlpha.onFinished = OnTweenFinish;

        // Marks the view idle, then shows the first id queued before initialization.
        status = 0;        

        if (waiting.Count > 0)
        {
            int id = (int)waiting[0];
            waiting.RemoveAt(0);
            Show(id);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {	
	}

    private void FadeIn()
    {
        status = FADE_IN;
        tweenAlpha.from = 0;
        tweenAlpha.to = 1.0f;
        tweenAlpha.Reset();
        tweenAlpha.Play(true);
    }

    private void FadeOut()
    {
        status = FADE_OUT;
        tweenAlpha.from = 1.0f;
        tweenAlpha.to = 0;
        tweenAlpha.Reset();
        tweenAlpha.Play(true);
    }

    public void Show(int id)
    {
        if (!gameObject.activeSelf)
        {
            NGUITools.SetActive(gameObject, true);
        }

        if (status == 0)
        {
            nameLabel.text = GameLocalization.Get(UnitConfig.GetAchievementName(id));            
            description.text = GameLocalization.Get(UnitConfig.GetAchievementDescription(id));
            // Sprites are named by id plus one, so id 0 uses sprite "1".
            icon.spriteName = "" + (id + 1);

            FadeIn();

            BraroLinAnalytics.achievementCompleteTracking(UnitConfig.GetAchievementName(id), UnitConfig.GetAchievementDescription(id));
        }
        else
        {                    
            waiting.Add(id);
        }
    }

    /// <summary>
    /// Runs each time a fade ends, and a finished fade-in immediately starts the fade-out.
    /// </summary>
    private void OnTweenFinish(UITweener tweener)
    {
        if (status == FADE_IN)
        {
            FadeOut();
        }
        else if (status == FADE_OUT)
        {
            status = 0;

            if (waiting.Count > 0)
            {
                int id = (int)waiting[0];
                waiting.RemoveAt(0);
                // Show sees status 0 here, so it displays this id instead of queueing it again.
                Show(id);
            }
            else
            {
                NGUITools.SetActive(gameObject, false);
            }
        }
    }

    IEnumerator Hide()
    {
        // Deactivates after a fixed three seconds, apart from the tween, then shows the next
        // queued id.
        yield return new WaitForSeconds(3.0f);
        gameObject.SetActive(false);

        if (waiting.Count > 0)
        {
            int id = (int)waiting[0];
            waiting.RemoveAt(0);
            Show(id);
        }
    }
}
