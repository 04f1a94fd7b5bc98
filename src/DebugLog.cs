using UnityEngine;

/// <summary>
/// The game's log, written to Unity's console. A format string is applied only when arguments are
/// given.
/// </summary>
public static class DebugLog
{
    public static void Debug(string msg)
    {
        UnityEngine.Debug.Log(msg);
    }

    public static void Info(object msg)
    {
        UnityEngine.Debug.Log(msg);
    }

    public static void Info(string msg, params object[] args)
    {
        UnityEngine.Debug.Log(args.Length > 0 ? string.Format(msg, args) : msg);
    }

    public static void Error(string msg)
    {
        UnityEngine.Debug.LogError(msg);
    }

    public static void Error(string msg, params object[] args)
    {
        UnityEngine.Debug.LogError(string.Format(msg, args));
    }
}
