/*
 * Click handler that plays the shared click sound from GM.gm.sm, then calls
 * RateUsManager.SendEmail.
 */
using UnityEngine;
using TalroDor.VSRATE;
using UnityEngine.UI;

namespace TalroDor.VSRATE
{
    public class ButtonSendEmail : MonoBehaviour {

        public void OnClikedSendEmail()
        {
            GM.gm.sm.PlayClickSoundOnClick();
            RateUsManager.SendEmail();
        }
    }
}
