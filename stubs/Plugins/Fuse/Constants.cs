// Stand-in for the Fuse SDK's option keys.
namespace FuseMisc
{
	public static class Constants
	{
		public const string RewardedAdOptionKey_ShowPreRoll = "FuseRewardedOptionKey_ShowPreRoll";
		public const string RewardedAdOptionKey_ShowPostRoll = "FuseRewardedOptionKey_ShowPostRoll";
	}
}
