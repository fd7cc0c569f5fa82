/*
 * Plays a new player's first run of story one up to the first choice. It checks every chat line in
 * order, then the side effects: typing indicator, background, music, map location, blinking, the
 * load-previous button and the saved chapter.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryStartTests
{
    [Fact]
    public void NewPlayerReadsStoryOneUpToTheFirstChoice()
    {
        Play.Start();
        // Game.Buttons stays empty until the first choice shows, so this runs all the opening
        // lines.
        Play.Until(() => Game.Buttons() != string.Empty);

        Assert.Equal(new[]
        {
            "narrator (avatar): Welcome to the island, friend.",
            "narrator: The harbour is quiet tonight.",
            "character 1 (avatar): Ahoy there! I am Voltar, keeper of this harbour.",
            "character 1: Nobody lands here without my say.",
            "character 2 (avatar): Let the traveller rest, Voltar.",
            "image: Harbour",
            "audio: VoltarGreeting",
            "narrator (avatar): The lanterns flicker and go dark for a moment.",
            "character 1 (avatar): Where will you go first?",
        }, Game.ChatLines());
        Assert.Equal("[Follow Voltar] [Walk the cliffs]", Game.Buttons());

        TextBoxManager tm = GM.gm.tm;
        // Nine FadeIn triggers are expected, one for each chat line above.
        Assert.True(tm.animatorTypingGif.triggers.Count(t => t == "FadeIn") >= 9, "the typing indicator shows before each bubble");
        Assert.True(tm.backgroundImage.Find("Harbour").gameObject.activeSelf);
        Assert.False(tm.backgroundImage.Find("Beach").gameObject.activeSelf);
        Assert.Equal("Harbour", tm.gameMusic.GetComponent<AudioSource>().clip.name);
        Assert.Equal(2, PlayerPrefs.GetInt("MAP_LOCATION1_OPEN"));
        Assert.Equal("BlinkingStart", tm.blinking.GetComponent<Animator>().lastTrigger);
        Assert.True(tm.loadPreviousMessagesButton.activeSelf);
        // SAVED_CHAPTER_1 must hold the index in textLines of the %GateChoice line, the chapter
        // the player has reached.
        Assert.Equal(System.Array.IndexOf(tm.textLines, "%GateChoice"), PlayerPrefs.GetInt("SAVED_CHAPTER_1"));
        Assert.Empty(Engine.errors);
    }
}
