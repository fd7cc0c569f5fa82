using UnityEngine;

namespace TalroDor.VSRATE
{
    /// <summary>
    /// The rating windows: shown or hidden from the buttons, the store page and the feedback
    /// e-mail. Sits on the object that holds the windows.
    /// </summary>
    public class RateUsManager : Singleton<RateUsManager>
    {
        public GameObject rateUsWindows;
        public string storeURL = "market://details?id=";
        public string email = "support@example.com";
        public string emailSubject = "Feedback";

        public static void ShowRateUs(bool show)
        {
            Instance.rateUsWindows.SetActive(show);
        }

        public static bool RateUsIsVisible()
        {
            return Instance.rateUsWindows.activeSelf;
        }

        public static void ShowRateUsWindows()
        {
            ShowRateUs(true);
        }

        public static void HideRateUsWindows()
        {
            ShowRateUs(false);
        }

        public static void OpenRateUsURL()
        {
            Application.OpenURL(Instance.storeURL + Application.identifier);
        }

        public static void SendEmail()
        {
            Application.OpenURL("mailto:" + Instance.email + "?subject=" + System.Uri.EscapeDataString(Instance.emailSubject));
        }
    }
}
