// Stand-in for Fabric's FabricManager: the root audio component, which plays nothing.
using UnityEngine;

namespace Fabric
{
	public class FabricManager : Component
	{
		private static FabricManager instance;

		// The scene's FabricManager, or a new one on its own GameObject when there is none.
		public static FabricManager Instance
		{
			get
			{
				if (instance == null) instance = FindObjectOfType(typeof(FabricManager)) as FabricManager;
				if (instance == null) instance = new GameObject("FabricManager").AddComponent<FabricManager>();
				return instance;
			}
		}
	}
}
