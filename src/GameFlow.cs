/*
 * Runs the game's startup sequence as a chain of coroutines hosted on a single scene object.
 * GameFlowController initialises Core on Start and launches GameShell. GameShell registers the
 * remote-config install callback, checks device compatibility, shows two splash scenes in turn and
 * then loads the level. Each wait is driven by an engine event: a listener sets a captured local
 * flag, the coroutine polls that flag at the end of each frame, and the listener is removed once
 * the flag is set.
 */
using System;
using System.Collections;
using UnityEngine;
using ZALVATIA;

public class GameFlowController : MonoSingleton<GameFlowController>
{
    private void Start()
    {
        Core.Init();
        base.StartCoroutine(GameFlow.GameShell());
    }
}

public class GameFlow
{
    // Wrapper functions for starting a GameFlow coroutine
    private static Coroutine StartCoroutine(IEnumerator routine)
    {
        return MonoSingleton<GameFlowController>.Instance.StartCoroutine(routine);
    }

    public static IEnumerator GameShell()
    {
        // The level name and its single scene are passed on to LoadLevel.
        string levelName = "main";
        string[] levelScenes = new string[]{
            "tst_Sinker"
        };

        ZALVATIARemoteConfigDataStore.OnInstallRequired =
            new ZALVATIARemoteConfigDataStore.InstallRequiredDelegate(OnConfigInstallRequired);
        
        // retrieve system info
        yield return StartCoroutine(ZALVATIADeviceCheck.TestDeviceCompatibility());

        while (true)
        {
            // show publisher splash screen
            yield return StartCoroutine(SceneHelper.LoadSceneAdditive("SplashScreenZALVATIA"));
            yield return StartCoroutine(WaitForSplashScreenToFinish());

            // show company splash screen
            yield return StartCoroutine(SceneHelper.LoadSceneAdditive("SplashScreen"));
            // The company splash finishes loading before the publisher splash is unloaded, and the
            // level is loaded before the company splash is removed in the same way.
            SceneHelper.UnloadScene("SplashScreenZALVATIA");
            yield return StartCoroutine(WaitForSplashScreenToFinish());

            // show loading screen for level & its requirements
            yield return StartCoroutine(LoadLevel(levelName, levelScenes));
            SceneHelper.UnloadScene("SplashScreen");
            // This loop never ends, which keeps the coroutine alive after the level has loaded;
            // the outer loop body therefore runs once.
            while (true)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Answers the remote config store's install question: false once the "dummyCount" preference
    /// key exists, and true whenever it is absent.
    /// </summary>
    public static bool OnConfigInstallRequired()
    {
        if (PlayerPrefs.HasKey("dummyCount"))
        {
            return(false);
        }
        return(true);
    }

    private static SceneGroup CreateSceneGroup(string levelName, string[] sceneList)
    {
        // The group object is created inactive and added to the SceneGroups partition before its
        // scene list is filled in.
        GameObject go = new GameObject(levelName, typeof(SceneGroup));
        go.SetActive(false);
        SceneManager.AddToPartition(go, PartitionID.SceneGroups);

        SceneGroup scenes = go.GetComponent<SceneGroup>();
        scenes.CreateSceneList(sceneList);
        return (scenes);
    }

    private static void DebugLogShaders()
    {
        Shader[] shaders = (Shader[]) Resources.FindObjectsOfTypeAll (typeof(Shader));
        uint arrayIndex = 0;

        DebugLog.Info(RenderSettings.fogMode);
        DebugLog.Info("Currently loaded shaders:");
        foreach(Shader shader in shaders)
        {
            if (shader.name.StartsWith("ZALVATIA") == false)
            {
                DebugLog.Info(arrayIndex + ". " + shader.name + "(Non-ZALVATIA!)");
            }
            else
            {
                DebugLog.Info(arrayIndex + ". " + shader.name);
            }
            arrayIndex++;
        }
    }

    public static IEnumerator LoadLevel(string levelName, string[] sceneList)
    {
        // store current background loading priority
        ThreadPriority originalPriority = Application.backgroundLoadingPriority;
        // Loading priority stays at High for the whole load and is restored at the end on both
        // paths, whether or not the group had already loaded.
        Application.backgroundLoadingPriority = ThreadPriority.High;

        bool sceneReady = false;

        // prepare to load scene group...
        // (only if this scene hasn't been loaded before!)
        SceneGroup scenes = CreateSceneGroup(levelName, sceneList);
        if (scenes.Loaded == false)
        {
            // setup event for level ready signal
            EventSet.EventDelegate del = delegate(MonoBehaviour obj, EventArgs args)
            {
                sceneReady = true;
            };
            // The listener is registered before LoadAsync starts, so an OnSceneReady event raised
            // while the group loads still sets the flag.
            EventManager.AddListener("OnSceneReady", del);

            // start loading scene requirements
            scenes.LoadAsync();

            // wait until scene group list is fully loaded...
            while (scenes.Loaded == false)
            {
                // The two waits run in order: first until the group reports loaded, then until the
                // ready event. If the event arrived during the first wait, the second loop exits
                // at once.
                yield return Core.WaitForEndOfFrame;
            }

            // wait until scene is ready...
            while (sceneReady == false)
            {
                yield return Core.WaitForEndOfFrame;
            }

            // scene is ready, destroy event listener
            EventManager.RemoveListener("OnSceneReady", del);

            // warmup all loaded shaders...
            Shader.WarmupAllShaders();
        }

        // restore original background loading settings
        Application.backgroundLoadingPriority = originalPriority;

        // broadcast/send event that load is now finalised!
        EventManager.BroadcastEvent("OnLevelLoadFinalised", GameFlowController.Instance, null);
    }

    public static IEnumerator WaitForSplashScreenToFinish()
    {
        bool splashFinished = false;
        // Uses the same event-wait pattern as LoadLevel, with no timeout: the caller waits until
        // OnSplashScreenFinished is raised.
        EventSet.EventDelegate del = delegate(MonoBehaviour obj, EventArgs args)
        {
            splashFinished = true;
        };
        EventManager.AddListener("OnSplashScreenFinished", del);
        while (splashFinished == false)
        {
            yield return Core.WaitForEndOfFrame;
        }

        EventManager.RemoveListener("OnSplashScreenFinished", del);
    }
}
