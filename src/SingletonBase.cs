/*
 * Gives each subclass type T one lazily created MonoBehaviour singleton. Instance calls Create,
 * which reuses an existing scene object of T or else builds a new GameObject under a shared
 * "[Singletons]" parent and calls OnCreate on it. Once OnApplicationQuit sets a flag, Create makes
 * nothing, and OnDestroy clears the cached reference so a later access can create again.
 * SingletonGlobals numbers the created objects and logs duplicate or existing singleton objects.
 */
using UnityEngine;

public abstract class MonoSingletonBase : MonoBehaviour
{
}


public abstract class MonoSingletonAuto<T> : MonoSingletonBase where T : MonoSingletonAuto<T>
{
    /// <summary>
    /// Static fields of a generic class are kept separately for each T, so every singleton type has
    /// its own cached instance and quit flag.
    /// </summary>
    private static T instance;


    //Prevents Instantiation of Singleton Class AFTER Application Quit
    static private bool applicationQuit = false;


    protected MonoSingletonAuto() { }

    public static void Create() {
        if (instance == null) {
            if (applicationQuit) { // Prevents Instantiation of Singleton Class AFTER Application Quit
                return;
            }
                // Find object
            instance = Object.FindObjectOfType(typeof(T)) as T;

            // Create parent object for all singletons
            if (instance == null) {
                // Every new singleton is parented under one GameObject found by name; if none
                // exists, one is built with a ZALVATIA.DestroyOnSave component.
                GameObject go = GameObject.Find("[Singletons]");
                if (go == null) {
                    go = new GameObject("[Singletons]", typeof(ZALVATIA.DestroyOnSave));
                }

                // Create singleton instance
                instance = new GameObject("[" + SingletonGlobals.CreateIndex + "] " + typeof(T).ToString(), typeof(T)).GetComponent<T>();
                instance.transform.parent = go.transform;
                // OnCreate runs only for objects built here, never for an existing one found in
                // the scene.
                instance.OnCreate();
            }
        }
    }

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                Create();
            }
            return instance;
        }
    }


    public static bool ValidInstance()
    {
        return (instance != null);
    }

    void OnDestroy()
    {
        // Clearing the cache lets the next Instance access build a new object, unless the quit
        // flag is already set.
        instance = null;
    }

    public virtual void OnCreate() {

    }

    void OnApplicationQuit()
    {
        applicationQuit = true;
    }
}

public static class SingletonGlobals {
    private static int createIndex = 0;
    public static void Init() {
        createIndex = 0;
    }
    public static int CreateIndex {
        get {
            // Post-increment returns the current value, so names get 0, 1, 2 and so on until Init
            // resets the counter.
            return createIndex++;
        }
    }
    public static void DoubletonSafetyCheck() {
        var found = Resources.FindObjectsOfTypeAll(typeof(MonoSingletonBase)) as MonoBehaviour[];
        foreach (var singleton in found) {
            var instances = Resources.FindObjectsOfTypeAll(singleton.GetType()) as MonoBehaviour[];
            // The outer loop visits every singleton object, so a type with three instances is
            // logged three times.
            if (instances.Length > 1) {
                DebugLog.Error("Singleton Error : [{0}] instances of {1}", instances.Length, singleton.GetType().Name);
            }
        }
    }
    public static void DebugDumpSingletons(string msg = "", bool dumpAll = false) {
        var singletons = Resources.FindObjectsOfTypeAll(typeof(MonoSingletonBase)) as MonoSingletonBase[];
        DebugLog.Info(">>> DebugDumpSingletons() [" + singletons.Length + "] : " + msg);
        if (dumpAll) {
          for (int i = 0; i < singletons.Length; ++i) {
            DebugLog.Info(">> Singleton " + i + " : " + singletons[i].gameObject.name);
          }
        }
        var destroyOnSaves = Resources.FindObjectsOfTypeAll(typeof(ZALVATIA.DestroyOnSave)) as ZALVATIA.DestroyOnSave[];
        DebugLog.Info(">>> DebugDumpDestroyOnSave() [" + destroyOnSaves.Length + "] : " + msg);
        if (dumpAll) {
          for (int i = 0; i < destroyOnSaves.Length; ++i) {
            DebugLog.Info(">> DestroyOnSave " + i + " : " + destroyOnSaves[i].gameObject.name);
          }
        }
    }

}
