// Stand-in for Fabric's Component, the base of its audio components; there is no sound to pause.
using UnityEngine;

namespace Fabric
{
	public class Component : MonoBehaviour
	{
		public void Pause(bool pause)
		{
		}
	}
}
