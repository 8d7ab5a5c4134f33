// Stand-in for the cross-promotion plug-in: showing the promotion only logs.
using UnityEngine;

public class TS_CPSManager : MonoBehaviour
{
    public static TS_CPSManager instance;
    void Awake() { instance = this; }
    public void ShowCPS() => Debug.Log("Cross-promotion shown");
}
