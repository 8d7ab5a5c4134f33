/// <summary>
/// Part categories; S_PrefabManager maps each to an array, animals by default.
/// </summary>
public enum PartType
{
    Bottom,
    Blade,
    Top,
    Animal
}
