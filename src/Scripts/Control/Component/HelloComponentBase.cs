// Base of the other version's widgets and list items (KeJianItem, KnowledgeItem, Mark): they call Init in their Awake.
public class HelloComponentBase : HelloComponentCtrl
{
}
