// A homework of the class (70003).
public class ZuoYeItem : TaskItem
{
    protected override TaskType ListType
    {
        get { return TaskType.PersonalClass; }
    }
}
