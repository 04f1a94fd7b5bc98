// Stands in for the Unity engine's IUserProfile.
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
    }
}
