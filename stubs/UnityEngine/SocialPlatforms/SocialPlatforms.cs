// Stand-in for Unity's social API (UnityEngine.SocialPlatforms).
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }
}
