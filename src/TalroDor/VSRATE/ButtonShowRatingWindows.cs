/*
 * Toggles the rate-us windows and keeps a label in step with them. OnClicked flips visibility by
 * passing the negation of RateUsIsVisible to ShowRateUs, and Update rewrites the label every frame
 * to say Hide or Show to match.
 */
using UnityEngine;
using TalroDor.VSRATE;
using UnityEngine.UI;

namespace TalroDor.VSRATE
{
    public class ButtonShowRatingWindows : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned in the inspector, since SetText writes to it every frame.
        /// </summary>
        public Text text;
        void Update()
        {
            SetText();
        }
        public void OnClicked()
        {
            RateUsManager.ShowRateUs(!RateUsManager.RateUsIsVisible());

        }

        private void SetText()
        {
            if (RateUsManager.RateUsIsVisible())
            {
                text.text = "Hide Rating Windows";
            }
            else
            {
                text.text = "Show Rating Windows";
            }
        }
    }
}
