// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass) and ScreenCapture,
// with only the device's share sheet behind it: an Intent that keeps its action, type and extras,
// Uri.parse, createChooser, and an activity whose startActivity prints what is shared.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Keeps Intent calls in memory and prints the share sheet's contents instead of reaching Java
    /// through JNI as Unity's bridge does; any class, method or static field other than those
    /// matched here throws NotSupportedException.
    /// </summary>
    public class AndroidJavaObject
    {
        readonly string className;
        string value, action, type;
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "setAction": action = (string)args[0]; break;
                case "setType": type = (string)args[0]; break;
                case "putExtra": extras[(string)args[0]] = args[1]; break;
                default: throw new NotSupportedException(className + "." + methodName);
            }
            return (T)(object)this;
        }

        public void Call(string methodName, params object[] args)
        {
            if (className != "android.app.Activity" || methodName != "startActivity")
                throw new NotSupportedException(className + "." + methodName);
            AndroidJavaObject chooser = (AndroidJavaObject)args[0];
            AndroidJavaObject intent = (AndroidJavaObject)chooser.extras["android.intent.extra.INTENT"];
            string line = "[share] " + chooser.extras["android.intent.extra.TITLE"] + " (" + intent.action + ", " + intent.type + ")";
            foreach (KeyValuePair<string, object> e in intent.extras)
                line += " " + e.Key.Substring(e.Key.LastIndexOf('.') + 1) + "=" + (e.Value is AndroidJavaObject o ? o.value : e.Value);
            Engine.Print(line);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject("android.app.Activity");
            if (className == "android.content.Intent" && fieldName.StartsWith("ACTION_"))
                return (T)(object)("android.intent.action." + fieldName.Substring(7));
            if (className == "android.content.Intent" && fieldName.StartsWith("EXTRA_"))
                return (T)(object)("android.intent.extra." + fieldName.Substring(6));
            throw new NotSupportedException(className + "." + fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "android.net.Uri" && methodName == "parse")
                return (T)(object)new AndroidJavaObject("android.net.Uri") { value = (string)args[0] };
            if (className == "android.content.Intent" && methodName == "createChooser")
            {
                AndroidJavaObject chooser = new AndroidJavaObject("android.content.Intent") { action = "android.intent.action.CHOOSER" };
                chooser.extras["android.intent.extra.INTENT"] = args[0];
                chooser.extras["android.intent.extra.TITLE"] = args[1];
                return (T)(object)chooser;
            }
            throw new NotSupportedException(className + "." + methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>There is no renderer: a screenshot is a blank 1x1 PNG.</summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            // The file exists as soon as this call returns, whereas Unity writes the screenshot
            // only after the frame has been rendered.
            File.WriteAllBytes(path, Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
            Engine.Print("[screenshot] " + path);
        }
    }
}
