/*
 * Reads the Android package name, version name and install and update times through JNI on first
 * access to any of the cached properties, storing all four in static fields with a single
 * GetVersionInfo call. GenerateCommonPayload builds, at most once, a shared dictionary of device,
 * version, locale, install, first-session and remote-config fields. LogEvent forwards an event to
 * LogEventInternal only when its level does not exceed the static threshold, which starts at 3 and
 * is changed by SetLogLevel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Analytics manager for the game that gathers device and install details and filters events by log level
/// </summary>
public sealed class ZALVATIAAnalyticsManager : MonoSingletonAuto<ZALVATIAAnalyticsManager>
{
    /// <summary>
    /// Events with a level at or below this pass; at 3, levels 1 to 3 pass and level 4 is dropped.
    /// </summary>
    private static int logLevel = 3;
    private static string m_bundleVersion;
    private static string m_bundleIdentifier;
    private static long m_firstInstallTime;
    private static long m_lastUpdateTime;

    private static Dictionary<string, object> m_commonPayload;
    public static string BundleVersion
    {
        get
        {
            // A null field means not yet fetched; one GetVersionInfo call fills all four fields at
            // once.
            if (m_bundleVersion == null)
            {
                GetVersionInfo();
            }
            return m_bundleVersion;
        }
    }
    public static string BundleIdentifier
    {
        get
        {
            if (m_bundleIdentifier == null)
            {
                GetVersionInfo();
            }
            return m_bundleIdentifier;
        }
    }
    public static long FirstInstallTime
    {
        get
        {
            // Zero is treated as not yet fetched, so a stored zero triggers a new fetch on every
            // read.
            if (m_firstInstallTime == 0)
            {
                GetVersionInfo();
            }
            return m_firstInstallTime;
        }
    }
    public static long LastUpdateTime
    {
        get
        {
            if (m_lastUpdateTime == 0)
            {
                GetVersionInfo();
            }
            return m_lastUpdateTime;
        }
    }

    private static DateTime FromEpochTime(long epochTime)
    {
        // Android install times are milliseconds since the Unix epoch; 86400000 becomes exactly
        // one day after the epoch, at midnight UTC.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(epochTime);
    }

    private static string ToISO8601(DateTime dateTime)
    {
        // The 'Z' is a literal and no conversion is done, so the text is correct only for UTC
        // inputs such as FromEpochTime's result.
        return dateTime.ToString("yyyy-MM-dd'T'HH':'mm':'ss.fff'Z'");
    }

    private static string GetCountry()
    {
        // Country of the JVM default Locale, which may be an empty string when the locale has
        // none.
        AndroidJavaClass jc = new AndroidJavaClass("java/util/Locale");
        AndroidJavaObject getDefault = jc.CallStatic<AndroidJavaObject>("getDefault");
        return getDefault.Call<string>("getCountry");
    }

    private static void GetVersionInfo()
    {
        // The using block disposes the UnityPlayer class handle; getPackageInfo is called with
        // flags 0, enough for the version and time fields.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

            m_bundleIdentifier = currentActivity.Call<string>("getPackageName");

            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", m_bundleIdentifier, 0);

            m_bundleVersion = packageInfo.Get<string>("versionName");
            m_firstInstallTime = packageInfo.Get<long>("firstInstallTime");
            m_lastUpdateTime = packageInfo.Get<long>("lastUpdateTime");
        }
    }

    private static void GenerateCommonPayload()
    {
        // Built once and reused, so later changes to stats or remote config do not reach the
        // cached payload.
        if (m_commonPayload != null)
        {
            return;
        }
        
        m_commonPayload = new Dictionary<string, object>();
        m_commonPayload.Add("player_id", SystemInfo.deviceUniqueIdentifier);

        m_commonPayload.Add("os_type", "Android");
        m_commonPayload.Add("os_version", SystemInfo.operatingSystem);
        m_commonPayload.Add("device", SystemInfo.deviceModel);
        m_commonPayload.Add("sw_version", BundleVersion);
        m_commonPayload.Add("build_number", GlobalVersion.Version);
        m_commonPayload.Add("country_code", GetCountry());

        DateTime firstInstall = FromEpochTime(ZALVATIAAnalyticsManager.FirstInstallTime);
        m_commonPayload.Add("installed_at", ToISO8601(firstInstall));
        m_commonPayload.Add("installed_on", firstInstall.ToString("yyyy-MM-dd"));
        
        // First-session fields are added only when a valid GameController exists.
        if (GameController.ValidInstance(false))
        {
            DateTime firstSession = GameController.Instance.Stats.firstSessionDateTime;
            m_commonPayload.Add("first_game_played_at", ToISO8601(firstSession));
            m_commonPayload.Add("first_game_played_on", firstSession.ToString("yyyy-MM-dd"));

            TimeSpan playTime = DateTime.UtcNow.Subtract(firstSession);

            double days = playTime.TotalDays;
            // ToString("0") rounds to the nearest whole day before parsing, so 2.4 days gives 2
            // and 2.6 days gives 3.
            m_commonPayload.Add("days_since_first_game", Convert.ToInt32(days.ToString("0")));
        }
        
        m_commonPayload.Add("experiment_id", ZALVATIARemoteConfigDataStore.experimentID);
        m_commonPayload.Add("cell_id", ZALVATIARemoteConfigDataStore.testCellID);
        m_commonPayload.Add("cheat_detected", !GameController.Instance.MyDelegateIsValid );
    }

    private void Start()
    {
    }
    
    private static void LogEventInternal(string eventId, Dictionary<string, object> parameters)
    {
    }
    
    public static void LogError(string errorId, string message, string errorClass)
    {
    }
    
    public static void UploadEvents()
    {
    }

    public static void SetLogLevel(int level)
    {
        logLevel = level;
    }
    
    public enum UploadLevel { Server, ServerAndLocalImmediately }

    public static void LogEvent(string eventId, Dictionary<string, object> parameters, int eventLogLevel)
    {
        // With the default threshold of 3, a level 2 event is forwarded and a level 5 event is
        // dropped.
        if (eventLogLevel <= logLevel)
            LogEventInternal(eventId, parameters);
    }
}
