/*
 * Knocks a grave piece loose once, when a solid Player- or Enemy-tagged collider hits it;
 * Reactivate puts the piece back.
 */
using UnityEngine;

public class S_GraveHit : MonoBehaviour
{

    public GameObject gravePart;

    bool isHit = false;

    public float hitForce;

    Vector3 startLoc;
    Quaternion startRot;

    /// <summary>
    /// Stores the piece's local pose for Reactivate and holds it kinematic so it stays put until
    /// hit.
    /// </summary>
    private void Awake()
    {
        startLoc = gravePart.transform.localPosition;
        startRot = gravePart.transform.localRotation;
        gravePart.GetComponent<Rigidbody>().isKinematic = true;
    }

    private void OnCollisionEnter(Collision col)
    {
        if (!isHit)
        {
            if (col.collider.tag == "Player" || col.collider.tag == "Enemy")
            {
                // Trigger colliders are ignored, so only physical contact counts.
                if (!col.collider.isTrigger)
                {
                    isHit = true;

                    gravePart.GetComponent<Rigidbody>().isKinematic = false;
                    gravePart.GetComponent<Rigidbody>().useGravity = true;
                    // Force and torque each get random components in -1..1, scaled by hitForce.
                    gravePart.GetComponent<Rigidbody>().AddForce(new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * hitForce);
                    gravePart.GetComponent<Rigidbody>().AddTorque(new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * hitForce);
                }
            }
        }
    }

    /// <summary>
    /// Restores the stored pose and the kinematic hold so the piece can be knocked loose again.
    /// </summary>
    public void Reactivate()
    {

        isHit = false;
        gravePart.GetComponent<Rigidbody>().isKinematic = true;

        gravePart.transform.localPosition = startLoc;
        gravePart.transform.localRotation = startRot;
    }
}
