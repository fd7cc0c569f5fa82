using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded videos: after cleared skill levels, in the story (+Video+), and for the video potion
/// pack. Sits on the shop object.
/// </summary>
public class UnityAds : MonoBehaviour
{
    public string gameId = "1234567";
    public string placementId = "rewardedVideo";

    void Start()
    {
        Advertisement.Initialize(gameId);
    }

    /// <summary>
    /// Shown once enough skill levels were cleared; the count starts again from videoShownAfterFix.
    /// </summary>
    public void ShowVideoInSkillMode()
    {
        GM.gm.videoShownAfter = GM.gm.videoShownAfterFix;
        Advertisement.Show(placementId, new ShowOptions());
    }

    /// <summary>
    /// The story goes on once the video has ended.
    /// </summary>
    public void ShowVideoInStory()
    {
        Advertisement.Show(placementId, new ShowOptions { resultCallback = result => GM.gm.tm.CallWaitGifNextFromButtonClick() });
    }

    /// <summary>
    /// The video potion pack: a finished video gives its hearts.
    /// </summary>
    public void ShowVideoForPotions()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        Advertisement.Show(placementId, new ShowOptions { resultCallback = result =>
        {
            if (result == ShowResult.Finished)
            {
                GM.gm.shopm.SuccessBuyPotionPackVideo();
            }
        } });
    }
}
