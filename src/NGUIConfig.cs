using UnityEngine;

public class NGUIConfig : MonoBehaviour 
{
    /// <summary>
    /// These stay 0 until Start finds a UIRoot.
    /// </summary>
    public static float SCREEN_WIDTH = 0f;
    public static float SCREEN_HEIGHT = 0f;

    private UIRoot root;

	// Use this for initialization
	void Start () {	
	    root = GetComponent<UIRoot>();
        if (root != null)
        {
            SCREEN_HEIGHT = root.manualHeight;

            // Width follows the screen aspect at the root's fixed height: 1920x1080 with
            // manualHeight 640 gives about 1138.
            SCREEN_WIDTH = (float)Screen.width / (float)Screen.height * SCREEN_HEIGHT;
        }
	}
	
	// Update is called once per frame
	void Update () {
			
	}
}
