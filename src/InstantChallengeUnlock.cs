/*
 * Lets the player pay gems to clear the current mini-game level at once. The balance is read again
 * from storage and compared with the mini-game manager's roundedCost. When the player is short,
 * the shop opens with the missing amount; otherwise the cost is deducted, all panels are
 * refreshed, and the level is finished through the path for that mini-game number. Each game has
 * one path for the story view and another for standalone play.
 */
using UnityEngine;

public class InstantChallengeUnlock : MonoBehaviour {

    public void OnIstantUnlockButtonClick()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        // Read again so the comparison uses the stored balance, not a stale field.
        GM.gm.cm.CheckCurrentGems();
        if (GM.gm.cm._currentGems < GM.gm.mgm.roundedCost )
        {
            // The shortfall handed to the shop; with 30 gems and a cost of 50 it is 20.
            GM.gm.shopm.delta = GM.gm.mgm.roundedCost - GM.gm.cm._currentGems;
            GM.gm.shopm.OpenNotEnoughShop();
        }
        else
        {
            // AddGems adds _addGems, so a negative value deducts the cost.
            GM.gm.cm._addGems = -GM.gm.mgm.roundedCost;
            GM.gm.cm.AddGems();
            GM.gm.sm.SetGemsOnAllPanels();
            // Numbers other than "1" to "4" match no case, so the gems are spent and nothing else
            // runs here.
            switch (GM.gm.mgm.miniGameNumber)
            {
                case "1":
                    GM.gm.lockGameManager.gameIsStarted = false;
					GM.gm.lockGameManager.LevelCleared();
                    if (GM.gm.tm.gameView)
                    {
                        GM.gm.mgm.backgroundOverlay.SetActive(false);
                    }
                    break;
                case "2":
                    if (GM.gm.tm.gameView)
                    {
                        GM.gm.mgm._CanvasOverlay.SetActive(true);
                        GM.gm.sm.panelLevelCleared.SetActive(true);
                        GM.gm.sm.canvasOverlayAnimator.SetTrigger("LevelCleared");
                        GM.gm.sm.SuccessSoundPlay();
                        GM.gm.mgm.backgroundOverlay.SetActive(false);
                    }
                    else
                    {
                        GM.gm.daggerGameManager.success = true;
                        GM.gm.daggerGameManager.PlaySoundSuccess();
                        GM.gm.daggerGameManager.isGameOver = true;
                        Singleton<CanvasManager>.Instance.AnimationCameraSuccess();
                    }

                    break;
                case "3":
                    if (GM.gm.tm.gameView)
                    {
                        GM.gm.mgm._CanvasOverlay.SetActive(true);
                        GM.gm.sm.panelLevelCleared.SetActive(true);
                        GM.gm.sm.canvasOverlayAnimator.SetTrigger("LevelCleared");
                        GM.gm.sm.SuccessSoundPlay();
                        GM.gm.dexterityGameManager.point = 0;
                        GM.gm.dexterityGameManager.DOGameOver();
                        GM.gm.mgm.backgroundOverlay.SetActive(false);
                    }
                    else
                    {
                        GM.gm.dexterityGameManager.textScore.text = "COMPLETED";
                        if (GM.gm.tm.soundFXOn)
                        {
                            GM.gm.audioSuccess.Play();
                        }
                        GM.gm.dexterityGameManager.point = 0;
                        GM.gm.dexterityGameManager.DOGameOver();
                        GM.gm.dexterityGameManager.LevelUp();
                    }
                    break;
                case "4":

                    if (GM.gm.tm.gameView)
                    {
                        GM.gm.sm.panelLevelCleared.SetActive(true);
                        GM.gm.sm.canvasOverlayAnimator.SetTrigger("LevelCleared");
                        GM.gm.sm.SuccessSoundPlay();
                        GM.gm.mgm.backgroundOverlay.SetActive(false);
                    }
                    else
                    {
                        // Stops a running CheckForComplete by name, sets Complete, then starts the
                        // check again, hosted on this component rather than on the puzzle manager.
                        GM.gm.puzzleGameManager.StopCoroutine("CheckForComplete");
                        GM.gm.puzzleGameManager.Complete = true;
                        StartCoroutine(GM.gm.puzzleGameManager.CheckForComplete());
                    }
                    break;
            }
        }
    }
}
