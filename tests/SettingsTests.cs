/*
 * Drives the settings controller through its click handlers. It covers the four toggles and how
 * they survive a restart on the same save, the panels that open one at a time, language choice,
 * restart, quit and delete, and the outside links. Toggle state is read from each toggle's
 * Animator's last trigger, so "On" and "Off" are what the animation was last told. Sound checks
 * count AudioSource plays, and link checks read the "[open]" lines in Play.output.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    static SettingsController sm { get { return GM.gm.sm; } }

    static string Toggle(UnityEngine.UI.Toggle toggle) { return toggle.GetComponent<Animator>().lastTrigger; }

    [Fact]
    public void TogglesFlipShowTheirStateAndAreKeptAfterARestart()
    {
        // Start returns the save path, so the second Start reloads the same saved settings.
        string save = Play.Start();
        Play.Click("Settings", "OnMusicSettingsClick");
        Play.Click("Settings", "OnSoundFXSettingsClick");
        Play.Click("Settings", "OnNotificationSettingsClick");
        Play.Click("Settings", "OnFastModeSettingsClick");
        Assert.Equal(new[] { "Off", "Off", "Off", "On" }, new[] { Toggle(sm.toggleMusic), Toggle(sm.toggleSoundFX), Toggle(sm.toggleNotifications), Toggle(sm.toggleFastMode) });
        Assert.False(GM.gm.tm.gameMusic.GetComponent<AudioSource>().enabled);

        Play.Start(save);
        Assert.Equal(new[] { "Off", "Off", "Off", "On" }, new[] { Toggle(sm.toggleMusic), Toggle(sm.toggleSoundFX), Toggle(sm.toggleNotifications), Toggle(sm.toggleFastMode) });
        Assert.False(GM.gm.tm.gameMusic.GetComponent<AudioSource>().enabled);
        Assert.False(sm.notificationEnabled);
        // After the reload, with sound effects off, no source other than GameMusic has played by
        // the time the first buttons show.
        Play.Until(() => Game.Buttons() != string.Empty);
        Assert.Equal(0, Object.FindObjectOfType<SettingsController>().GetComponent<AudioSource>().timesPlayed);
        Assert.DoesNotContain(Engine.SceneObjects.SelectMany(g => g.GetComponents<AudioSource>()), a => a.timesPlayed > 0 && a.gameObject.name != "GameMusic");

        // Turning both back on re-enables the music source, and the controller's click sound
        // plays.
        Play.Click("Settings", "OnSoundFXSettingsClick");
        Play.Click("Settings", "OnMusicSettingsClick");
        Assert.Equal("On", Toggle(sm.toggleSoundFX));
        Assert.True(GM.gm.tm.gameMusic.GetComponent<AudioSource>().enabled);
        Assert.True(sm.GetComponent<AudioSource>().timesPlayed > 0);
    }

    [Fact]
    public void PanelsOpenOneAtATimeAndCancelReturnsToTheStory()
    {
        Play.Start();
        Play.UntilButtons("[Follow Voltar] [Walk the cliffs]");
        // Opening settings hides the game view and its choice buttons. Practice and map each
        // replace the panel before them, and half a second later the settings and practice panels
        // are inactive.
        Play.Click("Settings", "OnSettingsExpandCollapseClick");
        Assert.True(sm.settingsExpanded && sm.panelSettings.activeSelf && !GM.gm.tm.gameView);
        Assert.Equal(string.Empty, Game.Buttons());
        Play.Click("Settings", "OnPracticeModeClick");
        Assert.True(sm.practiceExpanded && !sm.settingsExpanded);
        Play.Click("Settings", "OnMapClick");
        Assert.True(sm.mapExpanded && !sm.practiceExpanded);
        Play.Frames(.5f);
        Assert.False(sm.panelSettings.activeSelf || sm.panelPractice.activeSelf);
        // Cancel closes the map and brings back the game view with the same two choices.
        Play.Click("Settings", "OnOverlayCancelClick");
        Assert.False(sm.mapExpanded);
        Assert.True(GM.gm.tm.gameView);
        Assert.Equal("[Follow Voltar] [Walk the cliffs]", Game.Buttons());

        Play.Click("Settings", "OnLanguageClick");
        Assert.True(sm.panelLanguage.activeSelf);
        // Choosing a language closes its panel, saves the name under LANGUAGE and switches
        // Lang.Get to that language's strings.
        Play.Click("panelLanguage", "OnLanguageSelect", "GERMAN");
        Assert.False(sm.panelLanguage.activeSelf);
        Assert.Equal("GERMAN", PlayerPrefs.GetString("LANGUAGE"));
        Assert.Equal("Aktiv", Lang.Get.Active);

        // Each triple holds the open handler, the close handler and the object's name; Game.Find
        // returns null once the object is no longer on show.
        foreach (string[] panel in new[] { new[] { "OnCreditsSettingsClick", "OnCreditsCloseClick", "panelCredits" },
            new[] { "OnSmallImageClick", "OnBigImageCloseClick", "panelBigImage" }, new[] { "OnRateAppButtonClick", "OnRateAppCloseButtonClick", "panelRateUs" } })
        {
            Play.Click("Settings", panel[0]);
            Assert.True(Game.Find(panel[2]) != null);
            Play.Click("Settings", panel[1]);
            Assert.True(Game.Find(panel[2]) == null);
        }
    }

    [Fact]
    public void RestartQuitAndDeleteDoWhatTheySay()
    {
        Play.Start();
        Play.UntilButtons("[Follow Voltar] [Walk the cliffs]");
        // The choice line is kept so that its saved button key can be checked after the restart.
        int choice = GM.gm.tm.currentLine;
        Play.Click("ButtonLeft");
        // The language set before restart must survive it, while the choice key must be removed.
        PlayerPrefs.SetString("LANGUAGE", "HUNGARIAN");
        Play.Click("Settings", "OnRestartButtonClick");
        Play.Click("Settings", "OnGameRestartClickNo");
        Assert.False(sm.panelRestart.activeSelf);
        Play.Click("Settings", "OnRestartButtonClick");
        Play.Click("Settings", "OnGameRestartClickYes");
        Play.Frames(.2f, .05f);
        Assert.Equal("HUNGARIAN", PlayerPrefs.GetString("LANGUAGE"));
        Assert.False(PlayerPrefs.HasKey(choice + "_LINE_BUTTON_1"));
        Play.Until(() => Game.ChatLines().Count == 1);
        Assert.Equal("narrator (avatar): Welcome to the island, friend.", Game.ChatLines().Single());

        Play.Click("Settings", "OnQuitButtonClick");
        Play.Click("Settings", "OnGameQuitClickNo");
        Assert.False(sm.panelQuit.activeSelf || Engine.quitRequested);
        Play.Click("Settings", "OnQuitButtonClick");
        Play.Click("Settings", "OnGameQuitClickYes");
        // Confirming quit first schedules the push within 2.2 s and requests quit only after about
        // another half second.
        Play.Frames(2.2f);
        Assert.False(Engine.quitRequested);
        Assert.Contains(Game.oneSignal.Scheduled, n => n.message == "Voltar is waiting for you");
        Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("NOTIFICATION_ID_1")));
        Play.Frames(.5f);
        Assert.True(Engine.quitRequested);

        // Delete clears saved keys, including the gems and the language.
        Play.Click("Settings", "OnDeleteClick");
        Assert.False(PlayerPrefs.HasKey("GEMS") || PlayerPrefs.HasKey("LANGUAGE"));
    }

    [Fact]
    public void LinksOpenTheirPages()
    {
        Play.Start();
        Play.Click("Settings", "OnMoreGamesButtonClick");
        Play.Click("Settings", "OnFacebookLikeClick");
        Play.Click("ButtonMoreGames", "OnClicked");
        // The output is read once, after all three link clicks.
        string output = Play.output.ToString();
        Assert.Contains("[open] market://developer?id=Sample+Studio", output);
        Assert.Contains("[open] https://www.facebook.com/SampleStudioPage", output);
        Assert.Contains("[open] https://moregames.example/", output);
    }
}
