using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Jumps back to a story branch by finding the branch marker line that matches this button's text.
/// </summary>
public class JumpBackInStory : MonoBehaviour {

	public string buttonText;
	
	public void OnClickMessageMe()
	{
		GM.gm.sm.panelJumpBackInStory.SetActive(true);
		GM.gm.sm.PlayClickSoundOnClick();
        GM.gm.sm.clickedSpeechMe = this.gameObject;
        
	}

    public void OnClickJumpBackInStoryYes()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        buttonText = this.gameObject.GetComponentInChildren<Text>().text;
        // Markers are stored as "&1#" or "&2#" followed by the button text, or by "short$long" where
        // the reply shows the long text. -1 means the marker isn't found, and a match at index 0 is
        // also ignored by the checks below.
        int firstLinkPosition = Array.FindIndex(GM.gm.tm.textLines, l => l == "&1#" + buttonText || l.StartsWith("&1#") && l.EndsWith("$" + buttonText));
        int secondLinkPosition = Array.FindIndex(GM.gm.tm.textLines, l => l == "&2#" + buttonText || l.StartsWith("&2#") && l.EndsWith("$" + buttonText));
        
        // If a first-option marker matches, the second one is cleared, so the first option wins
        // when both exist.
        if (firstLinkPosition > 0)
        {
            PlayerPrefs.SetInt("SAVED_CHAPTER_" + GM.gm.storyID, firstLinkPosition - 1);
            PlayerPrefs.DeleteKey((firstLinkPosition + 3) + "_LINE_BUTTON_" + GM.gm.storyID);
            secondLinkPosition = 0;
        }
        
        if (secondLinkPosition > 0)
        {
            // The offsets differ per option: the first rewinds one line before its marker, and the
            // second rewinds three. Each also deletes the saved button state at a different
            // offset.
            PlayerPrefs.SetInt("SAVED_CHAPTER_" + GM.gm.storyID, secondLinkPosition - 3);
            PlayerPrefs.DeleteKey((secondLinkPosition + 1) + "_LINE_BUTTON_" + GM.gm.storyID);
            firstLinkPosition = 0;
        }
        
        PlayerPrefs.SetInt("IS_WAITING_" + GM.gm.storyID, 0);
        // Reloading the scene makes the story restart from the newly saved line.
        SceneManager.LoadScene("Sceene1");
    }

	public void OnClickJumpBackInStoryNo()
	{
        GM.gm.sm.PlayClickSoundOnClick();
        GM.gm.sm.panelJumpBackInStory.SetActive(false);
	}
}
