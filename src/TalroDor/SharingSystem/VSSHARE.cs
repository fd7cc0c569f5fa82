using System.IO;
using UnityEngine;

namespace TalroDor.SharingSystem
{
    /// <summary>
    /// Screenshot sharing: takes the screenshot, shows its button, then hands the file to the
    /// device's share sheet. Sits on the object that holds the screenshot button.
    /// </summary>
    public class VSSHARE : Singleton<VSSHARE>
    {
        public GameObject buttonScreenshot;
        public string screenshotName = "screenshot.png";
        public string shareText = "Look where I am in the story!";

        static string ScreenshotPath
        {
            get { return Path.Combine(Application.persistentDataPath, Instance.screenshotName); }
        }

        public static void DOTakeScreenShot()
        {
            ScreenCapture.CaptureScreenshot(ScreenshotPath);
        }

        public static void DOOpenScreenshotButton()
        {
            Instance.buttonScreenshot.SetActive(true);
        }

        /// <summary>
        /// Sends the screenshot with an Android share intent, through the chooser.
        /// </summary>
        public static void DOOnclickedOnIconScreenshot()
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
            intent.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            AndroidJavaObject uri = new AndroidJavaClass("android.net.Uri").CallStatic<AndroidJavaObject>("parse", "file://" + ScreenshotPath);
            intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uri);
            intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), Instance.shareText);
            intent.Call<AndroidJavaObject>("setType", "image/png");
            AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call("startActivity", intentClass.CallStatic<AndroidJavaObject>("createChooser", intent, "Share"));
            Instance.buttonScreenshot.SetActive(false);
        }
    }
}
