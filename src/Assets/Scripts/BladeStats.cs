/// <summary>
/// Holds a part's four stats; Scene.Part fills one per catalogue part.
/// </summary>
[System.Serializable]
public struct BladeStats
{
    public float hitPoints;
    public float rechargeRate;
    public float steering;
    public float topSpeed;
}
