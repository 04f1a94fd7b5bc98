// Stand-in for Fabric's DSPType.
namespace Fabric
{
	public enum DSPType
	{
		LowPass,
		HighPass
	}
}
