/*
 * Drives the in-game menus and settings of a Unity scene: three slide-out panels (settings,
 * practice, map), modal confirmation panels, sound-effect playback and saved toggles for music,
 * sound effects, fast mode and notifications. Start reads the saved PlayerPrefs values once, sets
 * each toggle's Animator to match and writes the music and sound flags into GM.gm.tm, which every
 * sound method checks before playing. The three expand flags are shared by all panel handlers:
 * opening one panel clears the other two, the overlay opens only when no panel was open, and
 * OnOverlayCancelClick closes all of them and calls BackToGameView. A closed panel is deactivated
 * by a coroutine 0.2 s after its out trigger, and restart and quit go through PlayerPrefs,
 * SceneManager and Application.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour {
    public GameObject _notificationManager;
    public Animator settingsExpandAnimator;
    public Animator practiceExpandAnimator;
    public Animator canvasPracticeAnimator;
    public Animator canvasMapAnimator;
    public Animator canvasOverlayAnimator;
    public Animator gameLockPickAnimator;
    /// <summary>
    /// The three expand flags are read and written by every panel handler here. These handlers
    /// leave at most one of them true: each open path sets its own flag and clears the other two.
    /// </summary>
    public bool settingsExpanded = false;
    public bool practiceExpanded = false;
    public bool mapExpanded = false;

    /// <summary>
    /// Modal and slide-out panels are shown with SetActive. The modal ones are paired with the "In"
    /// and "Out" triggers of canvasOverlayAnimator.
    /// </summary>
    public GameObject panelRestart;
    public GameObject panelQuit;
    public GameObject panelCredits;
    public GameObject panelJumpBackInStory;
    public GameObject panelFastMode;
    public GameObject panelBigImage;
    public GameObject panelGameOver;
    public GameObject panelEndOfStory;
    public GameObject panelLanguage;
    public GameObject panelMap;
    public GameObject panelPractice;
    public GameObject panelSettings;
    public GameObject panelName;
    public GameObject panelQuestion;
    public GameObject panelLevelCleared;
    public GameObject panelFailedToComplete;
    public GameObject panelRateUs;
    public GameObject panelUpgrade;
    public GameObject panelExtraStoriesBuy;
    public GameObject panelExtraStoriesStart;
    public GameObject buttonClickMap;
    public GameObject buttonClose;
    public Image bigImage;

    public GameObject gameMusic;
    public GameObject clickedSpeechMe;
    public MiniGameManager miniGameManager;

    public Text textFastModeSetting;
    public Text textNotificationSetting;

    /// <summary>
    /// Holds the last FASTMODE value read from PlayerPrefs. 2 means fast mode is on, and any other
    /// value, including the default 0, means off.
    /// </summary>
    public int fastModeOn;
    /// <summary>
    /// Mirrors the NOTIFICATIONS_ON pref, where 1 means true and 2 means false. OnGameQuitClickYes
    /// reads it to decide whether delayed notifications are posted.
    /// </summary>
    public bool notificationEnabled;

    public AudioClip buttonClickSound;
    public AudioSource mapNotificationSound;
    public AudioSource chainOpenSound;
    public AudioSource levelUpSound;
    public AudioSource successSound;
    public AudioSource bonusSound;
    public AudioSource lowSkillSound;
    public AudioSource gameOverSound;
    public AudioSource woodOpenSound;

    /// <summary>
    /// Gem labels on the different panels. All of them are rewritten together by
    /// SetGemsOnAllPanels, and the mini-game ones only while that game's object is active.
    /// </summary>
    public Text textGemsMap;
    public Text textGemsSkills;
    public Text textGemsSettings;
    public Text textGemsLockGame;
    public Text textGemsDaggerGame;
    public Text textGemsDexterityGame;
    public Text textGemsPuzzleGame;
    public Text textGemsShopGem;
    public Text textGemsShopHearth;
    public Text textGemsOutofPot;
    public Text textGemsShopGemBottomNav;

    public Text textHearthsMap;
    public Text textHearthsSkills;
    public Text textHearthsSettings;
    public Text textHearthsLockGame;
    public Text textHearthsDaggerGame;
    public Text textHearthsDexterityGame;
    public Text textHearthsPuzzleGame;
    public Text textHearthsShopGem;
    public Text textHearthsShopHearth;
    public Text textHearthsOutofPot;
    public Text textHearthsShopGemBottomNav;

    public Toggle toggleMusic;
    public Toggle toggleSoundFX;
    public Toggle toggleNotifications;
    public Toggle toggleFastMode;

    /// <summary>
    /// The thirteen map animators are switched on together by StartMapAnimation and off together by
    /// StopMapAnimation.
    /// </summary>
    public Animator mapAnimated1;
    public Animator mapAnimated2;
    public Animator mapAnimated3;
    public Animator mapAnimated4;
    public Animator mapAnimated5;
    public Animator mapAnimated6;
    public Animator mapAnimated7;
    public Animator mapAnimated8;
    public Animator mapAnimated9;
    public Animator mapAnimated10;
    public Animator mapAnimated11;
    public Animator mapAnimated12;
    public Animator mapAnimated13;

    /// <summary>
    /// Set only by OnEndOfStoryOtherStoriesClick. It makes the next OnMapClick skip its own page
    /// choice, and that click then resets the flag to false.
    /// </summary>
    public bool stories = false;

    void Start() {
        // Starts in game view. Opening any panel through OpenOverlay sets this back to false.
        GM.gm.tm.gameView = true;

        // for music
        if (PlayerPrefs.GetInt("MUSIC_ON", 1) == 1) {
            gameMusic.gameObject.GetComponent<AudioSource>().enabled = true;
            toggleMusic.GetComponent<Animator>().SetTrigger("On");
            GM.gm.tm.musicOn = true;
        } else {
            gameMusic.gameObject.GetComponent<AudioSource>().enabled = false;
            toggleMusic.GetComponent<Animator>().SetTrigger("Off");
            GM.gm.tm.musicOn = false;
        }

        // for soundfx
        if (PlayerPrefs.GetInt("SOUNDFX_ON", 1) == 1) {
            toggleSoundFX.GetComponent<Animator>().SetTrigger("On");
            GM.gm.tm.soundFXOn = true;
        } else {
            toggleSoundFX.GetComponent<Animator>().SetTrigger("Off");
            GM.gm.tm.soundFXOn = false;
        }

        // FASTMODE defaults to 0, which means off. When it is on, the saved IS_WAITING_ key for
        // the current story ID is cleared, so a story that was waiting is released at startup.
        fastModeOn = PlayerPrefs.GetInt("FASTMODE");
        if (fastModeOn == 2) {
            PlayerPrefs.SetInt("IS_WAITING_" + GM.gm.storyID, 0);
            GM.gm.tm.isWaiting = false; //If we are waiting and we have fastmode we dont want to wait
            toggleFastMode.GetComponent<Animator>().SetTrigger("On");
        } else {
            toggleFastMode.GetComponent<Animator>().SetTrigger("Off");
        }

        //notifications
        if (PlayerPrefs.GetInt("NOTIFICATIONS_ON", 1) == 1) {
            notificationEnabled = true;
            toggleNotifications.GetComponent<Animator>().SetTrigger("On");
        } else if (PlayerPrefs.GetInt("NOTIFICATIONS_ON", 1) == 2) {
            notificationEnabled = false;
            toggleNotifications.GetComponent<Animator>().SetTrigger("Off");
        } else {
            PlayerPrefs.SetInt("NOTIFICATIONS_ON", 1);
            notificationEnabled = true;
            toggleNotifications.GetComponent<Animator>().SetTrigger("On");
        }

        // All three panels are deactivated 0.2 s after start, because every expand flag begins
        // false.
        StartCoroutine(SetInactiveNotUsedCanvasesPractice());
        StartCoroutine(SetInactiveNotUsedCanvasesMap());
        StartCoroutine(SetInactiveNotUsedCanvasesSettings());
    }

    /// <summary>
    /// Plays the AudioSource on this same GameObject, not the buttonClickSound clip field.
    /// </summary>
    public void PlayClickSoundOnClick() {
        if (GM.gm.tm.soundFXOn == true) {
            gameObject.GetComponent<AudioSource>().Play();
        }
    }

    public void ChainOpenSoundOnClick() {
        if (GM.gm.tm.soundFXOn == true) {
            chainOpenSound.Play();
        }
    }

    public void LevelUpSoundPlay() {
        if (GM.gm.tm.soundFXOn == true) {
            levelUpSound.Play();
        }
    }

    public void SuccessSoundPlay() {
        if (GM.gm.tm.soundFXOn == true) {
            successSound.Play();
        }
    }

    public void BonusCollectSoundPlay() {
        if (GM.gm.tm.soundFXOn == true) {
            bonusSound.Play();
        }
    }

    public void LowSkillSoundPlay() {
        if (GM.gm.tm.soundFXOn == true) {
            lowSkillSound.Play();
        }
    }

    public void GameOverSoundPlay() {
        if (GM.gm.tm.soundFXOn == true) {
            gameOverSound.Play();
        }
    }

    public void WoodOpenSoundPlay() {
        if (GM.gm.tm.soundFXOn == true) {
            woodOpenSound.Play();
        }
    }

    // to delete PlayerPrefs
    public void OnDeleteClick() {
        // Wipes every PlayerPrefs key, including LANGUAGE and all toggle states. Compare
        // OnGameRestartClickYes, which keeps LANGUAGE.
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Works as a toggle. When settings is already expanded, a second click takes the full cancel
    /// path, which closes every panel and returns to game view.
    /// </summary>
    public void OnSettingsExpandCollapseClick() {
        PlayClickSoundOnClick();

        //open settings menu
        if (settingsExpanded == false) {
            // The panel is activated before its expand trigger, because its Animator cannot play
            // while the object is inactive.
            panelSettings.SetActive(true);
            WoodOpenSoundPlay();
            settingsExpandAnimator.SetTrigger("Panel_Expand");
            settingsExpanded = true;

            //If no more panels are in activated mode then open overlay.
            if (mapExpanded == false && practiceExpanded == false) {
                OpenOverlay();
            }

            //If map is expanded close it
            if (mapExpanded == true) {
                mapExpanded = false;
                canvasMapAnimator.SetTrigger("MapOut");
                StartCoroutine(SetInactiveNotUsedCanvasesMap());
            }

            //If practice is expanded close it
            if (practiceExpanded == true) {
                practiceExpanded = false;
                canvasPracticeAnimator.SetTrigger("PracticeOut");
                StartCoroutine(SetInactiveNotUsedCanvasesPractice());
            }

            GM.gm.tm.gameView = false;
        } else if (settingsExpanded == true) {
            OnOverlayCancelClick();  // same as Overlay Cancel click
        }
    }

    public void OnPracticeModeClick() {
        PlayClickSoundOnClick();

        //open practice menu
        if (practiceExpanded == false) {
            panelPractice.SetActive(true);
            WoodOpenSoundPlay();
            practiceExpanded = true;
            canvasPracticeAnimator.SetTrigger("PracticeIn");

            //set Mini Game level
            TextMiniGameLevel();

            //Check if there are enough gems or potions to upgrade and set their colors accordingly
            GM.gm.mgm.buttonBuyUpg1.UpgradeCostCheck();
            GM.gm.mgm.buttonBuyUpg2.UpgradeCostCheck();
            GM.gm.mgm.buttonBuyUpg3.UpgradeCostCheck();
            GM.gm.mgm.buttonBuyUpg4.UpgradeCostCheck();

            //If no more panels are in activated mode then open overlay.
            if (mapExpanded == false && settingsExpanded == false) {
                if (GM.gm.tm.gameView == true)
                    if (GM.gm.tm.typeOfLine == "MiniGame") {
                        // in case we opened practice after minigame was finished show us correct minigame
                        switch (GM.gm.mgm.miniGameNumber) {
                            case "1":
                                // Both _currentPage and LerpToPage are set, so the stored page
                                // index matches the page the scroller moves to.
                                panelPractice.GetComponentInChildren<ScrollSnapRect>()._currentPage = 0;
                                panelPractice.GetComponentInChildren<ScrollSnapRect>().LerpToPage(0);
                                break;
                            case "2":
                                panelPractice.GetComponentInChildren<ScrollSnapRect>()._currentPage = 1;
                                panelPractice.GetComponentInChildren<ScrollSnapRect>().LerpToPage(1);
                                break;
                            case "3":
                                panelPractice.GetComponentInChildren<ScrollSnapRect>()._currentPage = 2;
                                panelPractice.GetComponentInChildren<ScrollSnapRect>().LerpToPage(2);
                                break;
                            case "4":
                                panelPractice.GetComponentInChildren<ScrollSnapRect>()._currentPage = 3;
                                panelPractice.GetComponentInChildren<ScrollSnapRect>().LerpToPage(3);
                                break;
                            default:
                                break;
                        }
                    }

                OpenOverlay();
            }

            //If map is expanded close it
            if (mapExpanded == true) {
                mapExpanded = false;
                canvasMapAnimator.SetTrigger("MapOut");
                StartCoroutine(SetInactiveNotUsedCanvasesMap());
            }

            //If settings is expanded close it
            if (settingsExpanded == true) {
                settingsExpanded = false;
                settingsExpandAnimator.SetTrigger("Panel_Collapse");
                StartCoroutine(SetInactiveNotUsedCanvasesSettings());
            }
        } else if (practiceExpanded == true) {
            OnOverlayCancelClick(); // same as Overlay Cancel click
        }
    }

    public void OnMapClick() {
        PlayClickSoundOnClick();

        //open Map menu
        if (mapExpanded == false) {
            panelMap.SetActive(true);
            WoodOpenSoundPlay();
            // The map animators are started before the panel slides in, and only the cancel path
            // stops them.
            StartMapAnimation();
            // GM.gm.mm refreshes location locks and DLC stories on every open, before the MapIn
            // trigger fires.
            GM.gm.mm.OnMapOpeningLockUnlockLocations();
            GM.gm.mm.OnMapOpeningCheckDLCStories();
            canvasMapAnimator.SetTrigger("MapIn");
            mapExpanded = true;
            // The starting page is page 1 when storyID is "5" and page 0 for any other story. When
            // the stories flag is set, this choice is skipped, and the caller sets page 2 after
            // this method returns.
            if (stories) {
                stories = false;
            } else if (GM.gm.storyID != "5") {
                panelMap.GetComponentInChildren<ScrollSnapRect>()._currentPage = 0;
                panelMap.GetComponentInChildren<ScrollSnapRect>().LerpToPage(0);
            } else {
                panelMap.GetComponentInChildren<ScrollSnapRect>()._currentPage = 1;
                panelMap.GetComponentInChildren<ScrollSnapRect>().LerpToPage(1);
            }

            //If no more panels are in activated mode then open overlay.
            if (settingsExpanded == false && practiceExpanded == false) {
                OpenOverlay();
            }

            //If practice is expanded close it
            if (practiceExpanded == true) {
                practiceExpanded = false;
                canvasPracticeAnimator.SetTrigger("PracticeOut");
                StartCoroutine(SetInactiveNotUsedCanvasesPractice());
            }

            //If settings is expanded close it
            if (settingsExpanded == true) {
                settingsExpanded = false;
                settingsExpandAnimator.SetTrigger("Panel_Collapse");
                StartCoroutine(SetInactiveNotUsedCanvasesSettings());
            }
        } else if (mapExpanded == true) {
            OnOverlayCancelClick(); // same as Overlay Cancel click
        }
    }

    /// <summary>
    /// Clears only the map flag. It does not stop the map animators, close the overlay or call
    /// BackToGameView, unlike OnOverlayCancelClick.
    /// </summary>
    public void OnMapCloseClick() {
        PlayClickSoundOnClick();

        mapExpanded = false;
        canvasMapAnimator.SetTrigger("MapOut");
        StartCoroutine(SetInactiveNotUsedCanvasesMap());
    }

    public void StopMapAnimation() {
        mapAnimated1.enabled = false;
        mapAnimated2.enabled = false;
        mapAnimated3.enabled = false;
        mapAnimated4.enabled = false;
        mapAnimated5.enabled = false;
        mapAnimated6.enabled = false;
        mapAnimated7.enabled = false;
        mapAnimated8.enabled = false;
        mapAnimated9.enabled = false;
        mapAnimated10.enabled = false;
        mapAnimated11.enabled = false;
        mapAnimated12.enabled = false;
        mapAnimated13.enabled = false;
    }

    public void StartMapAnimation() {
        mapAnimated1.enabled = true;
        mapAnimated2.enabled = true;
        mapAnimated3.enabled = true;
        mapAnimated4.enabled = true;
        mapAnimated5.enabled = true;
        mapAnimated6.enabled = true;
        mapAnimated7.enabled = true;
        mapAnimated8.enabled = true;
        mapAnimated9.enabled = true;
        mapAnimated10.enabled = true;
        mapAnimated11.enabled = true;
        mapAnimated12.enabled = true;
        mapAnimated13.enabled = true;
    }

    /// <summary>
    /// Leaves game view: it hides the typing gif and the diamond button, fades out the answer
    /// buttons if any are showing, and refreshes the gem and hearth counts on every panel before
    /// the panel becomes visible.
    /// </summary>
    public void OpenOverlay() {
        GM.gm.tm.gameView = false;
        GM.gm.tm.SwitchOffTypingGif();
        practiceExpandAnimator.SetTrigger("DiamondHide");

        // The low-skill indicator is deactivated outright rather than animated.
        if (GM.gm.animatorLowSkill.gameObject.activeInHierarchy) {
            GM.gm.animatorLowSkill.gameObject.SetActive(false);
        }

        if (GM.gm.tm.animatorButtons != null) {
            if (GM.gm.tm.buttonLeft.activeInHierarchy || GM.gm.tm.buttonOneOption.activeInHierarchy) {
                GM.gm.tm.animatorButtons.SetTrigger("FadeOut");
            }
        }

        SetGemsOnAllPanels();
        SetHearthsOnAllPanels();

        if (GM.gm.tut.tutorialOn) {
            GM.gm.tut.HideTutorialFingers();
        }
    }

    /// <summary>
    /// CheckCurrentGems runs before _currentGems is read, and the value is formatted once and
    /// copied to every label. Labels of inactive mini-games keep their old text until a later call
    /// finds those games active.
    /// </summary>
    public void SetGemsOnAllPanels() {
        GM.gm.cm.CheckCurrentGems();
        string textGems = GM.gm.cm._currentGems.ToString();

        textGemsMap.text = textGems;
        textGemsSettings.text = textGems;
        textGemsSkills.text = textGems;
        textGemsShopGem.text = textGems;
        textGemsShopHearth.text = textGems;
        textGemsOutofPot.text = textGems;

        if (GM.gm.mgm._lockPickGame.activeInHierarchy) {
            textGemsLockGame.text = textGems;
        }

        if (GM.gm.mgm._daggerGame.activeInHierarchy) {
            textGemsDaggerGame.text = textGems;
        }

        if (GM.gm.mgm._dexterityGame.activeInHierarchy) {
            textGemsDexterityGame.text = textGems;
        }

        if (GM.gm.mgm._puzzleGame.activeInHierarchy) {
            textGemsPuzzleGame.text = textGems;
        }
    }

    /// <summary>
    /// Same pattern as SetGemsOnAllPanels, but for potions: CheckCurrentPotions runs first, then
    /// _currentHearths is written to each label.
    /// </summary>
    public void SetHearthsOnAllPanels() {
        GM.gm.cm.CheckCurrentPotions();
        string textHearths = GM.gm.cm._currentHearths.ToString();

        textHearthsMap.text = textHearths;
        textHearthsSettings.text = textHearths;
        textHearthsSkills.text = textHearths;
        textHearthsShopGem.text = textHearths;
        textHearthsShopHearth.text = textHearths;
        textHearthsOutofPot.text = textHearths;

        if (GM.gm.mgm._lockPickGame.activeInHierarchy) {
            textHearthsLockGame.text = textHearths;
        }

        if (GM.gm.mgm._daggerGame.activeInHierarchy) {
            textHearthsDaggerGame.text = textHearths;
        }

        if (GM.gm.mgm._dexterityGame.activeInHierarchy) {
            textHearthsDexterityGame.text = textHearths;
        }

        if (GM.gm.mgm._puzzleGame.activeInHierarchy) {
            textHearthsPuzzleGame.text = textHearths;
        }
    }

    /// <summary>
    /// Closes whichever panels are expanded, each with its own out trigger and delayed
    /// deactivation. It stops the map animators only for the map, and always ends with
    /// BackToGameView, even if no panel was open.
    /// </summary>
    public void OnOverlayCancelClick() {
        PlayClickSoundOnClick();
        WoodOpenSoundPlay();

        //If  practice is expaned then close it
        if (practiceExpanded == true) {
            practiceExpanded = false;
            canvasPracticeAnimator.SetTrigger("PracticeOut");
            StartCoroutine(SetInactiveNotUsedCanvasesPractice());
        }

        if (settingsExpanded == true) {
            settingsExpanded = false;
            settingsExpandAnimator.SetTrigger("Panel_Collapse");
            StartCoroutine(SetInactiveNotUsedCanvasesSettings());
        }

        if (mapExpanded == true) {
            mapExpanded = false;
            canvasMapAnimator.SetTrigger("MapOut");
            StopMapAnimation();
            StartCoroutine(SetInactiveNotUsedCanvasesMap());
        }

        BackToGameView();
    }

    /// <summary>
    /// After the 0.2 s wait the flag is checked again, so a panel reopened within that time stays
    /// active. For example: close at t=0, reopen at t=0.1, and at t=0.2 practiceExpanded is true,
    /// so SetActive(false) is skipped.
    /// </summary>
    public IEnumerator SetInactiveNotUsedCanvasesPractice() {
        yield return new WaitForSeconds(.2f);
        if (practiceExpanded == false) {
            panelPractice.SetActive(false);
        }
    }

    public IEnumerator SetInactiveNotUsedCanvasesMap() {
        yield return new WaitForSeconds(.2f);
        if (mapExpanded == false) {
            panelMap.SetActive(false);
        }
    }

    public IEnumerator SetInactiveNotUsedCanvasesSettings() {
        yield return new WaitForSeconds(.2f);
        if (settingsExpanded == false) {
            panelSettings.SetActive(false);
        }
    }

    /// <summary>
    /// Restores the bottom of the game view to match the current line type. "Buttons" fades the
    /// choice buttons in with a y offset of 0. "MiniGame" uses its own fade, replays the mini-game
    /// animation, renames its button and raises the scroller's offsetMin y to 100. One-option types
    /// fade in a single button. Any other type shows the typing gif.
    /// </summary>
    public void BackToGameView() {
        GM.gm.tm.gameView = true;
        practiceExpandAnimator.SetTrigger("DiamondShow");

        if (GM.gm.tm.animatorButtons != null && GM.gm.tm.typeOfLine == "Buttons") {
            GM.gm.tm.animatorButtons.SetTrigger("FadeIn");
            GM.gm.tm.SwitchOffTypingGif();
            // Only offsetMin.y changes, to 0 here and 100 for mini-games, and x is kept as it is.
            GM.gm._scroller.offsetMin = new Vector2(GM.gm._scroller.offsetMin.x, 0);
        } else if (GM.gm.tm.animatorButtons != null && GM.gm.tm.typeOfLine == "MiniGame") {
            GM.gm.tm.animatorButtons.SetTrigger("FadeInMiniGame");
            StartCoroutine(GM.gm.mgm.ShowMiniGameAnim());
            GM.gm.tm.SwitchOffTypingGif();
            GM.gm.mgm.NameTheMiniGameButton();
            GM.gm._scroller.offsetMin = new Vector2(GM.gm._scroller.offsetMin.x, 100);
        } else if (GM.gm.tm.animatorButtons != null && (GM.gm.tm.typeOfLine == "GiveMyName" || GM.gm.tm.typeOfLine == "Question" || GM.gm.tm.typeOfLine == "Reward" || GM.gm.tm.typeOfLine == "EndOfStory" || GM.gm.tm.typeOfLine == "Video")) {
            GM.gm.tm.animatorButtons.SetTrigger("FadeInOneOption");
            GM.gm.tm.SwitchOffTypingGif();
            GM.gm._scroller.offsetMin = new Vector2(GM.gm._scroller.offsetMin.x, 0);
        } else {
            GM.gm.tm.SwitchOnTypingGif();
            GM.gm._scroller.offsetMin = new Vector2(GM.gm._scroller.offsetMin.x, 0);
        }

        // The HideMiniGame trigger fires for every line type except MiniGame, but only when
        // animatorButtons exists.
        if (GM.gm.tm.animatorButtons != null && GM.gm.tm.typeOfLine != "MiniGame") {
            GM.gm.sm.practiceExpandAnimator.SetTrigger("HideMiniGame");
        }

        if (GM.gm.tut.tutorialOn) {
            // The tutorial step is checked again after returning to game view, because OpenOverlay
            // hid its fingers.
            GM.gm.tut.CheckTutorialLine();
        }
    }

    public void TextMiniGameLevel() {
        // Each value defaults to 1 when its key is missing, which gives "Level:1/100". Game 1
        // reads a MAX_LEVEL key, while games 2 to 4 read CURRENT_LEVEL keys.
        GM.gm.mgm.textGame1Level.text = "Level:" + PlayerPrefs.GetInt("MAX_LEVEL_GAME1", 1) + "/100"; // lock
        GM.gm.mgm.textGame2Level.text = "Level:" + PlayerPrefs.GetInt("CURRENT_LEVEL_GAME2", 1) + "/100"; // dagger
        GM.gm.mgm.textGame3Level.text = "Level:" + PlayerPrefs.GetInt("CURRENT_LEVEL_GAME3", 1) + "/100"; // dexterity
        GM.gm.mgm.textGame4Level.text = "Level:" + PlayerPrefs.GetInt("CURRENT_LEVEL_GAME4", 1) + "/100"; // puzzle
    }

    /// <summary>
    /// Flips NOTIFICATIONS_ON between 1 and 2. Start has already normalised any other value to 1,
    /// so one of the two branches always matches.
    /// </summary>
    public void OnNotificationSettingsClick() {
        PlayClickSoundOnClick();

        if (PlayerPrefs.GetInt("NOTIFICATIONS_ON", 1) == 1) {
            PlayerPrefs.SetInt("NOTIFICATIONS_ON", 2);
            notificationEnabled = false;
            toggleNotifications.GetComponent<Animator>().SetTrigger("Off");
        } else if (PlayerPrefs.GetInt("NOTIFICATIONS_ON", 1) == 2) {
            PlayerPrefs.SetInt("NOTIFICATIONS_ON", 1);
            notificationEnabled = true;
            toggleNotifications.GetComponent<Animator>().SetTrigger("On");
        }
    }

    /// <summary>
    /// Works as a toggle on the panel's active state, and the overlay animator gets a matching "In"
    /// or "Out" trigger.
    /// </summary>
    public void OnLanguageClick() {
        PlayClickSoundOnClick();

        if (!panelLanguage.activeInHierarchy) {
            panelLanguage.SetActive(true);
            ChainOpenSoundOnClick();
            canvasOverlayAnimator.SetTrigger("In");
        } else {
            panelLanguage.SetActive(false);
            canvasOverlayAnimator.SetTrigger("Out");
        }
    }

    public void OnLanguageCloseClick() {
        PlayClickSoundOnClick();
        panelLanguage.SetActive(false);
        canvasOverlayAnimator.SetTrigger("Out");
    }

    public void OnMoreGamesButtonClick() {
        PlayClickSoundOnClick();
        Application.OpenURL("market://developer?id=Sample+Studio");
    }

    public void OnFacebookLikeClick() {
        PlayClickSoundOnClick();
        Application.OpenURL("https://www.facebook.com/SampleStudioPage");
    }

    public void OnRestartButtonClick() {
        PlayClickSoundOnClick();
        panelRestart.SetActive(true);
        ChainOpenSoundOnClick();
        canvasOverlayAnimator.SetTrigger("In");
    }

    /// <summary>
    /// LANGUAGE is read before DeleteAll and written back afterwards, so a restart clears all
    /// progress and settings except the chosen language.
    /// </summary>
    public void OnGameRestartClickYes() {
        PlayClickSoundOnClick();
        String lang = PlayerPrefs.GetString("LANGUAGE");
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("LANGUAGE", lang);
        StartCoroutine(LoadSceene());
    }

    public IEnumerator LoadSceene() {
        // The scene is loaded 0.1 s after the click, not in the same frame.
        yield return new WaitForSeconds(.1f);
        SceneManager.LoadScene("Sceene1");
    }

    public void OnGameRestartClickNo() {
        PlayClickSoundOnClick();
        panelRestart.SetActive(false);
        canvasOverlayAnimator.SetTrigger("Out");
    }

    public void OnQuitButtonClick() {
        PlayClickSoundOnClick();
        panelQuit.SetActive(true);
        ChainOpenSoundOnClick();
        canvasOverlayAnimator.SetTrigger("In");
    }

    /// <summary>
    /// The notification coroutine and QuitApp start in the same frame, which gives the notification
    /// coroutine 2.5 s of running time before Application.Quit.
    /// </summary>
    public void OnGameQuitClickYes() {
        PlayClickSoundOnClick();

        if (notificationEnabled) {
            StartCoroutine(_notificationManager.GetComponent<OneSignalNotificationServiceManager>().PostDelayedNotifications());
        }

        StartCoroutine(QuitApp());
    }

    private IEnumerator QuitApp() {
        yield return new WaitForSeconds(2.5f);

        Application.Quit();
    }

    public void OnGameQuitClickNo() {
        PlayClickSoundOnClick();
        panelQuit.SetActive(false);
        canvasOverlayAnimator.SetTrigger("Out");
    }

    /// <summary>
    /// The in-memory GM.gm.tm.musicOn flag, not the pref, decides which way to toggle. The pref,
    /// the AudioSource and the toggle animation are then set to the new state together.
    /// </summary>
    public void OnMusicSettingsClick() {
        PlayClickSoundOnClick();

        if (GM.gm.tm.musicOn == false) {
            gameMusic.gameObject.GetComponent<AudioSource>().enabled = true;
            GM.gm.tm.musicOn = true;
            PlayerPrefs.SetInt("MUSIC_ON", 1);
            toggleMusic.GetComponent<Animator>().SetTrigger("On");
        } else if (GM.gm.tm.musicOn == true) {
            gameMusic.gameObject.GetComponent<AudioSource>().enabled = false;
            GM.gm.tm.musicOn = false;
            PlayerPrefs.SetInt("MUSIC_ON", 0);
            toggleMusic.GetComponent<Animator>().SetTrigger("Off");
        }
    }

    /// <summary>
    /// The order here means the click sound plays or not based on the state before the toggle.
    /// Turning effects on gives no click, and turning them off still clicks.
    /// </summary>
    public void OnSoundFXSettingsClick() {
        PlayClickSoundOnClick();

        if (GM.gm.tm.soundFXOn == false) {
            GM.gm.tm.soundFXOn = true;
            PlayerPrefs.SetInt("SOUNDFX_ON", 1);
            toggleSoundFX.GetComponent<Animator>().SetTrigger("On");
        } else if (GM.gm.tm.soundFXOn == true) {
            GM.gm.tm.soundFXOn = false;
            PlayerPrefs.SetInt("SOUNDFX_ON", 0);
            toggleSoundFX.GetComponent<Animator>().SetTrigger("Off");
        }
    }

    public void OnCreditsSettingsClick() {
        PlayClickSoundOnClick();
        panelCredits.SetActive(true);
        ChainOpenSoundOnClick();
        canvasOverlayAnimator.SetTrigger("In");
    }

    public void OnCreditsCloseClick() {
        PlayClickSoundOnClick();
        panelCredits.SetActive(false);
        canvasOverlayAnimator.SetTrigger("Out");
    }

    public void OnRateAppButtonClick() {
        PlayClickSoundOnClick();
        panelRateUs.SetActive(true);
        TalroDor.VSRATE.RateUsManager.ShowRateUsWindows();
    }

    public void OnRateAppCloseButtonClick() {
        PlayClickSoundOnClick();
        panelRateUs.SetActive(false);
        TalroDor.VSRATE.RateUsManager.HideRateUsWindows();
    }

    public void OnSmallImageClick() {
        PlayClickSoundOnClick();
        panelBigImage.SetActive(true);
    }

    public void OnBigImageCloseClick() {
        PlayClickSoundOnClick();
        panelBigImage.SetActive(false);
    }

    /// <summary>
    /// FASTMODE toggles between 0 and 2. Example: with the key unset, GetInt returns 0, so the else
    /// branch stores 2, shows "On" and switches to the fast read times.
    /// </summary>
    public void OnFastModeSettingsClick() {
        PlayClickSoundOnClick();

        fastModeOn = PlayerPrefs.GetInt("FASTMODE");
        if (fastModeOn == 2) {
            toggleFastMode.GetComponent<Animator>().SetTrigger("Off");
            PlayerPrefs.SetInt("FASTMODE", 0);
            SetReadTimeNormal();
        } else {
            toggleFastMode.GetComponent<Animator>().SetTrigger("On");
            PlayerPrefs.SetInt("FASTMODE", 2);
            SetReadTimeFastMode();
        }
    }

    /// <summary>
    /// Copies the five normal read durations from GM.gm into GM.gm.tm. SetReadTimeFastMode copies
    /// the five fast-mode durations the same way.
    /// </summary>
    public void SetReadTimeNormal() {
        GM.gm.tm.readTimeShortest = GM.gm.readShortest;
        GM.gm.tm.readTimeShort = GM.gm.readShort;
        GM.gm.tm.readTimeMedium = GM.gm.readMedium;
        GM.gm.tm.readTimeLong = GM.gm.readLong;
        GM.gm.tm.readTimeLongest = GM.gm.readLongest;
    }

    public void SetReadTimeFastMode() {
        GM.gm.tm.readTimeShortest = GM.gm.readShortestFastMode;
        GM.gm.tm.readTimeShort = GM.gm.readShortFastMode;
        GM.gm.tm.readTimeMedium = GM.gm.readMediumFastMode;
        GM.gm.tm.readTimeLong = GM.gm.readLongFastMode;
        GM.gm.tm.readTimeLongest = GM.gm.readLongestFastMode;
    }

    /// <summary>
    /// Turns fast mode on from the prompt panel: it stores 2, clears the current story's waiting
    /// state in both the pref and GM.gm.tm, and switches to the fast read times.
    /// </summary>
    public void OnFastModeYesClick() {
        PlayClickSoundOnClick();
        panelFastMode.SetActive(false);
        textFastModeSetting.text = Lang.Get.FastModeOn;
        PlayerPrefs.SetInt("FASTMODE", 2);
        PlayerPrefs.SetInt("IS_WAITING_" + GM.gm.storyID, 0);
        GM.gm.tm.isWaiting = false; //If we are waiting and we have fastmode we dont want to wait
        SetReadTimeFastMode();
    }

    public void OnFastModeNoClick() {
        PlayClickSoundOnClick();
        panelFastMode.SetActive(false);
        SetReadTimeNormal();
    }

    public void OnEndOfStoryCancelClick() {
        PlayClickSoundOnClick();
        panelEndOfStory.SetActive(false);
    }

    /// <summary>
    /// The stories flag is set before OnMapClick, so the map skips its default page. Page 2 is then
    /// set here, after OnMapClick has run.
    /// </summary>
    public void OnEndOfStoryOtherStoriesClick() {
        stories = true;
        PlayClickSoundOnClick();
        panelEndOfStory.SetActive(false);
        OnMapClick();

        panelMap.GetComponentInChildren<ScrollSnapRect>()._currentPage = 2;
        panelMap.GetComponentInChildren<ScrollSnapRect>().LerpToPage(2);
    }

}
