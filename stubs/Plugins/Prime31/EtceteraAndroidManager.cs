// Stand-in for Prime31's EtceteraAndroidManager: raises the alert button event for EtceteraAndroid.
using System;
using UnityEngine;

public class EtceteraAndroidManager : MonoBehaviour
{
	public static event Action<string> alertButtonClickedEvent;

	internal static void alertButtonClicked(string positiveButton)
	{
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(positiveButton);
	}
}
