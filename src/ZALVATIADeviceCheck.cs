/*
 * Runs as a coroutine that checks device compatibility and, on failure, shows a native Android
 * alert, waits frame by frame until its button is pressed, then unsubscribes and quits the
 * application. The Android check sets detectedOSVersion to 0 and returns true, so the alert path
 * is not reached in the shown code.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A system to determine what target device a player is on
/// </summary>
public static class ZALVATIADeviceCheck
{

    private static string msgTitle = "Error";
    private static string msgBody = "Scuba Dupa is incompatible with your device.";
    private static string msgButton = "Exit";
    /// <summary>
    /// Clearing the flag ends the wait loop in TestDeviceCompatibility.
    /// </summary>
    private static void alertButtonClicked(string text)
    {
        dialogActive = false;
    }

    /// <summary>
    /// Determines if the current device is compatible with this application.
    /// </summary>
    public static IEnumerator TestDeviceCompatibility()
    {
        bool compatible = false;

        compatible = TestDeviceCompatibilityAndroid();

        if (!compatible)
        {
            dialogActive = true;
            // Subscribed before the alert is shown so the button click cannot arrive unhandled.
            EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClicked;

            EtceteraAndroid.showAlert(msgTitle, msgBody, msgButton);

            while (dialogActive)
            {
                yield return Core.WaitForEndOfFrame;
            }

            EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClicked;
            // Quit runs only after the listener is removed, so no handler is left attached.
            Application.Quit();
        }
    }

    const string strMIN_iosVersion = "6.0";

    const string strMIN_iosKickDevices = "iPhone,iPhone3G,iPhone3GS,iPodTouch1Gen,iPodTouch2Gen,iPodTouch3Gen";

    static bool dialogActive;

    public static float detectedOSVersion;

    static bool TestDeviceCompatibilityAndroid()
    {
        detectedOSVersion = 0;
        return true;
    }
}
