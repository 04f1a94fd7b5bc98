/*
 * Base for collectible pickups. Subclasses report their type, spawners set score or air at
 * runtime, and Collect reports to the game controller, if present, before returning the object to
 * its pool.
 */
using UnityEngine;

public class Pickup : GamePoolObject 
{
	public enum PickupType
	{
		None = 0,
		Pearl,
		Starfish,
		AirTank,
	}

	[System.NonSerialized]
	public int score;

	[System.NonSerialized]
	public float air;

	public VFXPrefabInfo.VFXPrefabType collectVFXType;
	
	public virtual PickupType GetPickupType()
	{
		return PickupType.None;
	}

	public void Collect()
	{
		if (MonoSingleton<GameController>.ValidInstance())
		{
			MonoSingleton<GameController>.Instance.OnCollectPickup(this);
		}
		PoolDeactivate();
	}
}
