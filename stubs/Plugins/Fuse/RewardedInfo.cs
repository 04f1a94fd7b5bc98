// Stand-in for the Fuse SDK's RewardedInfo (a rewarded ad's reward); the game reads none of its fields.
namespace FuseMisc
{
	public struct RewardedInfo
	{
	}
}
