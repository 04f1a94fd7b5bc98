// Stand-in for HockeyApp's HockeyAppAndroid: there is no feedback screen to show.
using UnityEngine;

public class HockeyAppAndroid : MonoBehaviour
{
	public static void ShowFeedbackActivity()
	{
	}
}
