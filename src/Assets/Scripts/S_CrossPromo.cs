/*
 * The Start and Update bodies are empty, so attaching this component adds no behavior.
 */
using UnityEngine;

public class S_CrossPromo : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
