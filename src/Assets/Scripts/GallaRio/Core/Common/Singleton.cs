/*
 * Four singleton bases: two for plain classes, and two for MonoBehaviours that register the first
 * instance to run Awake.
 */
using UnityEngine;


public abstract class TSingleton<T> where T : new()
{
    /// <summary>
    /// Created eagerly when the type is first used.
    /// </summary>
    private static T _Ins = new T();
    protected TSingleton() { }

    public static T Ins { get { return _Ins; } }
}

public abstract class TSingletonBak<T> where T : new()
{
    private static T _Ins;
    private static object mutex = new object();
    protected TSingletonBak() { }
    public static T Ins
    {
        get
        {
            // Lazy creation with a double-checked lock, so concurrent first calls create one
            // instance.
            if (_Ins == null)
            {
                lock (mutex)
                {
                    if (_Ins == null)
                        _Ins = new T();
                }
            }
            return _Ins;
        }
    }
}

public class TUnitySingleton<T> : MonoBehaviour where T : Component
{
    private static T _Ins;
    public virtual void Awake()
    {
        // Runs before the duplicate check, so later copies are also marked persistent just before
        // they are destroyed.
        DontDestroyOnLoad(gameObject);
        if (_Ins == null)
        {
            _Ins = this as T;
        } else
        {
            // Destroys the whole GameObject of a duplicate, including any other components on it.
            Destroy(gameObject);
        }
    }
    public static T Ins
    {
        get
        {
            return _Ins;
        }
    }
}

/// <summary>
/// Same first-instance rule as TUnitySingleton without DontDestroyOnLoad, so the instance is lost
/// with its scene and Ins refers to a destroyed object until a new one wakes.
/// </summary>
public class TSubUnitySingleton<T> : MonoBehaviour where T : Component
{
    private static T _Ins;
    public virtual void Awake()
    {
        if (_Ins == null)
        {
            _Ins = this as T;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    public static T Ins
    {
        get
        {
            return _Ins;
        }
    }
}
