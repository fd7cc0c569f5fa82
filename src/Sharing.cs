/*
 * Handles two buttons. The share button runs a timed three-step screenshot sequence through
 * VSSHARE. The leaderboard button reports three totals, built from PlayerPrefs and GM.gm.cm, and
 * then opens the leaderboard UI.
 */
using TalroDor.SharingSystem;
using System.Collections;
using UnityEngine;


public class Sharing : MonoBehaviour {

    public void OnShareClick()
    {
        StartCoroutine(ShareButton());
    }


    /// <summary>
    /// The three VSSHARE calls run in a fixed order with 0.5 s between them, about one second in
    /// all, and the sequence stops if this object is disabled partway through.
    /// </summary>
    IEnumerator ShareButton()
    {

         VSSHARE.DOTakeScreenShot();

         yield return new WaitForSeconds(0.5f);

         VSSHARE.DOOpenScreenshotButton();

         yield return new WaitForSeconds(0.5f);

         VSSHARE.DOOnclickedOnIconScreenshot();

    }

 
    public void OnToplistClick()
    {
        // Missing level keys default to 1, so a fresh save reports a level sum of 4.
        int gameComp1 = PlayerPrefs.GetInt("MAX_LEVEL_GAME1", 1);
        int gameComp2 = PlayerPrefs.GetInt("CURRENT_LEVEL_GAME2", 1);
        int gameComp3 = PlayerPrefs.GetInt("CURRENT_LEVEL_GAME3", 1);
        int gameComp4 = PlayerPrefs.GetInt("CURRENT_LEVEL_GAME4", 1);

        int scoreSum = gameComp1 + gameComp2 + gameComp3 + gameComp4;
        GM.gm.cm.CheckCurrentGems();
        int nowGems = GM.gm.cm._currentGems;

        //Extra stories part
        int nowExtraStories = 1;
        // The story count starts at 1 and adds one for each extra story whose key holds 2, the
        // value ShopManager writes on unlock, so it never exceeds 4.
        if (PlayerPrefs.GetInt("EXTRA_STORY_2_UNLOCKED") == 2)
        {
            nowExtraStories++;
        }
        if (PlayerPrefs.GetInt("EXTRA_STORY_3_UNLOCKED") == 2)
        {
            nowExtraStories++;
        }
        if (PlayerPrefs.GetInt("EXTRA_STORY_4_UNLOCKED") == 2)
        {
            nowExtraStories++;
        }
        

        
        TalroDor.social.LeaderboardManager.ReportScore("YOUR_LEADERBOARD_ID_LEVELS", scoreSum);
        TalroDor.social.LeaderboardManager.ReportScore("YOUR_LEADERBOARD_ID_GEMS", nowGems);
        TalroDor.social.LeaderboardManager.ReportScore("YOUR_LEADERBOARD_ID_STORIES", nowExtraStories);
        TalroDor.social.LeaderboardManager.ShowLeaderboardUI();

    }
}
