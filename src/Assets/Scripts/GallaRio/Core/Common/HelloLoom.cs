// The main-thread dispatcher: LoomMgr under the name the pages use.
public class HelloLoom : LoomMgr
{
}
