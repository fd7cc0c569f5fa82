using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using TalroDor.social;
using TalroDor.VSRATE;
using Xunit;

public class ServicesTests
{
    [Fact]
    public void LeaderboardsSignInOnceAndReportTheScores()
    {
        Play.Start();
        // Five 0.02 s frames let sign-in finish; the init object is then gone and the label offers
        // to open the leaderboard.
        Play.Frames(.1f, .02f);
        Assert.Equal("YOUR_LEADERBOARD_ID_LEVELS", LeaderboardManager.LEADERBOARDID);
        Assert.True(LeaderboardManager.LEADERBOARD_INIT_IS_INITIALIZED && Social.localUser.authenticated);
        Assert.Null(Game.Find("LeaderboardInit"));
        Assert.Equal("Open Leaderboard", Game.Find("LeaderboardLabel").GetComponent<UnityEngine.UI.Text>().text);

        // With game 3 at level 4, opening the toplist posts 7 to the levels board, the gem count
        // to the gems board and 2 for the unlocked story. The post button then sends 10 to the
        // levels board.
        PlayerPrefs.SetInt("CURRENT_LEVEL_GAME3", 4);
        PlayerPrefs.SetInt("GEMS", 12);
        PlayerPrefs.SetInt("EXTRA_STORY_3_UNLOCKED", 2);
        Play.Click("Sharing", "OnToplistClick");
        Assert.Equal(7, Social.Scores["YOUR_LEADERBOARD_ID_LEVELS"].Last());
        Assert.Equal(12, Social.Scores["YOUR_LEADERBOARD_ID_GEMS"].Last());
        Assert.Equal(2, Social.Scores["YOUR_LEADERBOARD_ID_STORIES"].Last());
        Play.Click("ButtonPostScore");
        Assert.Equal(10, Social.Scores["YOUR_LEADERBOARD_ID_LEVELS"].Last());
        // Clearing the output means the check below sees only what opening the leaderboard wrote.
        Play.output.GetStringBuilder().Clear();
        Play.Click("ButtonOpenLeaderboard");
        Assert.Contains("[social] YOUR_LEADERBOARD_ID_GEMS: ", Play.output.ToString());
    }

    [Fact]
    public void ShareTakesAScreenshotShowsItsButtonAndHandsItToTheShareSheet()
    {
        string save = Play.Start();
        // The screenshot lands next to the save file. Deleting it first makes the existence check
        // prove that this click wrote it.
        string shot = Path.Combine(Path.GetDirectoryName(save), "screenshot.png");
        File.Delete(shot);
        Play.Click("Sharing", "OnShareClick");
        Assert.True(File.Exists(shot));
        // About 0.6 s after the click the screenshot button shows; after another 0.6 s the image
        // has gone to the share sheet as a file stream.
        Play.Frames(.6f, .05f);
        Assert.NotNull(Game.Find("ButtonScreenshot"));
        Play.Frames(.6f, .05f);
        Assert.Contains("[share] Share (android.intent.action.SEND, image/png) STREAM=file://" + shot, Play.output.ToString());
    }

    [Fact]
    public void RateUsWindowsToggleAndTheirButtonsOpenWhatTheySay()
    {
        Play.Start();
        // The toggle button's text follows the windows' visibility one 0.05 s frame after each
        // change.
        Play.Click("ButtonShowRatingWindows", "OnClicked");
        Play.Frames(.05f, .05f);
        Assert.True(RateUsManager.RateUsIsVisible());
        Assert.Equal("Hide Rating Windows", Game.Find("ButtonShowRatingWindows").GetComponentInChildren<UnityEngine.UI.Text>().text);
        Play.Click("ButtonRateUs", "OnClikedRateUs");
        Play.Click("ButtonSendEmail", "OnClikedSendEmail");
        Assert.Contains("[open] market://details?id=" + Application.identifier, Play.output.ToString());
        Assert.Contains("[open] mailto:support@example.com?subject=Feedback", Play.output.ToString());
        Play.Click("ButtonCloseRateUs", "OnClickedClose");
        Assert.False(RateUsManager.RateUsIsVisible());
        Play.Frames(.05f, .05f);
        Assert.Equal("Show Rating Windows", Game.Find("ButtonShowRatingWindows").GetComponentInChildren<UnityEngine.UI.Text>().text);
        // The settings entry opens the same rate-us windows again.
        Play.Click("Settings", "OnRateAppButtonClick");
        Assert.True(RateUsManager.RateUsIsVisible());
    }

    [Fact]
    public void TheReloadButtonLoadsTheSceneAgain()
    {
        Play.Start();
        // Two chat lines first, so the reload's effect is visible: a new GM instance and the chat
        // back to its single first line.
        Play.Until(() => Game.ChatLines().Count == 2);
        GM before = GM.gm;
        Play.Click("ButtonReload");
        Assert.NotSame(before, GM.gm);
        Assert.Equal("narrator (avatar): Welcome to the island, friend.", Game.ChatLines().Single());
    }

