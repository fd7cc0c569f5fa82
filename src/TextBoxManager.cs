/*
 * Plays a chat-style story from one of five text assets: Start splits the chosen story into lines,
 * and NextTextLine walks them one at a time. Each line is classified by its prefix in
 * DecideTypeOfTextLine, and TypeOfLineAfter peeks at the next one to choose which prefab to spawn
 * into the message grid. Message lines chain the next step through the WaitLoadGifAndNextLine
 * coroutine, whose delay TypingTime derives from the following line, while button pairs,
 * single-option prompts, game over and end of story schedule nothing further. Timed waits store an
 * end time in PlayerPrefs and are polled every two seconds by CheckTimeDifference. Progress lives
 * in PlayerPrefs keys suffixed with the story ID; when a saved line exists, LoadGame replays the
 * script instantly up to the saved chapter and then hands back to NextTextLine. Shared fields such
 * as currentLine, typeOfLine and the avatar flags carry state between these methods, so the order
 * of calls matters.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using EZ_Pooling;

public class TextBoxManager : MonoBehaviour
{
	/// <summary>
	/// Its ScrollRect is given a vertical velocity of 1000 after most new lines and after a resume,
	/// which pushes the list rather than setting a position.
	/// </summary>
	public GameObject scrollRect;
	public GameObject scrollBar;
	public Transform textBox;
	public Text theText;


	/// <summary>
	/// Emptied and hidden when a wait starts; CheckTimeDifference later shows it with the time
	/// since the speaker was last active.
	/// </summary>
	public GameObject headerStatusText; // oldStatus

	/// <summary>
	/// Shows the weekday and clock time of the first session of each story, stored under
	/// START_TIME_ plus the story ID and reused on later starts.
	/// </summary>
	public Text messageTimeText; // oldStatus

	// Loading the stories from the Textfiles
	public TextAsset textfileStory1;
	public TextAsset textfileStory2;
	public TextAsset textfileStory3;
	public TextAsset textfileStory4;
	public TextAsset textfileStory5;

	/// <summary>
	/// The chosen story is split on '\n' only, so any '\r' stays on each line. Prefix checks still
	/// match, but exact matches need the line to end right after its text, such as a chapter lookup
	/// of "%" plus a name or the "+Map:1" test.
	/// </summary>
	public string[] textLines;

	public int textNumberOfLines;
	public string textLine;

	/// <summary>
	/// Line index where play is placed at a fresh start. A fresh start's first NextTextLine plays
	/// the line after it, while LoadGame starts one line earlier and so also handles this line.
	/// </summary>
	public int startStoryFromLine;
	/// <summary>
	/// Index into textLines of the line being handled. TypeOfLineAfter, TypingTime and
	/// OnApplicationPause move it forward and back to peek. Button, chapter-jump and load code
	/// leave it moved on purpose.
	/// </summary>
	public int currentLine;
	/// <summary>
	/// SAVED_LINE_ for this story: 0 means a fresh start from startStoryFromLine, and any positive
	/// value means a replay through LoadGame.
	/// </summary>
	public int savedLine;

	/// <summary>
	/// Chapters are tracked as the line index of their '%' marker, not as a chapter number.
	/// savedChapter holds the marker line persisted under SAVED_CHAPTER_, and LoadGame replays
	/// until the two match.
	/// </summary>
	public int currentChapter;
	public int savedChapter;

	/// <summary>
	/// typeOfLine is set by DecideTypeOfTextLine for the current line and typeOfLineAfter by
	/// TypeOfLineAfter for the following one. The dispatch switches and the bubble choice compare
	/// against these exact strings.
	/// </summary>
	public string typeOfLine;
	public string typeOfLineAfter;

	/// <summary>
	/// Delay before the next line in WaitLoadGifAndNextLine; TypingTime overwrites it each time and
	/// never lets it fall below 1.5 seconds.
	/// </summary>
	public float waitSecForNextLine = 1.5f;

	// Type of Messages (TextBoxes should be in the lastest version)

	public Transform Panel_Speech;
	/// <summary>
	/// Speech bubble shapes. With withAvatar set, WithAvatarOnly is used when the next line isn't
	/// speech and WithAvatar when it is. Without it, Panel_Speech is used inside a run of speech
	/// and TextSpeechLast at its end.
	/// </summary>
	public Transform prefabTextSpeechWithAvatar;
	public Transform prefabTextSpeechWithAvatarOnly;
	public Transform prefabTextSpeechLast;
	public Transform prefabTextDescription;
	public GameObject prefabOptionsHolder;
	public Transform prefabSpeechMe;
	public Transform prefabSpeechMiniGame;
	public Transform prefabImage;
	public Transform backgroundImage;
	public GameObject _bigImage;
	public Transform prefabAudio;
	/// <summary>
	/// Spawned in place of a timed wait when fast mode skips it, labelled with how long the speaker
	/// was away.
	/// </summary>
	public Transform prefabWaitFastModeOn;
	public GameObject typingGif;
	/// <summary>
	/// activeTypingGif is the requested state of the typing indicator and activatedTypingGif is the
	/// state Update last applied; Update fires a fade trigger only when they differ.
	/// </summary>
	public bool activeTypingGif;
	public bool activatedTypingGif;
	/// <summary>
	/// While false, Update sends FadeOut every frame and button fade-ins are skipped.
	/// </summary>
	public bool gameView = true;

	/// <summary>
	/// OnApplicationPause keeps the last text it scheduled in lineSent, so pausing again on the
	/// same line doesn't schedule the same message twice.
	/// </summary>
	private string lineToSend = string.Empty;
	private string lineSent = string.Empty;

	// Buttons
	public GameObject grid;
	public GameObject waitBox;
	public GameObject buttonLeft;
	public GameObject buttonRight;
	public GameObject buttonOneOption;
	/// <summary>
	/// Labels are taken after '#' in the button lines. A label of the form short$long is split by
	/// CheckShortLongAnswer: the short part is shown on the button and both halves are kept in the
	/// Short and Long fields.
	/// </summary>
	public string buttonLeftString;
	public string buttonRightString;
	public string buttonLeftShortString;
	public string buttonLeftLongString;
	public string buttonRightShortString;
	public string buttonRightLongString;

	// Load Previous Messages
	public GameObject loadPreviousMessagesButton;

	/// <summary>
	/// LoadPreviousMessages activates one of these by the LANGUAGE preference, using the English
	/// one for any value but GERMAN or HUNGARIAN.
	/// </summary>
	public GameObject previousMessagesContainerEN;
	public GameObject previousMessagesContainerDE;
	public GameObject previousMessagesContainerHU;

	/// <summary>
	/// Child count of the message grid above which CheckNumberOfMessages deactivates one child per
	/// call.
	/// </summary>
	public int maxMessages = 50;

	// Blinking
	public GameObject blinking;

	// Music & Sound
	public GameObject gameMusic;

	// Map
	public Image mapImage;

	// Animators
	public Animator animatorButtons;
	public Animator animatorTypingGif;


	/// <summary>
	/// Digit of the last speaker shown in a description line; InstantiateTextDescription compares
	/// against it to decide whether a new avatar is needed.
	/// </summary>
	private string previousCharacter = string.Empty;


	// Chapters, Background, Messages
	public string leftButtonChapter;
	public string rightButtonChapter;
	/// <summary>
	/// Chapter names are the text after the first '&gt;' of a jump or button target line; the
	/// chapter itself is found by searching textLines for '%' followed by that name.
	/// </summary>
	public string goToChapter;

	public string imageName;
	public string backgroundImageName;
	public string audioName;
	public string mapName;

	public int gameWaitSecs;
	/// <summary>
	/// Seconds left until the current wait ends, recomputed on each poll by CheckTimeDifference; a
	/// negative value ends the wait.
	/// </summary>
	public int differenceInSecs;

	/// <summary>
	/// True while a timed wait is running; CheckTimeDifference continues the story as soon as it
	/// finds this false.
	/// </summary>
	public bool isWaiting = false;

	// Read Time
	public float readTimeShortest;
	/// <summary>
	/// Base delays per speech-length band used by TypingTime; each gets a small random offset, and
	/// the result is floored at 1.5 seconds.
	/// </summary>
	public float readTimeShort;
	public float readTimeMedium;
	public float readTimeLong;
	public float readTimeLongest;

	/// <summary>
	/// Wait hands it the wait length and the text of the line after the wait before calling
	/// NotificaionOnWaitBox.
	/// </summary>
	public OneSignalNotificationServiceManager notificationManager;
	public string notificationMessage;



	/// <summary>
	/// Used by OnApplicationPause to schedule the next speech line as a local notification with a
	/// delay value of 5.
	/// </summary>
	public AndroidLocalNotifications androidLocalNotifications;
	public iOSLocalNotifications iosLocalNotifications;

	/// <summary>
	/// Saved choice for a button pair, read by LoadButtons: 0 means none, 1 left, 2 right.
	/// </summary>
	private int savedButton;



	public bool musicOn;
	public bool soundFXOn;

	/// <summary>
	/// withAvatar makes the next speech bubble carry an avatar, and withOtherAvatar does the same
	/// for the next description line. Speech lines set withOtherAvatar and description lines set
	/// withAvatar, so each change between speech and description shows a fresh avatar.
	/// </summary>
	public bool withAvatar = false;
	public bool withOtherAvatar = false;

	// All prefabs for character in One Prefab approach.
	public Transform prefabChar0WithAvatar;
	/// <summary>
	/// Description prefabs per speaker digit, with and without avatar. The digit after '*' picks
	/// the pair, and any other character falls back to speaker 1.
	/// </summary>
	public Transform prefabChar0;
	public Transform prefabChar1WithAvatar;
	public Transform prefabChar1;
	public Transform prefabChar2WithAvatar;
	public Transform prefabChar2;
	public Transform prefabChar3WithAvatar;
	public Transform prefabChar3;
	public Transform prefabChar4WithAvatar;
	public Transform prefabChar4;
	public Transform prefabChar5WithAvatar;
	public Transform prefabChar5;
	public Transform prefabChar6WithAvatar;
	public Transform prefabChar6;
	public Transform prefabChar7WithAvatar;
	public Transform prefabChar7;
	public Transform prefabChar8WithAvatar;
	public Transform prefabChar8;
	public Transform prefabChar9WithAvatar;
	public Transform prefabChar9;

	// Top Bar
	public LocalisationManager localisationManager;

	// When new button is clicked
	public Transform currentLocation;
	public int currentMessages;
	public bool load;

	/// <summary>
	/// Line indices, stored as strings, whose saved button choice InitializeOtherButtonsThenLoaded
	/// leaves in place when it resets choices after a respawn; LoadGame fills this list from
	/// choices found on the replayed path.
	/// </summary>
	public List<string> protectedButtonsList = new List<string>();

	//==============================================Start()==============================================================
	void Awake()
	{
		// Runs before Start. The view flag is set, and GM.gm.cm receives _startPotions through
		// _addHearths and zero through _addGems, each applied by the matching Add call.
		gameView = true;

		GM.gm.cm._addHearths = GM.gm._startPotions;
		GM.gm.cm.AddHearths();

		GM.gm.cm._addGems = 0;
		GM.gm.cm.AddGems();
	}

	/// <summary>
	/// Picks the story, then restores or starts progress, then settles the header time, read speed,
	/// pending wait and the previous-messages button. LoadGame runs before the fast-mode and wait
	/// checks below, which read the currentLine it leaves.
	/// </summary>
	public void Start()
	{
		// Caps rendering at 35 frames per second.
		Application.targetFrameRate = 35;

		// PLAYED_STORY defaults to "1", and any unknown value plays story 1. If the matching
		// TextAsset is unassigned, textLines and GM.gm.storyID keep whatever they held.
		string currentStory = PlayerPrefs.GetString("PLAYED_STORY", "1");
		switch (currentStory)
		{
		case "1":
			if (textfileStory1 != null)
			{
				textLines = textfileStory1.text.Split('\n');
				textNumberOfLines = textLines.Length;
				GM.gm.storyID = "1";
			}
			break;
		case "2":
			if (textfileStory2 != null)
			{
				textLines = textfileStory2.text.Split('\n');
				textNumberOfLines = textLines.Length;
				GM.gm.storyID = "2";
			}
			break;
		case "3":
			if (textfileStory3 != null)
			{
				textLines = textfileStory3.text.Split('\n');
				textNumberOfLines = textLines.Length;
				GM.gm.storyID = "3";
			}
			break;
		case "4":
			if (textfileStory4 != null)
			{
				textLines = textfileStory4.text.Split('\n');
				textNumberOfLines = textLines.Length;
				GM.gm.storyID = "4";
			}
			break;
		case "5":
			if (textfileStory5 != null)
			{
				textLines = textfileStory5.text.Split('\n');
				textNumberOfLines = textLines.Length;
				GM.gm.storyID = "5";
			}
			break;
		default:
			if (textfileStory1 != null)
			{
				textLines = textfileStory1.text.Split('\n');
				textNumberOfLines = textLines.Length;
				GM.gm.storyID = "1";
			}
			break;
		}


		// Activates only the avatar object of the chosen story and deactivates the other four,
		// again defaulting to story 1.
		switch (currentStory)
		{
		case "1":
			GM.gm.avatarStory1.SetActive(true);
			GM.gm.avatarStory2.SetActive(false);
			GM.gm.avatarStory3.SetActive(false);
			GM.gm.avatarStory4.SetActive(false);
			GM.gm.avatarStory5.SetActive(false);
			break;
		case "2":
			GM.gm.avatarStory1.SetActive(false);
			GM.gm.avatarStory2.SetActive(true);
			GM.gm.avatarStory3.SetActive(false);
			GM.gm.avatarStory4.SetActive(false);
			GM.gm.avatarStory5.SetActive(false);
			break;
		case "3":
			GM.gm.avatarStory1.SetActive(false);
			GM.gm.avatarStory2.SetActive(false);
			GM.gm.avatarStory3.SetActive(true);
			GM.gm.avatarStory4.SetActive(false);
			GM.gm.avatarStory5.SetActive(false);
			break;
		case "4":
			GM.gm.avatarStory1.SetActive(false);
			GM.gm.avatarStory2.SetActive(false);
			GM.gm.avatarStory3.SetActive(false);
			GM.gm.avatarStory4.SetActive(true);
			GM.gm.avatarStory5.SetActive(false);
			break;
		case "5":
			GM.gm.avatarStory1.SetActive(false);
			GM.gm.avatarStory2.SetActive(false);
			GM.gm.avatarStory3.SetActive(false);
			GM.gm.avatarStory4.SetActive(false);
			GM.gm.avatarStory5.SetActive(true);
			break;
		default:
			GM.gm.avatarStory1.SetActive(true);
			GM.gm.avatarStory2.SetActive(false);
			GM.gm.avatarStory3.SetActive(false);
			GM.gm.avatarStory4.SetActive(false);
			GM.gm.avatarStory5.SetActive(false);
			break;
		}











		// Progress keys carry the story ID, so each story resumes independently; a missing key
		// reads as 0.
		savedLine = PlayerPrefs.GetInt("SAVED_LINE_" + GM.gm.storyID, 0);

		savedChapter = PlayerPrefs.GetInt("SAVED_CHAPTER_" + GM.gm.storyID);

		// Fresh story: both avatar flags are set so the first speech and description bubbles show
		// avatars. The coroutine starts at startStoryFromLine, and its NextTextLine plays the line
		// after it.
		if (savedLine == 0)
		{
			withAvatar = true;
			withOtherAvatar = true;
			currentLine = startStoryFromLine;
			StartCoroutine("WaitLoadGifAndNextLine");
		}
		else if (savedLine > 0)
		{
			// After a respawn, LoadGame rebuilds the protected list from scratch before
			// InitializeOtherButtonsThenLoaded clears the other saved choices.
			if (GM.gm.respawn)
			{
				protectedButtonsList.Clear();
			}

			// currentChapter starts at 1, so the replay loop keeps going until a handled line sets
			// it to savedChapter; load arms that loop.
			currentChapter = 1;
			load = true;
			LoadGame();
		}

		// Start& | Full Time - TopBar
		if (PlayerPrefs.GetString("START_TIME_" + GM.gm.storyID) == string.Empty)
		{
			// First visit only: the weekday in upper case and the 24-hour time, e.g. "MONDAY,
			// 09:30", are stored so later sessions show the same start time.
			messageTimeText.text = DateTime.Today.DayOfWeek.ToString().ToUpper() + ", " + DateTime.Now.ToString("HH:mm");
			PlayerPrefs.SetString("START_TIME_" + GM.gm.storyID, messageTimeText.text);
		}
		else
		{
			messageTimeText.text = PlayerPrefs.GetString("START_TIME_" + GM.gm.storyID);
		}


		// FASTMODE 2 turns timed waits off: any pending wait flag is cleared and the button images
		// hidden by Wait are shown again.
		if (PlayerPrefs.GetInt("FASTMODE") == 2)
		{
			PlayerPrefs.SetInt("IS_WAITING_" + GM.gm.storyID, 0);

			isWaiting = false;
			waitBox.SetActive(false);
			buttonLeft.GetComponent<Image>().enabled = true;
			buttonRight.GetComponent<Image>().enabled = true;

			GM.gm.sm.SetReadTimeFastMode();
		}
		else
		{
			GM.gm.sm.SetReadTimeNormal();
		}

		// A wait goes on only while IS_WAITING is 1 (fast mode has cleared it above) and the story
		// stands on the wait line: when LoadGame restarted live play before it, Wait() takes the
		// wait up again once it is reached.
		if (PlayerPrefs.GetInt("IS_WAITING_" + GM.gm.storyID, 0) == 1 && textLines[currentLine].StartsWith("+Wait:"))
		{
			isWaiting = true;
			headerStatusText.GetComponent<Text>().text = string.Empty;
			headerStatusText.SetActive(false);

			InvokeRepeating("CheckTimeDifference", 2.0f, 2.0f);
		}


		// Decide if Load Previous Messages Button Appears.
		if (PlayerPrefs.GetInt("LOADPREVIOUSMESSAGESBUTTON_SHOW_" + GM.gm.storyID, 0) == 1)
		{
			loadPreviousMessagesButton.SetActive(true);
		}
		else
		{
			loadPreviousMessagesButton.SetActive(false);
		}
	} // Start( )

	//==============================================Update()==============================================================
	void Update()
	{
		// Turns the requested indicator state into one-shot animator triggers: FadeIn once when
		// activeTypingGif becomes true, FadeOut once when it becomes false, and nothing while the
		// two flags agree.
		if (gameView)
		{
			// if activeTypingGif triggered from JobManager
			if (activeTypingGif)
			{
				// if it is enabled break out from the rest of the function.
				if (activatedTypingGif)
				{
					return;
				}

				if(animatorTypingGif != null)
				{
					animatorTypingGif.SetTrigger("FadeIn");
				}

				activatedTypingGif = true;
			}
			// if it is disabled break out from the rest of the function.
			else if (!activeTypingGif)
			{
				if (!activatedTypingGif)
				{
					return;
				}

				if(animatorTypingGif != null)
				{
					animatorTypingGif.SetTrigger("FadeOut");
				}

				activatedTypingGif = false;
			}
		}
		else
		{
			if(animatorTypingGif != null)
			{
				animatorTypingGif.SetTrigger("FadeOut");
			}
			activatedTypingGif = false;
		}
	} // Update()


	/// <summary>
	/// Setting the applied flag to the opposite state forces the next Update to fire FadeIn even if
	/// the indicator was already on.
	/// </summary>
	public void SwitchOnTypingGif()
	{
		// these needs to be "this way" because start is being delayed.

		activatedTypingGif = false;
		activeTypingGif = true;
	}

	/// <summary>
	/// Mirror of SwitchOnTypingGif: the next Update fires FadeOut whatever the previous state.
	/// </summary>
	public void SwitchOffTypingGif()
	{
		activatedTypingGif = true;
		activeTypingGif = false;
	}




	//==============================================Application On PauseEvents & On Damn Coroutine - Invoke variant Checker==========================================
	public void OnApplicationPause(bool pause) 
	{
		// On pause with notifications enabled, pending ones are cancelled; if the next line is
		// speech, its raw text is scheduled with a delay of 5. On resume, notifications are
		// cancelled again and any wait is re-armed.
		if (pause)
		{
			if (GM.gm.sm.notificationEnabled)
			{
				NotificationManager.CancelAll();

				int notificationDelaySecs = 5;

				if (typeOfLineAfter == "Speech")
				{
					// currentLine is advanced only to read the next line and is put back right
					// after, so play resumes where it was. The raw line keeps any +Name+
					// placeholder.
					currentLine++;
					lineToSend = textLines[currentLine];

					if (lineToSend != lineSent)
					{
						androidLocalNotifications._notificationMessage = textLines[currentLine];
						lineSent = androidLocalNotifications._notificationMessage;

						androidLocalNotifications._notificationDelayTimeSec = notificationDelaySecs;
						androidLocalNotifications.SimpleNotification();
					}
					currentLine--;
				}
			}
		}
		else
		{
			if (GM.gm.sm.notificationEnabled)
			{
				NotificationManager.CancelAll();
			}

			// if fastMode is on - this is for after circumventing Notification use fastmode kicks in and the text messages continues and behaves normally.
			if (PlayerPrefs.GetInt("FASTMODE") == 2)
			{
				// Fast mode switched on while away ends a pending wait here; a running
				// CheckTimeDifference poll then continues the story once it sees isWaiting false.
				PlayerPrefs.SetInt("IS_WAITING_" + GM.gm.storyID, 0);
				isWaiting = false;
				waitBox.SetActive(false);
			}
			if (PlayerPrefs.GetInt("IS_WAITING_" + GM.gm.storyID, 0) == 1 && textLines[currentLine].StartsWith("+Wait:"))
			{
				isWaiting = true;
				// Polling has to restart after resume because the wait state is rebuilt from the
				// saved flag, once the story stands on the wait line again.
				InvokeRepeating("CheckTimeDifference", 2.0f, 2.0f);
			}

			// Runs the delayed scroll reset after resuming.
			StartCoroutine(ScrollToBottom());
		}
	} //OnApplicationPause



	/// <summary>
	/// Counts grid children; above maxMessages, the child at index count − 48 is deactivated, e.g.
	/// 51 children hide index 3. Deactivated children still count, so the count keeps growing by
	/// one per new message.
	/// </summary>
	public void CheckNumberOfMessages()
	{
		currentMessages = GM.gm.messagesGrid.GetComponent<RectTransform>().childCount;

		if (currentMessages > maxMessages)
		{
			GM.gm.messagesGrid.transform.GetChild(currentMessages - 48).gameObject.SetActive(false);
		}
	}

	//==============================================Read Text File - Spawn Prefabs Based on Type of Text Lines==========================================
	public void NextTextLine()
	{
		// Advances one line and acts on its type; on the last line of the file nothing happens.
		// Many types call NextTextLine again at once, so one call can play several lines, and each
		// nested call also runs the scroll and message-count steps at the end.
		if (currentLine < textNumberOfLines - 1) // -1 to indicate where the story ends. last line.
		{
			currentLine++;

			// Lines up to tutorialEndLine are also passed to GM.gm.tut.CheckTutorialLine.
			if (GM.gm.tut.tutorialEndLine >= currentLine)
			{
				GM.gm.tut.CheckTutorialLine();
			}


			// Both labels must be set before the switch, because the bubble choice in
			// InstantiateTextSpeech and the pause notification read typeOfLineAfter.
			DecideTypeOfTextLine();
			TypeOfLineAfter();

			switch (typeOfLine)
			{
				// A button pair spans four lines: left label, left target, right label, right
				// target. InstantiateButtons and ButtonClickChapters leave currentLine on the
				// right target, the last of the four, and no next line is scheduled here.
				case "Buttons":
					PlayerPrefs.SetInt("SAVED_LINE_" + GM.gm.storyID, currentLine);
					InstantiateButtons();
					ButtonClickChapters();
					SwitchOffTypingGif();
					break;
				case "Description":
					InstantiateTextDescription();
					break;
				case "Chapter":
					// Chapter markers show nothing: the marker line becomes currentChapter and
					// SAVED_CHAPTER_ before play moves on at once.
					currentChapter = currentLine;
					PlayerPrefs.SetInt("SAVED_CHAPTER_" + GM.gm.storyID, currentLine);
					NextTextLine();
					break;
				case "Go to Chapter":
					GoToChapter();
					break;
				case "Wait":

					// In fast mode the wait becomes a short note and the story continues after the
					// usual delay; the return skips the scroll and message-count steps below for
					// this call. Otherwise Wait stops the chain until its end time passes.
					if (PlayerPrefs.GetInt("FASTMODE") == 2)
					{
						WaitFastModeOn();
						StartCoroutine("WaitLoadGifAndNextLine");
						return;
					}
					else
					{
						// SAVED_LINE_ is written before Wait, so a restart comes back to this wait
						// line.
						PlayerPrefs.SetInt("SAVED_LINE_" + GM.gm.storyID, currentLine);
						Wait();
					}
					break;
				case "Image":
					PlayerPrefs.SetInt("SAVED_LINE_" + GM.gm.storyID, currentLine);
					InstantiateImage();
					break;
				case "BackgroundImage":
					GM.gm.sm.WoodOpenSoundPlay();
					GM.gm.backgroundBlinkAnim.SetTrigger("BackgroundBlink");
					// The coroutine reads textLines[currentLine] before its first yield, so it
					// still gets this line's image name even though NextTextLine moves on right
					// after. The swap itself happens 0.4 seconds later.
					StartCoroutine(BlinkAndChangeBackground());
					NextTextLine();
					break;
				case "Map":
					PlayerPrefs.SetInt("SAVED_LINE_" + GM.gm.storyID, currentLine);
					UpdateMap();


					// Any map line except exactly "+Map:1" also animates the map button and, with
					// sound effects on, plays the notification sound.
					if (textLines[currentLine] != "+Map:1")
					{
						GM.gm.sm.buttonClickMap.GetComponent<Animator>().SetTrigger("ButtonNewInfo");

						if(soundFXOn)
						{
							GM.gm.sm.mapNotificationSound.Play();
						}

					}


					NextTextLine();
					break;
				case "Audio":
					PlayerPrefs.SetInt("SAVED_LINE_" + GM.gm.storyID, currentLine);
					InstantiateAudio();
					break;
				case "GameMusic":
					ChangeGameMusic();
					NextTextLine();
					break;
				case "Load previous messages button enabler":
					EnablePreviousMessagesButton();
					NextTextLine();
					break;
				// Shows the game-over panel and stores the respawn chapter from the line. Nothing
				// further is scheduled, and SAVED_LINE_ stays on this line.
				case "GameOver":
					GM.gm.sm.GameOverSoundPlay();
					GM.gm.sm.panelGameOver.SetActive(true);
					SwitchOffTypingGif();
					HandleGameOver();
					PlayerPrefs.SetInt("SAVED_LINE_" + GM.gm.storyID, currentLine);
					break;
				case "EndOfStory":
					// Story 1 only shows the one-option button with the start-next-chapter text.
					// Other stories also open the end panel and save the line, and story 5
					// additionally sets EXTRA_STORIES_PLAYABLE_ to 2.
					if (GM.gm.storyID == "1")
					{
						buttonOneOption.SetActive(true);
						buttonOneOption.GetComponent<OneOptionButton>().textOneOption.text = GM.gm.startChapterTwoString;

						if(animatorButtons != null && gameView)
						{
							animatorButtons.SetTrigger("FadeInOneOption");
						}

						withAvatar = true;
						withOtherAvatar = true;
					}
					else
					{
						buttonOneOption.SetActive(true);
						buttonOneOption.GetComponent<OneOptionButton>().textOneOption.text = GM.gm.endOfStoryOtherStories;

						if(animatorButtons != null && gameView)
						{
							animatorButtons.SetTrigger("FadeInOneOption");
						}


						GM.gm.sm.panelEndOfStory.SetActive(true);
						SwitchOffTypingGif();
						PlayerPrefs.SetInt("SAVED_LINE_" + GM.gm.storyID, currentLine);

						if (GM.gm.storyID == "5")
						{
							PlayerPrefs.SetInt("EXTRA_STORIES_PLAYABLE_", 2);
						}

						break;
					}

					break;
				case "BlinkingOn":
					StartCoroutine(BlinkingAnimation());
					NextTextLine();
					break;
				// GiveMyName, Reward, MiniGame, Question and Video each show the single option
				// button and set both avatar flags without scheduling a next line, so play stays
				// on this line.
				case "GiveMyName":
					buttonOneOption.SetActive(true);
					buttonOneOption.GetComponent<OneOptionButton>().textOneOption.text = GM.gm.nameInputString;

					if(animatorButtons != null && gameView)
					{
						animatorButtons.SetTrigger("FadeInOneOption");
					}

					withAvatar = true;
					withOtherAvatar = true;
					break;
				case "Reward":
					buttonOneOption.SetActive(true);
					HandleReward();

					buttonOneOption.GetComponent<OneOptionButton>().textOneOption.text = GM.gm.buttonRewardText;

					if(animatorButtons != null && gameView)
					{
						animatorButtons.SetTrigger("FadeInOneOption");
					}

					withAvatar = true;
					withOtherAvatar = true;
					break;
				// When the button animation runs, MiniGame raises the scroller's bottom offset to
				// 100; the step after the switch puts it back to 0 on a later line.
				case "MiniGame":
					buttonOneOption.SetActive(true);
					GM.gm.mgm.DecideWhichMiniGame();


					GM.gm.mgm.NameTheMiniGameButton();


					if(animatorButtons != null && gameView)
					{
						animatorButtons.SetTrigger("FadeInMiniGame");

						StartCoroutine(GM.gm.mgm.ShowMiniGameAnim());

						// Scroller min step
						GM.gm._scroller.offsetMin = new Vector2(GM.gm._scroller.offsetMin.x, 100);
					}
					SwitchOffTypingGif();
					withAvatar = true;
					withOtherAvatar = true;

					break;
				case "Question":
					buttonOneOption.SetActive(true);
					HandleQuestion();

					buttonOneOption.GetComponent<OneOptionButton>().textOneOption.text = GM.gm.questionString;

					if(animatorButtons != null && gameView)
					{
						animatorButtons.SetTrigger("FadeInOneOption");
					}

					withAvatar = true;
					withOtherAvatar = true;
					break;
				case "Video":
					buttonOneOption.SetActive(true);
					buttonOneOption.GetComponent<OneOptionButton>().textOneOption.text = GM.gm.videoString;

					if(animatorButtons != null && gameView)
					{
						animatorButtons.SetTrigger("FadeInOneOption");
					}

					withAvatar = true;
					withOtherAvatar = true;
					break;
				case "Enter":
					// instead of double enters,commenting out the enter line entirely.
					NextTextLine();
					break;
				case "Speech":
				default:
					PlayerPrefs.SetInt("SAVED_LINE_" + GM.gm.storyID, currentLine);
					InstantiateTextSpeech();
					break;
			}

		// Every type but Buttons gives the scroll view a vertical velocity of 1000 to follow the
		// new content.
		if (typeOfLine != "Buttons")
		{
			scrollRect.GetComponent<ScrollRect>().velocity = new Vector2(0, 1000);
		}

		// Scroller - Handle Jump Minimal - Step
		if (typeOfLine != "MiniGame" && typeOfLine != "Buttons")
		{
			// The 100 offset set for a mini game is undone on the first later line that is neither
			// MiniGame nor Buttons.
			if (GM.gm._scroller.offsetMin == new Vector2(GM.gm._scroller.offsetMin.x, 100))
			{
				GM.gm._scroller.offsetMin = new Vector2(GM.gm._scroller.offsetMin.x, 0);
			}
		}

		// Reached by each call that falls through the switch, nested calls included.
		CheckNumberOfMessages();
		} // if

	}// NextTextLine ( ) 


	/// <summary>
	/// Waits 0.25 s for layout and puts the scrollbar at value 0; 0.1 s later it applies the same
	/// velocity push as NextTextLine.
	/// </summary>
	IEnumerator ScrollToBottom()
	{
		yield return new WaitForSeconds(0.25f);

		scrollBar.gameObject.GetComponent<Scrollbar>().value = 0;

		yield return new WaitForSeconds(0.1f);
		scrollRect.GetComponent<ScrollRect>().velocity = new Vector2(0, 1000);
	}

	//==============================================Decide Type of Text Lines (All types of TextLines handling)==========================================
	public void DecideTypeOfTextLine()
	{
		// Classification is by prefix, checked top to bottom with the first match winning. E.g.
		// "&..." is Buttons, "*2Hi" Description, "%Cave" Chapter, "->Cave" a jump and "+Wait:90"
		// Wait. An empty line is Enter, and anything unmatched, including an unknown '+' command,
		// is Speech.
		if (textLines[currentLine].StartsWith("&"))
		{
			typeOfLine = "Buttons";
		}
		else if (textLines[currentLine].StartsWith("*"))
		{
			typeOfLine = "Description";
		}
		else if (textLines[currentLine].StartsWith("%"))
		{
			typeOfLine = "Chapter";
		}
		else if (textLines[currentLine].StartsWith("->"))
		{
			typeOfLine = "Go to Chapter";
		}
		else if (textLines[currentLine].StartsWith("+Wait:"))
		{
			typeOfLine = "Wait";
		}
		else if (textLines[currentLine].StartsWith("+Image:"))
		{
			typeOfLine = "Image";
		}
		else if (textLines[currentLine].StartsWith("+BackgroundImage:"))
		{
			typeOfLine = "BackgroundImage";
		}
		else if (textLines[currentLine].StartsWith("+Map:"))
		{
			typeOfLine = "Map";
		}
		else if (textLines[currentLine].StartsWith("+Audio:"))
		{
			typeOfLine = "Audio";
		}
		else if (textLines[currentLine].StartsWith("+GameMusic:"))
		{
			typeOfLine = "GameMusic";
		}
		else if (textLines[currentLine].StartsWith("+LoadPrevious+"))
		{
			typeOfLine = "Load previous messages button enabler";
		}
		else if (textLines[currentLine].StartsWith("+BlinkingOn+"))
		{
			typeOfLine = "BlinkingOn";
		}
		else if (textLines[currentLine].StartsWith("+GiveMyName+"))
		{
			typeOfLine = "GiveMyName";
		}
		else if (textLines[currentLine].StartsWith("+MiniGame+"))
		{
			typeOfLine = "MiniGame";
		}
		else if (textLines[currentLine].StartsWith("+Reward+"))
		{
			typeOfLine = "Reward";
		}
		else if (textLines[currentLine].StartsWith("+Question$"))
		{
			typeOfLine = "Question";
		}
		else if (textLines[currentLine].StartsWith("+Video+"))
		{
			typeOfLine = "Video";
		}
		else if (textLines[currentLine].StartsWith("+GameOver+"))
		{
			typeOfLine = "GameOver";
		}
		else if (textLines[currentLine].StartsWith("+EndOfStory+"))
		{
			typeOfLine = "EndOfStory";
		}
		else if (string.IsNullOrEmpty(textLines[currentLine]))
		{
			// Only a truly empty line is Enter; a line holding just '\r' or spaces falls through
			// to Speech.
			typeOfLine = "Enter";
		}
		else
		{
			typeOfLine = "Speech";
		}
	} // DecideThetypeOfTextLine

	//==============================================TypeOfLineAfter( )==========================================
	public void TypeOfLineAfter()
	{
		// Peeks at the next line's type by stepping currentLine forward and back. On the last line
		// it returns early, and typeOfLineAfter keeps the value from the previous call.
		currentLine++;

		if (currentLine >= textNumberOfLines)
		{
			currentLine--;
			return;
		}
		else
		{
			if (textLines[currentLine].StartsWith("&"))
			{
				typeOfLineAfter = "Buttons";
			}
			else if (textLines[currentLine].StartsWith("*"))
			{
				typeOfLineAfter = "Description";
			}
			else if (textLines[currentLine].StartsWith("%"))
			{
				typeOfLineAfter = "Chapter";
			}
			else if (textLines[currentLine].StartsWith("->"))
			{
				typeOfLineAfter = "Go to Chapter";
			}
			else if (textLines[currentLine].StartsWith("+Wait:"))
			{
				typeOfLineAfter = "Wait";
			}
			else if (textLines[currentLine].StartsWith("+Image:"))
			{
				typeOfLineAfter = "Image";
			}
			else if (textLines[currentLine].StartsWith("+BackgroundImage:"))
			{
				typeOfLineAfter = "BackgroundImage";
			}
			else if (textLines[currentLine].StartsWith("+Map:"))
			{
				typeOfLineAfter = "Map";
			}
			else if (textLines[currentLine].StartsWith("+Audio:"))
			{
				typeOfLineAfter = "Audio";
			}
			else if (textLines[currentLine].StartsWith("+GameMusic:"))
			{
				typeOfLineAfter = "GameMusic";
			}
			else if (textLines[currentLine].StartsWith("+LoadPrevious+"))
			{
				typeOfLineAfter = "Load previous messages button enabler";
			}
			else if (textLines[currentLine].StartsWith("+BlinkingOn+"))
			{
				typeOfLineAfter = "BlinkingOn";
			}
			else if (textLines[currentLine].StartsWith("+GiveMyName+"))
			{
				typeOfLineAfter = "GiveMyName";
			}
			else if (textLines[currentLine].StartsWith("+Reward+"))
			{
				typeOfLineAfter = "Reward";
			}
			else if (textLines[currentLine].StartsWith("+MiniGame+"))
			{
				typeOfLineAfter = "MiniGame";
			}
			else if (textLines[currentLine].StartsWith("+Question$"))
			{
				typeOfLineAfter = "Question";
			}
			else if (textLines[currentLine].StartsWith("+Video+"))
			{
				typeOfLineAfter = "Video";
			}
			else if (textLines[currentLine].StartsWith("+GameOver+"))
			{
				typeOfLineAfter = "GameOver";
			}
			else if (textLines[currentLine].StartsWith("+EndOfStory+"))
			{
				typeOfLineAfter = "EndOfStory";
			}
			else if (string.IsNullOrEmpty(textLines[currentLine]))
			{
				typeOfLineAfter = "Enter";
			}
			else
			{
				typeOfLineAfter = "Speech";
			}
		}

		// Restores currentLine so the caller still sees the line it is handling.
		currentLine--;
	} // TypeOfLineAfter() 


	//==============================================InstantiateTextSpeech==========================================
	public void InstantiateTextSpeech()
	{
		// Spawns the bubble for a speech line, picks its shape from withAvatar and
		// typeOfLineAfter, fills in the name, plays the bubble's own sound and schedules the next
		// line. E.g. a description followed by three speech lines and then a non-speech line gives
		// WithAvatar, Panel_Speech, then TextSpeechLast.
		Transform spawnedTextSpeech = null;

		if (withAvatar)
		{
			if (typeOfLineAfter != "Speech")
			{
				spawnedTextSpeech = EZ_PoolManager.Spawn(prefabTextSpeechWithAvatarOnly, transform.position, transform.rotation);
			}
			else
			{
				spawnedTextSpeech = EZ_PoolManager.Spawn(prefabTextSpeechWithAvatar, transform.position, transform.rotation);
			}

			// reset it.
			withAvatar = false;
		}

		else
		{
			if (typeOfLineAfter == "Speech")
			{
				spawnedTextSpeech = EZ_PoolManager.Spawn(Panel_Speech, transform.position, transform.rotation);
			}
			else
			{
				spawnedTextSpeech = EZ_PoolManager.Spawn(prefabTextSpeechLast, transform.position, transform.rotation);
			}
		}

		// worldPositionStays false keeps the prefab's layout values under the grid instead of its
		// spawn position.
		spawnedTextSpeech.transform.SetParent(grid.transform, false);
		textBox = spawnedTextSpeech;
		theText = spawnedTextSpeech.gameObject.GetComponentInChildren<Text>();
		CheckNameInTextLine();
		theText.text = textLine;

		// Play sound if SoundFX is on.
		if (soundFXOn)
		{
			spawnedTextSpeech.gameObject.GetComponent<AudioSource>().volume = 0.15f;
			spawnedTextSpeech.gameObject.GetComponent<AudioSource>().Play();
		}

		// A following description line will show its speaker's avatar.
		withOtherAvatar = true;

		StartCoroutine("WaitLoadGifAndNextLine");

	} // InstantiateTextSpeech

	/// <summary>
	/// Copies the current raw line into textLine with every "+Name+" replaced by USER_NAME, or by
	/// "friend" when none is stored; e.g. "Hi +Name+!" becomes "Hi friend!".
	/// </summary>
	public void CheckNameInTextLine()
	{
		textLine = textLines[currentLine].Replace("+Name+", PlayerPrefs.GetString("USER_NAME", "friend"));
	}

	//==============================================InstantiateTextDescription==========================================
	public void InstantiateTextDescription()
	{
		// Description lines look like "*3text": index 1 is the speaker digit and the text starts
		// at index 2, so the line needs at least two characters.
		Transform spawnedTextDescription = null;
		string fullString = textLines[currentLine];
		string character = fullString[1].ToString();

		// When no avatar is forced, one is shown only if the speaker differs from the previous
		// description line. E.g. after a speech line, "*2a", "*2b", "*5c" give avatar, no avatar,
		// avatar.
		if (!withOtherAvatar)
		{
			if (previousCharacter == character)
			{
				withOtherAvatar = false;
			}
			else if (previousCharacter == string.Empty)
			{
				previousCharacter = character;
				withOtherAvatar = true;
			}
			else
			{
				previousCharacter = character;
				withOtherAvatar = true;
			}
		}


		if (withOtherAvatar)
		{
			previousCharacter = character;

			switch (character)
			{
				case "0":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar0WithAvatar, transform.position, transform.rotation);
					break;
				case "1":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar1WithAvatar, transform.position, transform.rotation);
					break;
				case "2":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar2WithAvatar, transform.position, transform.rotation);
					break;
				case "3":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar3WithAvatar, transform.position, transform.rotation);
					break;
				case "4":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar4WithAvatar, transform.position, transform.rotation);
					break;
				case "5":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar5WithAvatar, transform.position, transform.rotation);
					break;
				case "6":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar6WithAvatar, transform.position, transform.rotation);
					break;
				case "7":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar7WithAvatar, transform.position, transform.rotation);
					break;
				case "8":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar8WithAvatar, transform.position, transform.rotation);
					break;
				case "9":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar9WithAvatar, transform.position, transform.rotation);
					break;
				default:
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar1WithAvatar, transform.position, transform.rotation);
					break;
			}

			withOtherAvatar = false;
		}

		else
		{
			switch (character)
			{
				case "0":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar0, transform.position, transform.rotation);
					break;
				case "1":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar1, transform.position, transform.rotation);
					break;
				case "2":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar2, transform.position, transform.rotation);
					break;
				case "3":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar3, transform.position, transform.rotation);
					break;
				case "4":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar4, transform.position, transform.rotation);
					break;
				case "5":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar5, transform.position, transform.rotation);
					break;
				case "6":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar6, transform.position, transform.rotation);
					break;
				case "7":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar7, transform.position, transform.rotation);
					break;
				case "8":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar8, transform.position, transform.rotation);
					break;
				case "9":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar9, transform.position, transform.rotation);
					break;
				default:
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar1, transform.position, transform.rotation);
					break;
			}
		}
		withOtherAvatar = false;

		spawnedTextDescription.transform.SetParent(grid.transform, false);
		textBox = spawnedTextDescription;
		theText = spawnedTextDescription.gameObject.GetComponentInChildren<Text>();
		CheckNameInTextLine();
		// Substring(2) drops the '*' and the speaker digit from the name-filled text.
		theText.text = textLine.Substring(2);

		// Play sound if SoundFX is on.
		if (soundFXOn)
		{
			spawnedTextDescription.gameObject.GetComponent<AudioSource>().volume = 0.15f;
			spawnedTextDescription.gameObject.GetComponent<AudioSource>().Play();
		}
		// A following speech line will show the avatar bubble.
		withAvatar = true;

		StartCoroutine("WaitLoadGifAndNextLine");
	}

	public void CheckShortLongAnswer()
	{
		if (buttonLeftString.Contains("$"))
		{
			string[] _answers = buttonLeftString.Split('$');

			buttonLeftShortString = _answers[0];
			buttonLeftLongString = _answers[1];
			buttonLeftString = buttonLeftShortString;
		}
		else
		{
			buttonLeftShortString = string.Empty;
			buttonLeftLongString = string.Empty;
		}

		if (buttonRightString.Contains("$"))
		{
			string[] _answers = buttonRightString.Split('$');

			buttonRightShortString = _answers[0];
			buttonRightLongString = _answers[1];
			buttonRightString = buttonRightShortString;
		}
		else
		{
			buttonRightShortString = string.Empty;
			buttonRightLongString = string.Empty;
		}
	}

	//==============================================Instantiate Buttons Options==========================================
	public void InstantiateButtons()
	{
		// Shows both option buttons, fades the typing indicator out, and fills the labels from the
		// left and right label lines of the pair.
		buttonLeft.SetActive(true);
		buttonRight.SetActive(true);

		if(animatorTypingGif != null)
		{
			if (typingGif.activeInHierarchy && gameView)
			{
				SwitchOffTypingGif();
			}
		}

		if(animatorButtons != null && gameView)
		{
			animatorButtons.SetTrigger("FadeIn");
		}
		else if(!gameView)
		{
			SwitchOffTypingGif();
		}


		// The left label comes from the current line and the right from two lines down; each keeps
		// the text after the first '#', e.g. "&1#Run" gives "Run". currentLine is left on the
		// right label line for ButtonClickChapters.
		CheckNameInTextLine();
		string _leftButtonText = textLine;

		currentLine = currentLine + 2;
		CheckNameInTextLine();
		string _rightButtonText = textLine;

		string[] leftButtonParts = _leftButtonText.Split('#');
		string[] rightButtonParts = _rightButtonText.Split('#');
		buttonLeftString = leftButtonParts[1];
		buttonRightString = rightButtonParts[1];

		CheckShortLongAnswer();



		buttonLeft.GetComponentInChildren<Text>().text = buttonLeftString;
		buttonRight.GetComponentInChildren<Text>().text = buttonRightString;

		withAvatar = true;
		withOtherAvatar = true;
	} // InstantiateButtons

	//==============================================InstantiateChapters==========================================
	public void ButtonClickChapters()
	{
		// Steps back to the left target line and then forward to the right one, keeping the text
		// after the first '>', e.g. "->Cave" gives "Cave". currentLine ends on the last line of
		// the pair.
		currentLine--;
		string _leftButtonText = textLines[currentLine];

		currentLine = currentLine + 2;
		string _rightButtonText = textLines[currentLine];

		string[] leftButtonParts = _leftButtonText.Split('>');
		string[] rightButtonParts = _rightButtonText.Split('>');
		leftButtonChapter = leftButtonParts[1];
		rightButtonChapter = rightButtonParts[1];
	}

	/// <summary>
	/// Follows a jump line such as "-&gt;Cave" to the line that equals "%Cave" exactly, records it
	/// as the current and saved chapter, and plays on from the line after the marker.
	/// </summary>
	public void GoToChapter()
	{
		string _goToChapterText = textLines[currentLine];
		string[] goToChapterParts = _goToChapterText.Split('>');
		goToChapter = goToChapterParts[1];

		string indexChapterString = "%" + goToChapter;
		int indexOfChapterString = Array.IndexOf(textLines, indexChapterString);

		currentLine = indexOfChapterString;
		currentChapter = currentLine;
		PlayerPrefs.SetInt("SAVED_CHAPTER_" + GM.gm.storyID, currentLine);
		NextTextLine();
	}

	//==============================================InstantiateImage==========================================
	public void InstantiateImage()
	{
		// "+Image:name" loads the sprite Images/name from Resources into the first child of
		// Panel_ImageHolder; any text after a second ':' is ignored.
		Transform spawnedImage = EZ_PoolManager.Spawn(prefabImage, transform.position, transform.rotation);
		spawnedImage.transform.SetParent(grid.transform, false);

		string fullString = textLines[currentLine];
		string[] setImage = fullString.Split(':');
		imageName = setImage[1];


		Transform panelImageHolder = spawnedImage.transform.Find("Panel_ImageHolder");
		Transform imageHolder = panelImageHolder.GetChild(0);
		imageHolder.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Images/" + imageName);

		// Play sound if SoundFX is on.
		if (soundFXOn)
		{
			spawnedImage.gameObject.GetComponent<AudioSource>().Play();
		}
		StartCoroutine("WaitLoadGifAndNextLine");
	}

	//==============================================ChangeBackgroundImage==========================================
	IEnumerator BlinkAndChangeBackground()
	{
		string fullString = textLines[currentLine];
		string[] setImage = fullString.Split(':');
		backgroundImageName = setImage[1];

		// The swap happens 0.4 s after the BackgroundBlink trigger set by NextTextLine.
		yield return new WaitForSeconds(0.4f);

		foreach (Transform tr in backgroundImage)
		{
			if (gameObject.name != backgroundImageName)
			{
				tr.gameObject.SetActive(false);
			}
		}
		// Find looks only at direct children of backgroundImage, by exact name.
		backgroundImage.Find(backgroundImageName).gameObject.SetActive(true);
	}

	/// <summary>
	/// Immediate version used while loading: every child of backgroundImage is deactivated, then
	/// the one named after the colon is activated.
	/// </summary>
	public void ChangeBackgroundImage()
	{
		string fullString = textLines[currentLine];
		string[] setImage = fullString.Split(':');
		backgroundImageName = setImage[1];

		foreach (Transform tr in backgroundImage)
		{
			tr.gameObject.SetActive(false);
		}
		backgroundImage.Find(backgroundImageName).gameObject.SetActive(true);
	}

	//==============================================UpdateMap==========================================
	public void UpdateMap()
	{
		// "+Map:3" sets PLAYER_AT_LOCATION to 3 and MAP_LOCATION3_OPEN to 2, and records the
		// current line and chapter marker under MAP_LOCATION3_AT_LINE and _AT_CHAPTER. int.Parse
		// throws if the text after the colon isn't a whole number.
		string fullString = textLines[currentLine];
		string[] unlockLocation = fullString.Split(':');
		string locationNumber = unlockLocation[1];

		PlayerPrefs.SetInt("PLAYER_AT_LOCATION", int.Parse(locationNumber));
		PlayerPrefs.SetInt("MAP_LOCATION" + locationNumber + "_OPEN", 2);
		PlayerPrefs.SetInt("MAP_LOCATION" + locationNumber + "_AT_LINE", currentLine);
		PlayerPrefs.SetInt("MAP_LOCATION" + locationNumber + "_AT_CHAPTER", currentChapter);
	}

	//==============================================InstantiateAudio==========================================
	public void InstantiateAudio()
	{
		// Spawns an audio message and hands the name after the colon to its AudioMessage; with
		// sound effects on, only the click sound plays here.
		Transform spawnedAudio = EZ_PoolManager.Spawn(prefabAudio, transform.position, transform.rotation);
		spawnedAudio.transform.SetParent(grid.transform, false);

		string fullString = textLines[currentLine];
		string[] setAudio = fullString.Split(':');
		audioName = setAudio[1];

		spawnedAudio.gameObject.GetComponentInChildren<AudioMessage>().audioFileName = audioName;

		if(soundFXOn)
		{
			GM.gm.sm.PlayClickSoundOnClick();
		}
		StartCoroutine("WaitLoadGifAndNextLine");
	}

	//==============================================ChangeGameMusic==========================================
	public void ChangeGameMusic()
	{
		// Loads Audio/name from Resources as the new clip of gameMusic and starts it; the as-cast
		// gives null if the asset isn't an AudioClip.
		string fullString = textLines[currentLine];
		string[] setMusic = fullString.Split(':');
		string musicName = setMusic[1];

		gameMusic.GetComponent<AudioSource>().clip = Resources.Load("Audio/" + musicName) as AudioClip;
		gameMusic.GetComponent<AudioSource>().Play();
	}

	//==============================================GAME OVER Generates String ==========================================
	public void HandleGameOver()
	{
		// "+GameOver+Cave" splits on '+' into "", "GameOver" and "Cave", so index 2 is the respawn
		// chapter name and GM.gm.respawnChapterLine becomes the index of "%Cave".
		string fullString = textLines[currentLine];
		string[] setGameOver = fullString.Split('+');
		GM.gm.respawnChapter = setGameOver[2];

		string indexChapterString = "%" + GM.gm.respawnChapter;
		GM.gm.respawnChapterLine = Array.IndexOf(textLines, indexChapterString);
	}

	//==============================================Wait==========================================
	public void Wait()
	{
		// Starts a timed wait: "+Wait:90" gives 90 seconds, and TryParse leaves 0 on bad text. The
		// buttons are hidden behind the wait box and a notification carrying the next line's raw
		// text is requested. The chain then stops until CheckTimeDifference sees the end time
		// pass.
		string fullString = textLines[currentLine];
		string[] setWait = fullString.Split(':');
		int.TryParse(setWait[1], out gameWaitSecs);

		waitBox.SetActive(true);
		buttonLeft.GetComponent<Image>().enabled = false;
		buttonRight.GetComponent<Image>().enabled = false;

		notificationManager.notificationDelaySecs = gameWaitSecs;
		notificationManager.notificationMessage = textLines[currentLine + 1];

		// A wait that was running when the game closed keeps its end time and its notification.
		bool resumed = PlayerPrefs.GetInt("IS_WAITING_" + GM.gm.storyID, 0) == 1;
		if(GM.gm.sm.notificationEnabled && !resumed)
		{
			notificationManager.NotificaionOnWaitBox();
		}

		PlayerPrefs.SetInt("IS_WAITING_" + GM.gm.storyID, 1);
		isWaiting = true;
		headerStatusText.GetComponent<Text>().text = string.Empty;
		headerStatusText.SetActive(false);

		if (!resumed)
		{
			// Times are stored as DateTime.ToBinary strings: the end time (now plus the wait) and
			// the moment the speaker was last active.
			PlayerPrefs.SetString("NOTIFICATION_SET_TIME_" + GM.gm.storyID, DateTime.Now.AddSeconds(gameWaitSecs).ToBinary().ToString());
			PlayerPrefs.SetString("NOTIFICATION_SET_LASTACTIVE_TIME_" + GM.gm.storyID, DateTime.Now.ToBinary().ToString());
		}

		// Polls every 2 s, starting after 2 s.
		InvokeRepeating("CheckTimeDifference", 2.0f, 2.0f);

		SwitchOffTypingGif();
	}

	//==============================================CheckTimeDifference==========================================
	public void CheckTimeDifference()
	{
		// Poll for a running wait. If something cleared isWaiting, the wait is shown as skipped
		// and play continues. Otherwise the header shows how long ago the speaker was active, and
		// the story moves on once the stored end time has passed.
		if (!isWaiting)
		{
			WaitFastModeOn();

			StartCoroutine("WaitLoadGifAndNextLine");

			CancelInvoke("CheckTimeDifference");

			SwitchOnTypingGif();
		}
		else
		{
			// Remaining time is the end time minus now, and elapsed time is now minus last active.
			// The int casts truncate, e.g. 150 s elapsed gives 2 minutes.
			DateTime timeNow = DateTime.Now;
			DateTime setDate = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("NOTIFICATION_SET_TIME_" + GM.gm.storyID)));
			DateTime lastActiveDate = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("NOTIFICATION_SET_LASTACTIVE_TIME_" + GM.gm.storyID)));

			TimeSpan differenceTime = setDate.Subtract(timeNow);
			TimeSpan differenceTimeNow = timeNow.Subtract(lastActiveDate);

			differenceInSecs = (int)differenceTime.TotalSeconds;

			int differenceTimeNowSecs = (int)differenceTimeNow.TotalSeconds;
			int differenceTimeNowMins = (int)differenceTimeNow.TotalMinutes;
			int differenceTimeNowHours = (int)differenceTimeNow.TotalHours;


			// Under 60 s elapsed nothing is shown. From 60 to 119 s the singular minute word is
			// used, and from 120 s up to an hour the plural with whole minutes. From 1 to 24 whole
			// hours the hour words are used, and beyond that a fixed English sentence.
			if (differenceTimeNowHours < 1)
			{
				if (differenceTimeNowSecs >= 60 && differenceTimeNowSecs < 120)
				{
					headerStatusText.SetActive(true);
					headerStatusText.GetComponent<Text>().text = "[ " + Lang.Get.Active + " " + differenceTimeNowMins + " " + Lang.Get.SmallMinute + " "+ Lang.Get.Ago + " ]";
				}
				else if (differenceTimeNowSecs >= 120) // Is More Than 2
				{
					headerStatusText.SetActive(true);
					headerStatusText.GetComponent<Text>().text = "[ " + Lang.Get.Active + " " + differenceTimeNowMins + " " +  Lang.Get.SmallMinutes + " " + Lang.Get.Ago + " ]";
				}
			}
			else if (differenceTimeNowHours >= 1 && differenceTimeNowHours <= 24)
			{
				headerStatusText.SetActive(true);
				if (differenceTimeNowHours == 1)
				{
					headerStatusText.GetComponent<Text>().text = "[ " + Lang.Get.Active + " " + differenceTimeNowHours + " " + Lang.Get.SmallHour + " " + Lang.Get.Ago + " ]";
				}
				else if (differenceTimeNowHours > 1)
				{
					headerStatusText.GetComponent<Text>().text = "[ " + Lang.Get.Active + " " + differenceTimeNowHours + " " + Lang.Get.SmallHours + " " + Lang.Get.Ago + " ]";
				}
			}
			else if (differenceTimeNowHours > 24)
			{
				headerStatusText.SetActive(true);
				headerStatusText.GetComponent<Text>().text = "Last active more than a day ago";
			}


			// The wait ends on the first poll after the end time, so play can resume up to about 2
			// s late.
			if (differenceInSecs < 0)
			{
				PlayerPrefs.SetInt("IS_WAITING_" + GM.gm.storyID, 0);
				isWaiting = false;
				waitBox.SetActive(false);
				buttonLeft.GetComponent<Image>().enabled = true;
				buttonRight.GetComponent<Image>().enabled = true;
				// CancelInvoke runs before NextTextLine, so that a next line that is another wait
				// keeps its fresh InvokeRepeating.
				CancelInvoke("CheckTimeDifference");
				NextTextLine();
				SwitchOnTypingGif();
			}
		}
	}

	//==============================================WaitFastModeOn==========================================

	public void WaitFastModeOn()
	{

		// Clears the wait state as CheckTimeDifference does, then spawns a note for the wait on
		// currentLine, which must be a "+Wait:" line with a whole number.
		PlayerPrefs.SetInt("IS_WAITING_" + GM.gm.storyID, 0);
		isWaiting = false;
		waitBox.SetActive(false);
		buttonLeft.GetComponent<Image>().enabled = true;
		buttonRight.GetComponent<Image>().enabled = true;

		Transform spawnedWaitFastModeOn = EZ_PoolManager.Spawn(prefabWaitFastModeOn, transform.position, transform.rotation);
		spawnedWaitFastModeOn.transform.SetParent(grid.transform, false);

		string fullString = textLines[currentLine];
		string[] setWait = fullString.Split(':');


		// Below 60, the seconds are shown as written; from 60 up, whole minutes by integer
		// division are shown, e.g. 150 shows 2 minutes.
		int totalWaitTime = int.Parse(setWait[1]);

						if (totalWaitTime < 60)
						{
							spawnedWaitFastModeOn.GetComponentInChildren<Text>().text = "[ " + Lang.Get.AwayFor + " " + setWait[1] + " "  + Lang.Get.CapitalSeconds +" ]";
						}
						else if (totalWaitTime >= 60)
						{
							string totalWaitTimeInMin = (totalWaitTime / 60).ToString();

						spawnedWaitFastModeOn.GetComponentInChildren<Text>().text = "[ " + Lang.Get.AwayFor + " " + totalWaitTimeInMin + " " + Lang.Get.CapitalMinutes + " ]";
						}

					}

	//==============================================CALLED FROM MESSAGES & WAIT COMMANDS : WaitLoadGifAndNextLine==========================================
	IEnumerator WaitLoadGifAndNextLine()
	{
		// Shows the typing indicator, derives the delay from the next line, then plays it. Each
		// start schedules one NextTextLine, so starting it twice plays two lines.
		SwitchOnTypingGif();
		TypingTime();

		yield return new WaitForSeconds(waitSecForNextLine);
		NextTextLine();

	}

	/// <summary>
	/// Continues after an option is chosen; the scroll push is given only when the view's vertical
	/// velocity isn't negative.
	/// </summary>
	public void CallWaitGifNextFromButtonClick()
	{
		StartCoroutine("WaitLoadGifAndNextLine");

		if (scrollRect.GetComponent<ScrollRect>().velocity.y >= 0)
		{
			scrollRect.GetComponent<ScrollRect>().velocity = new Vector2(0, 1000);
		}
	}

	//==============================================TypingTime==========================================
	public void TypingTime()
	{
		// The next line's type is only peeked at: NextTextLine reads typeOfLine after this.
		string typeOfCurrentLine = typeOfLine;
		// Looks at the raw next line; for a speech line, its length picks a band. Under 10
		// characters gives readTimeShortest ± 0.1, 10–29 gives readTimeShort ± 0.2, 30–74
		// readTimeMedium, 75–149 readTimeLong and 150 up readTimeLongest, the last three ± 0.3.
		// Other types wait 1.5 s, and any result at or under 1.5 becomes 1.5. The +Name+
		// placeholder counts at its raw length.
		currentLine++;
		DecideTypeOfTextLine();


		if (typeOfLine == "Speech")
		{
			int lengthOfString = textLines[currentLine].Length;

			if (lengthOfString < 10)
			{
				waitSecForNextLine = readTimeShortest + UnityEngine.Random.Range(-0.1f, 0.1f);
			}
			else if (lengthOfString >= 10 && lengthOfString < 30)
			{
				waitSecForNextLine = readTimeShort + UnityEngine.Random.Range(-0.2f, 0.2f);
			}
			else if (lengthOfString >= 30 && lengthOfString < 75)
			{
				waitSecForNextLine = readTimeMedium + UnityEngine.Random.Range(-0.3f, 0.3f);
			}
			else if (lengthOfString >= 75 && lengthOfString < 150)
			{
				waitSecForNextLine = readTimeLong + UnityEngine.Random.Range(-0.3f, 0.3f);
			}
			else if (lengthOfString >= 150)
			{
				waitSecForNextLine = readTimeLongest + UnityEngine.Random.Range(-0.3f, 0.3f);
			}
		}
		else
		{
			waitSecForNextLine = 1.5f;
		}

		if (waitSecForNextLine <= 1.5f)
		{
			waitSecForNextLine = 1.5f;
		}

		currentLine--;
		typeOfLine = typeOfCurrentLine;
	} // TypingTime
	#region HandleQuestion
	/// <summary>
	/// "+Question$question$a1$…$a5" gives questionParts.Length − 2 answers. Example: "+Question$Q$A$B"
	/// has 2 answers. With more than 5 answers, none of the answer fields are updated.
	/// </summary>
	public void HandleQuestion()
	{
		// The question text is the part after the first '$'. Answer slots past the count are set
		// empty so a previous question's answers don't carry over.
		string[] questionParts = textLines[currentLine].Split('$');

		int answers = questionParts.Length - 2;

		GM.gm.questionQuestion = questionParts[1];

		if (answers == 1)
		{
			GM.gm.questionAnswer1 = questionParts[2];

			GM.gm.questionAnswer2 = string.Empty;
			GM.gm.questionAnswer3 = string.Empty;
			GM.gm.questionAnswer4 = string.Empty;
			GM.gm.questionAnswer5 = string.Empty;
		}
		if (answers == 2)
		{
			GM.gm.questionAnswer1 = questionParts[2];
			GM.gm.questionAnswer2 = questionParts[3];

			GM.gm.questionAnswer3 = string.Empty;
			GM.gm.questionAnswer4 = string.Empty;
			GM.gm.questionAnswer5 = string.Empty;
		}
		if (answers == 3)
		{
			GM.gm.questionAnswer1 = questionParts[2];
			GM.gm.questionAnswer2 = questionParts[3];
			GM.gm.questionAnswer3 = questionParts[4];

			GM.gm.questionAnswer4 = string.Empty;
			GM.gm.questionAnswer5 = string.Empty;
		}
		if (answers == 4)
		{
			GM.gm.questionAnswer1 = questionParts[2];
			GM.gm.questionAnswer2 = questionParts[3];
			GM.gm.questionAnswer3 = questionParts[4];
			GM.gm.questionAnswer4 = questionParts[5];

			GM.gm.questionAnswer5 = string.Empty;
		}
		if (answers == 5)
		{
			GM.gm.questionAnswer1 = questionParts[2];
			GM.gm.questionAnswer2 = questionParts[3];
			GM.gm.questionAnswer3 = questionParts[4];
			GM.gm.questionAnswer4 = questionParts[5];
			GM.gm.questionAnswer5 = questionParts[6];

		}

		GM.gm.questionText.text = GM.gm.questionQuestion;
	}
	#endregion

	#region HandleReward
	public void HandleReward()
	{
		// "+Reward+Claim+Gems+50" gives button text "Claim", currency "Gems" and value "50", kept
		// as a string; the line needs at least five '+' parts.
		string[] rewardParts = textLines[currentLine].Split('+');
		GM.gm.buttonRewardText = rewardParts[2];
		GM.gm.rewardCurrency = rewardParts[3];
		GM.gm.rewardValue = rewardParts[4];
	}
	#endregion

	#region Load
	/// <summary>
	/// Rebuilds the chat without delays, sound or chaining: each line from startStoryFromLine is
	/// handled with Load variants and recorded choices until the chapter marker in savedChapter
	/// becomes current. Live play then continues from there through NextTextLine, so lines of the
	/// saved chapter play again with normal timing.
	/// </summary>
	public void LoadGame()
	{
		withAvatar = true;
		withOtherAvatar = true;

		// One before the start line, since the loop increments first.
		currentLine = startStoryFromLine - 1;

		while (load)
		{

			// Checked before moving on, so the loop stops with currentLine on the saved chapter's
			// marker line.
			if (currentChapter == savedChapter)
			{
				load = false;
				break;
			}

			currentLine++;

			// Applies the message cap while replayed messages pile up.
			CheckNumberOfMessages();

			DecideTypeOfTextLine();
			TypeOfLineAfter();



			switch (typeOfLine)
			{
				// A choice saved for this pair, keyed by its fourth line, is added to
				// protectedButtonsList before LoadButtons replays the choice and jumps.
				case "Buttons":
					currentLine = currentLine + 3;

					if (PlayerPrefs.GetInt(currentLine.ToString() + "_LINE_BUTTON_" + GM.gm.storyID, 0) != 0)
					{
						protectedButtonsList.Add(currentLine.ToString());
					}
					currentLine = currentLine - 3;

					LoadButtons();
					break;
				case "Description":
					LoadTextDescription();
					break;
				case "Chapter":
					currentChapter = currentLine;
					break;
				case "Go to Chapter":
					LoadGoToChapter();
					break;
				// Only a wait at or past the saved line starts polling.
				case "Wait":
					LoadWait();
					break;
				case "Image":
					LoadImage();
					break;
				case "BackgroundImage":
					ChangeBackgroundImage();
					break;
				case "Map":
					UpdateMap();
					break;
				case "Audio":
					LoadAudio();
					break;
				case "GameMusic":
					ChangeGameMusic();
					break;
				// These types leave nothing in the rebuilt chat.
				case "Enter":
					break;
				case "Load previous messages button enabler":
					break;
				case "BlinkingOn":
					break;
				case "GiveMyName":
					break;
				case "Reward":
					break;
				case "MiniGame":
					GM.gm.mgm.DecideWhichMiniGame();
					// If the mini game offers giving up and this line's _GIVEUP_ flag is 1, replay
					// jumps to the give-up chapter marker without changing currentChapter.
					// Otherwise the mini game's speech is spawned.
					if (GM.gm.mgm.showGiveUp)
					{
						if (PlayerPrefs.GetInt(currentLine + "_GIVEUP_" + GM.gm.storyID, 0) == 1)
						{
							string indexChapterString = "%" + GM.gm.mgm.miniGameGiveUpChapter;
							int indexOfChapterString = Array.IndexOf(textLines, indexChapterString);

							currentLine = indexOfChapterString;
						}
						else
						{
							GM.gm.mgm.InstantiateSpeechMiniGame();
						}
					}
					else
					{
						GM.gm.mgm.InstantiateSpeechMiniGame();
					}
					withAvatar = true;
					withOtherAvatar = true;
					break;
				// Spawns the saved answer and may skip a line; both avatar flags are set for the
				// next bubbles.
				case "Question":
					LoadQuestion();
					withAvatar = true;
					withOtherAvatar = true;
					break;
				case "Video":
					withAvatar = true;
					withOtherAvatar = true;
					break;
				case "GameOver":
					GM.gm.sm.panelGameOver.SetActive(true);
					HandleGameOver();
					SwitchOffTypingGif();
					break;
				case "EndOfStory":
					GM.gm.sm.panelEndOfStory.SetActive(true);
					SwitchOffTypingGif();
					break;
				case "Speech":
				default:
					LoadTextSpeech();
					break;
			}
		}

		// Respawn & Exception to Load & Instantiate every button
		if (GM.gm.respawn)
		{
			// Zeroes every saved choice except the protected ones found on the path just replayed.
			InitializeOtherButtonsThenLoaded();
		}

		GM.gm.respawn = false;

		SwitchOffTypingGif();



		// typeOfLine is still the type of the last line the loop handled. Most cases hand control
		// to NextTextLine, which plays the line after currentLine with normal timing.
		switch (typeOfLine)
		{
			case "Buttons":
				NextTextLine();
				break;
			case "Description":
				NextTextLine();
				break;
			case "Chapter":
				currentChapter = currentLine;
				PlayerPrefs.SetInt("SAVED_CHAPTER_" + GM.gm.storyID, currentLine);
				NextTextLine();
				break;
			case "Go to Chapter":
				NextTextLine();
				break;
			// With fast mode off, LoadWait starts polling when this is the saved wait, and the
			// wait box is shown again.
			case "Wait":
				if (PlayerPrefs.GetInt("FASTMODE") == 2)
				{
					WaitFastModeOn();
					NextTextLine();
				}
				else
				{
					LoadWait();
					waitBox.SetActive(true);
					buttonLeft.GetComponent<Image>().enabled = false;
					buttonRight.GetComponent<Image>().enabled = false;
				}
				break;
			case "Image":
				NextTextLine();
				break;
			case "BackgroundImage":
				ChangeBackgroundImage();
				NextTextLine();
				break;
			case "Map":
				UpdateMap();
				NextTextLine();
				break;
			case "Audio":
				NextTextLine();
				break;
			case "GameMusic":
				ChangeGameMusic();
				NextTextLine();
				break;
			case "Enter":
				NextTextLine();
				break;
			case "Load previous messages button enabler":
				NextTextLine();
				break;
			case "BlinkingOn":
				NextTextLine();
				break;
			case "GiveMyName":
				buttonOneOption.SetActive(true);

				if(animatorButtons != null && gameView)
				{
					animatorButtons.SetTrigger("FadeInOneOption");
				}
				break;
			case "Reward":
				buttonOneOption.SetActive(true);
				HandleReward();

				buttonOneOption.GetComponent<OneOptionButton>().textOneOption.text = GM.gm.buttonRewardText;

				if(animatorButtons != null && gameView)
				{
					animatorButtons.SetTrigger("FadeInOneOption");
				}

				withAvatar = true;
				withOtherAvatar = true;
				break;
			case "MiniGame":
				// Continues only when the mini game line is the saved line.
				if (currentLine == PlayerPrefs.GetInt("SAVED_LINE_" + GM.gm.storyID))
				{
					NextTextLine();
				}
				break;
			case "Question":
				break;
			case "Video":
				buttonOneOption.SetActive(true);
				buttonOneOption.GetComponent<OneOptionButton>().textOneOption.text = GM.gm.videoString;

				if(animatorButtons != null && gameView)
				{
					animatorButtons.SetTrigger("FadeInOneOption");
				}

				withAvatar = true;
				withOtherAvatar = true;
				break;
			case "GameOver":
				GM.gm.sm.panelGameOver.SetActive(true);
				HandleGameOver();
				SwitchOffTypingGif();
				break;
			case "EndOfStory":
				if (GM.gm.storyID == "1")
				{
					buttonOneOption.SetActive(true);
					buttonOneOption.GetComponent<OneOptionButton>().textOneOption.text = GM.gm.startChapterTwoString;

					if(animatorButtons != null && gameView)
					{
						animatorButtons.SetTrigger("FadeInOneOption");
					}


					withAvatar = true;
					withOtherAvatar = true;
				}
				else
				{
					buttonOneOption.SetActive(true);
					buttonOneOption.GetComponent<OneOptionButton>().textOneOption.text = GM.gm.endOfStoryOtherStories;

					if(animatorButtons != null && gameView)
					{
						animatorButtons.SetTrigger("FadeInOneOption");
					}


					GM.gm.sm.panelEndOfStory.SetActive(true);
					SwitchOffTypingGif();
					PlayerPrefs.SetInt("SAVED_LINE_" + GM.gm.storyID, currentLine);

					if (GM.gm.storyID == "5")
					{
						PlayerPrefs.SetInt("EXTRA_STORIES_PLAYABLE_", 2);
					}

					SwitchOffTypingGif();
					break;
				}

				break;
			case "Speech":
			default:
				NextTextLine();
				break;
		}

		// Scrolls once the rebuilt chat has laid out.
		StartCoroutine(ScrollToBottom());
	} // Load Story

	public void LoadTextSpeech()
	{
		// Replay version of InstantiateTextSpeech: the same bubble choice and flags, without sound
		// or scheduling the next line.
		Transform spawnedTextSpeech;
		if (withAvatar)
		{
			if (typeOfLineAfter != "Speech")
			{
				spawnedTextSpeech = EZ_PoolManager.Spawn(prefabTextSpeechWithAvatarOnly, transform.position, transform.rotation);
			}
			else
			{
				spawnedTextSpeech = EZ_PoolManager.Spawn(prefabTextSpeechWithAvatar, transform.position, transform.rotation);
			}

			// reset it.
			withAvatar = false;
		}

		else
		{
			if (typeOfLineAfter == "Speech")
			{
				spawnedTextSpeech = EZ_PoolManager.Spawn(Panel_Speech, transform.position, transform.rotation);
			}
			else
			{
				spawnedTextSpeech = EZ_PoolManager.Spawn(prefabTextSpeechLast, transform.position, transform.rotation);
			}
		}

		spawnedTextSpeech.transform.SetParent(grid.transform, false);
		textBox = spawnedTextSpeech;
		theText = spawnedTextSpeech.gameObject.GetComponentInChildren<Text>();
		CheckNameInTextLine();
		theText.text = textLine;
		withOtherAvatar = true;
		
	}

	public void LoadTextDescription()
	{
		// Replay version of InstantiateTextDescription: the avatar depends on withOtherAvatar
		// alone, with no speaker comparison, sound or scheduling.
		Transform spawnedTextDescription = null;
		string fullString = textLines[currentLine];
		string character = fullString[1].ToString();

		if (withOtherAvatar)
		{
			switch (character)
			{
				case "0":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar0WithAvatar, transform.position, transform.rotation);
					break;
				case "1":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar1WithAvatar, transform.position, transform.rotation);
					break;
				case "2":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar2WithAvatar, transform.position, transform.rotation);
					break;
				case "3":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar3WithAvatar, transform.position, transform.rotation);
					break;
				case "4":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar4WithAvatar, transform.position, transform.rotation);
					break;
				case "5":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar5WithAvatar, transform.position, transform.rotation);
					break;
				case "6":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar6WithAvatar, transform.position, transform.rotation);
					break;
				case "7":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar7WithAvatar, transform.position, transform.rotation);
					break;
				case "8":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar8WithAvatar, transform.position, transform.rotation);
					break;
				case "9":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar9WithAvatar, transform.position, transform.rotation);
					break;
				default:
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar1WithAvatar, transform.position, transform.rotation);
					break;
			}
		}
		else
		{
			switch (character)
			{
				case "0":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar0, transform.position, transform.rotation);
					break;
				case "1":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar1, transform.position, transform.rotation);
					break;
				case "2":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar2, transform.position, transform.rotation);
					break;
				case "3":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar3, transform.position, transform.rotation);
					break;
				case "4":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar4, transform.position, transform.rotation);
					break;
				case "5":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar5, transform.position, transform.rotation);
					break;
				case "6":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar6, transform.position, transform.rotation);
					break;
				case "7":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar7, transform.position, transform.rotation);
					break;
				case "8":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar8, transform.position, transform.rotation);
					break;
				case "9":
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar9, transform.position, transform.rotation);
					break;
				default:
					spawnedTextDescription = EZ_PoolManager.Spawn(prefabChar1, transform.position, transform.rotation);
					break;
			}
		}
		withOtherAvatar = false;

		spawnedTextDescription.transform.SetParent(grid.transform, false);
		textBox = spawnedTextDescription;
		theText = spawnedTextDescription.gameObject.GetComponentInChildren<Text>();
		CheckNameInTextLine();
		theText.text = textLine.Substring(2);
		withAvatar = true;
	}

	IEnumerator BlinkingAnimation()
	{
		// Shows the blinking image and starts its animation, then hides the image after one
		// second.
		blinking.GetComponent<Image>().enabled = true;
		blinking.GetComponent<Animator>().SetTrigger("BlinkingStart");
		yield return new WaitForSeconds(1.0f);
		blinking.GetComponent<Image>().enabled = false;
	}

	public void LoadButtons()
	{
		// Replays a button pair at line L. Labels come from L and L+2 and targets from L+1 and
		// L+3; a player reply bubble is spawned, then the choice saved under (L+3)_LINE_BUTTON_
		// plus the story ID is applied.
		CheckNameInTextLine();
		string _leftButtonText = textLine;

		currentLine = currentLine + 2;
		CheckNameInTextLine();
		string _rightButtonText = textLine;

		string[] leftButtonParts = _leftButtonText.Split('#');
		string[] rightButtonParts = _rightButtonText.Split('#');
		string leftButtonLabel = leftButtonParts[1];
		string rightButtonLabel = rightButtonParts[1];

		Transform spawnedSpeechMe = EZ_PoolManager.Spawn(prefabSpeechMe, transform.position, transform.rotation);
		spawnedSpeechMe.transform.SetParent(grid.transform, false);

		// From L+2 this steps to L+1 for the left target and then to L+3 for the right one, where
		// the saved choice is looked up.
		currentLine--;
		string _leftButtonChapter = textLines[currentLine];

		currentLine = currentLine + 2;
		string _rightButtonChapter = textLines[currentLine];

		string[] leftChapterParts = _leftButtonChapter.Split('>');
		string[] rightChapterParts = _rightButtonChapter.Split('>');
		leftButtonChapter = leftChapterParts[1];
		rightButtonChapter = rightChapterParts[1];

		savedButton = PlayerPrefs.GetInt(currentLine + "_LINE_BUTTON_" + GM.gm.storyID, 0);

		// No saved choice: the reply bubble is hidden and currentLine stays on L+3.
		if (savedButton == 0)
		{
			spawnedSpeechMe.gameObject.SetActive(false);
		}

		// Left chosen: replay jumps to the left chapter's marker and makes it current. The reply
		// shows the long form of a short$long label, or the label itself.
		if (savedButton == 1)
		{
			int indexOfChapterString = Array.IndexOf(textLines, "%" + leftButtonChapter);
			currentLine = indexOfChapterString;
			currentChapter = currentLine;

			if (leftButtonLabel.Contains("$"))
			{
				string[] _answers = leftButtonLabel.Split('$');

				buttonLeftShortString = _answers[0];
				buttonLeftLongString = _answers[1];
				leftButtonLabel = buttonLeftShortString;
			}
			else
			{
				buttonLeftShortString = string.Empty;
				buttonLeftLongString = string.Empty;
			}

			if (buttonLeftLongString == string.Empty)
			{
				spawnedSpeechMe.GetComponentInChildren<Text>().text = leftButtonLabel;
			}
			else
			{
				spawnedSpeechMe.GetComponentInChildren<Text>().text = buttonLeftLongString;
			}

		}

		// Right chosen: the same as left for the right label and chapter, and the right button's
		// OptionButtonClick is marked clicked.
		if (savedButton == 2)
		{
			buttonRight.GetComponent<OptionButtonClick>().isClicked = true;
			int indexOfChapterString = Array.IndexOf(textLines, "%" + rightButtonChapter);
			currentLine = indexOfChapterString;
			currentChapter = currentLine;

			if (rightButtonLabel.Contains("$"))
			{
				string[] _answers = rightButtonLabel.Split('$');

				buttonRightShortString = _answers[0];
				buttonRightLongString = _answers[1];
				rightButtonLabel = buttonRightShortString;
			}
			else
			{
				buttonRightShortString = string.Empty;
				buttonRightLongString = string.Empty;
			}

			if (buttonRightLongString == string.Empty)
			{
				spawnedSpeechMe.GetComponentInChildren<Text>().text = rightButtonLabel;
			}
			else
			{
				spawnedSpeechMe.GetComponentInChildren<Text>().text = buttonRightLongString;
			}
		}

		withAvatar = true;
		withOtherAvatar = true;

	} // LoadButtons


	public void InitializeOtherButtonsThenLoaded()
	{
		// Resets the saved choice keys for every line index from 0 to textNumberOfLines inclusive
		// (e.g. 101 keys for 100 lines), skipping those in protectedButtonsList.
		int lineToLook = 0;

		while (lineToLook <= textNumberOfLines)
		{
			string lineToLookString = lineToLook.ToString();
			lineToLook++;

			if (protectedButtonsList.Contains(lineToLookString))
			{
			}
			else
			{
				PlayerPrefs.SetInt(lineToLookString + "_LINE_BUTTON_" + GM.gm.storyID, 0);
			}
		}
	}

	public void LoadQuestion()
	{
		// Shows the player's stored answer string for this question line. Unless this line's
		// _ANSWER_ flag is 1, replay skips the line after it.
		Transform spawnedSpeechMe = EZ_PoolManager.Spawn(prefabSpeechMe, transform.position, transform.rotation);
		spawnedSpeechMe.transform.SetParent(grid.transform, false);
		spawnedSpeechMe.GetComponentInChildren<Text>().text = PlayerPrefs.GetString(currentLine.ToString() + "_PLAYER_ANSWER_STRING_" + GM.gm.storyID);

		if (PlayerPrefs.GetInt(currentLine + "_ANSWER_" + GM.gm.storyID) == 1)
		{
		}
		else
		{
			currentLine++;
		}
	}

	public void LoadGoToChapter()
	{
		// Replay version of GoToChapter: jumps to the marker and saves it without playing on,
		// since the loop advances.
		string _goToChapterText = textLines[currentLine];
		string[] goToChapterParts = _goToChapterText.Split('>');
		goToChapter = goToChapterParts[1];

		string indexChapterString = "%" + goToChapter;
		int indexOfChapterString = Array.IndexOf(textLines, indexChapterString);

		currentLine = indexOfChapterString;
		currentChapter = currentLine;
		PlayerPrefs.SetInt("SAVED_CHAPTER_" + GM.gm.storyID, currentLine);
	}

	public void LoadWait()
	{
		// In fast mode, each replayed wait becomes the skipped-wait note. Otherwise earlier waits
		// leave no trace, and polling restarts only for a wait at or past SAVED_LINE_.
		if (PlayerPrefs.GetInt("FASTMODE") == 2)
		{
			WaitFastModeOn();
			return;
		}
		else
		{
			if (currentLine >= PlayerPrefs.GetInt("SAVED_LINE_" + GM.gm.storyID))
			{
				InvokeRepeating("CheckTimeDifference", 2.0f, 2.0f);
			}
		}
	}

	public void LoadImage()
	{
		// Replay version of InstantiateImage, without sound or scheduling the next line.
		Transform spawnedImage = EZ_PoolManager.Spawn(prefabImage, transform.position, transform.rotation);
		spawnedImage.transform.SetParent(grid.transform, false);

		string fullString = textLines[currentLine];
		string[] setImage = fullString.Split(':');
		imageName = setImage[1];

		Transform panelImageHolder = spawnedImage.transform.Find("Panel_ImageHolder");
		Transform imageHolder = panelImageHolder.GetChild(0);
		imageHolder.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Images/" + imageName);
	}

	public void LoadAudio()
	{
		// Replay version of InstantiateAudio, without the click sound or scheduling the next line.
		Transform spawnedAudio = EZ_PoolManager.Spawn(prefabAudio, transform.position, transform.rotation);
		spawnedAudio.transform.SetParent(grid.transform, false);

		string fullString = textLines[currentLine];
		string[] setAudio = fullString.Split(':');
		audioName = setAudio[1];

		spawnedAudio.gameObject.GetComponentInChildren<AudioMessage>().audioFileName = audioName;
	}

	public void EnablePreviousMessagesButton()
	{
		// Persisted so that Start shows the button again in later sessions of this story.
		PlayerPrefs.SetInt("LOADPREVIOUSMESSAGESBUTTON_SHOW_" + GM.gm.storyID, 1);
		loadPreviousMessagesButton.SetActive(true);
	}

	public void LoadPreviousMessages()
	{
		// Check Language and generate the appropriate Previous Messages
		switch (PlayerPrefs.GetString("LANGUAGE"))
		{
		// LANGUAGE picks the container; ENGLISH and any other value use the English one.
		case "GERMAN":
			previousMessagesContainerDE.SetActive(true);
			break;
		case "HUNGARIAN":
			previousMessagesContainerHU.SetActive(true);
			break;
		case "ENGLISH":
		default:
			previousMessagesContainerEN.SetActive(true);
			break;
		}



		// Play sound if SoundFX is on.
		if (soundFXOn)
		{
			GM.gm.sm.PlayClickSoundOnClick();
		}

		// The button hides once the previous messages are shown.
		loadPreviousMessagesButton.SetActive(false);
	}
	#endregion


} // Class
