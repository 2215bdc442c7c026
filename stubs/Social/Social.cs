// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms) on Game
// Center. There is no Game Center here: the local user is never signed in, sign-in and the
// reports call back false on the next frame, and the leaderboard UI shows nothing.
// Written from the game's calls (PlayerController).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback) { Fail(callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Fail(callback); }
        public static void ShowLeaderboardUI() { }

        static void Fail(Action<bool> callback)
        {
            if (callback != null) Engine.Later(() => callback(false));
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback) { Fail(callback); }
        }
    }
}