    [Fact]
    public void NotificationsAreRescheduledOnResumeAndQuitAndLocalOnesFollowPauses()
    {
        // A deployment's own REST key, on a device with a non-English culture.
        Environment.SetEnvironmentVariable("ONESIGNAL_REST_API_KEY", "this-deployments-key");
        // A German culture tests that the send-after time does not depend on culture: it is parsed
        // with the "U" format under the invariant culture and must be two hours ahead to within a
        // minute.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Play.Start();
        // Waits until both the current and the next line are speech, so the local notification
        // queued on pause carries the next line's text.
        Play.Until(() => GM.gm.tm.typeOfLineAfter == "Speech" && GM.gm.tm.typeOfLine == "Speech");
        Assert.Contains("[onesignal] initialised", Play.output.ToString());
        // Pausing queues exactly one local notification; resuming empties the queue.
        Engine.ApplicationPause(true);
        Assert.Equal(GM.gm.tm.textLines[GM.gm.tm.currentLine + 1], NotificationManager.Pending.Single().message);
        Engine.ApplicationPause(false);
        Assert.Empty(NotificationManager.Pending);
        // About 2.5 s after resuming, a push is scheduled and its id is kept under
        // NOTIFICATION_ID_1.
        Play.Frames(2.5f);
        string first = PlayerPrefs.GetString("NOTIFICATION_ID_1");
        var posted = Game.oneSignal.Scheduled.Single(n => n.id == first);
        Assert.Equal("Voltar is waiting for you", posted.message);
        Assert.True(Math.Abs((DateTime.ParseExact(posted.sendAfter, "U", CultureInfo.InvariantCulture) - DateTime.UtcNow.AddHours(2)).TotalMinutes) < 1);

        // A second pause queues nothing. After the next resume the earlier push is gone and a new
        // id is kept in the key.
        Engine.ApplicationPause(true);
        Assert.Empty(NotificationManager.Pending);
        Engine.ApplicationPause(false);
        Play.Frames(2.5f);
        Assert.DoesNotContain(Game.oneSignal.Scheduled, n => n.id == first);
        string second = PlayerPrefs.GetString("NOTIFICATION_ID_1");
        Assert.Contains(Game.oneSignal.Scheduled, n => n.id == second);

        // Cancel removes the push with the saved id; posting again leaves exactly one scheduled.
        Play.Click("Notifications", "CancelNotificationFromUnity");
        Assert.DoesNotContain(Game.oneSignal.Scheduled, n => n.id == second);
        Play.Click("Notifications", "PostNotificationFromUnity");
        Assert.Single(Game.oneSignal.Scheduled);

        // With notifications switched off in settings, a pause and resume neither reschedule nor
        // queue anything: one push stays and none is pending.
        Play.Click("Settings", "OnNotificationSettingsClick");
        Engine.ApplicationPause(true);
        Engine.ApplicationPause(false);
        Play.Frames(2.5f);
        Assert.Single(Game.oneSignal.Scheduled);
        Assert.Empty(NotificationManager.Pending);
        // Clears the key so that later tests start without it.
        Environment.SetEnvironmentVariable("ONESIGNAL_REST_API_KEY", null);
    }
}

public class RobotTests
{
    [Fact]
    public void TheRobotWalksStoryOneAHundredTimes()
    {
        Play.Start(robot: true);
        // The robot gets up to 200 s of game time, in 0.5 s frames, to make 100 good runs; the
        // output must then hold exactly 100 "Good test" lines and no bad one.
        Play.Until(() => UnityEngine.Object.FindObjectOfType<LoopFinderRobot>() is LoopFinderRobot r && r.GOOD_TESTS == 100, 200f, .5f);
        Assert.Equal(100, Play.output.ToString().Split('\n').Count(l => l == "[log] Good test"));
        Assert.DoesNotContain("Bad test", Play.output.ToString());
    }

    [Fact]
    public void AChapterWithoutAJumpAJumpToNowhereAndAPathWithoutAnEndingAreBadTests()
    {
        // Splitting this text on newlines puts %Next at index 4 (two blanks, %Start, Hello.), so
        // the chapter without a jump is one bad test at 4.
        Play.Start(story: "\n\n%Start\nHello.\n%Next\nBye.\n+EndOfStory+", robot: true);
        Assert.Contains("[log] Chapter came after Chapter without Go to Chapter", Play.output.ToString());
        Assert.Contains("[log] Bad test count: 1, at: 4", Play.output.ToString());

        // A jump to a chapter that is not in the story, and a path that runs out of lines.
        foreach (string story in new[] { "\n\n%Start\nHello.\n->Nowhere\n", "\n\n%Start\nHello.\n" })
        {
            // Each text starts a fresh save with the robot and must yield exactly one bad test.
            Play.Start(story: story, robot: true);
            Assert.Contains("Bad test count: 1", Play.output.ToString());
        }
    }
}
