using UnityEngine;

// The program's singletons: a scene component reached through Ins; an instance that another name adds (HelloWebsocket, HelloLoom) is found in the scene.
public class HelloTUnitySingleton<T> : TUnitySingleton<T> where T : Component
{
    public static new T Ins
    {
        get
        {
            T ins = TUnitySingleton<T>.Ins;
            return ins != null ? ins : FindObjectOfType<T>();
        }
    }
}

public class HelloTSingleton<T> : TSingleton<T> where T : new()
{
    public static new T Ins
    {
        get
        {
            if (typeof(Component).IsAssignableFrom(typeof(T)))
                return (T)(object)Object.FindObjectOfType(typeof(T));
            return TSingleton<T>.Ins;
        }
    }
}
