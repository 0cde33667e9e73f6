using System;
using System.Collections.Generic;
using UnityEngine;

// The program's event bus: handlers registered per event type get every event broadcast of that type.
public class HelloEventSystem
{
    private static Dictionary<Type, Delegate> _Handlers = new Dictionary<Type, Delegate>();

    public static void Register<T>(Action<T> handler)
    {
        Delegate d;
        _Handlers.TryGetValue(typeof(T), out d);
        _Handlers[typeof(T)] = Delegate.Combine(d, handler);
    }

    public static void UnRegister<T>(Action<T> handler)
    {
        Delegate d;
        if (_Handlers.TryGetValue(typeof(T), out d))
            _Handlers[typeof(T)] = Delegate.Remove(d, handler);
    }

    public static void Broadcast<T>(T e)
    {
        Delegate d;
        if (_Handlers.TryGetValue(typeof(T), out d) && d != null)
            ((Action<T>)d)(e);
    }

    public static void Broadcast<T>() where T : new()
    {
        Broadcast(new T());
    }
}

public enum HMessageType
{
    INFO,
    WARNING,
    ERROR,
}

// The same bus as EventSystemType in the HelloX and GallaRio namespaces.
namespace HelloX
{
    public class EventSystemType : HelloEventSystem
    {
    }
}

namespace GallaRio
{
    public class EventSystemType : HelloEventSystem
    {
    }
}
