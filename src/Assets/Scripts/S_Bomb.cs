/*
 * When a collider tagged Enemy enters the trigger, damages that enemy's root car script and
 * deactivates the bomb.
 */
using UnityEngine;

public class S_Bomb : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Enemy")
        {
            other.transform.root.GetComponent<S_EnemyScriptCar>().Damage();
            gameObject.SetActive(false);
        }
    }
}
