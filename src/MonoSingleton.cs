using UnityEngine;

/// <summary>
/// A singleton that normally sits in the scene. T must be the deriving class itself, which gives
/// each subclass its own static instance.
/// </summary>
public abstract class MonoSingleton<T> : MonoSingletonBase where T : MonoSingleton<T>
{
    private static T instance;

    public static T Instance
    {
        get
        {
            ValidInstance(true);
            return instance;
        }
    }

    /// <summary>
    /// An existing active T is adopted first. Only when create is true is a missing one built, on
    /// a new object of its own.
    /// </summary>
    public static bool ValidInstance(bool create = false)
    {
        if (instance == null)
        {
            instance = Object.FindObjectOfType(typeof(T)) as T;
            if (instance == null && create)
            {
                instance = new GameObject(typeof(T).ToString(), typeof(T)).GetComponent<T>();
            }
        }
        return (instance != null);
    }
}
