// A preview of the class (70000).
public class YuXiItem : TaskItem
{
    protected override TaskType ListType
    {
        get { return TaskType.PublicClass; }
    }
}
