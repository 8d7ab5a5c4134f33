/*
 * Takes the trail's current time and eases it toward zero each frame, so the trail shortens until
 * it disappears.
 */
using UnityEngine;

public class S_FadeOutTrail : MonoBehaviour
{
    TrailRenderer tr;
    float length = 5;
	void Start ()
    {
        tr = GetComponent<TrailRenderer>();
        length = tr.time;
	}
	
	void Update ()
    {
        length = Mathf.Lerp(length, 0, Time.deltaTime);
        tr.time = length;
	}
}
