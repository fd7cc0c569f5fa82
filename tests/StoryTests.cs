/*
 * Tests single story steps: a two-button choice, a name, a question, a reward and a rewarded
 * video. Each test starts at the beginning or at a named chapter and checks the chat, the
 * PlayerPrefs keys named after the step's line number with the "_1" suffix, and which line
 * follows.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryTests
{
    static TextBoxManager tm { get { return GM.gm.tm; } }

    [Fact]
    public void ChoosingShowsTheLongLabelKeepsTheChoiceAndFollowsItsChapter()
    {
        Play.Start();
        Play.UntilButtons("[Follow Voltar] [Walk the cliffs]");
        // The choice's line number prefixes its saved key, and the left button stores 1.
        int key = tm.currentLine;

        Play.Click("ButtonLeft");

        // The chat shows the long reply, not the Follow Voltar label, and the buttons clear at
        // once.
        Assert.Equal("me: I will follow you, Voltar.", Play.LastChat());
        Assert.Equal(1, PlayerPrefs.GetInt(key + "_LINE_BUTTON_1"));
        // The ->Market jump sits two lines above the choice line.
        Assert.Equal(Play.Line("->Market"), key - 2);
        Assert.Equal(string.Empty, Game.Buttons());
        Play.Until(() => Play.LastChat() == "character 1 (avatar): Good choice. The market is this way.");
    }

    [Fact]
    public void TheNameGivenIsUsedByLaterLines()
    {
        Play.StartAt("Market");
        Play.UntilButtons("[What's your name?]");
        Play.Click("ButtonOneOption");
        Assert.True(GM.gm.sm.panelName.activeSelf);

        GM.gm.buttonOneOption.inputName.text = "Ana";
        Play.Click("ButtonNameOk");

        Assert.Equal("Ana", PlayerPrefs.GetString("USER_NAME"));
        Assert.False(GM.gm.sm.panelName.activeSelf);
        Play.Until(() => Play.LastChat() == "character 1 (avatar): Well met, Ana.");
    }

    [Fact]
    public void WithNoNameGivenTheLinesSayFriend()
    {
        Play.StartAt("Market");
        Play.UntilButtons("[What's your name?]");
        Play.Click("ButtonOneOption");
        Play.Click("ButtonNameOk");

        // An empty name writes no USER_NAME key, and the lines use "friend" instead.
        Assert.False(PlayerPrefs.HasKey("USER_NAME"));
        Play.Until(() => Play.LastChat() == "character 1 (avatar): Well met, friend.");
    }

    static void AnswerTheRiddle(string answer)
    {
        // Shared by both riddle tests: starts at Mira, opens the question and posts the typed
        // answer as the player's line.
        Play.StartAt("Mira", before: () => PlayerPrefs.SetInt("FASTMODE", 2));
        Play.UntilButtons("[Answer question!]");
        Play.Click("ButtonOneOption");
        Assert.Equal("What has keys but opens no locks?", GM.gm.questionText.text);
        GM.gm.buttonOneOption.inputAnswer.text = answer;
        Play.Click("ButtonAnswerOk");
        Assert.Equal("me: " + answer, Play.LastChat());
    }

    [Fact]
    public void AListedAnswerFollowsTheFirstJumpAndAnyOtherTheSecond()
    {
        int question = Play.Line("+Question$What has keys but opens no locks?$piano$a piano$keyboard");

        // "A Piano" is accepted as "a piano" despite the capital letters. The text is stored
        // exactly as typed, and _ANSWER_1 becomes 1.
        AnswerTheRiddle("A Piano");
        Assert.Equal("A Piano", PlayerPrefs.GetString(question + "_PLAYER_ANSWER_STRING_1"));
        Assert.Equal(1, PlayerPrefs.GetInt(question + "_ANSWER_1"));
        Play.Until(() => Play.LastChat() == "character 3 (avatar): Clever! The map is yours.");

        // An unlisted answer leaves _ANSWER_1 at a value other than 1 and takes the second jump.
        AnswerTheRiddle("a violin");
        Assert.NotEqual(1, PlayerPrefs.GetInt(question + "_ANSWER_1"));
        Play.Until(() => Play.LastChat() == "character 3 (avatar): Not quite. It was a piano.");
    }

    [Fact]
    public void ARewardIsCollectedWithTwoTapsAndTheStoryGoesOn()
    {
        Play.StartAt("Gifts");
        int gems = PlayerPrefs.GetInt("GEMS");
        Play.UntilButtons("[Take the gift!]");

        // Taking the gift adds 20 gems at once and updates the map's gem text. The reward layer
        // then needs two taps: after the first and one Play.Frames step it shows x20, and the
        // second tap closes it.
        Play.Click("ButtonOneOption");
        Assert.Equal(gems + 20, PlayerPrefs.GetInt("GEMS"));
        Assert.Equal((gems + 20).ToString(), GM.gm.sm.textGemsMap.text);
        Assert.True(GM.gm.cm._rewardLayer.activeSelf);

        Play.Click("RewardLayer");
        Play.Frames(1f);
        Assert.Equal("x20", GM.gm.cm._rewardTextValue.text);
        Play.Click("RewardLayer");
        Assert.False(GM.gm.cm._rewardLayer.activeSelf);
        Play.Until(() => Play.LastChat() == "character 3 (avatar): And a tale worth watching.");
    }

    [Fact]
    public void TheStoryGoesOnAfterTheVideo()
    {
        Play.StartAt("Gifts");
        Play.UntilButtons("[Take the gift!]");
        Play.Click("ButtonOneOption");
        Play.CollectReward();
        Play.UntilButtons("[Continue after video!]");

        // The log must show the rewarded video played to the end before the story goes on.
        Play.Click("ButtonOneOption");

        Assert.Contains("[ad] rewardedVideo shown to the end", Play.output.ToString());
        Play.Until(() => Play.LastChat() == "character 1 (avatar): Now the gate. It has an old lock.");
    }
}
