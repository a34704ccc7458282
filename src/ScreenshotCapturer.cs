/*
 * Pressing F12 saves a screenshot to screenshot.png.
 */
using UnityEngine;

public class ScreenshotCapturer : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F12))
            ScreenCapture.CaptureScreenshot("screenshot.png");
    }
}
