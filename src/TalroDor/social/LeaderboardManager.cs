using UnityEngine;

namespace TalroDor.social
{
    /// <summary>
    /// The ids of the leaderboards; LeaderboardInit hands them to LeaderboardManager.
    /// </summary>
    [System.Serializable]
    public class LEADERBOARDIDS
    {
        public string LEADERBOARDID;
    }

    /// <summary>
    /// Signs the player in to the platform's leaderboards and reports scores to them.
    /// </summary>
    public static class LeaderboardManager
    {
        public static string LEADERBOARDID;
        public static bool LEADERBOARD_INIT_IS_INITIALIZED;

        public static void Init()
        {
            Social.localUser.Authenticate((bool success) =>
            {
                Debug.Log("Leaderboard sign-in: " + (success ? "done" : "failed"));
            });
        }

        /// <summary>
        /// Reports to the board set by LeaderboardInit.
        /// </summary>
        public static void ReportScore(int score)
        {
            ReportScore(LEADERBOARDID, score);
        }

        public static void ReportScore(string leaderboardId, int score)
        {
            Social.ReportScore(score, leaderboardId, (bool success) =>
            {
                if (!success)
                {
                    Debug.Log("Score " + score + " not reported to " + leaderboardId);
                }
            });
        }

        public static void ShowLeaderboardUI()
        {
            Social.ShowLeaderboardUI();
        }
    }
}
