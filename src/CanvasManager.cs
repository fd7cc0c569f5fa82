using UnityEngine;

/// <summary>
/// The dagger game's canvas. The success animation ends a won round: the next level is saved and
/// rewarded.
/// </summary>
public class CanvasManager : Singleton<CanvasManager>
{
    public Animator cameraAnimator;

    public void AnimationCameraSuccess()
    {
        cameraAnimator.SetTrigger("Success");
        if (GM.gm.daggerGameManager.success)
        {
            GM.gm.mgm.PracticeLevelCleared("2", "CURRENT_LEVEL_GAME2");
        }
    }
}
