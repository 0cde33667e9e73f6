/// <summary>
/// Event carrying the display name of a clicked model part.
/// </summary>
public class EventClickObject
{
    public string _Name;
}
