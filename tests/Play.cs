using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, on a save file of the test's own, and steps its frames.
/// </summary>
public static class Play
{
    public static readonly StringWriter output = new StringWriter();

    public static string NewSave()
    {
        return Path.Combine(Path.GetTempPath(), "chatstory-" + Guid.NewGuid().ToString("N") + ".json");
    }

    /// <summary>Starts on the save; a given story text stands in for story 1's script.</summary>
    public static string Start(string save = null, string story = null, bool robot = false)
    {
        save = save ?? NewSave();
        output.GetStringBuilder().Clear();
        Engine.Out = output;
        Engine.quitRequested = false;
        Game.Start(save, robot);
        if (story != null) GM.gm.tm.textfileStory1 = new TextAsset(story);
        Engine.Step(0.02f);
        return save;
    }

    /// <summary>Starts on a save that stands at the given chapter of a story, as the game leaves it.</summary>
    public static string StartAt(string chapter, string story = "1", Action before = null)
    {
        string save = NewSave();
        PlayerPrefs.SetPath(save);
        PlayerPrefs.SetString("PLAYED_STORY", story);
        PlayerPrefs.SetInt("SAVED_LINE_" + story, Line("%" + chapter, story));
        PlayerPrefs.SetInt("SAVED_CHAPTER_" + story, Line("%" + chapter, story));
        // The way there: the first choice's left button and the riddle answered right.
        PlayerPrefs.SetInt(Line("->Cliffs") + "_LINE_BUTTON_1", 1);
        int question = Line("+Question$What has keys but opens no locks?$piano$a piano$keyboard");
        PlayerPrefs.SetString(question + "_PLAYER_ANSWER_STRING_1", "piano");
        PlayerPrefs.SetInt(question + "_ANSWER_1", 1);
        if (before != null) before();
        PlayerPrefs.Save();
        return Start(save);
    }

    public static int Line(string line, string story = "1")
    {
        return Array.IndexOf(Resources.Load<TextAsset>("Stories/Story" + story).text.Split('\n'), line);
    }

    public static void UntilButtons(string buttons)
    {
        Until(() => Game.Buttons() == buttons);
    }

    public static string LastChat()
    {
        var chat = Game.ChatLines();
        return chat.Count == 0 ? string.Empty : chat[chat.Count - 1];
    }

    /// <summary>Runs frames of dt seconds until the condition holds; fails after maxSeconds of game time.</summary>
    public static void Until(Func<bool> condition, float maxSeconds = 120f, float dt = 0.25f)
    {
        for (float t = 0; !condition(); t += dt)
        {
            Assert.True(t < maxSeconds, "timed out; the screen shows:\n" + Game.Show() + "\n" + output);
            Engine.Step(dt);
        }
    }

    public static void Frames(float seconds, float dt = 0.25f)
    {
        for (float t = 0; t < seconds; t += dt) Engine.Step(dt);
    }

    public static void Click(string name, string method = null, object arg = null)
    {
        GameObject target = Game.Find(name);
        Assert.True(target != null, name + " is not on show:\n" + Game.Show());
        if (method == null) target.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        else target.SendMessage(method, arg);
        Engine.Step(0.02f);
        Assert.Empty(Engine.errors);
    }

    /// <summary>The reward overlay's two taps: collect, then (once counted up) close.</summary>
    public static void CollectReward()
    {
        Click("RewardLayer");
        Frames(1f);
        Click("RewardLayer");
    }

    /// <summary>
    /// Plays the dexterity round under way as a player would: taps whenever the middle dot of the
    /// row the ball is heading for does not match the ball (or, to lose, whenever it does).
    /// </summary>
    public static void PlayDexterity(bool win)
    {
        TalroDor.SpringPong.DexterityGameManager dgm = GM.gm.dexterityGameManager;
        Until(() => dgm.isStarted);
        float lastY = dgm.player.position.y, calm = 0f;
        while (dgm.isStarted)
        {
            float y = dgm.player.position.y;
            bool up = y >= lastY;
            lastY = y;
            bool blueInMiddle = Math.Abs((up ? dgm.dotUpBlue : dgm.dotDownBlue).position.x) < .01f;
            bool match = (dgm.player.GetComponent<TalroDor.SpringPong.DotBase>().color == TalroDor.SpringPong.DotColor.Blue) == blueInMiddle;
            if (calm <= 0f && match != win)
            {
                Input.Tap(new Vector2(100, 100));
                calm = .1f;
            }
            calm -= .02f;
            Engine.Step(.02f);
        }
        Assert.Empty(Engine.errors);
    }
}
