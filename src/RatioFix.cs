using UnityEngine;

public class RatioFix : MonoBehaviour {

    void Awake()
    {
        Do();
    }

    void Do()
    {
        float wi = Screen.width;
        float he = Screen.height;

        float t = wi * 9 / (he * 16);

        foreach (Camera cam in Camera.allCameras)
        {
            if(cam.name != "CameraBakGrou")
            {
                if (t < 1)
                {
                    Rect rect = cam.rect;
                    rect.width = 1;
                    rect.height = t;
                    rect.x = 0;
                    rect.y = (1 - t) / 2;
                    cam.rect = rect;
                }
                else
                {
                    float wi2 = 1 / t;
                    Rect rect = cam.rect;
                    rect.width = wi2;
                    rect.height = 1;
                    rect.x = (1 - wi2) / 2;
                    rect.y = 0;
                    cam.rect = rect;
                }
            }
            else
            {
                Out.Log("find camera");
            }
        }
    }
}
