using UnityEngine;
using UnityEngine.UI;

namespace TalroDor.SpringPong
{
    /// <summary>
    /// Helpers of the skill game: best and last scores, the level's score and pace, the level
    /// arrows, the colour test and the reset between rounds.
    /// </summary>
    public static class Utils
    {
        public static int GetBest()
        {
            return PlayerPrefs.GetInt("DEX_BEST", 0);
        }

        /// <summary>
        /// The score counts down, so the best is the fewest bounces left at the end of a round.
        /// </summary>
        public static void SetBest(int left)
        {
            if (!PlayerPrefs.HasKey("DEX_BEST") || left < GetBest())
            {
                PlayerPrefs.SetInt("DEX_BEST", left);
            }
        }

        public static int GetLast()
        {
            return PlayerPrefs.GetInt("DEX_LAST", 0);
        }

        public static void SetLast(int last)
        {
            PlayerPrefs.SetInt("DEX_LAST", last);
        }

        /// <summary>
        /// Each level needs one more good bounce than the one before, starting from 5 at level 1,
        /// and the ball gets faster until a bounce takes 0.3 s.
        /// </summary>
        public static void HandleDexSkillLevel()
        {
            DexterityGameManager dgm = GM.gm.dexterityGameManager;
            dgm.point = 4 + dgm.dexterityLevel;
            dgm.timeToMoveFromTopToBottom = Mathf.Max(.3f, .6f - .005f * (dgm.dexterityLevel - 1));
        }

        /// <summary>
        /// The arrows pick a level from 1 up to the highest level reached; in the story the level
        /// is the one the story asks for, so both stay hidden.
        /// </summary>
        public static void HandleDexArrows()
        {
            DexterityGameManager dgm = GM.gm.dexterityGameManager;
            bool practice = !GM.gm.mgm.miniGameFromStory;
            GM.gm.buttonPreviousDexterity.SetActive(practice && dgm.dexterityLevel > 1);
            GM.gm.buttonNextDexterity.SetActive(practice && dgm.dexterityLevel < PlayerPrefs.GetInt("CURRENT_LEVEL_GAME3", 1));
        }

        public static bool HaveSameColor(DotColor color, Transform player)
        {
            return player.GetComponent<DotBase>().color == color;
        }

        /// <summary>
        /// Makes the game ready for another round in place, so the story behind it is kept: the
        /// ball goes back to the middle and the menu comes in again.
        /// </summary>
        public static void ReloadLevel()
        {
            DexterityGameManager dgm = GM.gm.dexterityGameManager;
            dgm.player.position = new Vector3(0f, 0f, dgm.player.position.z);
            dgm.isStarted = false;
            dgm.StartTheUI();

            HandleDexArrows();
        }

        public static void SetAlpha(this Text text, float alpha)
        {
            Color c = text.color;
            c.a = alpha;
            text.color = c;
        }

        public static void SetAlpha(this SpriteRenderer sr, float alpha)
        {
            Color c = sr.color;
            c.a = alpha;
            sr.color = c;
        }
    }
}
