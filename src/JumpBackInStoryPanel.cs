/*
 * Forwards the panel's Yes and No clicks to the JumpBackInStory component on the last clicked
 * message.
 */
using UnityEngine;

public class JumpBackInStoryPanel : MonoBehaviour {

    public void OnClickPanelYes()
    {
        GM.gm.sm.clickedSpeechMe.GetComponent<JumpBackInStory>().OnClickJumpBackInStoryYes();
    }

    public void OnClickPanelNo()
    {
        GM.gm.sm.clickedSpeechMe.GetComponent<JumpBackInStory>().OnClickJumpBackInStoryNo();
    }
}
