/*
 * Inspector data marking a spawn point with a pickup type and an enabled flag.
 */
using UnityEngine;

public class PickupSpawner : MonoBehaviour 
{
	public Pickup.PickupType pickupType;
	public bool pickupEnabled = true;
}
