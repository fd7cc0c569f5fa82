/*
 * Exercises the mini games reached from the story's one-option buttons and from practice mode:
 * instant unlock with gems, giving up, rewards, saved levels, hearts and the shop panels they
 * open. Story tests wait for an exact button label and press ButtonOneOption. They then pay with
 * ButtonInstantUnlock, play the dexterity round through Play.PlayDexterity, or give up. The reward
 * overlay, when it shows, is collected before the story moves on. Practice tests open a numbered
 * game through the settings practice entry and read the CURRENT_LEVEL_GAME and MAX_LEVEL_GAME
 * keys. MiniGameStoryTests walks all four story games in one pass and checks the practice panel's
 * page, level texts and upgrade colours.
 */
using System.Linq;
using UnityEngine;
using TalroDor.SpringPong;
using Xunit;

public class MiniGameTests
{
    /// <summary>
    /// Being a property, this reads GM.gm on every use rather than keeping one manager.
    /// </summary>
    static DexterityGameManager dgm { get { return GM.gm.dexterityGameManager; } }

    /// <summary>
    /// The label must equal the whole of Game.Buttons(), so it includes the level and difficulty
    /// text.
    /// </summary>
    static void OpenStoryMiniGame(string button)
    {
        Play.UntilButtons(button);
        Play.Click("ButtonOneOption");
    }

    /// <summary>
    /// Pays gems to clear the open game and continues past the cleared panel. The reward overlay is
    /// collected only if it came up, because it does not come up after every clear.
    /// </summary>
    static void ClearWithGems()
    {
        Play.Click("ButtonInstantUnlock", "OnIstantUnlockButtonClick");
        Play.Click("ButtonContinue");
        if (GM.gm.cm._rewardLayer.activeSelf)
        {
            Play.CollectReward();
        }
    }

    [Fact]
    public void TheStoryMiniGameButtonOpensItsGameAndGivingUpJumpsToItsChapter()
    {
        // Ten gems cover the story unlocks; at story level 1 each unlock costs one gem, as the
        // counts elsewhere show (10 to 9 for one unlock, 10 to 6 for four).
        Play.StartAt("Games", before: () => PlayerPrefs.SetInt("GEMS", 10));
        OpenStoryMiniGame("[UNLOCK IT! LEVEL 1, YOUR LEVEL 1, EASY]");
        // Opened from the story, the lock game shows the lock image rather than the spell image,
        // is flagged as coming from the story, and hides its give-up button.
        Assert.True(GM.gm.imgLock.activeSelf && !GM.gm.imgSpell.activeSelf);
        Assert.True(GM.gm.mgm._lockPickGame.activeSelf);
        Assert.True(GM.gm.mgm.miniGameFromStory);
        Assert.False(GM.gm.mgm.buttonGiveUp.activeSelf);
        ClearWithGems();
        OpenStoryMiniGame("[START BATTLE! LEVEL 1, YOUR LEVEL 1, EASY]");
        ClearWithGems();

        OpenStoryMiniGame("[PLAY CHALLENGE! LEVEL 1, YOUR LEVEL 1, EASY]");
        // The current line is read before giving up because the give-up key is built from it: line
        // + "_GIVEUP_1" becomes 1.
        int line = GM.gm.tm.currentLine;
        Assert.True(GM.gm.mgm._dexterityGame.activeSelf);
        Play.Click("ButtonGiveUp");

        Assert.Equal(1, PlayerPrefs.GetInt(line + "_GIVEUP_1"));
        Assert.False(GM.gm.mgm._dexterityGame.activeSelf);
        // Giving up closes the game and jumps on in the story, whose line becomes the last chat
        // line as frames run.
        Play.Until(() => Play.LastChat() == "character 2 (avatar): Never mind, the stars will fall again.");
    }

    [Fact]
    public void BackFromPracticeTheStoryButtonNamesOpensAndPricesTheStorysOwnGame()
    {
        // Practice game 3 is set to level 4 so that, back in the story, the check can show the
        // story button still opens its own lock game and not the dexterity game.
        Play.StartAt("Games", before: () => { PlayerPrefs.SetInt("GEMS", 10); PlayerPrefs.SetInt("CURRENT_LEVEL_GAME3", 4); });
        Play.UntilButtons("[UNLOCK IT! LEVEL 1, YOUR LEVEL 1, EASY]");
        OpenPractice("3");
        Play.Click("MiniGames", "OnCloseMiniGameClick");
        Play.Click("Settings", "OnOverlayCancelClick");

        OpenStoryMiniGame("[UNLOCK IT! LEVEL 1, YOUR LEVEL 1, EASY]");
        Assert.True(GM.gm.mgm._lockPickGame.activeSelf && !GM.gm.mgm._dexterityGame.activeSelf);
        Play.Click("ButtonInstantUnlock", "OnIstantUnlockButtonClick");
        // Only one gem is taken, 10 to 9, the same as a story unlock at level 1.
        Assert.Equal(9, PlayerPrefs.GetInt("GEMS"));
    }

