using UnityEngine;

public class LoadingIcon : MonoBehaviour {
    float time;
    float angle;

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
        // Time starts at zero, so the first frame turns the icon at once.
        time -= Time.deltaTime;
        if (time < 0f) {
            // Each step is 30 degrees every 0.1 seconds, so twelve steps make a full turn in 1.2
            // seconds. A long frame still advances only one step.
            angle -= 30f;
            transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
            time = 0.1f;
        }
    }
}
