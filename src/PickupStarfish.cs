/// <summary>
/// A pickup that reports itself as a starfish.
/// </summary>
public class PickupStarfish : Pickup 
{
	public override PickupType GetPickupType()
	{
		return PickupType.Starfish;
	}
}
