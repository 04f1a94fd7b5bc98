// Stands in for the Unity engine's Game Center platform, which this device does not have.
namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
    }
}
