/*
 * Starts and stops a native activity indicator through plugin entry points, running each call only
 * after a cached Android Java class handle for the indicator has been obtained.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class ActivityIndicatorView
{
	[DllImport("ZALVATIANativePlugin")]	static extern void startActivityIndicator(float sx, float sy, int style, float scale);
	[DllImport("ZALVATIANativePlugin")]	static extern void stopActivityIndicator();
	
	static AndroidJavaClass javaClass = null;
	static AndroidJavaClass JavaClass
	{
		get
		{
			// The handle is created on first access and reused afterwards, so later calls skip the
			// lookup.
			return (javaClass != null) ? javaClass : javaClass = new AndroidJavaClass("com.zalvatia.nativeplugin.ActivityIndicatorView");
		}
	}

	public static void StartActivityIndicator(float sx, float sy)
	{
		if (JavaClass != null)
		{
			// Style is fixed at 0 and scale at 1.0, so callers choose only the position.
			startActivityIndicator(sx, sy, 0, 1.0f);
		}
	}

	public static void StopActivityIndicator()
	{
		if (JavaClass != null)
		{
			stopActivityIndicator();
		}
	}
}
