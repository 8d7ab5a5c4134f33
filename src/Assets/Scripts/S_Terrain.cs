/*
 * Places a terrain piece at the given pose, activates it and calls Reactivate on each of its grass
 * and grave objects, so the piece can be used again.
 */
using UnityEngine;

public class S_Terrain : MonoBehaviour
{
    public S_Grass[] grass;
    public S_GraveHit[] graves;

    public void Activate(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        gameObject.SetActive(true);
        foreach (S_Grass item in grass)
        {
            item.Reactivate();
        }
        foreach (S_GraveHit item in graves)
        {
            item.Reactivate();
        }
    }
}
