// Stand-in for the Fuse SDK's IAPOfferInfo (an accepted IAP offer); the game reads none of its fields.
namespace FuseMisc
{
	public struct IAPOfferInfo
	{
	}
}
