/*
 * Homes a projectile on the enemy car given to SetTarget. Within 0.5 units it damages the car and
 * destroys itself, and it also destroys itself once the target is null.
 */
using UnityEngine;

public class S_Projectile : MonoBehaviour
{
    public float speed = 30;
    S_EnemyScriptCar target;

    public void SetTarget(S_EnemyScriptCar target)
    {
        this.target = target;
    }

    void Update()
    {
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }
        Vector3 toTarget = target.transform.position - transform.position;
        if (toTarget.magnitude < 0.5f)
        {
            target.Damage();
            Destroy(gameObject);
            target = null;
        }
        else
        {
            // The step is capped at the remaining distance, so it never overshoots.
            transform.position += toTarget.normalized * Mathf.Min(speed * Time.deltaTime, toTarget.magnitude);
        }
    }
}
