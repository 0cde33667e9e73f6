/*
 * Passes log, warning and error messages straight to Unity's Debug console at the matching level.
 */
using UnityEngine;

public static class HelloDebugger
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }
}
