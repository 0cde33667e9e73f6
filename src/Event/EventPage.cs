// Events of the pages and their bars (on HelloEventSystem).

public enum ColorE
{
    White,
    Gray,
}

public class EventShowLoading
{
    public int _Pos;
    public ColorE _C;
}

public class EventRefreshExercise
{
    public string model;
}
