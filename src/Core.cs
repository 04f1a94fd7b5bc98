using UnityEngine;

public static class Core
{
    // Shared by every coroutine that waits for the end of the frame.
    public static readonly WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();

    private static bool initialised = false;

    /// <summary>
    /// Brings up the core systems. Only the first call does anything.
    /// </summary>
    public static void Init()
    {
        if (initialised)
        {
            return;
        }
        initialised = true;
        ProjectGlobals.CreateManagers();
    }
}
