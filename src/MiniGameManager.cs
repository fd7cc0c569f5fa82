using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using EZ_Pooling;
using TalroDor.SpringPong;

/// <summary>
/// The four mini-games as the story and the practice panel open them: lock (1), dagger/spell (2),
/// dexterity (3) and puzzle (4). A story line "+MiniGame+game+level" or
/// "+MiniGame+game+level+give-up chapter" names the game, its level and where giving up leads.
/// </summary>
public class MiniGameManager : MonoBehaviour
{
    public bool miniGameFromStory;
    public string miniGameLevel = "1";
    public string miniGameNumber = "1";
    public int roundedCost;
    public bool showGiveUp;
    public string miniGameGiveUpChapter;

    public GameObject backgroundOverlay;
    public GameObject _CanvasOverlay;
    public GameObject _lockPickGame;
    public GameObject _daggerGame;
    public GameObject _dexterityGame;
    public GameObject _puzzleGame;
    public GameObject buttonGiveUp;

    public Text textGame1Level, textGame2Level, textGame3Level, textGame4Level;
    public Text textPotionsGame3;

    public BuyUpgradeButton buttonBuyUpg1, buttonBuyUpg2, buttonBuyUpg3, buttonBuyUpg4;

    /// <summary>
    /// Reads the mini game line at the story's current line. The cost of an instant unlock is the
    /// gems required for its level.
    /// </summary>
    public void DecideWhichMiniGame()
    {
        string[] parts = GM.gm.tm.textLines[GM.gm.tm.currentLine].Split('+');
        miniGameNumber = parts[2];
        miniGameLevel = parts[3];
        showGiveUp = parts.Length > 4 && parts[4] != string.Empty;
        miniGameGiveUpChapter = showGiveUp ? parts[4] : string.Empty;
        roundedCost = GM.gm.cm.requiredGems[int.Parse(miniGameLevel) - 1];
    }

    public string MiniGameString(string number)
    {
        switch (number)
        {
            case "1": return GM.gm.miniGameOneString;
            case "2": return GM.gm.miniGameTwoString;
            case "3": return GM.gm.miniGameThreeString;
            default: return GM.gm.miniGameFourString;
        }
    }

    GameObject MiniGamePanel(string number)
    {
        switch (number)
        {
            case "1": return _lockPickGame;
            case "2": return _daggerGame;
            case "3": return _dexterityGame;
            default: return _puzzleGame;
        }
    }

    /// <summary>
    /// The player's own level in a game: game 1 keeps its MAX_LEVEL key, the others CURRENT_LEVEL.
    /// </summary>
    public int SkillLevel(string number)
    {
        return number == "1" ? PlayerPrefs.GetInt("MAX_LEVEL_GAME1", 1) : PlayerPrefs.GetInt("CURRENT_LEVEL_GAME" + number, 1);
    }

    /// <summary>
    /// The mini game button shows what to do, the level asked for, the player's level in that
    /// game and the game's picture, read again from the story's line (practice changes the fields).
    /// </summary>
    public void NameTheMiniGameButton()
    {
        DecideWhichMiniGame();
        int skill = SkillLevel(miniGameNumber);
        GM.gm.buttonGameTextLeft.text = MiniGameString(miniGameNumber);
        GM.gm.buttonGameTextRight.text = "LEVEL " + miniGameLevel;
        GM.gm.buttonTextSkillLevel.text = "YOUR LEVEL " + skill;
        GM.gm.textMiniGameDifficulty.text = skill >= int.Parse(miniGameLevel) ? "EASY" : "HARD";
        GM.gm.imgLock.SetActive(miniGameNumber == "1");
        GM.gm.imgSpell.SetActive(miniGameNumber == "2");
        GM.gm.imgMana.SetActive(miniGameNumber == "3");
        GM.gm.imgPuzzle.SetActive(miniGameNumber == "4");
    }

    /// <summary>
    /// Once the button has come in, a level above the player's skill shows the low skill warning.
    /// </summary>
    public IEnumerator ShowMiniGameAnim()
    {
        yield return new WaitForSeconds(1f);
        if (GM.gm.tm.gameView && GM.gm.tm.typeOfLine == "MiniGame" && SkillLevel(miniGameNumber) < int.Parse(miniGameLevel))
        {
            GM.gm.animatorLowSkill.gameObject.SetActive(true);
            GM.gm.animatorLowSkill.SetTrigger("LowSkill");
            GM.gm.sm.LowSkillSoundPlay();
        }
    }

    /// <summary>
    /// The chat bubble that records a mini game played in the story.
    /// </summary>
    public void InstantiateSpeechMiniGame()
    {
        TextBoxManager tm = GM.gm.tm;
        Transform bubble = EZ_PoolManager.Spawn(tm.prefabSpeechMiniGame, tm.transform.position, tm.transform.rotation);
        bubble.SetParent(tm.grid.transform, false);
        bubble.GetComponentInChildren<Text>().text = MiniGameString(miniGameNumber) + " LEVEL " + miniGameLevel;
        tm.withAvatar = true;
        tm.withOtherAvatar = true;
    }

