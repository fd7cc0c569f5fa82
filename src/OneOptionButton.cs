using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using EZ_Pooling;

/// <summary>
/// The single button under the chat. What it does follows the story's current line: the name
/// panel, the question panel, a reward, a video, a mini game, or the end of the story.
/// </summary>
public class OneOptionButton : MonoBehaviour
{
    public Text textOneOption;
    public InputField inputName;
    public InputField inputAnswer;

    public void OnOneOptionClick()
    {
        TextBoxManager tm = GM.gm.tm;
        GM.gm.sm.PlayClickSoundOnClick();
        GM.gm.tut.HideTutorialFingers();

        switch (tm.typeOfLine)
        {
            case "GiveMyName":
                GM.gm.sm.panelName.SetActive(true);
                break;
            case "Question":
                GM.gm.sm.panelQuestion.SetActive(true);
                GM.gm.questionText.text = GM.gm.questionQuestion;
                break;
            case "Reward":
                HideButton();
                GM.gm.mgm.miniGameFromStory = false;
                int value = int.Parse(GM.gm.rewardValue);
                GM.gm.cm.showRewardGem = GM.gm.rewardCurrency.ToLower().StartsWith("gem");
                GM.gm.cm.showRewardPotion = !GM.gm.cm.showRewardGem;
                GM.gm.cm._addGems = GM.gm.cm.showRewardGem ? value : 0;
                GM.gm.cm._addHearths = GM.gm.cm.showRewardPotion ? value : 0;
                GM.gm.cm.AddStaticRewards();
                GM.gm.sm.SetGemsOnAllPanels();
                GM.gm.sm.SetHearthsOnAllPanels();
                break;
            case "Video":
                HideButton();
                GM.gm.shopm.GetComponent<UnityAds>().ShowVideoInStory();
                break;
            case "MiniGame":
                GM.gm.mgm.OnMiniGameButtonClick();
                break;
            case "EndOfStory":
                if (GM.gm.storyID == "1")
                {
                    PlayerPrefs.SetString("PLAYED_STORY", "5");
                    SceneManager.LoadScene("Sceene1");
                }
                else
                {
                    GM.gm.sm.OnEndOfStoryOtherStoriesClick();
                }
                break;
        }
    }

    void HideButton()
    {
        GM.gm.tm.animatorButtons.SetTrigger("FadeOut");
        GM.gm.tm.buttonOneOption.SetActive(false);
    }

    /// <summary>
    /// The name panel's OK: a name typed there is used wherever the story says +Name+.
    /// </summary>
    public void OnNameOkClick()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        if (inputName.text.Trim() != string.Empty)
        {
            PlayerPrefs.SetString("USER_NAME", inputName.text.Trim());
        }
        GM.gm.sm.panelName.SetActive(false);
        HideButton();
        GM.gm.tm.CallWaitGifNextFromButtonClick();
    }

    /// <summary>
    /// The question panel's OK: the answer shows as the player's reply and is kept under the keys
    /// LoadQuestion reads. One of the listed answers follows the first jump line, any other the
    /// second.
    /// </summary>
    public void OnAnswerOkClick()
    {
        TextBoxManager tm = GM.gm.tm;
        GM.gm.sm.PlayClickSoundOnClick();
        string answer = inputAnswer.text.Trim();
        bool right = answer != string.Empty && (Same(answer, GM.gm.questionAnswer1) || Same(answer, GM.gm.questionAnswer2)
            || Same(answer, GM.gm.questionAnswer3) || Same(answer, GM.gm.questionAnswer4) || Same(answer, GM.gm.questionAnswer5));

        Transform reply = EZ_PoolManager.Spawn(tm.prefabSpeechMe, tm.transform.position, tm.transform.rotation);
        reply.SetParent(tm.grid.transform, false);
        reply.GetComponentInChildren<Text>().text = answer;
        PlayerPrefs.SetString(tm.currentLine + "_PLAYER_ANSWER_STRING_" + GM.gm.storyID, answer);
        PlayerPrefs.SetInt(tm.currentLine + "_ANSWER_" + GM.gm.storyID, right ? 1 : 2);

        GM.gm.sm.panelQuestion.SetActive(false);
        inputAnswer.text = string.Empty;
        HideButton();
        if (!right)
        {
            tm.currentLine++;
        }
        tm.CallWaitGifNextFromButtonClick();
    }

    static bool Same(string answer, string listed)
    {
        return listed != null && listed.Trim() != string.Empty && string.Equals(answer, listed.Trim(), System.StringComparison.OrdinalIgnoreCase);
    }
}
