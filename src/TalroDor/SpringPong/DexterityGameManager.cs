/*
 * Runs one round of a two-color bounce game. DOStart subscribes to InputTouch taps and drops the
 * player toward the upper dots. Each completed move chains into DOMovePlayer, which checks the
 * player's color against the dot row on its side, counts point down, picks the next color and
 * schedules the next move. A tap calls DOMoveDots, which swaps which dot of each row sits at x = 0
 * and updates currentColorUp and currentColorDown. A color mismatch or point reaching zero ends in
 * DOGameOver, which unsubscribes, kills every tween, fades the scene and reloads through Utils,
 * while level choice, saved progress and rewards go through the static GM.gm object.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TalroDor.UI;
using TalroDor.social;

namespace TalroDor.SpringPong
{
    public class DexterityGameManager : MonoBehaviour
    {
        public string VerySimpleAdsURL = string.Empty;

        public int numberOfPlayToShowInterstitial = 10;
        public float timeToMoveFromTopToBottom = .6f;
        public Text m_textInGame;
        public GameObject buttonStart;
        public GameObject startTutorial;
        public GameObject textLastScore;
        public Text textDexterityLevel;

        public ParticleEmitter ExplosionPrefabWorldDown;
        public ParticleEmitter ExplosionPrefabWorldUp;

        public Transform player;

        public Color colorPink;
        public Color colorBlue;
    
        public Transform dotUpPink;
        public Transform dotUpBlue;
        public Transform dotDownPink;
        public Transform dotDownBlue;

        public SpriteRenderer _dotUpPinkSR;
        public SpriteRenderer _dotUpBlueSR;
        public SpriteRenderer _dotDownPinkSR;
        public SpriteRenderer _dotDownBlueSR;
        public SpriteRenderer _playerSR;
    
        public Sprite pinkHeart;
        public Sprite blueCloud;
        public Sprite whiteSkull;
        public Sprite greenLeaf;

        public Text textScore;
        public bool isStarted = false;
        public bool isGameOver = false;
        public AudioClip[] pocs;
        public AudioClip lose;

        /// <summary>
        /// Divides timeToMoveFromTopToBottom to give the dot slide time; with the defaults a swap
        /// takes 0.6 / 20 = 0.03 seconds.
        /// </summary>
        float timeToMoveDotsDivisor = 20f;

        private DotColor currentColorDown;

        private DotColor currentColorUp = DotColor.Blue;
        /// <summary>
        /// Vertical gap between the player's turning point and a dot row; with dotUpPink at y = 4
        /// the player turns at 3.55.
        /// </summary>
        float decal = .45f;


        System.Random rand = new System.Random();

        /// <summary>
        /// When no text is assigned, falls back to the scoreIngame text of the first UIController
        /// found and caches it in m_textInGame.
        /// </summary>
        Text textInGame
        {
            get
            {
                if (m_textInGame == null)
                {
                    m_textInGame = FindObjectOfType<UIController>().scoreIngame;
                }
                return m_textInGame;
            }
        }

        /// <summary>
        /// The color the player must match right now: above y = 0 it is the upper row's color, at
        /// or below zero the lower row's.
        /// </summary>
        DotColor currentColor
        {
            get
            {
                if (player.transform.position.y > 0f)
                {
                    return currentColorUp;
                }
                else
                {
                    return currentColorDown;
                }
            }
        }

        int _point;
        /// <summary>
        /// Setting the score also refreshes textScore: zero hides it at once, and a nonzero value
        /// fades it in over one second only when it is fully transparent, otherwise it is simply
        /// made opaque.
        /// </summary>
        public int point
        {
            set
            {
                _point = value;
                textScore.text = _point.ToString();

                if (value == 0)
                {
                    textScore.SetAlpha(0f);
                }
                else
                {
                    if (textScore.color.a == 0)
                    {
                        textScore.DOFade(1f, 1f);
                    }
                    else
                    {
                        textScore.SetAlpha(1f);
                    }
                }

            }
            get
            {
                return _point;
            }
        }
        public Transform t;

        /// <summary>
        /// Caches the sprite renderers that DOAlphaDots fades, hides the round's objects, fills the
        /// last and level labels and plays the UI entry animation.
        /// </summary>
        public void Awake()
        {
            _dotUpPinkSR = dotUpPink.GetComponent<SpriteRenderer>();
            _dotUpBlueSR = dotUpBlue.GetComponent<SpriteRenderer>();
            _dotDownPinkSR = dotDownPink.GetComponent<SpriteRenderer>();
            _dotDownBlueSR = dotDownBlue.GetComponent<SpriteRenderer>();
            _playerSR = player.GetComponent<SpriteRenderer>();

            System.GC.Collect();
            // DOTween is initialized only within the first two seconds of the app's run, so a
            // scene loaded later reuses the existing setup.
            if (Time.realtimeSinceStartup < 2)
            {
                DG.Tweening.DOTween.Init();
            }

            // Going through the setter hides the score label as well as zeroing it.
            point = 0;
            DOAlphaDots(0);
            SetInGameElementsActive(false);

            FindObjectOfType<TalroDor.UI.UIController>().textLast.text = "LAST\n" + Utils.GetLast().ToString();
            FindObjectOfType<TalroDor.UI.UIController>().textBest.text = "LEVEL: " + Utils.GetBest().ToString();

            StartTheUI();
        }

        public void StartTheUI()
        {
            UIController ui = FindObjectOfType<TalroDor.UI.UIController>();
            ui.SetBestText(Utils.GetBest());
            ui.textLast.text = "LAST\n" + Utils.GetLast().ToString();
            ui.DOAnimIN();
        }

        public void SetInGameElementsActive(bool setActive)
        {
            dotDownBlue.gameObject.SetActive(setActive);
            dotDownPink.gameObject.SetActive(setActive);
            dotUpBlue.gameObject.SetActive(setActive);
            dotUpPink.gameObject.SetActive(setActive);
            player.gameObject.SetActive(setActive);

        }

        public int dexterityLevel = 0;

        /// <summary>
        /// The touch direction is ignored; dots move only when Input.GetMouseButtonDown(0) is true
        /// in the same frame, which Unity by default also reports for a new first touch, so the
        /// TouchPhase.Ended event from InputTouch does nothing here.
        /// </summary>
        void OnTouched(TouchDirection td)
        {

            if (isGameOver)
            {
                return;
            }


            if (!isGameOver)
            {
                if (Input.GetMouseButtonDown (0)) {
                    DOMoveDots ();
                }
            }
        }

        /// <summary>
        /// Swaps which dot of each row is centered: the dot at x = 0 sets that row's color, and the
        /// other one waits at x = 1 or x = -1.
        /// </summary>
        void DOMoveDots()
        {
            // Completing any running slide snaps the dots to their targets, so the x test below
            // sees 0 or ±1 rather than a position partway through a slide.
            dotUpBlue.DOKill(true);
            dotUpPink.DOKill(true);
            dotDownBlue.DOKill(true);
            dotDownPink.DOKill(true);

            // Upper blue centered means this tap centers upper pink and lower blue, so the row
            // colors flip to Pink up and Blue down before the tweens finish.
            if (dotUpBlue.position.x <= .01f && dotUpBlue.position.x >= -.01f)
            {
                currentColorUp = DotColor.Pink;
                currentColorDown = DotColor.Blue;

                dotUpBlue.DOMoveX(1f, timeToMoveFromTopToBottom / timeToMoveDotsDivisor).SetEase(Ease.Linear);
                dotUpPink.DOMoveX(0f, timeToMoveFromTopToBottom / timeToMoveDotsDivisor).SetEase(Ease.Linear);
                dotDownBlue.DOMoveX(0f, timeToMoveFromTopToBottom / timeToMoveDotsDivisor).SetEase(Ease.Linear);
                dotDownPink.DOMoveX(-1f, timeToMoveFromTopToBottom / timeToMoveDotsDivisor).SetEase(Ease.Linear);
            }
            else
            {
                currentColorUp = DotColor.Blue;
                currentColorDown = DotColor.Pink;

                dotUpBlue.DOMoveX(0f, timeToMoveFromTopToBottom / timeToMoveDotsDivisor).SetEase(Ease.Linear);
                dotUpPink.DOMoveX(-1f, timeToMoveFromTopToBottom / timeToMoveDotsDivisor).SetEase(Ease.Linear);
                dotDownBlue.DOMoveX(1f, timeToMoveFromTopToBottom / timeToMoveDotsDivisor).SetEase(Ease.Linear);
                dotDownPink.DOMoveX(0f, timeToMoveFromTopToBottom / timeToMoveDotsDivisor).SetEase(Ease.Linear);
            }
        }

        public void DoFadeIn()
        {
            DoFadeIn(null);

        }

        /// <summary>
        /// Activates the round's objects, starts them transparent and raises their alpha, and the
        /// in-game text's, from 0 to 1 over half a second, then runs isCompleted if one was given.
        /// </summary>
        public void DoFadeIn(System.Action isCompleted)
        {
            SetInGameElementsActive(true);
            DOAlphaDots(0);
            DG.Tweening.DOVirtual.Float(0, 1, .5f, DOAlphaDots).OnComplete(() =>
                {
                    if (isCompleted != null)
                    {
                        isCompleted();
                    }
                });
        }

        private void UpdateTextInGameAlpha(float f)
        {
            Color currentColor = textInGame.color;
            currentColor.a = f;
            textInGame.color = currentColor;
        }

        public void DoFadeOut()
        {
            DoFadeOut(null);
        }

        /// <summary>
        /// Mirrors DoFadeIn from alpha 1 to 0; the objects stay active when it ends.
        /// </summary>
        public void DoFadeOut(System.Action isCompleted)
        {
            SetInGameElementsActive(true);
            DOAlphaDots(1f);
            DG.Tweening.DOVirtual.Float(1, 0, .5f, DOAlphaDots).OnComplete(() =>
                {
                    if (isCompleted != null)
                    {
                        isCompleted();
                    }
                });
        }

        /// <summary>
        /// Applies one alpha to the in-game text, the four dots and the player, so every fade in
        /// this class keeps them in step.
        /// </summary>
        void DOAlphaDots(float a)
        {
            UpdateTextInGameAlpha(a);
            _dotUpBlueSR.SetAlpha(a);
            _dotUpPinkSR.SetAlpha(a);
            _dotDownBlueSR.SetAlpha(a);
            _dotDownPinkSR.SetAlpha(a);
            _playerSR.SetAlpha(a);
        }

        /// <summary>
        /// Starts a round; the dots should be resting at x = 0 or ±1, since the row colors are read
        /// from the upper blue dot's position.
        /// </summary>
        public void DOStart()
        {
            InputTouch.OnTouched += OnTouched;

            // Unlike DOMoveDots this reads the current layout without moving anything: a centered
            // upper blue dot means Blue up and Pink down.
            if (dotUpBlue.position.x <= .01f && dotUpBlue.position.x >= -.01f)
            {
                currentColorUp = DotColor.Blue;
                currentColorDown = DotColor.Pink;
            }
            else
            {
                currentColorUp = DotColor.Pink;
                currentColorDown = DotColor.Blue;
            }


            // The player starts with the upper row's color, since its first move is down onto that
            // row.
            player.GetComponent<DotBase>().SetColor(currentColorUp);

            if (currentColorUp == DotColor.Blue)
            {
                player.GetComponent<Player>().pinkGem.SetActive(false);
                player.GetComponent<Player>().blueGem.SetActive(true);
            }
            else
            {
                player.GetComponent<Player>().pinkGem.SetActive(true);
                player.GetComponent<Player>().blueGem.SetActive(false);
            }


            isStarted = true;
            isGameOver = false;
            StopAllCoroutines();

            Utils.HandleDexSkillLevel();

            // The first drop takes half the normal move time and ends at the upper turning point,
            // where DOMovePlayer starts the bounce loop.
            player.DOMoveY(dotUpPink.position.y - decal, timeToMoveFromTopToBottom / 2f).SetEase(Ease.Linear).OnComplete(DOMovePlayer);

        }

        /// <summary>
        /// Runs each time the player reaches a turning point; each call either ends the round or
        /// schedules the next move with itself as the completion callback, so the loop continues
        /// only while the colors keep matching.
        /// </summary>
        void DOMovePlayer()
        {
            // The position is read before anything changes, so the next target is chosen from the
            // side just reached.
            float currentPlayerY = player.position.y;

            if (!Utils.HaveSameColor(currentColor, player))
            {
                DOGameOver();
                return;
            }

            // Each successful bounce costs one point; the round is won when the count reaches
            // zero.
            point--;

            // With one bounce left the next color is fixed to Pink; otherwise it is a coin flip.
            if (point == 1)
            {
                player.GetComponent<Player>().SetColor(DotColor.Pink);
            }
            else
            {
                player.GetComponent<Player>().RandomColor();
            }

            // Targets the opposite turning point: from above y = 0 it is the lower row plus decal,
            // otherwise the upper row minus decal.
            float y = dotUpPink.position.y - decal;
            if (currentPlayerY > 0f)
            {
                y = dotDownPink.position.y + decal;
            }

            if (point <= 0)
            {
                // Outside game view a win shows COMPLETED, ends the round, raises the level and
                // counts down toward a rewarded video; in game view it opens the level-cleared
                // panel instead.
                if (!GM.gm.tm.gameView)
                {
                    textScore.text = "COMPLETED";
                    if (GM.gm.tm.soundFXOn)
                    {
                        GM.gm.audioSuccess.Play();
                    }
                    // DOGameOver runs with point at zero, so no potion is taken and no lose sound
                    // plays.
                    DOGameOver();
                    LevelUp();

                    GM.gm.videoShownAfter--;

                    if (GM.gm.videoShownAfter <= 0)
                    {
                        GM.gm.shopm.GetComponent<UnityAds>().ShowVideoInSkillMode();
                    }
                }
                else
                {
                    GM.gm.mgm._CanvasOverlay.SetActive(true);
                    GM.gm.sm.panelLevelCleared.SetActive(true);
                    GM.gm.sm.canvasOverlayAnimator.SetTrigger("LevelCleared");
                    GM.gm.sm.SuccessSoundPlay();
                    DOGameOver();
                }
            }
            else
            {
                if (player.transform.position.y > 0)
                {
                    // The burst is placed above the player on the upper side and below it on the
                    // lower side, and uses ccSecond unless that row's color is Blue.
                    t = Instantiate(ExplosionPrefabWorldUp.transform);
                    t.position = new Vector3(player.position.x, player.position.y + 1, -1);

                    if (currentColorUp != DotColor.Blue)
                    {
                        t.GetComponent<ParticleExplosionLogic>().cc = t.GetComponent<ParticleExplosionLogic>().ccSecond;
                    }
                    else
                    {
                        t.GetComponent<ParticleExplosionLogic>().cc = t.GetComponent<ParticleExplosionLogic>().ccFirst;
                    }
                }
                else
                {
                    t = Instantiate(ExplosionPrefabWorldDown.transform);
                    t.position = new Vector3(player.position.x, player.position.y - .5f, -1);

                    if (currentColorDown != DotColor.Blue)
                    {
                        t.GetComponent<ParticleExplosionLogic>().cc = t.GetComponent<ParticleExplosionLogic>().ccSecond;
                    }
                    else
                    {
                        t.GetComponent<ParticleExplosionLogic>().cc = t.GetComponent<ParticleExplosionLogic>().ccFirst;
                    }
                }

                PlaySoundPoc();
                // The next move is queued before the burst is shown, using the full top-to-bottom
                // time.
                player.DOMoveY(y, timeToMoveFromTopToBottom).SetEase(Ease.Linear).OnComplete(DOMovePlayer);
                t.rotation = player.rotation;
                t.gameObject.SetActive(true);
                t.GetComponent<ParticleExplosionLogic>().Do();
            }
        }

        /// <summary>
        /// Raises the level by one and, when it passes the saved CURRENT_LEVEL_GAME3 value (1 if
        /// none), saves it and opens the reward display; a saved 3 and a new level of 4 triggers
        /// the reward.
        /// </summary>
        public void LevelUp()
        {
            dexterityLevel++;
            GM.gm.dexterityGameManager.textDexterityLevel.text = "LEVEL\n" + GM.gm.dexterityGameManager.dexterityLevel.ToString() + "/100";

            if (PlayerPrefs.GetInt("CURRENT_LEVEL_GAME3", 1) < dexterityLevel)
            {
                PlayerPrefs.SetInt("CURRENT_LEVEL_GAME3", dexterityLevel);
                GM.gm.mgm.miniGameLevel = dexterityLevel.ToString();
                GM.gm.mgm.miniGameNumber = "3";
                GM.gm.cm.showReward = true;
                GM.gm.cm.showSkillUpgrade = true;
                GM.gm.cm.ShowRewardLogic();

                GM.gm.sm.LevelUpSoundPlay();
            }
        }

        /// <summary>
        /// Steps the selected level up by one and lets Utils refresh the skill settings and arrows
        /// before the label is rewritten.
        /// </summary>
        public void NextLevelClick()
        {
            GM.gm.sm.PlayClickSoundOnClick();
            dexterityLevel++;
            Utils.HandleDexSkillLevel();
            Utils.HandleDexArrows();
            GM.gm.dexterityGameManager.textDexterityLevel.text = "LEVEL\n" + GM.gm.dexterityGameManager.dexterityLevel.ToString() + "/100";

        }

        public void PreviousLevelClick()
        {
            GM.gm.sm.PlayClickSoundOnClick();
            dexterityLevel--;
            Utils.HandleDexSkillLevel();
            Utils.HandleDexArrows();
            GM.gm.dexterityGameManager.textDexterityLevel.text = "LEVEL\n" + GM.gm.dexterityGameManager.dexterityLevel.ToString() + "/100";
        }

        /// <summary>
        /// Ends the round on a win or a loss; point above zero here means the player missed.
        /// </summary>
        public void DOGameOver()
        {
            InputTouch.OnTouched -= OnTouched;
            isGameOver = true;
            isStarted = false;

            player.GetComponent<Player>().pinkGem.SetActive(false);
            player.GetComponent<Player>().blueGem.SetActive(false);
            buttonStart.SetActive(true);

            // The start tutorial stays visible for levels below 5.
            if (dexterityLevel >= 5)
            {
                startTutorial.SetActive(false);
            }
            else
            {
                startTutorial.SetActive(true);
            }

            // A potion is lost on a miss when the saved level is above 5 outside story mode, or
            // when the current level is above 5 in story mode.
            if (PlayerPrefs.GetInt("CURRENT_LEVEL_GAME3", 1) > 5 && point > 0 && GM.gm.mgm.miniGameFromStory == false ||
                (dexterityLevel > 5 && GM.gm.mgm.miniGameFromStory == true && point > 0))
            {
                GM.gm.cm._addHearths = -1;
                GM.gm.cm.AddHearths();
                GM.gm.dexterityGamePanel.GetComponent<Animator>().SetTrigger("PotionLost");
                GM.gm.shopm.CheckIfPlayerIsOutOfPotions();
                GM.gm.mgm.textPotionsGame3.text = GM.gm.cm._currentHearths.ToString();
            }

            if (point > 0)
            {
                PlaySoundLose();
            }

            StopAllCoroutines();
            // Every tween is killed before the exit tweens below are created, which stops the
            // bounce loop; swapping the order would kill the exit animation too.
            DG.Tweening.DOTween.KillAll(false);
            Utils.SetBest(point);
            Utils.SetLast(point);

            // Sends the player off-screen on its side at three times the turning height; with the
            // upper turning point at 3.55 and the player below zero the target is -10.65, reached
            // in 1.2 seconds.
            player.DOMoveY(Mathf.Sign(player.transform.position.y) * Mathf.Abs(dotUpPink.position.y - decal) * 3f,
                timeToMoveFromTopToBottom * 2f).SetEase(Ease.Linear);

            textScore.DOFade(0f, timeToMoveFromTopToBottom * 1.5f);

            // The score and the scene fade over 0.9 seconds, after which the objects are hidden
            // and Utils.ReloadLevel is called.
            DG.Tweening.DOVirtual.Float(1, 0, timeToMoveFromTopToBottom * 1.5f, (float value) =>
                {
                    textScore.SetAlpha(value);
                    DOAlphaDots(value);

                }).OnComplete(() =>
                    {
                        SetInGameElementsActive(false);
                        Utils.ReloadLevel();
                    }
                );
        }

        /// <summary>
        /// Plays one of the pocs clips at random at half volume when sound effects are on; pocs
        /// must hold at least one clip.
        /// </summary>
        void PlaySoundPoc()
        {
            if (GM.gm.tm.soundFXOn)
            {
                int soundToPlay = rand.Next(0, pocs.Length);
                GetComponent<AudioSource>().PlayOneShot(pocs[soundToPlay], .5f);
            }
        }

        void PlaySoundLose()
        {
            if (GM.gm.tm.soundFXOn)
            {
                GetComponent<AudioSource>().PlayOneShot(lose);
            }
        }

        void ReportScoreToLeaderboard(int p)
        {
            LeaderboardManager.ReportScore(p);
        }

        /// <summary>
        /// Counts game overs in PlayerPrefs under GAMEOVER_COUNT; when the count reaches
        /// numberOfPlayToShowInterstitial it logs warnings that include VerySimpleAdsURL and resets
        /// the count to 0.
        /// </summary>
        public void ShowAds()
        {
            //Ads 
            int gameOverCount = PlayerPrefs.GetInt("GAMEOVER_COUNT", 0);
            gameOverCount++;
            PlayerPrefs.SetInt("GAMEOVER_COUNT", gameOverCount);
            PlayerPrefs.Save();
            if (gameOverCount >= numberOfPlayToShowInterstitial)
            {
                Debug.LogWarning("To show ads, please have a look to Very Simple Ad on the Asset Store, or go to this link: " + VerySimpleAdsURL);
                Debug.LogWarning("Very Simple Ad is already implemented in this asset");
                Debug.LogWarning("Just import the package and you are ready to use it and monetize your game!");
                Debug.LogWarning("Very Simple Ad : " + VerySimpleAdsURL);
                PlayerPrefs.SetInt("GAMEOVER_COUNT", 0);
            }
            else
            {
                PlayerPrefs.SetInt("GAMEOVER_COUNT", gameOverCount);
            }

            PlayerPrefs.Save();
        }

        #region UIController
        /// <summary>
        /// Hides the share element of the first UIController found when the UI exit animation
        /// starts.
        /// </summary>
        public void OnUIAnimOutStarted()
        {
            FindObjectOfType<TalroDor.UI.UIController>().HideVerySimpleShare();
        }

        #endregion
    }
}
