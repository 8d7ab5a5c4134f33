/*
 * Drives an enemy car toward Target with physics. Each FixedUpdate applies steering torque toward
 * the target's horizontal direction and a forward force that weakens as speed nears maxSpeed. A
 * collision with anything not tagged Ground, or a call to Damage, leads to Die. Die runs once: it
 * plays effects, stops control, notifies S_GameHandler, counts the kill for achievements and
 * schedules destruction. Target must be set before the first physics step.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class S_EnemyScriptCar : MonoBehaviour
{
    Transform target;
    bool alive;
    Rigidbody rig;

    public float acceleration = 10;
    public float maxSpeed = 10;
    public float steering = 10;
    public float maxSteering = 7;
    public int materialIndex = 3;
    float directionAxis = 1;

    void Start()
    {
        alive = true;
        rig = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (alive)
        {
            float speed = rig.velocity.magnitude;
            Vector3 forward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
            Vector3 destination = Vector3.ProjectOnPlane(target.position - transform.position, Vector3.up);
            // The unsigned angle in radians is NaN when the target is straight above or below,
            // because the flattened direction then has zero length.
            float theta = Mathf.Acos(Vector3.Dot(forward, destination) / (forward.magnitude * destination.magnitude));
            float crossY = Vector3.Cross(forward, destination).y;

            // A positive cross y means the target lies to the right in Unity's left-handed axes,
            // so the angle gets that sign and is converted to degrees.
            float angle = ((crossY > 0) ? theta : -theta) * 180 / Mathf.PI;

            if ((steering > 0 && rig.angularVelocity.y < maxSteering) || (steering < 0 && rig.angularVelocity.y > -maxSteering))
            {
                // The torque limit scales with speed up to 2. With steering 10 at speed 1 the
                // angle is clamped to ±5, and at rest the torque is zero.
                float torque = Mathf.Clamp(angle, -steering * (Mathf.Clamp(speed, 0, 2) / 2), steering * (Mathf.Clamp(speed, 0, 2) / 2));
                if (!float.IsNaN(torque))
                {
                    rig.AddTorque(new Vector3(0, torque, 0));
                }
            }

            // For maxSpeed 10 and speed 5: (10 - 5) / 10 = 0.5; squared and multiplied by 10 this
            // gives 2.5, and times acceleration 10 the force is 25. At rest the force is 100.
            float accelSpeed = (maxSpeed - speed) / maxSpeed;
            accelSpeed = accelSpeed * accelSpeed * maxSpeed;
            rig.AddForce(directionAxis * transform.forward * accelSpeed * acceleration);
        }

        // This check runs whether or not the car is alive, so a car that falls off is removed.
        if (transform.position.y < -20)
        {
            Destroy(gameObject);
        }
    }

    public void Damage()
    {

        Die();
    }

    public void Damage(float amount)
    {
        Die();
    }

    public void Die()
    {
        // The alive flag makes every call after the first do nothing.
        if (alive)
        {
            alive = false;
            if (DataManager.player.Effects)
            {
                GameObject exp = Instantiate(S_PrefabManager.instance.explosionEffect, transform.position, Quaternion.Euler(new Vector3(270, 0, 0)));
                Destroy(exp, 5);
            }
            enabled = false;
            // Child 0 needs a TrailRenderer for S_FadeOutTrail; child 1 carries the
            // S_ConstantRotate that spins down.
            transform.GetChild(0).gameObject.AddComponent<S_FadeOutTrail>();
            Destroy(transform.GetChild(0).gameObject, 5);
            S_GUIManager.instance.PlaySoundEnemyDead(transform);
            transform.GetChild(1).GetComponent<S_ConstantRotate>().SlowDown();
            GetComponent<SphereCollider>().enabled = false;
            rig.useGravity = true;
            S_GameHandler.instance.EnemyDead(transform);


            DataManager.player.EnemiesCrashed++;
            // The thresholds nest, so every kill at or past 30 reports the first achievement
            // again, along with each higher threshold already passed.
            if (DataManager.player.EnemiesCrashed >= 30)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_1", 100.0f, (bool success) =>
                {
                });
                if (DataManager.player.EnemiesCrashed >= 150)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_2", 100.0f, (bool success) =>
                    {
                    });
                    if (DataManager.player.EnemiesCrashed >= 500)
                    {
                        Social.ReportProgress("ACHIEVEMENT_ID_3", 100.0f, (bool success) =>
                        {
                        });
                        if (DataManager.player.EnemiesCrashed >= 1000)
                        {
                            Social.ReportProgress("ACHIEVEMENT_ID_4", 100.0f, (bool success) =>
                            {
                            });
                        }
                    }
                }
            }

            Destroy(gameObject, 10);
        }
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag != "Ground")
        {
            Damage();
            // Pushes the car away from the other object with a force of 1000 divided by the box
            // collider's width; a width of 2 gives 500.
            rig.AddForce((transform.position - other.transform.position).normalized * 1000 / GetComponent<BoxCollider>().size.x);
        }
    }

    public Transform Target
    {
        get
        {
            return target;
        }

        set
        {
            target = value;
        }
    }

    public bool Alive
    {
        get
        {
            return alive;
        }
    }
}
