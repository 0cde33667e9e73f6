// Base of the widgets and list items that set themselves up (KeJianItem, KnowledgeItem, Mark): they call Init in their Awake.
public class HelloComponentBase : HelloComponentCtrl
{
}
