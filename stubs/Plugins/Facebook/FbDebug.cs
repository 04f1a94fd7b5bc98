// Stand-in for the Facebook SDK's FbDebug: writes to the Unity log.
using UnityEngine;

public class FbDebug
{
	public static void Log(string msg)
	{
		Debug.Log(msg);
	}
}
