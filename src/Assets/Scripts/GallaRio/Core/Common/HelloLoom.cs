// The program's main-thread dispatcher is LoomMgr under the program's name.
public class HelloLoom : LoomMgr
{
}
