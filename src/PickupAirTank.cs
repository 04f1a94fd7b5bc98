/// <summary>
/// A pickup that reports itself as an air tank, which PickupPrefabs matches when spawning by type.
/// </summary>
public class PickupAirTank : Pickup 
{
	public override PickupType GetPickupType()
	{
		return PickupType.AirTank;
	}
}
