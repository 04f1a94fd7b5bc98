/*
 * Throws a NullReferenceException on purpose by calling an instance method through a null
 * reference.
 */
using UnityEngine;

public class CrashTest {
    int crashCount;
	public void DoNothing()
	{
		++crashCount;
	}
	
	public static void ForceCrash()
	{
		CrashTest obj = null;
		obj.DoNothing();
	}
}
