/// <summary>
/// Seasons; Offseason is another name for None, so both share the value 0.
/// </summary>
public enum Season
{
    None,
    WinterSeason,
    Halloween,
    Offseason = None
}
