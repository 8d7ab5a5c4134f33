/*
 * Flattens grass on its first trigger contact by hiding child 0 and showing child 2; Reactivate
 * restores both children and resets a fixed rotation.
 */
using UnityEngine;

public class S_Grass : MonoBehaviour
{
    bool activated = false;

    private void OnTriggerEnter(Collider other)
    {
        if (!activated)
        {
            activated = true;
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(true);
        }
    }

    public void Reactivate()
    {
        transform.rotation=Quaternion.Euler(1.2f,133.3f,-34f);
        activated = false;
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(2).gameObject.SetActive(false);
    }
}
