/// <summary>
/// Front for the remote config service. No config server is reached, so neither the install nor
/// the session config ever becomes ready, and GameTweaks keeps its cached or built-in tiers.
/// </summary>
public static class ZALVATIARemoteConfigDataStore
{
    public delegate bool InstallRequiredDelegate();

    /// <summary>
    /// The service asks this whether the install still needs its config; no service asks here.
    /// </summary>
    public static InstallRequiredDelegate OnInstallRequired;

    public static bool isInstallReady { get { return false; } }
    public static bool isInstallValid { get { return false; } }
    public static bool isSessionReady { get { return false; } }
    public static bool isSessionValid { get { return false; } }

    public static string experimentID { get { return string.Empty; } }
    public static string testCellID { get { return string.Empty; } }

    public static int GetInstallInt(string key)
    {
        return 0;
    }

    public static int GetSessionInt(string key)
    {
        return 0;
    }
}
