// Stand-in for Fabric's EventAction.
namespace Fabric
{
	public enum EventAction
	{
		StopSound,
		UnpauseSound,
		SetVolume,
		StopAll
	}
}
