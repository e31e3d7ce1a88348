using UnityEngine;

public class EGVanishComponent : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Renderer.material clones the material, so each object keeps its own start time.
		GetComponent<Renderer>().material.SetFloat("_startTime", Time.timeSinceLevelLoad);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
