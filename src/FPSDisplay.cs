/*
 * Counts frames, and once more than one second of real time has passed since the last refresh,
 * shows that count as "N FPS" and starts counting again.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour {
    public int avgFrameRate;
    public Text display_Text;
    float time;
    int frames;
    public void Update()
    {
        frames++;
        if(Time.realtimeSinceStartup - time > 1)
        {
            time = Time.realtimeSinceStartup;
            display_Text.text = frames.ToString() + " FPS";
            frames = 0;
        }
    }
}