    /// <summary>
    /// The story's mini game button: opens the game at the level the story asks for.
    /// </summary>
    public void OnMiniGameButtonClick()
    {
        miniGameFromStory = true;
        GM.gm.tm.animatorButtons.SetTrigger("FadeOut");
        GM.gm.tm.buttonOneOption.SetActive(false);
        GM.gm.animatorLowSkill.gameObject.SetActive(false);
        OpenMiniGame(miniGameNumber, int.Parse(miniGameLevel));
    }

    /// <summary>
    /// A practice panel button: opens the game at the player's own level.
    /// </summary>
    public void OnPracticeGameClick(string number)
    {
        miniGameFromStory = false;
        OpenMiniGame(number, SkillLevel(number));
    }

    void OpenMiniGame(string number, int level)
    {
        GM.gm.sm.PlayClickSoundOnClick();
        miniGameNumber = number;
        miniGameLevel = level.ToString();
        roundedCost = GM.gm.cm.requiredGems[level - 1];
        backgroundOverlay.SetActive(true);
        MiniGamePanel(number).SetActive(true);
        buttonGiveUp.SetActive(miniGameFromStory && showGiveUp);

        switch (number)
        {
            case "1":
                GM.gm.lockGameManager.gameIsStarted = true;
                GM.gm.lockGamePlayer.firstMove = true;
                break;
            case "2":
                GM.gm.daggerGameManager.success = false;
                GM.gm.daggerGameManager.isGameOver = false;
                break;
            case "3":
                DexterityGameManager dgm = GM.gm.dexterityGameManager;
                dgm.dexterityLevel = level;
                dgm.textDexterityLevel.text = "LEVEL\n" + level + "/100";
                GM.gm.cm.CheckCurrentPotions();
                textPotionsGame3.text = GM.gm.cm._currentHearths.ToString();
                Utils.HandleDexSkillLevel();
                Utils.HandleDexArrows();
                break;
            case "4":
                GM.gm.puzzleGameManager.Complete = false;
                GM.gm.puzzleGameManager.StartCoroutine("CheckForComplete");
                break;
        }
        GM.gm.sm.SetGemsOnAllPanels();
        GM.gm.sm.SetHearthsOnAllPanels();
    }

    /// <summary>
    /// The game panel's close button.
    /// </summary>
    public void OnCloseMiniGameClick()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        MiniGamePanel(miniGameNumber).SetActive(false);
        backgroundOverlay.SetActive(false);
    }

    public void ShowLevelClearedOverlay()
    {
        _CanvasOverlay.SetActive(true);
        GM.gm.sm.panelLevelCleared.SetActive(true);
        GM.gm.sm.canvasOverlayAnimator.SetTrigger("LevelCleared");
        GM.gm.sm.SuccessSoundPlay();
    }

    /// <summary>
    /// The level-cleared overlay's continue: the game closes and, in the story, the reward is
    /// given once per game and level before the story goes on.
    /// </summary>
    public void OnLevelClearedContinueClick()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        GM.gm.sm.panelLevelCleared.SetActive(false);
        _CanvasOverlay.SetActive(false);
        backgroundOverlay.SetActive(false);
        MiniGamePanel(miniGameNumber).SetActive(false);

        if (miniGameFromStory)
        {
            GM.gm.cm.ShowRewardLogic();
            if (!GM.gm.cm.showReward)
            {
                InstantiateSpeechMiniGame();
                GM.gm.tm.StartCoroutine("WaitLoadGifAndNextLine");
            }
        }
    }

    /// <summary>
    /// Giving up is remembered for this line, so a reload follows the same way, and the story
    /// jumps to the give-up chapter.
    /// </summary>
    public void OnGiveUpClick()
    {
        TextBoxManager tm = GM.gm.tm;
        GM.gm.sm.PlayClickSoundOnClick();
        PlayerPrefs.SetInt(tm.currentLine + "_GIVEUP_" + GM.gm.storyID, 1);
        MiniGamePanel(miniGameNumber).SetActive(false);
        backgroundOverlay.SetActive(false);
        miniGameFromStory = false;

        tm.currentLine = Array.IndexOf(tm.textLines, "%" + miniGameGiveUpChapter);
        tm.currentChapter = tm.currentLine;
        tm.CallWaitGifNextFromButtonClick();
    }

    /// <summary>
    /// A level won in practice: as DexterityGameManager.LevelUp does for game 3, the next level is
    /// saved when it is new, with its reward and skill upgrade.
    /// </summary>
    public void PracticeLevelCleared(string number, string levelKey)
    {
        int level = int.Parse(miniGameLevel) + 1;
        if (PlayerPrefs.GetInt(levelKey, 1) < level)
        {
            PlayerPrefs.SetInt(levelKey, level);
            miniGameLevel = level.ToString();
            miniGameNumber = number;
            GM.gm.cm.showReward = true;
            GM.gm.cm.showSkillUpgrade = true;
            GM.gm.cm.ShowRewardLogic();
            GM.gm.sm.LevelUpSoundPlay();
        }
    }
}
