using UnityEngine;

namespace TalroDor.StopTheLock
{
    /// <summary>
    /// The lock game (game 1). Its level is kept under MAX_LEVEL_GAME1.
    /// </summary>
    public class LockGameManager : MonoBehaviour
    {
        public bool gameIsStarted;

        /// <summary>
        /// In the story the level-cleared overlay shows; in practice the next level is saved and
        /// rewarded.
        /// </summary>
        public void LevelCleared()
        {
            gameIsStarted = false;
            if (GM.gm.tm.gameView)
            {
                GM.gm.mgm.ShowLevelClearedOverlay();
            }
            else
            {
                GM.gm.sm.SuccessSoundPlay();
                GM.gm.mgm.PracticeLevelCleared("1", "MAX_LEVEL_GAME1");
            }
        }
    }
}
