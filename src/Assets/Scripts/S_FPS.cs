/*
 * Shows the screen size and a frame rate averaged over the last 10 frames in a UI Text, and
 * returns that average from GetFPS.
 */
using UnityEngine;
using UnityEngine.UI;

public class S_FPS : MonoBehaviour
{
    float[] fpss;
    public Text text;
    int count;
    float average;
    void Start ()
    {
        fpss = new float[10];
        count = 0;
    }
	
	void Update ()
    {
        // Time.deltaTime is zero while paused, so skipping those frames avoids dividing by zero.
        if (Time.timeScale > 0)
        {
            fpss[count++] = 1f / Time.deltaTime;
            if (count == fpss.Length)
                count = 0;

            average = 0;
            for (int i = 0; i < fpss.Length; i++)
            {
                average += fpss[i];
            }

            // Unfilled slots count as zero until 10 frames have passed, so after one 60 fps frame
            // the average reads 6.
            average /= fpss.Length;

            text.text = Screen.width + "x" + Screen.height + "FPS: " + Mathf.FloorToInt(average);
        }
    }

    public float GetFPS()
    {
        return average;
    }
}
