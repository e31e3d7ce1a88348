/*
 * Controls the main camera's height and ground position. The desktop scroll wheel and a two-finger
 * pinch zoom by changing y between minimumY and a maximum chosen from the screen aspect, and a
 * drag pans in x and z. After every move, UpdatePosition pushes the camera back inside the map
 * bounds and has GameManager reposition its boards and incoming-group markers, so any new camera
 * movement should end with that call.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public GameManager gameManager;

    private bool touchDown;
    private Vector3 mousePos;

    private float minimumY = 120f;
    private float maximumY = 220f;

    private float maximumYAt3x2 = 215f;
    private float maximumYAt16x9 = 183f;
    private float zoomZ = 4;

    private float speed = 20f;

    private static int MAX_Z = 100;
    private static int MIN_Z = -90;
    private static int MAX_X = 100;
    private static int MIN_X = -100;


    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        float screenRatio = Screen.width * 1.0f / Screen.height;

        // Interpolates the top height by aspect: at 3:2 (1.5) it is 215, and at 16:9 (about 1.778)
        // the factor is 0.278 / 0.275, about 1.01, giving about 183. Ratios outside that range
        // extrapolate.
        maximumY = (maximumYAt3x2 - (screenRatio - 1.5f) / 0.275f * (maximumYAt3x2 - maximumYAt16x9));


        Vector3 pos = Camera.main.transform.position;
        pos.y = maximumY;
        Camera.main.transform.position = pos;

        UpdatePosition();
    }
    void Update()
    {	
		if (SystemInfo.deviceType == DeviceType.Desktop)
		{
			if (Input.GetAxis("Mouse ScrollWheel") != 0)
			{			
				Vector3 v = Camera.main.transform.position + new Vector3(0, -speed * Input.GetAxis("Mouse ScrollWheel"), 0);
				if (v.y > maximumY)
					v.y = maximumY;
				
				if (v.y < minimumY)
					v.y = minimumY;
				
				Camera.main.transform.position = v;
				UpdatePosition();
			}
		}
	

        // Any two-finger touch cancels a pan so the pinch does not also drag the view.
        if (Input.touchCount >= 2)
        {
            touchDown = false;
            
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    Vector2 fingerGap = Input.GetTouch(0).position - Input.GetTouch(1).position;
                    // This is the finger gap one frame earlier, taken from the positions minus
                    // deltaPosition; fingers spreading by 40 pixels give a zoomSpeed of 40 and
                    // lower the camera by 20.
                    Vector2 lastFingerGap = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);

                    float zoomSpeed = fingerGap.magnitude - lastFingerGap.magnitude;

                    Vector3 v = Camera.main.transform.position + new Vector3(0, -zoomSpeed / 2, 0);
                    if (v.y > maximumY)
                        v.y = maximumY;

                    if (v.y < minimumY)
                        v.y = minimumY;

                    Camera.main.transform.position = v;
                    UpdatePosition();
                }
            }
        }

    }

    public void OnMouseDown()
    {
        touchDown = true;
        mousePos = Input.mousePosition;
    }

    public void OnMouseDrag()
    {
		if (Input.touchCount >= 2) {
			return;
		}
		 
        if (touchDown)
        {          
            // Both points are unprojected at a depth equal to the camera height, and the camera
            // moves by the opposite x/z delta so the ground stays under the pointer; mousePos
            // advances only after a real move.
            Vector3 nowMousePos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.transform.position.y));
            Vector3 deltaPos = nowMousePos - Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, Camera.main.transform.position.y));
            if (deltaPos != Vector3.zero)
            {
                deltaPos = new Vector3(-deltaPos.x, 0, -deltaPos.z);
                Camera.main.transform.position += deltaPos;
                UpdatePosition();
                mousePos = Input.mousePosition;
            }           
           
        }
    }

    private void UpdatePosition()
    {
        Vector3 direction;
        RaycastHit hit;
        // Rays through the midpoints of the top, bottom, left and right screen edges find where
        // the view meets the ground within 600 units. If that point lies beyond a bound, the
        // camera shifts back by the overshoot; for example, a top hit at z 110 moves it 10 toward
        // -z. An edge ray that hits nothing leaves that side unchecked.
        Vector3 p = new Vector3(Screen.width / 2, Screen.height, 0);
        direction = Camera.main.ScreenPointToRay(p).direction;
        if (Physics.Raycast(Camera.main.transform.position, direction, out hit, 600))
        {
            if (hit.point.z > MAX_Z)
            {
                Camera.main.transform.position -= new Vector3(0, 0, hit.point.z - MAX_Z);
            }
        }

        p = new Vector3(Screen.width / 2, 0, 0);
        direction = Camera.main.ScreenPointToRay(p).direction;
        if (Physics.Raycast(Camera.main.transform.position, direction, out hit, 600))
        {
            if (hit.point.z < MIN_Z)
            {
                Camera.main.transform.position -= new Vector3(0, 0, hit.point.z - MIN_Z);
            }
        }

        p = new Vector3(0, Screen.height / 2, 0);
        direction = Camera.main.ScreenPointToRay(p).direction;
        if (Physics.Raycast(Camera.main.transform.position, direction, out hit, 600))
        {
            if (hit.point.x < MIN_X)
            {
                Camera.main.transform.position -= new Vector3((hit.point.x - MIN_X), 0, 0);
            }
        }

        p = new Vector3(Screen.width, Screen.height / 2, 0);
        direction = Camera.main.ScreenPointToRay(p).direction;
        if (Physics.Raycast(Camera.main.transform.position, direction, out hit, 600))
        {
            if (hit.point.x > MAX_X)
            {
                Camera.main.transform.position -= new Vector3((hit.point.x - MAX_X), 0, 0);
            }
        }
        gameManager.UpdateBoardPostion();
        gameManager.UpdateIncommingGroup();
    }

    public void OnMouseUp()
    {
        touchDown = false;
    }
}
