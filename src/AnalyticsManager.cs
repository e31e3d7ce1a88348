/*
 * Keeps one component alive across scene loads and exposes it through the static instance.
 */
using UnityEngine;

public class AnalyticsManager : MonoBehaviour {

    public static AnalyticsManager instance;
	// Use this for initialization
	void Start () {
        DontDestroyOnLoad(gameObject);
        instance = this;
	}

   

}