    [Fact]
    public void WinningTheDexterityGameInTheStoryGivesItsRewardOnceAndTheStoryGoesOn()
    {
        Play.StartAt("Games", before: () => PlayerPrefs.SetInt("GEMS", 10));
        // At a reward chance of 100, whether the overlay shows is left to the REWARDED_GAME keys.
        // Game 2's level-1 key is set to 2 first, which keeps the battle clear from showing the
        // overlay. The dexterity win does show it and sets game 3's key to 2.
        GM.gm._rewardPercStoryModeMiniGame = 100;
        OpenStoryMiniGame("[UNLOCK IT! LEVEL 1, YOUR LEVEL 1, EASY]");
        ClearWithGems();
        OpenStoryMiniGame("[START BATTLE! LEVEL 1, YOUR LEVEL 1, EASY]");
        PlayerPrefs.SetInt("REWARDED_GAME_2_LEVEL_1", 2);
        Play.Click("ButtonInstantUnlock", "OnIstantUnlockButtonClick");
        Play.Click("ButtonContinue");
        Assert.False(GM.gm.cm._rewardLayer.activeSelf);
        Play.Until(() => Play.LastChat() == "character 2 (avatar): Catch the falling stars!");
        Assert.Contains("mini game: START BATTLE! LEVEL 1", Game.ChatLines());

        OpenStoryMiniGame("[PLAY CHALLENGE! LEVEL 1, YOUR LEVEL 1, EASY]");
        // Gems are read just before the round, so the +2 checked below is the reward alone.
        int gems = PlayerPrefs.GetInt("GEMS");
        Play.Click("ButtonStartDexGame");
        // Returns only once isStarted turns false; the level-cleared panel is then showing.
        Play.PlayDexterity(true);

        Assert.True(GM.gm.sm.panelLevelCleared.activeSelf);
        Play.Click("ButtonContinue");
        Assert.True(GM.gm.cm._rewardLayer.activeSelf);
        Assert.Equal(gems + 2, PlayerPrefs.GetInt("GEMS"));
        Assert.Equal(2, PlayerPrefs.GetInt("REWARDED_GAME_3_LEVEL_1"));
        // The first tap collects the reward; after a second of frames the value reads x2, and the
        // second tap closes the overlay so the story goes on.
        Play.Click("RewardLayer");
        Play.Frames(1f);
        Assert.Equal("x2", GM.gm.cm._rewardTextValue.text);
        Play.Click("RewardLayer");
        Play.Until(() => Play.LastChat() == "character 1 (avatar): One last thing: the map is torn.");
        Assert.Contains("mini game: PLAY CHALLENGE! LEVEL 1", Game.ChatLines());
    }

    /// <summary>
    /// The game number is passed as a string to the OnPracticeGameClick message.
    /// </summary>
    static void OpenPractice(string game)
    {
        Play.Click("Settings", "OnPracticeModeClick");
        Play.Click("MiniGames", "OnPracticeGameClick", game);
    }

    [Fact]
    public void AWonPracticeRoundSavesTheNextLevelRewardsItAndCountsDownToTheVideo()
    {
        Play.StartAt("Games");
        // With videoShownAfter at 1, this single win reaches the video: afterwards the counter is
        // back at videoShownAfterFix and a rewarded video has been shown to the end.
        GM.gm.videoShownAfter = 1;
        OpenPractice("3");
        Play.Click("ButtonStartDexGame");
        Assert.True(dgm.player.gameObject.activeSelf);
        Play.PlayDexterity(true);

        Assert.Equal("COMPLETED", dgm.textScore.text);
        // timesPlayed counts the plays on the game's AudioSource; a winning round must reach at
        // least four.
        Assert.True(dgm.GetComponent<AudioSource>().timesPlayed >= 4, "a sound for each good bounce");
        // Winning at practice level 1 saves level 2 as the current level of game 3.
        Assert.Equal(2, PlayerPrefs.GetInt("CURRENT_LEVEL_GAME3"));
        Assert.True(GM.gm.cm._rewardLayer.activeSelf);
        Assert.True(GM.gm.cm.rewardSkillUpgradePanel.activeSelf);
        Assert.Equal(GM.gm.videoShownAfterFix, GM.gm.videoShownAfter);
        Assert.Contains("[ad] rewardedVideo shown to the end", Play.output.ToString());
        Assert.Equal(0, Utils.GetLast());

        // After the round, the start button comes back and the player object is hidden with its y
        // reset to 0, while the dexterity game itself stays open.
        Play.Until(() => GM.gm.buttonStartDexGame.activeSelf && !dgm.player.gameObject.activeSelf);
        Assert.Equal(0f, dgm.player.position.y);
        Assert.True(GM.gm.mgm._dexterityGame.activeSelf);
    }

