// Stand-in for the Fuse SDK's VGOfferInfo (an accepted virtual goods offer); the game reads none of its fields.
namespace FuseMisc
{
	public struct VGOfferInfo
	{
	}
}
