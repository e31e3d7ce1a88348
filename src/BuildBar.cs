/*
 * Shows a fill bar over a world position that fills up over the countdown given to SetTime, then
 * destroys itself when the time runs out.
 */
using UnityEngine;

public class BuildBar:MonoBehaviour {
	public UISprite bar;
	private float percent = 0;
	private int height;
    private float time;
    public Vector3 worldPos;
    public UIRoot root;
    private int maxTime;

	void Start () {

		transform.localScale = new Vector3(1,1,1);
		height = root.manualHeight;
		SetPercent(0);
		UpdatePostiton();
	}
    void Update() {
        time -= Time.deltaTime;
        if (time <= 0)
        {
            Destroy(gameObject);
        }
        else
        {
            // With 5 of 10 seconds left this gives 0.5.
            SetPercent(1 - time / maxTime);
        }
        
        UpdatePostiton();
    }

	private void UpdatePostiton(){
        Vector3 pos = Camera.main.WorldToScreenPoint(worldPos);
		// Converts screen pixels to UIRoot units. With manualHeight 720 on a 1080 pixel screen, y
		// 540 maps to 360 plus the 10 unit lift.
		transform.localPosition = new Vector3(pos.x * height / Screen.height, pos.y * height / Screen.height + 10f, 0);
	}

	public void SetPercent(float percent){
		this.percent = percent;
		bar.fillAmount = percent;
	}

    public void SetTime(int time)
    {
        this.time = time;
        this.maxTime = time;
    }
}
