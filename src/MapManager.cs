using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The map: locations opened by the story's +Map: lines, where the player is, jumps back to a
/// location, and the extra stories 2 to 4 on the stories page.
/// </summary>
public class MapManager : MonoBehaviour
{
    public Text storyOverlayStartTitleText;
    public Text startStoryExtraBodyText;
    public GameObject mapStoryStartOverlayAvatar2, mapStoryStartOverlayAvatar3, mapStoryStartOverlayAvatar4;
    public GameObject mapStoryRestartButton;

    // Index 0 is location 1; for the stories, index 0 is story 2.
    public GameObject[] locationLocks;
    public GameObject[] locationPlayerMarks;
    public GameObject panelJumpToLocation;
    public Text textJumpToLocation;
    public GameObject extraStoriesNotPlayable;
    public GameObject[] extraStoryLocks;

    int selectedLocation;

    public void OnMapOpeningLockUnlockLocations()
    {
        for (int i = 0; i < locationLocks.Length; i++)
        {
            locationLocks[i].SetActive(PlayerPrefs.GetInt("MAP_LOCATION" + (i + 1) + "_OPEN") != 2);
            locationPlayerMarks[i].SetActive(PlayerPrefs.GetInt("PLAYER_AT_LOCATION") == i + 1);
        }
    }

    public void OnMapOpeningCheckDLCStories()
    {
        extraStoriesNotPlayable.SetActive(PlayerPrefs.GetInt("EXTRA_STORIES_PLAYABLE_") != 2);
        for (int i = 0; i < extraStoryLocks.Length; i++)
        {
            extraStoryLocks[i].SetActive(PlayerPrefs.GetInt("EXTRA_STORY_" + (i + 2) + "_UNLOCKED") != 2);
        }
    }

    /// <summary>
    /// An open location asks whether to jump there; the one the player is at offers its entrance.
    /// </summary>
    public void OnLocationClick(int location)
    {
        if (PlayerPrefs.GetInt("MAP_LOCATION" + location + "_OPEN") != 2)
        {
            return;
        }
        GM.gm.sm.PlayClickSoundOnClick();
        selectedLocation = location;
        panelJumpToLocation.SetActive(true);
        textJumpToLocation.text = PlayerPrefs.GetInt("PLAYER_AT_LOCATION") == location ? GM.gm.currentLocation : GM.gm.newLocation;
    }

    /// <summary>
    /// Goes back in the story to where the location was opened; the scene loads again and the
    /// story resumes there.
    /// </summary>
    public void OnLocationJumpYesClick()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        PlayerPrefs.SetInt("SAVED_LINE_" + GM.gm.storyID, PlayerPrefs.GetInt("MAP_LOCATION" + selectedLocation + "_AT_LINE"));
        PlayerPrefs.SetInt("SAVED_CHAPTER_" + GM.gm.storyID, PlayerPrefs.GetInt("MAP_LOCATION" + selectedLocation + "_AT_CHAPTER"));
        PlayerPrefs.SetInt("IS_WAITING_" + GM.gm.storyID, 0);
        SceneManager.LoadScene("Sceene1");
    }

    public void OnLocationJumpNoClick()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        panelJumpToLocation.SetActive(false);
    }

    /// <summary>
    /// Browsing an extra story shows its buy panel, or its start panel once it is unlocked.
    /// </summary>
    public void OnExtraStoryClick(string storyID)
    {
        if (PlayerPrefs.GetInt("EXTRA_STORIES_PLAYABLE_") != 2)
        {
            return;
        }
        GM.gm.sm.PlayClickSoundOnClick();
        GM.gm.browsedStoryID = storyID;
        if (PlayerPrefs.GetInt("EXTRA_STORY_" + storyID + "_UNLOCKED") == 2)
        {
            GM.gm.shopm.ExtraStorySuccessInitializeStartOverlay();
            mapStoryRestartButton.SetActive(PlayerPrefs.GetInt("SAVED_LINE_" + storyID) > 0);
        }
        else
        {
            GM.gm.sm.panelExtraStoriesStart.SetActive(false);
            GM.gm.sm.panelExtraStoriesBuy.SetActive(true);
        }
    }

    public void OnStartStoryClick()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        PlayerPrefs.SetString("PLAYED_STORY", GM.gm.browsedStoryID);
        SceneManager.LoadScene("Sceene1");
    }

    /// <summary>
    /// Starts a story already played over from its first line.
    /// </summary>
    public void OnRestartStoryClick()
    {
        string id = GM.gm.browsedStoryID;
        PlayerPrefs.DeleteKey("SAVED_LINE_" + id);
        PlayerPrefs.DeleteKey("SAVED_CHAPTER_" + id);
        PlayerPrefs.DeleteKey("IS_WAITING_" + id);
        PlayerPrefs.DeleteKey("START_TIME_" + id);
        OnStartStoryClick();
    }

    public void OnExtraStoryPanelCloseClick()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        GM.gm.sm.panelExtraStoriesBuy.SetActive(false);
        GM.gm.sm.panelExtraStoriesStart.SetActive(false);
    }
}
