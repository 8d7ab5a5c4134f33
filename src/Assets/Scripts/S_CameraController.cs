/*
 * Follows a target with a camera whose zoom widens with the target's speed and eases toward the
 * new value each frame. Awake publishes the component as a static instance. Start caches the
 * camera and enables a seasonal particle effect. Update calls the virtual ReadjustCameraPosition
 * only while a target is set, so subclasses can replace the framing.
 */
using UnityEngine;

public class S_CameraController : MonoBehaviour
{
    public Vector3 offset;
    public float minZoom;
    public float maxZoom;
    public Transform target;
    protected bool orthographic;
    protected Vector3 directionalOffset;
    protected float offsetDistance = 1;

    public ParticleSystem winterSeasonSystem, halloweenSeasonSystem;
    protected Camera cam;

    /// <summary>
    /// Awake overwrites this each time, so with several cameras the last one awakened is the one
    /// exposed.
    /// </summary>
    public static S_CameraController instance;
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        cam = GetComponent<Camera>();
        offsetDistance = minZoom;
        orthographic = GetComponent<Camera>().orthographic;

        // Seasonal particles appear only when effects are on; any other season enables neither
        // system.
        if (DataManager.player.Effects)
        {
            if (DataManager.season == Season.WinterSeason)
            {
                winterSeasonSystem.gameObject.SetActive(true);
            }
            else if (DataManager.season == Season.Halloween)
            {
                halloweenSeasonSystem.gameObject.SetActive(true);
            }
        }
    }

    void Update()
    {
        if (target != null)
        {
            ReadjustCameraPosition();
        }
    }

    protected virtual void ReadjustCameraPosition()
    {
        float velocity = target.GetComponent<Rigidbody>().velocity.magnitude;
        directionalOffset = Vector3.Slerp(directionalOffset, target.forward * Mathf.Clamp(velocity, 0, 5), Time.deltaTime);
        // Eases toward minZoom + speed / 5 using Time.deltaTime as the blend factor; minZoom 5 and
        // speed 10 give a goal of 7, which is then clamped into [minZoom, maxZoom].
        offsetDistance = Mathf.Lerp(offsetDistance, minZoom + velocity / 5, Time.deltaTime);

        // An orthographic camera zooms by size and keeps a fixed offset, while a perspective
        // camera moves out along the offset scaled by the zoom.
        if (orthographic)
        {
            cam.orthographicSize = Mathf.Clamp(offsetDistance, minZoom, maxZoom);
            transform.position = target.position + offset;
        }
        else
            transform.position = target.position + offset * Mathf.Clamp(offsetDistance, minZoom, maxZoom);
    }
}
