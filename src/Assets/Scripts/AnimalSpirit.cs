/// <summary>
/// Lists the eleven animal spirits in a fixed order, Fox to Horse.
/// </summary>
public enum AnimalSpirit
{
    Fox,
    Bear,
    Snake,
    Turtle,
    Eagle,
    Wolf,
    Dragon,
    Boar,
    Bull,
    Deer,
    Horse
}
