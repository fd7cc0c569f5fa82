/*
 * Holds the scene-wide hub that other scripts reach through the static GM.gm. It keeps references
 * to the text, settings, mini-game, tutorial, map, currency and shop managers and to each
 * mini-game's components, along with prompt strings and tuning values such as the reward chances.
 * Awake publishes the instance. A respawn clears the message list, stores resume keys for the
 * current story and restarts the text manager after a short delay.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine;
using TalroDor.StopTheLock;
using TalroDor.SpringPong;
using UnityEngine.EventSystems;

public class GM : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so it is ready before other scripts' Start calls. If more than one GM wakes,
	/// the last one to do so is kept.
	/// </summary>
	public static GM gm;

	public TextBoxManager tm; 
	public SettingsController sm;
	public MiniGameManager mgm;
    public TutorialManager tut;
    public MapManager mm;
	public CurrencyManager cm;
	public ShopManager shopm;

    /// <summary>
    /// Gem chance in percent that CurrencyManager uses for mini-games started from the story.
    /// </summary>
    public int _rewardPercStoryModeMiniGame = 75;
    /// <summary>
    /// Outside story mini-games, the gem chance is 100 minus this value.
    /// </summary>
    public int _rewardPercPotion = 25;
	public int videoShownAfterFix, videoShownAfter;
    /// <summary>
    /// Written by CurrencyManager.ShowRewardLogic before each roll.
    /// </summary>
    public int _rewardPercGem;
    
    public string nameInputString = "What's your name?";
    public string questionString = "Answer question!";
	public string videoString = "Continue after video!";
    public string miniGameOneString = "UNLOCK IT!";
    public string miniGameTwoString = "START BATTLE!";
    public string miniGameThreeString = "PLAY CHALLENGE!";
    public string miniGameFourString = "SOLVE IT!";
    public string startChapterTwoString = "Start Chapter 2!";
    public string endOfStoryOtherStories = "Other stories!";
    public string newLocation = "Jump to this location?";
    public string currentLocation = "You are here!\nJump back to the entrance of this location?";
    
    [HideInInspector]
    public string browsedStoryID;
	public string storyID;

    public GameObject messagesGrid;
    public GameObject avatarStory1, avatarStory2, avatarStory3, avatarStory4, avatarStory5;
    public Transform[] messageHolder;

	public string respawnChapter;
	public int respawnChapterLine;
	public int _startPotions;
    public OneOptionButton buttonOneOption;
    
    public Text buttonGameTextLeft, buttonGameTextRight,
    buttonTextSkillLevel, textMiniGameDifficulty;
    [HideInInspector]
    public string buttonRewardText, rewardCurrency, rewardValue;
    public GameObject imgLock, imgSpell, imgMana, imgPuzzle;
    [HideInInspector]
    public string questionQuestion, questionAnswer1, questionAnswer2, questionAnswer3, questionAnswer4, questionAnswer5;
    public Text questionText;

    public LockGameManager lockGameManager;
	public TalroDor.StopTheLock.Player lockGamePlayer;
    
    public CanvasManager daggerGameCanvas;
    public DaggerGameManager daggerGameManager;
    public LevelManager levelManager;
    public GameObject buttonPreviousDagger;
    public GameObject buttonNextDagger;

    public DexterityGameManager dexterityGameManager;
    public TalroDor.UI.UIController dexterityGameUIController;
    public GameObject dexterityGamePanel, buttonPreviousDexterity, buttonNextDexterity, buttonStartDexGame;

    public ST_PuzzleDisplay puzzleGameManager;
    public GameObject puzzleGamePanel;

    public int maxLvlMapped;
    public int buttonUpgradesMiniGameMapped;
    public bool respawn;

    public RectTransform _scroller;
    public Animator backgroundBlinkAnim;
    public Animator animatorLowSkill;
    
    public float readShortest, readShort, readMedium, readLong, readLongest,
    readShortestFastMode, readShortFastMode, readMediumFastMode, readLongFastMode, readLongestFastMode;

    // Success Sounds
    public AudioSource audioSuccess;


	void Awake() 
	{
		gm = this;
	}
	/// <summary>
	/// Destroys every message child not tagged "DontDestroy" and writes both resume keys under the
	/// current storyID. It then hides the game-over panel and sets respawn before the delayed
	/// restart.
	/// </summary>
	public void RespawnButtonClick()
	{
		gm.sm.PlayClickSoundOnClick();
        foreach (Transform child in gm.messagesGrid.transform)
		{
			if(child.gameObject.tag != "DontDestroy")
			{
				Destroy(child.gameObject);
			}
		}
        PlayerPrefs.SetInt("SAVED_LINE_" + gm.storyID, respawnChapterLine + 1);
        PlayerPrefs.SetInt("SAVED_CHAPTER_" + gm.storyID, respawnChapterLine);
        gm.sm.panelGameOver.SetActive(false);
        gm.respawn = true;

        StartCoroutine(RespawnScene());
	}

    /// <summary>
    /// After 0.5 s, stops the text manager's coroutines before calling its Start again, so
    /// coroutines from the earlier run don't keep going alongside the new ones.
    /// </summary>
    public System.Collections.IEnumerator RespawnScene()
    {
        yield return new WaitForSeconds(0.5f);
        gm.tm.StopAllCoroutines();
        gm.tm.Start();
    }
}
