/*
 * Owns the shared pickup pool built from the prefab list and hands out pickups of a requested
 * type, activating them before returning them.
 */
using System.Collections.Generic;
using UnityEngine;

public class PickupPrefabs : MonoSingleton<PickupPrefabs>
{
	public List<GameObject> prefabs;
	GameObjectPool pool;

	public void Initialise()
	{
		pool = new GameObjectPool();
		pool.Initialise("pickupPool", transform, prefabs, 20);
	}

	public GameObjectPool GetPool()
	{
		return pool;
	}

	public GameObject GetNewPickupByType(Pickup.PickupType type)
	{
		// The pool is null until Initialise has run.
		if (pool == null)
		{
			return null;
		}

		// Returns the first non-null object in the list handed over by the pool whose Pickup
		// reports the requested type, or null if none match.
		GameObjectPool.SelectionDelegate del = (List<GameObject> objs) =>
		{
			foreach (GameObject obj in objs)
			{
				if (obj == null)
				{
					continue;
				}

				Pickup pickup = obj.GetComponent<Pickup>();
				if (pickup == null)
				{
					continue;
				}

				if (pickup.GetPickupType() == type)
				{
					return obj;
				}
			}
			return null;
		};
		GameObject newObj = pool.GetFreePoolObject(del);
		if (newObj != null)
		{
			Pickup newPickup = newObj.GetComponent<Pickup>();
			if (newPickup != null)
			{
				newPickup.PoolActivate();
			}
		}
		return newObj;
	}
}
