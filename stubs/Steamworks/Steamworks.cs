// Stand-in for the Steamworks.NET API the game calls: keeps the achievements set and the pages opened; callbacks are only held.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct UserAchievementStored_t { }

    public struct UserStatsReceived_t { }

    public struct UserStatsStored_t { }

    public class Callback<T>
    {
        private readonly Action<T> handler;

        private Callback(Action<T> handler) => this.handler = handler;

        /// <summary>
        /// The handler is only kept and never called, where Steamworks.NET calls it when Steam
        /// sends the callback.
        /// </summary>
        public static Callback<T> Create(Action<T> func) => new Callback<T>(func);
    }

    public static class SteamUserStats
    {
        public static readonly HashSet<string> Achievements = new HashSet<string>();
        public static readonly HashSet<string> Stored = new HashSet<string>();

        public static bool RequestCurrentStats() => true;

        public static bool SetAchievement(string name)
        {
            Achievements.Add(name);
            return true;
        }

        public static bool StoreStats()
        {
            Stored.UnionWith(Achievements);
            return true;
        }
    }

    public static class SteamFriends
    {
        public static readonly List<string> PagesOpened = new List<string>();

        public static void ActivateGameOverlayToWebPage(string url) => PagesOpened.Add(url);
    }
}
