/*
 * Loads the scene named by nextScene asynchronously, checks every 0.1 seconds whether loading is
 * done, and destroys this object once it finishes.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour {

    public static string nextScene = "defence";
    public int progress = 0;

    private AsyncOperation async;

	void Start () {
        StartCoroutine(LoadLevelWidthProgress());
	}
    IEnumerator LoadLevelWidthProgress() {
        async = Application.LoadLevelAsync(nextScene);
        while (!async.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }
        Destroy(gameObject);
    }
    void Update()
    {
        progress+=10;
        if (progress > 100)
        {
            progress = 100;
        }
    }
    void OnGUI()
    {
        // The debug label shows the load operation's own progress from 0 to 1, not the progress
        // field.
        GUI.Label(new Rect(100, 100, 100, 100), "" + async.progress);
    }
}
