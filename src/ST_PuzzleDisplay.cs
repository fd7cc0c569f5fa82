using System.Collections;
using UnityEngine;

/// <summary>
/// The puzzle game (game 4). Its level is kept under CURRENT_LEVEL_GAME4.
/// </summary>
public class ST_PuzzleDisplay : MonoBehaviour
{
    public bool Complete;

    /// <summary>
    /// Waits until the puzzle is complete, then clears the level: the overlay in the story, the
    /// next level with its reward in practice.
    /// </summary>
    public IEnumerator CheckForComplete()
    {
        while (!Complete)
        {
            yield return null;
        }

        if (GM.gm.tm.gameView)
        {
            GM.gm.mgm.ShowLevelClearedOverlay();
        }
        else
        {
            GM.gm.sm.SuccessSoundPlay();
            GM.gm.mgm.PracticeLevelCleared("4", "CURRENT_LEVEL_GAME4");
        }
    }
}
