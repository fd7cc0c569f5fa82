/*
 * Runs once from a throwaway object. Over its first frames it copies the configured leaderboard id
 * into LeaderboardManager and saves PlayerPrefs. It then initializes the manager unless the static
 * flag shows that already happened, sets the flag, and destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

namespace TalroDor.social
{
    public class LeaderboardInit : MonoBehaviour
    {

        public LEADERBOARDIDS leaderboardIds;

        public void SetLEADERBORDIDS(LEADERBOARDIDS t)
        {
            this.leaderboardIds = t;
        }
        IEnumerator Start()
        {
            // Each yield return 0 waits one frame, so a SetLEADERBORDIDS call made before then
            // still takes effect.
            yield return 0;
            LeaderboardManager.LEADERBOARDID = leaderboardIds.LEADERBOARDID;

            PlayerPrefs.Save();

            yield return 0;

            if (!LeaderboardManager.LEADERBOARD_INIT_IS_INITIALIZED)
            {
                LeaderboardManager.Init();
            }
            LeaderboardManager.LEADERBOARD_INIT_IS_INITIALIZED = true;

            Destroy(this.gameObject);

        }

    }
}
