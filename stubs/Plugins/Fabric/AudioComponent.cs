// Stand-in for Fabric's AudioComponent, which plays nothing.
namespace Fabric
{
	public class AudioComponent : Component
	{
	}
}
