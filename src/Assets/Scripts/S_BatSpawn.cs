using UnityEngine;

public class S_BatSpawn : MonoBehaviour
{
    public GameObject bat;
    public Transform player;

    public void SpawnBats()
    {
        for (int i = 0; i < Random.Range(4, 7); i++)
        {
            GameObject gm = Instantiate(bat);
            gm.GetComponent<Animator>().SetTrigger("Move");
            gm.GetComponent<Animator>().speed = Random.Range(4, 7);
            gm.transform.position = new Vector3(Random.Range(-1, 1), Random.Range(-1, 1), Random.Range(-1, 1));
        }
    }
}
