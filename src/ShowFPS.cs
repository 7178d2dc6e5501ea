/*
 * Counts frames over 0.2-second windows of real time and writes the rate, with one decimal place
 * and an FPS suffix, into the assigned TextMesh.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour
{
    private float updateInterval = 0.2F;
    private float lastInterval;
    private float frames = 0;
    public TextMesh fpsText;

    void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    void Update()
    {
        ++frames;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + updateInterval)
        {
            float fps = frames / (timeNow - lastInterval);
            frames = 0;
            lastInterval = timeNow;
            // For example, 12 frames in 0.2 s shows 60.0FPS.
            fpsText.text = fps.ToString("f1") + "FPS";
        }
    }
}
