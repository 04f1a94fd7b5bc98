// Stand-in for Fabric's EventTrigger: holds its probability (0-100) and posts nothing.
using UnityEngine;

namespace Fabric
{
	public class EventTrigger : MonoBehaviour
	{
		public float _probability = 100;
	}
}
