// Stand-in for Unity's social API (Social, ILocalUser): a local user that always signs in and
// leaderboards kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        string userName { get; }
    }

    internal class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }
        public string userName { get { return "Player"; } }
        public void Authenticate(Action<bool> callback)
        {
            // Sign-in always succeeds and calls back before returning. On Unity's platforms the
            // platform's service decides, and sign-in may fail.
            authenticated = true;
            Engine.Print("[social] signed in as " + userName);
            callback(true);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser = new LocalUser();
        static readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();

        /// <summary>Every board's reported scores, in reporting order.</summary>
        public static IReadOnlyDictionary<string, List<long>> Scores { get { return scores; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!localUser.authenticated) { callback(false); return; }
            if (!scores.TryGetValue(board, out List<long> list)) scores[board] = list = new List<long>();
            list.Add(score);
            Engine.Print("[social] score " + score + " reported to " + board);
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            if (!localUser.authenticated) { Engine.Print("[social] not signed in"); return; }
            if (scores.Count == 0) { Engine.Print("[social] no scores"); return; }
            foreach (KeyValuePair<string, List<long>> board in scores)
                Engine.Print("[social] " + board.Key + ": " + string.Join(", ", board.Value.OrderByDescending(s => s)));
        }
    }
}
