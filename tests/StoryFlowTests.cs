/*
 * Drives the game through the Play helpers and checks flows that run over several steps: the end
 * of a story, timed waits and their notifications, restarts from a save, respawn after game over,
 * jumping back to an earlier choice, loading earlier messages by language, and the tutorial
 * fingers. Each test starts a game, advances it until a button row, chat line or panel appears,
 * clicks objects by name, and then asserts on GM.gm state, PlayerPrefs keys and Game.ChatLines.
 * Waits are ended by moving their stored times into the past with SetTime, not by waiting in real
 * time.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryFlowTests
{
    /// <summary>
    /// Shortcut to GM.gm.tm. The property is read again on each access, so a test that calls
    /// Play.Start a second time sees the current manager and not the one from the first start.
    /// </summary>
    static TextBoxManager tm { get { return GM.gm.tm; } }

    [Fact]
    public void TheEndOfStoryOneStartsChapterTwoAndOtherStoriesOpenTheMap()
    {
        // The end-of-story screen offers chapter 2 first. Clicking it writes PLAYED_STORY as the
        // string "5", and the first chat line after that is the chapter 2 opening.
        Play.StartAt("Ending");
        Play.UntilButtons("[Start Chapter 2!]");
        Play.Click("ButtonOneOption");
        Assert.Equal("5", PlayerPrefs.GetString("PLAYED_STORY"));
        Play.Until(() => Game.ChatLines().Count > 0);
        Assert.Equal("narrator (avatar): Chapter 2: the ship leaves the harbour at dawn.", Game.ChatLines()[0]);

        // After chapter 2 the panel offers other stories, and EXTRA_STORIES_PLAYABLE_ must already
        // be 2. The click expands the map, hides the panel and leaves the map's ScrollSnapRect on
        // page 2.
        Play.UntilButtons("[Other stories!]");
        Assert.True(GM.gm.sm.panelEndOfStory.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("EXTRA_STORIES_PLAYABLE_"));
        Play.Click("ButtonOneOption");
        Assert.True(GM.gm.sm.mapExpanded);
        Assert.False(GM.gm.sm.panelEndOfStory.activeSelf);
        Assert.Equal(2, GM.gm.sm.panelMap.GetComponentInChildren<ScrollSnapRect>()._currentPage);
    }

    /// <summary>
    /// Stores DateTime.Now shifted by fromNow under key + "_1", as the ToBinary value written out
    /// as a decimal string. A negative shift, such as -1 second, puts the time in the past, so a
    /// wait that reads this key counts as over. The "_1" suffix matches the other keys the tests
    /// read, such as IS_WAITING_1 and NOTIFICATION_SET_TIME_1.
    /// </summary>
    static void SetTime(string key, TimeSpan fromNow)
    {
        PlayerPrefs.SetString(key + "_1", DateTime.Now.Add(fromNow).ToBinary().ToString());
    }

    [Fact]
    public void AWaitHoldsTheStoryPostsTheNextLineAndEndsWhenItsTimeIsUp()
    {
        // Runs under a German culture so that the invariant "U" parse below fails if the scheduled
        // time was written with the current culture's day and month names.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Play.StartAt("Market");
        Play.UntilButtons("[What's your name?]");
        Play.Click("ButtonOneOption");
        Play.Click("ButtonNameOk");
        // Once the wait starts, the wait box shows, the left button's image is hidden, and exactly
        // one notification is scheduled whose message carries the next line.
        Play.Until(() => tm.waitBox.activeSelf);
        Assert.False(tm.buttonLeft.GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.Equal("*3Voltar! You are late again.", Game.oneSignal.Scheduled.Single().message);
        // ParseExact throws unless sendAfter matches the invariant universal full date/time
        // pattern, so this line is the check itself.
        DateTime.ParseExact(Game.oneSignal.Scheduled.Single().sendAfter, "U", CultureInfo.InvariantCulture);

        // Moving only the last-active time two minutes back changes the header to "Active 2
        // minutes ago" while the wait box stays up. The last-active time and the wait's end are
        // therefore read from separate keys.
        SetTime("NOTIFICATION_SET_LASTACTIVE_TIME", TimeSpan.FromMinutes(-2));
        Play.Frames(3f);
        Assert.Equal("[ Active 2 minutes ago ]", tm.headerStatusText.GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(tm.waitBox.activeSelf);

        // Putting the wait's end one second in the past lets the held line post, hides the wait
        // box and sets IS_WAITING_1 back to 0.
        SetTime("NOTIFICATION_SET_TIME", TimeSpan.FromSeconds(-1));
        Play.Until(() => Play.LastChat() == "character 3 (avatar): Voltar! You are late again.");
        Assert.False(tm.waitBox.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("IS_WAITING_1"));

        // A wait right after a wait holds the story too, and ends when its own time is up.
        Play.Start(story: "\n\n%Start\nHello.\n+Wait:1\n+Wait:1\nAfter.\n+EndOfStory+");
        Play.Until(() => tm.waitBox.activeSelf);
        SetTime("NOTIFICATION_SET_TIME", TimeSpan.FromSeconds(-1));
        // Splitting the inline story on each newline gives "", "", "%Start", "Hello.", "+Wait:1",
        // "+Wait:1", "After.", … So index 5 is the second wait, and the story must stop there with
        // a fresh wait box before After. appears.
        Play.Until(() => tm.currentLine == 5 && tm.waitBox.activeSelf);
        SetTime("NOTIFICATION_SET_TIME", TimeSpan.FromSeconds(-1));
        Play.Until(() => Play.LastChat().EndsWith("After."));
    }

    [Fact]
    public void InFastModeAWaitIsOnlyABubble()
    {
        // With FASTMODE set to 2 before the start, the wait shows only as a chat bubble. No wait
        // box opens, no notification is scheduled, and the story runs on to the line after the
        // wait.
        Play.StartAt("Mira", before: () => PlayerPrefs.SetInt("FASTMODE", 2));

        Play.Until(() => Play.LastChat() == "character 3 (avatar): Voltar! You are late again.");
        Assert.Contains("wait: [ Away for 5 Seconds ]", Game.ChatLines());
        Assert.False(tm.waitBox.activeSelf);
        Assert.Empty(Game.oneSignal.Scheduled);
    }

    [Fact]
    public void ARestartRebuildsTheChatAtOnceAndARunningWaitKeepsItsEnd()
    {
        // The returned save is passed back to Play.Start below, so the game starts again from the
        // same point.
        string save = Play.Start();
        Play.UntilButtons("[Follow Voltar] [Walk the cliffs]");
        Play.Click("ButtonLeft");
        Play.UntilButtons("[What's your name?]");
        Play.Click("ButtonOneOption");
        GM.gm.buttonOneOption.inputName.text = "Ana";
        Play.Click("ButtonNameOk");
        Play.Until(() => tm.waitBox.activeSelf);
        // Keeps the running wait's stored end and the chat so far. The restart must rebuild the
        // same number of lines and leave that end unchanged.
        string end = PlayerPrefs.GetString("NOTIFICATION_SET_TIME_1");
        var before = Game.ChatLines();

        Play.Start(save);
        // The whole chat is expected back after a single 0.02 step, so the rebuild cannot go
        // through the normal line-by-line pacing. The log must also show no new OneSignal
        // scheduling.
        Engine.Step(0.02f);

        Assert.Equal(before.Count, Game.ChatLines().Count);
        Assert.Contains("me: I will follow you, Voltar.", Game.ChatLines());
        Assert.Equal("character 1: Well met, Ana.", Play.LastChat());
        Assert.True(tm.waitBox.activeSelf);
        Assert.Equal(end, PlayerPrefs.GetString("NOTIFICATION_SET_TIME_1"));
        Assert.DoesNotContain("[onesignal] scheduled", Play.output.ToString());

        SetTime("NOTIFICATION_SET_TIME", TimeSpan.FromSeconds(-1));
        Play.Until(() => Play.LastChat() == "character 1 (avatar): Ana, this is Mira. She sells maps.");

        // A wait further down its chapter, over while the game was closed: the chapter plays
        // again up to the wait, once, and goes on after it.
        string story = "\n\n%Start\nHello.\nSecond line.\n+Wait:1\nAfter.\n+EndOfStory+";
        // The wait follows the second line of its chapter. Its end is moved into the past and
        // flushed with PlayerPrefs.Save before the restart, and a pause and resume then follows.
        save = Play.Start(story: story);
        Play.Until(() => tm.waitBox.activeSelf);
        SetTime("NOTIFICATION_SET_TIME", TimeSpan.FromSeconds(-1));
        PlayerPrefs.Save();
        Play.Start(save, story);
        Engine.ApplicationPause(true);
        Engine.ApplicationPause(false);
        Play.Until(() => Play.LastChat().EndsWith("After."));
        Play.Frames(5f);
        // Cuts each chat line after its first ": " so only the texts remain. Each text must appear
        // once, so replaying up to the wait and going on after it do not repeat Hello. or Second
        // line. No notification may remain for After.
        Assert.Equal(new[] { "Hello.", "Second line.", "After." }, Game.ChatLines().Select(l => l.Substring(l.IndexOf(": ") + 2)));
        Assert.False(tm.waitBox.activeSelf);
        Assert.DoesNotContain(Game.oneSignal.Scheduled, n => n.message == "After.");
    }

    [Fact]
    public void RespawnReplaysToItsChapterKeepingOnlyEarlierChoices()
    {
        Play.Start();
        Play.UntilButtons("[Follow Voltar] [Walk the cliffs]");
        // The current line at each choice is the prefix of that choice's stored button key, read
        // as line + "_LINE_BUTTON_1".
        int gateChoice = tm.currentLine;
        Play.Click("ButtonRight");
        Play.UntilButtons("[Jump] [Climb back]");
        int cliffsChoice = tm.currentLine;
        Play.Click("ButtonLeft");
        Play.Until(() => GM.gm.sm.panelGameOver.activeSelf);

        // Respawn keeps the gate choice as 2 (the right button) and resets the cliffs choice to 0.
        // It drops the jump reply, leaves "me: Walk the cliffs" second to last, moves the
        // earlier-messages container back under the grid and offers the cliffs choice again.
        Play.Click("GM", "RespawnButtonClick");
        Play.Frames(1f);

        Assert.False(GM.gm.sm.panelGameOver.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt(gateChoice + "_LINE_BUTTON_1"));
        Assert.Equal(0, PlayerPrefs.GetInt(cliffsChoice + "_LINE_BUTTON_1"));
        var chat = Game.ChatLines();
        Assert.Equal("me: Walk the cliffs", chat[chat.Count - 2]);
        Assert.DoesNotContain("me: I jump down to the ledge.", chat);
        Assert.True(tm.previousMessagesContainerEN.transform.parent == tm.grid.transform);
        Play.UntilButtons("[Jump] [Climb back]");
    }

    [Fact]
    public void JumpingBackToAChoiceUnmakesItAndNoClosesThePanel()
    {
        Play.Start();
        Play.UntilButtons("[Follow Voltar] [Walk the cliffs]");
        int gateChoice = tm.currentLine;
        Play.Click("ButtonLeft");
        Play.UntilButtons("[What's your name?]");

        // Clicking one of the player's own bubbles opens the jump-back panel. No only closes the
        // panel.
        Play.Click("Panel_SpeechMe(Clone)", "OnClickMessageMe");
        Assert.True(GM.gm.sm.panelJumpBackInStory.activeSelf);
        Play.Click("panelJumpBackInStory", "OnClickPanelNo");
        Assert.False(GM.gm.sm.panelJumpBackInStory.activeSelf);

        Play.Click("Panel_SpeechMe(Clone)", "OnClickMessageMe");
        // Yes removes the choice key entirely (HasKey is false, not just 0) and removes the reply.
        // The gate choice returns with its question as the last line.
        Play.Click("panelJumpBackInStory", "OnClickPanelYes");
        Engine.Step(0.02f);
        Assert.False(PlayerPrefs.HasKey(gateChoice + "_LINE_BUTTON_1"));
        Assert.DoesNotContain("me: I will follow you, Voltar.", Game.ChatLines());
        Play.UntilButtons("[Follow Voltar] [Walk the cliffs]");
        Assert.Equal("character 1 (avatar): Where will you go first?", Play.LastChat());
    }

    [Fact]
    public void JumpingBackDuringAWaitStaysAtTheChoiceAndFollowsTheOneClicked()
    {
        Play.Start();
        Play.UntilButtons("[Follow Voltar] [Walk the cliffs]");
        Play.Click("ButtonLeft");
        Play.UntilButtons("[What's your name?]");
        Play.Click("ButtonOneOption");
        Play.Click("ButtonNameOk");
        Play.Until(() => tm.waitBox.activeSelf);

        // After jumping back during a wait and then ending that wait, the buttons must still be
        // the gate choice eight Play.Frames later, so the old wait does not go on. Clicking right
        // then follows the cliffs path.
        Play.Click("Panel_SpeechMe(Clone)", "OnClickMessageMe");
        Play.Click("panelJumpBackInStory", "OnClickPanelYes");
        Play.UntilButtons("[Follow Voltar] [Walk the cliffs]");
        SetTime("NOTIFICATION_SET_TIME", TimeSpan.FromSeconds(-1));
        Play.Frames(8f);
        Assert.Equal("[Follow Voltar] [Walk the cliffs]", Game.Buttons());
        Play.Click("ButtonRight");
        Assert.Equal("me: Walk the cliffs", Play.LastChat());
        Play.UntilButtons("[Jump] [Climb back]");
    }

    [Fact]
    public void LoadPreviousShowsTheMessagesOfTheSavedLanguage()
    {
        Play.Start();
        // Load previous shows the container for the saved language: EN by default and HU when
        // LANGUAGE is HUNGARIAN. The button hides once it has been used.
        Play.Until(() => tm.loadPreviousMessagesButton.activeSelf);
        Play.Click("ButtonLoadPrevious");
        Assert.True(tm.previousMessagesContainerEN.activeSelf);
        Assert.False(tm.loadPreviousMessagesButton.activeSelf);

        // The new save gets LANGUAGE written and flushed before Play.Start reads it.
        string save = Play.NewSave();
        PlayerPrefs.SetPath(save);
        PlayerPrefs.SetString("LANGUAGE", "HUNGARIAN");
        PlayerPrefs.Save();
        Play.Start(save);
        Play.Until(() => tm.loadPreviousMessagesButton.activeSelf);
        Play.Click("ButtonLoadPrevious");
        Assert.True(tm.previousMessagesContainerHU.activeSelf);
        Assert.False(tm.previousMessagesContainerEN.activeSelf);
    }

    [Fact]
    public void TheTutorialPointsAtWhatMustBePressed()
    {
        Play.Start();
        Play.UntilButtons("[Follow Voltar] [Walk the cliffs]");
        // Each finger shows only while its own control is the one to press, and it hides on the
        // click.
        Assert.True(GM.gm.tut.fingerButtons.activeSelf);
        Assert.False(GM.gm.tut.fingerOneOption.activeSelf);
        Play.Click("ButtonLeft");
        Assert.False(GM.gm.tut.fingerButtons.activeSelf);

        Play.UntilButtons("[What's your name?]");
        Assert.True(GM.gm.tut.fingerOneOption.activeSelf);
        Play.Click("ButtonOneOption");
        Assert.False(GM.gm.tut.fingerOneOption.activeSelf);
    }

    [Fact]
    public void PastItsEndLineTheTutorialIsOffAndNoFingerComesBack()
    {
        Play.StartAt("Gifts");
        Play.UntilButtons("[Take the gift!]");
        // Gifts lies past the tutorial's end line. Switching practice mode in the settings and
        // cancelling the overlay must not bring back the one-option finger, and tutorialOn stays
        // false.
        Play.Click("Settings", "OnPracticeModeClick");
        Play.Click("Settings", "OnOverlayCancelClick");
        Assert.False(GM.gm.tut.fingerOneOption.activeSelf);
        Assert.False(GM.gm.tut.tutorialOn);
    }
}
