/*
 * Pairs an integer file ID with a Unity Component reference.
 */
using UnityEngine;

namespace ZALVATIA
{
	public struct PrefabRootSort
	{
		public int fileID;
		public Component component;
	}
}