    [Fact]
    public void PastLevelFiveAMissCostsAHeartAndTheArrowsStayWithinTheLevelsReached()
    {
        // Level 7 reached, best 3 and last 6. The panel shows "LAST\n6" and "LEVEL: 3" and offers
        // only the previous-level arrow, with point at 11. One step back gives level 6, point 10
        // and the next-level arrow.
        Play.StartAt("Games", before: () => { PlayerPrefs.SetInt("CURRENT_LEVEL_GAME3", 7); PlayerPrefs.SetInt("DEX_BEST", 3); PlayerPrefs.SetInt("DEX_LAST", 6); });
        // One heart is all the losing round at level 6 can take, leaving 0 and opening the
        // out-of-potions panel.
        PlayerPrefs.SetInt("HEARTHS", 1);
        OpenPractice("3");
        var ui = UnityEngine.Object.FindObjectOfType<TalroDor.UI.UIController>();
        Assert.Equal(new[] { "LAST\n6", "LEVEL: 3" }, new[] { ui.textLast.text, ui.textBest.text });
        Assert.True(GM.gm.buttonPreviousDexterity.activeSelf);
        Assert.False(GM.gm.buttonNextDexterity.activeSelf);
        Assert.Equal(11, dgm.point);
        dgm.PreviousLevelClick();
        Assert.Equal(6, dgm.dexterityLevel);
        Assert.Equal(10, dgm.point);
        Assert.True(GM.gm.buttonNextDexterity.activeSelf);

        Play.Click("ButtonStartDexGame");
        Play.PlayDexterity(false);

        Assert.Equal(0, PlayerPrefs.GetInt("HEARTHS"));
        Assert.True(GM.gm.shopm._panelShopOutOfPotions.activeSelf);
        Assert.True(Utils.GetLast() > 0);
        // A lost round leaves the saved level at 7.
        Assert.Equal(7, PlayerPrefs.GetInt("CURRENT_LEVEL_GAME3"));
    }

    [Fact]
    public void InstantUnlockClearsEachPracticeGameOrOpensTheShopForTheShortfall()
    {
        // Four gems pay for one instant unlock in each of the four practice games at level 1, from
        // 4 down to 0. A potion reward chance of 100 makes each clear show the overlay.
        Play.StartAt("Games", before: () => PlayerPrefs.SetInt("GEMS", 4));
        GM.gm._rewardPercPotion = 100;
        // Game 1 keeps its progress under MAX_LEVEL_GAME1 and the others under CURRENT_LEVEL_GAME
        // n; each reaches 2 after one unlock.
        string[] keys = { "MAX_LEVEL_GAME1", "CURRENT_LEVEL_GAME2", "CURRENT_LEVEL_GAME3", "CURRENT_LEVEL_GAME4" };
        for (int game = 1; game <= 4; game++)
        {
            OpenPractice(game.ToString());
            Play.Click("ButtonInstantUnlock", "OnIstantUnlockButtonClick");
            Assert.Equal(2, PlayerPrefs.GetInt(keys[game - 1]));
            Assert.True(GM.gm.cm._rewardLayer.activeSelf);
            Play.CollectReward();
            // Closing the game and cancelling the overlay return to the story before the next
            // practice game is opened.
            Play.Click("MiniGames", "OnCloseMiniGameClick");
            Play.Click("Settings", "OnOverlayCancelClick");
        }
        Assert.Equal(0, PlayerPrefs.GetInt("GEMS"));

        // With 1 gem, the next unlock of game 1 falls short by 1, shown in delta, and the first
        // gem pack is marked as just enough.
        PlayerPrefs.SetInt("GEMS", 1);
        OpenPractice("1");
        Play.Click("ButtonInstantUnlock", "OnIstantUnlockButtonClick");
        Assert.True(GM.gm.shopm._panelShopNotEnough.activeSelf);
        Assert.Equal(1, GM.gm.shopm.delta);
        Assert.True(GM.gm.shopm.justEnoughPack1.activeSelf);
    }
}

