/*
 * Spawns a random batch of copies of the bat prefab, each with its Animator triggered to "Move" at
 * a random playback speed, scattered within one unit of the world origin.
 */
using UnityEngine;

public class S_BatSpawn : MonoBehaviour
{
    public GameObject bat;
    public Transform player;

    public void SpawnBats()
    {
        // Integer Random.Range excludes the upper bound, so count is 4, 5 or 6, and the speed
        // below is also 4, 5 or 6.
        int count = Random.Range(4, 7);
        for (int i = 0; i < count; i++)
        {
            GameObject gm = Instantiate(bat);
            gm.GetComponent<Animator>().SetTrigger("Move");
            gm.GetComponent<Animator>().speed = Random.Range(4, 7);
            gm.transform.position = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
        }
    }
}
