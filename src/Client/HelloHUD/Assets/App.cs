/*
 * Creates a GameObject carrying a HelloDirector and initializes it on Awake, then starts the app
 * on Start and calls Done when destroyed.
 */
using UnityEngine;

public class App : HelloTUnitySingleton<App>
{
    public override void Awake()
    {
        base.Awake();
        GameObject obj = new GameObject("HelloDirector");
        obj.AddComponent<HelloDirector>();
        HelloDirector.Ins.Init();
    }
    // Start is called before the first frame update
    void Start()
    {
        HelloDirector.Ins.StartApp();
    }
    public void OnDestroy()
    {
        HelloDirector.Ins.Done();
    }
}
