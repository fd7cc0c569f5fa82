/*
 * Drives the map and extra-story flows end to end through the Play helpers. Each test starts on a
 * prepared save, clicks UI targets by name and handler, steps frames, and then reads the map
 * manager's objects, the settings controller's panels, the player prefs and the chat lines. The
 * first test checks which locations are locked or marked and how the jump confirmation behaves.
 * The second test buys an extra story with gems, starts it and starts it over.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
    /// <summary>
    /// Being a property, this reads GM.gm on every use, so it always reaches the manager GM.gm
    /// holds at that moment.
    /// </summary>
    static MapManager map { get { return GM.gm.mm; } }

    [Fact]
    public void TheMapShowsOpenLocationsAndJumpsBackToWhereOneWasOpened()
    {
        Play.StartAt("Gifts");
        // Runs frames until PLAYER_AT_LOCATION is 2 before the map opens, so the lock and marker
        // checks below are made against that saved state.
        Play.Until(() => PlayerPrefs.GetInt("PLAYER_AT_LOCATION") == 2);
        Play.Click("Settings", "OnMapClick");
        Assert.True(GM.gm.sm.mapExpanded && GM.gm.sm.panelMap.activeSelf);
        Assert.False(map.locationLocks[0].activeSelf || map.locationLocks[1].activeSelf);
        Assert.True(map.locationLocks[2].activeSelf);
        Assert.True(map.locationPlayerMarks[1].activeSelf && !map.locationPlayerMarks[0].activeSelf);

        // A click on location 3 must not open the jump confirmation. Clicks on 2 and 1 do open it,
        // and its text names the current location for 2 and the new location for 1.
        map.OnLocationClick(3);
        Assert.False(map.panelJumpToLocation.activeSelf);
        map.OnLocationClick(2);
        Assert.Equal(GM.gm.currentLocation, map.textJumpToLocation.text);
        // Declining closes the confirmation and moves nowhere; the next location click opens it
        // again.
        Play.Click("Map", "OnLocationJumpNoClick");
        Assert.False(map.panelJumpToLocation.activeSelf);
        map.OnLocationClick(1);
        Assert.Equal(GM.gm.newLocation, map.textJumpToLocation.text);
        Play.Click("Map", "OnLocationJumpYesClick");
        // One 0.02 s step lets the jump take effect before the saved chapter and the chat are
        // read.
        Engine.Step(.02f);

        // After the jump, story 1's saved chapter is the line index of %Start, and the chat holds
        // only the story's first line.
        Assert.Equal(Play.Line("%Start"), PlayerPrefs.GetInt("SAVED_CHAPTER_1"));
        Assert.Equal("narrator (avatar): Welcome to the island, friend.", Game.ChatLines().Single());
    }

    [Fact]
    public void ExtraStoriesAreBoughtWithGemsStartedAndStartedOver()
    {
        // The 150 gems are set before the save is written, so the game loads with them. The
        // purchase below takes 100 of them, from 150 down to 50.
        Play.StartAt("Games", before: () => PlayerPrefs.SetInt("GEMS", 150));
        Play.Click("Settings", "OnMapClick");
        Assert.True(map.extraStoriesNotPlayable.activeSelf);
        // While the not-playable cover shows, clicking an extra story does not open the buy panel.
        map.OnExtraStoryClick("2");
        Assert.False(GM.gm.sm.panelExtraStoriesBuy.activeSelf);

        // The map only shows the new playable count after it is closed and, after half a second of
        // frames, opened again. Every extra-story lock then shows.
        PlayerPrefs.SetInt("EXTRA_STORIES_PLAYABLE_", 2);
        Play.Click("Settings", "OnOverlayCancelClick");
        Play.Frames(.5f);
        Play.Click("Settings", "OnMapClick");
        Assert.False(map.extraStoriesNotPlayable.activeSelf);
        Assert.True(map.extraStoryLocks.All(l => l.activeSelf));
        Play.Click("Map", "OnExtraStoryClick", "3");
        Assert.True(GM.gm.sm.panelExtraStoriesBuy.activeSelf);
        // The store declines the payment, yet the story is still unlocked with gems: its key
        // becomes 2 and the gems drop from 150 to 50.
        Play.Click("Shop", "BuyExtraStory");
        Assert.Equal(2, PlayerPrefs.GetInt("EXTRA_STORY_3_UNLOCKED"));
        Assert.Equal(50, PlayerPrefs.GetInt("GEMS"));
        Assert.Contains("[store] payment declined: extra_story_3", Play.output.ToString());
        Assert.True(GM.gm.sm.panelExtraStoriesStart.activeSelf && map.mapStoryStartOverlayAvatar3.activeSelf);
        Assert.Equal("The Invisible Monster", map.storyOverlayStartTitleText.text);

        // With only 50 gems left, story 2 cannot be bought: the not-enough panel opens and its
        // unlock key stays 0.
        Play.Click("Map", "OnExtraStoryClick", "2");
        Play.Click("Shop", "BuyExtraStory");
        Assert.True(GM.gm.shopm._panelShopNotEnough.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("EXTRA_STORY_2_UNLOCKED"));

        Play.Click("Map", "OnExtraStoryClick", "3");
        Play.Click("Map", "OnStartStoryClick");
        // Waiting for two chat lines shows that the story has begun; storyID then holds the string
        // "3".
        Play.Until(() => Game.ChatLines().Count == 2);
        Assert.Equal("3", GM.gm.storyID);
        Assert.Equal("narrator (avatar): Long ago, something walked the island unseen.", Game.ChatLines()[0]);

        Play.Click("Settings", "OnMapClick");
        Play.Click("Map", "OnExtraStoryClick", "3");
        Assert.True(map.mapStoryRestartButton.activeSelf);
        // Restart empties the chat within one step, and the story's first line then comes back on
        // its own.
        Play.Click("Map", "OnRestartStoryClick");
        Engine.Step(.02f);
        Assert.Empty(Game.ChatLines());
        Play.Until(() => Game.ChatLines().Count == 1);
        Assert.Equal("narrator (avatar): Long ago, something walked the island unseen.", Game.ChatLines()[0]);
    }
}
