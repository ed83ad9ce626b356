// Stand-in for Google Play Games (GooglePlayGames): a sign-in service, not rebuilt; Authenticate answers not signed in.
using System;

namespace GooglePlayGames.BasicApi
{
    public enum Gravity { TOP, BOTTOM, LEFT, RIGHT, CENTER_HORIZONTAL }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated => false;
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform sInstance;
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance => sInstance ??= new PlayGamesPlatform();

        public ILocalUser localUser { get; } = new PlayGamesLocalUser();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => sInstance = new PlayGamesPlatform();
        public static PlayGamesPlatform Activate() => (PlayGamesPlatform)(Social.Active = Instance);

        public void Authenticate(Action<bool> callback, bool silent)
        {
            if (DebugLogEnabled) Console.WriteLine("[PlayGames] sign-in: not signed in");
            callback?.Invoke(false);
        }

        public void SignOut() { }
        /// <summary>
        /// The popup position is dropped here, while the plug-in places its sign-in and achievement
        /// popups by it.
        /// </summary>
        public void SetGravityForPopups(Gravity gravity) { }
    }
}
