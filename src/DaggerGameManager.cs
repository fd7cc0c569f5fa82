using UnityEngine;

/// <summary>
/// The dagger/spell game (game 2). Its level is kept under CURRENT_LEVEL_GAME2.
/// </summary>
public class DaggerGameManager : MonoBehaviour
{
    public bool success;
    public bool isGameOver;

    public void PlaySoundSuccess()
    {
        if (GM.gm.tm.soundFXOn)
        {
            GM.gm.audioSuccess.Play();
        }
    }
}
