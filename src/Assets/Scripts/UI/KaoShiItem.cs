// An exam of the class (70004).
public class KaoShiItem : TaskItem
{
    protected override TaskType ListType
    {
        get { return TaskType.Visit; }
    }
}
