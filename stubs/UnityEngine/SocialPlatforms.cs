// Stand-in for Unity's engine (UnityEngine.SocialPlatforms): the namespace the shop's product classes import; none of its members are called.
namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
    }
}
