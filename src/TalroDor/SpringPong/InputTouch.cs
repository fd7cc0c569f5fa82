/*
 * Turns the first touch into a static OnTouched event: a new touch reports left or right by which
 * half of the screen it hit, and lifting it reports none.
 */
using UnityEngine;


namespace TalroDor.SpringPong
{
    public class InputTouch : MonoBehaviour
    {
        public delegate void OnTouch(TouchDirection td);

        public static event OnTouch OnTouched;

        void Update()
        {
            // No events are sent while the shop or the reward panel is open.
            if (GM.gm.shopm.SHOP_OPEN)
            {
                return;
            }

            if (GM.gm.cm.REWARD_OPEN)
            {
                return;
            }

            // Handle native touch events
            if (Application.isMobilePlatform || Application.isEditor)
            {
                // Only touch input is read here, and only on mobile or in the editor.
                int fingerCount = Input.touchCount;

                if (fingerCount > 0)
                {
                    Touch touch = Input.GetTouch(0);
                    TouchPhase touchPhase = touch.phase;

                    if (touchPhase == TouchPhase.Began)
                    {

                        // A touch at exactly half the screen width counts as right.
                        if (touch.position.x < Screen.width / 2f)
                        {
                            if (OnTouched != null)
                                OnTouched(TouchDirection.left);
                        }
                        else
                        {
                            if (OnTouched != null)
                                OnTouched(TouchDirection.right);
                        }
                    }

                    if (touchPhase == TouchPhase.Ended)
                    {
                        if (OnTouched != null)
                            OnTouched(TouchDirection.none);
                    }
                }
            }
        }
    }
}
