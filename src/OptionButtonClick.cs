using UnityEngine;
using UnityEngine.UI;
using EZ_Pooling;

/// <summary>
/// One of the two choice buttons. The choice is kept under the line of the right chapter, the key
/// LoadButtons reads (1 left, 2 right), and the story goes on in the chosen chapter.
/// </summary>
public class OptionButtonClick : MonoBehaviour
{
    public bool isClicked;
    public bool isLeftButton;

    public void OnOptionClick()
    {
        TextBoxManager tm = GM.gm.tm;
        GM.gm.sm.PlayClickSoundOnClick();
        tm.buttonLeft.GetComponent<OptionButtonClick>().isClicked = isLeftButton;
        tm.buttonRight.GetComponent<OptionButtonClick>().isClicked = !isLeftButton;

        string shortLabel = isLeftButton ? tm.buttonLeftString : tm.buttonRightString;
        string longLabel = isLeftButton ? tm.buttonLeftLongString : tm.buttonRightLongString;
        Transform reply = EZ_PoolManager.Spawn(tm.prefabSpeechMe, tm.transform.position, tm.transform.rotation);
        reply.SetParent(tm.grid.transform, false);
        reply.GetComponentInChildren<Text>().text = longLabel == string.Empty ? shortLabel : longLabel;

        PlayerPrefs.SetInt(tm.currentLine + "_LINE_BUTTON_" + GM.gm.storyID, isLeftButton ? 1 : 2);

        tm.animatorButtons.SetTrigger("FadeOut");
        tm.buttonLeft.SetActive(false);
        tm.buttonRight.SetActive(false);
        GM.gm.tut.HideTutorialFingers();

        // currentLine stands on the right button's jump line; the left one's is two lines above.
        if (isLeftButton)
        {
            tm.currentLine -= 2;
        }
        tm.LoadGoToChapter();
        tm.CallWaitGifNextFromButtonClick();
    }
}
