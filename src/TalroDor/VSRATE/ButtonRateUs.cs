/*
 * Click handler that plays the shared click sound from GM.gm.sm, then opens the rating link
 * through RateUsManager.
 */
using UnityEngine;
using TalroDor.VSRATE;
using UnityEngine.UI;

namespace TalroDor.VSRATE
{
    public class ButtonRateUs : MonoBehaviour
    {
        public void OnClikedRateUs()
        {
            GM.gm.sm.PlayClickSoundOnClick();
            RateUsManager.OpenRateUsURL();
        }
    }
}