public class MiniGameStoryTests
{
    [Fact]
    public void InstantUnlockClearsEachStoryGameAndTheStoryGoesOnWithItsBubble()
    {
        Play.StartAt("Games", before: () => PlayerPrefs.SetInt("GEMS", 10));
        // Even at a reward chance of 0, each clear is followed by the cleared panel and a reward
        // overlay that has to be collected.
        GM.gm._rewardPercStoryModeMiniGame = 0;
        foreach (string button in new[] { "UNLOCK IT!", "START BATTLE!", "PLAY CHALLENGE!", "SOLVE IT!" })
        {
            Play.UntilButtons("[" + button + " LEVEL 1, YOUR LEVEL 1, EASY]");
            Play.Click("ButtonOneOption");
            Play.Click("ButtonInstantUnlock", "OnIstantUnlockButtonClick");
            Assert.True(GM.gm.sm.panelLevelCleared.activeSelf);
            // While the cleared panel shows, the background overlay is off.
            Assert.False(GM.gm.mgm.backgroundOverlay.activeSelf);
            Play.Click("ButtonContinue");
            Play.CollectReward();
            // Each game leaves a "mini game: <label> LEVEL 1" bubble in the chat before the next
            // button comes.
            Play.Until(() => Game.ChatLines().Contains("mini game: " + button + " LEVEL 1"));
        }
        // Four unlocks at one gem each take the gems from 10 to 6.
        Assert.Equal(6, PlayerPrefs.GetInt("GEMS"));
        Play.Until(() => Play.LastChat() == "character 1 (avatar): The ship is ready, friend.");
    }

    [Fact]
    public void ThePracticePanelOpensOnTheGameInPlayWithItsLevelsAndUpgradeColours()
    {
        Play.StartAt("Games", before: () =>
        {
            PlayerPrefs.SetInt("GEMS", 1);
            // Game 2 at level 3 changes the battle button's label to YOUR LEVEL 3, which the wait
            // below depends on.
            PlayerPrefs.SetInt("CURRENT_LEVEL_GAME2", 3);
        });
        GM.gm._rewardPercStoryModeMiniGame = 0;
        Play.UntilButtons("[UNLOCK IT! LEVEL 1, YOUR LEVEL 1, EASY]");
        Play.Click("ButtonOneOption");
        Play.Click("ButtonInstantUnlock", "OnIstantUnlockButtonClick");
        Play.Click("ButtonContinue");
        Play.CollectReward();
        Play.UntilButtons("[START BATTLE! LEVEL 1, YOUR LEVEL 3, EASY]");

        Play.Click("Settings", "OnPracticeModeClick");

        // Opened while the battle button waits, the practice panel's scroll snap stands on page 1,
        // and the level texts read out of 100.
        Assert.Equal(1, GM.gm.sm.panelPractice.GetComponentInChildren<ScrollSnapRect>()._currentPage);
        Assert.Equal("Level:1/100", GM.gm.mgm.textGame1Level.text);
        Assert.Equal("Level:3/100", GM.gm.mgm.textGame2Level.text);
        // With 1 gem, the first upgrade button shows its not-covered colour. After the panel is
        // closed, the gems are raised to 4 and the panel is opened again, all three upgrade
        // buttons show the covered colour.
        Assert.Equal(GM.gm.mgm.buttonBuyUpg1.colorNotCovered, GM.gm.mgm.buttonBuyUpg1.GetComponent<UnityEngine.UI.Image>().color);
        Play.Click("Settings", "OnOverlayCancelClick");
        PlayerPrefs.SetInt("GEMS", 4);
        Play.Click("Settings", "OnPracticeModeClick");
        Assert.Equal(GM.gm.mgm.buttonBuyUpg1.colorCovered, GM.gm.mgm.buttonBuyUpg1.GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal(GM.gm.mgm.buttonBuyUpg2.colorCovered, GM.gm.mgm.buttonBuyUpg2.GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal(GM.gm.mgm.buttonBuyUpg3.colorCovered, GM.gm.mgm.buttonBuyUpg3.GetComponent<UnityEngine.UI.Image>().color);
    }
}
