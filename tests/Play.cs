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

    public static string Start(string save = null)
    {
        save = save ?? NewSave();
        output.GetStringBuilder().Clear();
        Engine.Out = output;
        Engine.quitRequested = false;
        Game.Start(save, false);
        return save;
    }

    /// <summary>Starts on a save that stands at the given chapter of a story, as the game leaves it.</summary>
    public static string StartAt(string chapter, string story = "1")
    {
        string save = NewSave();
        PlayerPrefs.SetPath(save);
        PlayerPrefs.SetString("PLAYED_STORY", story);
        PlayerPrefs.SetInt("SAVED_LINE_" + story, 1);
        PlayerPrefs.SetInt("SAVED_CHAPTER_" + story, Line("%" + chapter, story));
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
    }
}
