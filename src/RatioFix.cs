/*
 * Letterboxes or pillarboxes every camera except one named "CameraBakGrou" to a centred 16:9
 * viewport, once in Awake.
 */
using UnityEngine;

public class RatioFix : MonoBehaviour {

    void Awake()
    {
        FitCameras();
    }

    void FitCameras()
    {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;

        // Compares the screen aspect with 16:9. Example: 1024x768 gives 9216/12288 = 0.75, so the
        // view gets height 0.75 at y 0.125. 1920x1080 gives 1 and fills the screen.
        float ratio = screenWidth * 9 / (screenHeight * 16);

        foreach (Camera cam in Camera.allCameras)
        {
            if(cam.name != "CameraBakGrou")
            {
                if (ratio < 1)
                {
                    Rect rect = cam.rect;
                    rect.width = 1;
                    rect.height = ratio;
                    rect.x = 0;
                    rect.y = (1 - ratio) / 2;
                    cam.rect = rect;
                }
                else
                {
                    float viewWidth = 1 / ratio;
                    Rect rect = cam.rect;
                    rect.width = viewWidth;
                    rect.height = 1;
                    rect.x = (1 - viewWidth) / 2;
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
