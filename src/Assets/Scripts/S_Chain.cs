/*
 * Break destroys the HingeJoint on breakableChain, so that piece is no longer held by its joint.
 */
using UnityEngine;

public class S_Chain : MonoBehaviour
{
    public GameObject breakableChain;

    public void Break()
    {
        Destroy(breakableChain.GetComponent<HingeJoint>());
    }
}
