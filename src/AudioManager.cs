/*
 * Applies the saved options to this object: the sound option turns every child UIButtonSound on or
 * off, and the music option enables or disables the attached AudioSource.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

    public static Dictionary<string, AudioClip> audioClips = new Dictionary<string,AudioClip>();
    public static Dictionary<string, int> audioPlaying = new Dictionary<string, int>();
	void Start () {
        StartCoroutine(UpdateSoundManager());
        UpdateMusic();
	}
    IEnumerator UpdateSoundManager()
    {
        // Button sounds are switched a tenth of a second after Start rather than at once.
        yield return new WaitForSeconds(0.1f);
        UpdateSound();
    }
	// Update is called once per frame
	void Update () {
	}

    public void UpdateSound()
    {
        UIButtonSound[] soundButtons = gameObject.GetComponentsInChildren<UIButtonSound>(true);
        bool sound = false;
        // When no options are loaded, both sound and music stay off.
        if (Options.options != null)
        {
            sound = Options.options.sound;
        }
        foreach (UIButtonSound soundButton in soundButtons)
        {
            soundButton.enabled = sound;
        }

    }

    public void UpdateMusic()
    {
        bool music = false;
        if (Options.options != null)
        {
            music = Options.options.music;
        }
        GetComponent<AudioSource>().enabled = music;
    }
}
