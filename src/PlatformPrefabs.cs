/*
 * Scene-wide holder of platform prefabs, where index n - 1 holds the platform that spans n slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlatformPrefabs : MonoSingleton<PlatformPrefabs>
{
	public List<GameObject> platformPrefabs;
}
