// Plays Unity's part for the game: sets up the save file, the OneSignal REST replacement and the
// build list, loads Sceene1, and describes what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    public const string OneSignalAppId = "YOUR_ONESIGNAL_APP_ID";
    public const string OneSignalRestKey = "YOUR_ONESIGNAL_REST_API_KEY";

    /// <summary>
    /// Built anew by each Start with the app id and the REST key; requests the game makes through
    /// UnityWebRequest to onesignal.com are answered by this object.
    /// </summary>
    public static OneSignalRestServer oneSignal;
    /// <summary>
    /// Set after the first Start, so a later Start in the same process loads the scene again
    /// without registering Sceene1.Build a second time.
    /// </summary>
    static bool sceneAdded;
    /// <summary>
    /// Chat bubbles PrintChanges has already printed; HashSet.Add returns false for these, so each
    /// bubble prints once, and Start clears the set so a reloaded scene prints its chat again.
    /// </summary>
    static readonly HashSet<GameObject> seen = new HashSet<GameObject>();
    /// <summary>
    /// The buttons text from the previous frame; PrintChanges prints buttons only when this
    /// changes.
    /// </summary>
    static string lastButtons = string.Empty;
    /// <summary>
    /// How many triggers of the typing animator PrintChanges has already looked at; reset to 0
    /// whenever the animator object changes.
    /// </summary>
    static int typingShown;
    static Animator typingAnimator;
    /// <summary>
    /// The State text from the previous frame, compared line by line in PrintChanges.
    /// </summary>
    static string lastState = string.Empty;

    /// <summary>Starts the game on the given save file, as launching the app does.</summary>
    public static void Start(string prefsPath, bool robot)
    {
        // Points PlayerPrefs at the save file before the scene loads, so every script reads that
        // file.
        PlayerPrefs.SetPath(prefsPath);
        // Puts persistentDataPath in the save file's folder; a bare "prefs.json" resolves against
        // the current directory, so its folder is that directory.
        Application.persistentDataPath = Path.GetDirectoryName(Path.GetFullPath(prefsPath));
        // The game reads the REST key from the environment; this host's key is the default.
        string restKey = Environment.GetEnvironmentVariable("ONESIGNAL_REST_API_KEY") ?? OneSignalRestKey;
        // Writes the chosen key back so the environment and the REST server below hold the same
        // key even when only the default was used.
        Environment.SetEnvironmentVariable("ONESIGNAL_REST_API_KEY", restKey);
        oneSignal = new OneSignalRestServer(OneSignalAppId, restKey);
        // Clearing first means a repeated Start routes onesignal.com only to the server just
        // built.
        UnityWebRequest.ClearHosts();
        UnityWebRequest.AddHost("onesignal.com", oneSignal);
        Sceene1.withRobot = robot;
        // Lower numbers run first: GM's callbacks come before other scripts, and TextBoxManager's
        // come after those left at the default.
        Engine.SetExecutionOrder(typeof(GM), -100);
        Engine.SetExecutionOrder(typeof(TextBoxManager), 10);
        if (!sceneAdded) Engine.AddScene("Sceene1", Sceene1.Build);
        sceneAdded = true;
        // The printed-state memory is reset before loading, so the first frame after the load
        // reports the whole new screen.
        seen.Clear();
        lastButtons = lastState = string.Empty;
        Engine.errors.Clear();
        // Loads build index 0, the scene registered just above.
        SceneManager.LoadScene(0);
    }

    /// <summary>Finds an active scene object by name; "Name#2" is the second one of that name.</summary>
    public static GameObject Find(string name)
    {
        int nth = 1;
        int hash = name.LastIndexOf('#');
        // The suffix is used only when '#' is not the first character and the rest parses:
        // "ButtonOk#2" becomes name "ButtonOk" with nth 2, so one match is skipped. If parsing
        // fails, TryParse leaves nth at 0, the name stays whole, and Skip(-1) skips nothing, so
        // the first match is returned.
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash);
        return Engine.SceneObjects.Where(g => g.activeInHierarchy && g.name == name).Skip(nth - 1).FirstOrDefault();
    }

    // ---------------------------------------------------------------- what the screen shows

    static TextBoxManager tm { get { return GM.gm.tm; } }

    /// <summary>
    /// Turns a chat bubble into one readable line, chosen by the prefab name it was cloned from:
    /// "Char3WithAvatar(Clone)" becomes "character 3 (avatar): " plus its text.
    /// </summary>
    public static string Bubble(GameObject bubble)
    {
        string kind = bubble.name.Replace("(Clone)", "");
        Text text = bubble.GetComponentInChildren<Text>();
        string said = text == null ? "" : text.text;
        if (kind == "Panel_SpeechMe") return "me: " + said;
        if (kind == "Panel_SpeechMiniGame") return "mini game: " + said;
        if (kind == "Panel_WaitFastModeOn") return "wait: " + said;
        if (kind == "Panel_Image")
        {
            Sprite sprite = bubble.GetComponentInChildren<Image>().sprite;
            return "image: " + (sprite == null ? "(none)" : sprite.name);
        }
        if (kind == "Panel_Audio") return "audio: " + bubble.GetComponent<AudioMessage>().audioFileName;
        // StartsWith covers the PreviousMessagesEN, DE and HU containers.
        if (kind.StartsWith("PreviousMessages")) return "previous messages: " + said;
        string avatar = kind.EndsWith("WithAvatar") || kind.EndsWith("WithAvatarOnly") ? " (avatar)" : "";
        // kind[4] is the one character after "Char", the digit of prefabs Char0 to Char9.
        if (kind.StartsWith("Char")) return "character " + kind[4] + avatar + ": " + said;
        // Every other kind, such as Panel_Speech or Panel_Description, is reported as the
        // narrator.
        return "narrator" + avatar + ": " + said;
    }

    /// <summary>The buttons under the chat that are on show, with their labels.</summary>
    public static string Buttons()
    {
        // Buttons that are fading out still count as active, so they are reported as none.
        if (tm.animatorButtons.lastTrigger == "FadeOut") return string.Empty;
        List<string> shown = new List<string>();
        if (tm.buttonLeft.activeInHierarchy) shown.Add("[" + tm.buttonLeft.GetComponentInChildren<Text>().text + "]");
        if (tm.buttonRight.activeInHierarchy) shown.Add("[" + tm.buttonRight.GetComponentInChildren<Text>().text + "]");
        // The single button shows the mini game's title, skill level and difficulty texts when its
        // last animation trigger was FadeInMiniGame, and its own label otherwise.
        if (tm.buttonOneOption.activeInHierarchy)
            shown.Add(tm.animatorButtons.lastTrigger == "FadeInMiniGame"
                ? "[" + GM.gm.buttonGameTextLeft.text + " " + GM.gm.buttonGameTextRight.text + ", " + GM.gm.buttonTextSkillLevel.text + ", " + GM.gm.textMiniGameDifficulty.text + "]"
                : "[" + GM.gm.buttonOneOption.textOneOption.text + "]");
        return string.Join(" ", shown);
    }

    /// <summary>The chat as the player reads it, oldest first.</summary>
    public static List<string> ChatLines() { return Chat().Select(Bubble).ToList(); }

    /// <summary>
    /// Yields the grid's active children in sibling order. Hidden children, such as
    /// previous-message containers not yet shown, are left out.
    /// </summary>
    static IEnumerable<GameObject> Chat()
    {
        foreach (Transform child in tm.grid.transform)
            if (child.gameObject.activeInHierarchy) yield return child.gameObject;
    }

    /// <summary>Prints what appeared since the last frame: bubbles, the typing indicator, buttons.</summary>
    public static void PrintChanges()
    {
        // Nothing is printed until the scene's GM and its chat grid exist.
        if (GM.gm == null || tm == null || tm.grid == null) return;
        // A reloaded scene has a new animator, so its trigger list is counted from the start.
        if (tm.animatorTypingGif != typingAnimator) { typingAnimator = tm.animatorTypingGif; typingShown = 0; }
        List<string> triggers = tm.animatorTypingGif.triggers;
        if (triggers.Count > typingShown)
        {
            // Only triggers added since the last call are checked, so the typing line prints once
            // for each new FadeIn.
            if (triggers.Skip(typingShown).Contains("FadeIn")) Engine.Print("  (typing...)");
            typingShown = triggers.Count;
        }
        string state = State();
        // Except removes every line that was already present, so only new or changed facts print.
        // From "background Beach\nmusic X" to "background Harbour\nmusic X", only "[background
        // Harbour]" prints; lines that disappear print nothing.
        foreach (string change in state.Split('\n').Except(lastState.Split('\n')))
            Engine.Print("[" + change + "]");
        lastState = state;
        foreach (GameObject bubble in Chat())
            if (seen.Add(bubble)) Engine.Print("[chat] " + Bubble(bubble));
        string buttons = Buttons();
        // An empty result is stored without printing, so the same buttons print again when they
        // come back.
        if (buttons != lastButtons && buttons != string.Empty) Engine.Print("[buttons] " + buttons);
        lastButtons = buttons;
    }

    /// <summary>What the script lines change besides the chat: background, music, map, blinking.</summary>
    static string State()
    {
        List<string> state = new List<string>();
        // Each active child of the background is one place, for example "background Beach".
        foreach (Transform place in tm.backgroundImage)
            if (place.gameObject.activeSelf) state.Add("background " + place.name);
        AudioClip music = tm.gameMusic.GetComponent<AudioSource>().clip;
        if (music != null) state.Add("music " + music.name + (tm.gameMusic.GetComponent<AudioSource>().enabled ? "" : " (off)"));
        // Lists locations 1 to 13 whose MAP_LOCATIONn_OPEN value is 2. If 1 and 3 are open, the
        // line reads "map: open 1 3, player at " followed by PLAYER_AT_LOCATION.
        string open = string.Join(" ", Enumerable.Range(1, 13).Where(i => PlayerPrefs.GetInt("MAP_LOCATION" + i + "_OPEN") == 2));
        if (open != string.Empty) state.Add("map: open " + open + ", player at " + PlayerPrefs.GetInt("PLAYER_AT_LOCATION"));
        if (tm.blinking.GetComponent<Image>().enabled) state.Add("blinking");
        TalroDor.SpringPong.DexterityGameManager dgm = GM.gm.dexterityGameManager;
        if (dgm.player.gameObject.activeInHierarchy) state.Add("dexterity score " + dgm.textScore.text);
        return string.Join("\n", state);
    }

    static bool InChat(Transform t)
    {
        // Walks up through the parents, so a panel nested anywhere inside a bubble still counts as
        // chat.
        for (; t != null; t = t.parent) if (t == tm.grid.transform) return true;
        return false;
    }

    /// <summary>
    /// Builds the full screen text for the show command, reading the same objects as PrintChanges
    /// without changing any remembered state.
    /// </summary>
    public static string Show()
    {
        List<string> lines = new List<string> { "--- screen ---" };
        string status = tm.headerStatusText.activeInHierarchy ? "  " + tm.headerStatusText.GetComponent<Text>().text : "";
        lines.Add("header: " + tm.messageTimeText.text + status);
        lines.Add("chat:");
        lines.AddRange(Chat().Select(b => "  " + Bubble(b)));
        if (tm.activeTypingGif && tm.gameView) lines.Add("  (typing...)");
        if (tm.waitBox.activeInHierarchy) lines.Add("  (waiting...)");
        // State lines are added again without the empty line that an empty State would produce.
        lines.AddRange(State().Split('\n').Where(l => l != string.Empty));
        TalroDor.SpringPong.DexterityGameManager dgm = GM.gm.dexterityGameManager;
        if (dgm.player.gameObject.activeInHierarchy)
            lines.Add("dexterity: ball " + dgm.player.GetComponent<TalroDor.SpringPong.DotBase>().color + " at y " + dgm.player.position.y.ToString("0.0")
                + ", middle up " + (Math.Abs(dgm.dotUpBlue.position.x) < .01f ? "Blue" : "Pink") + " / down " + (Math.Abs(dgm.dotDownPink.position.x) < .01f ? "Pink" : "Blue"));
        if (GM.gm.mgm._dexterityGame.activeInHierarchy)
            lines.Add("dexterity menu: " + GM.gm.dexterityGameUIController.textLast.text.Replace("\n", " ") + ", " + GM.gm.dexterityGameUIController.textBest.text);
        lines.Add("buttons: " + Buttons());
        if (tm.loadPreviousMessagesButton.activeInHierarchy) lines.Add("button: [Load previous messages]");
        // Lists active objects whose names start with "panel" in any case, plus RewardLayer.
        // Bubbles in the chat are left out even though their prefab names begin with Panel_. A
        // panel holding a page slider also shows its current page.
        lines.Add("open: " + string.Join(", ", Engine.SceneObjects
            .Where(g => g.activeInHierarchy && (g.name.ToLower().StartsWith("panel") || g.name == "RewardLayer") && !InChat(g.transform))
            .Select(g => g.GetComponentInChildren<ScrollSnapRect>() is ScrollSnapRect pages ? g.name + " (page " + pages._currentPage + ")" : g.name)));
        SettingsController sm = GM.gm.sm;
        // Each toggle's state is read from the last trigger sent to its animator.
        lines.Add("settings: music " + sm.toggleMusic.GetComponent<Animator>().lastTrigger + ", sound FX " + sm.toggleSoundFX.GetComponent<Animator>().lastTrigger
            + ", notifications " + sm.toggleNotifications.GetComponent<Animator>().lastTrigger + ", fast mode " + sm.toggleFastMode.GetComponent<Animator>().lastTrigger);
        lines.Add("gems " + PlayerPrefs.GetInt("GEMS") + ", hearts " + PlayerPrefs.GetInt("HEARTHS"));
        return string.Join("\n", lines);
    }
}
