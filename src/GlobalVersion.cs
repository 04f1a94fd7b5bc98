/*
 * Holds the build version string as a fixed static value.
 */
using UnityEngine;

public static class GlobalVersion
{
	public static readonly string Version = "2349M";
}
