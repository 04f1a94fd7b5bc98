/*
 * Hands out pooled shop item display objects by item ID. Initialise must run first to build the
 * pool from the prefabs list, and until it does GetNewShopItemByType returns null.
 */
using System.Collections.Generic;
using UnityEngine;

////////////////////////////////////////////////
//
//
////////////////////////////////////////////////
public class ShopItemPrefabs : MonoSingleton <ShopItemPrefabs>
{
	public List <GameObject> prefabs;
	
	private GameObjectPool	 pool;

	////////////////////////////////////////////////
	//
	//
	////////////////////////////////////////////////
	public void Initialise()
	{		
		pool = new GameObjectPool();
		pool.Initialise("shopPool", transform, prefabs, 2);
	}
	
	////////////////////////////////////////////////
	//
	//
	////////////////////////////////////////////////
	public GameObject GetNewShopItemByType(Shop.ItemID itemID)
	{
		if (pool == null)
		{
			return null;
		}
			
		// Quick out - some items (e.g. IAP) don't have a mesh
		if (itemID == Shop.ItemID.None)
		{
			return null;
		}
		
		// Picks the first free object whose ShopItemInfo has the requested itemID, skipping null
		// entries and objects without that component; returning null means no match.
		GameObjectPool.SelectionDelegate select = delegate(List <GameObject> objs)
		{
			foreach (var obj in objs)
			{
				if (obj == null)
					continue;
										
				ShopItemInfo shopItemPooledPrefab = obj.GetComponent<ShopItemInfo>();
				
				if (shopItemPooledPrefab == null)
					continue;
					
				if (shopItemPooledPrefab.itemID == itemID)
				{
					return obj;
				}	
			}
			
			return null;
		};
		
		GameObject go = pool.GetFreePoolObject(select);
		
		if (go != null)
		{
			ShopItemInfo pooledObject = go.GetComponent<ShopItemInfo>();
			
			// Only objects carrying ShopItemInfo are activated; any other object is returned as it
			// is.
			if (pooledObject != null)
			{
				pooledObject.PoolActivate(); 
			}
		}
		
		return go;
	}
}
