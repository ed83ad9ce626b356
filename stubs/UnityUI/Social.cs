// Stand-in for Unity's UnityEngine.Social: no sign-in service; the active platform is the one a plug-in sets (none).
namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser { bool authenticated { get; } }
    public interface ISocialPlatform { ILocalUser localUser { get; } }
}

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; }
    }
}
