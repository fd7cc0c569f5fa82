// Stand-in for Unity's core value types and services (math, time, input, application, debug,
// audio, animation, sprites, particles, yield instructions): only the members the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plain value types and static services that print through Engine.Print or read the Engine's
    /// clock, with fixed values where Unity would ask the device.
    /// </summary>
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector2 v && v == this; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode(); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 v && v == this; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
    }

    public static class Mathf
    {
        public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Min(float a, float b) { return a < b ? a : b; }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        /// <summary>
        /// Seeds a System.Random, so a seed yields a different sequence than Unity's own generator
        /// given the same seed.
        /// </summary>
        public static void InitState(int seed) { rng = new System.Random(seed); }
        /// <summary>The int overload excludes max, the float overload includes it.</summary>
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print("[log] " + message); }
        public static void LogWarning(object message) { Engine.Print("[warning] " + message); }
        public static void LogError(object message) { Engine.Print("[error] " + message); }
    }

    public static class Time
    {
        public static float time { get { return (float)Engine.now; } }
        public static float deltaTime { get { return Engine.delta; } }
        public static int frameCount { get { return Engine.frameCount; } }
        public static float realtimeSinceStartup { get { return (float)Engine.clock.Elapsed.TotalSeconds; } }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Application
    {
        public static int targetFrameRate = 60;
        /// <summary>
        /// Fixed values: this always reports the editor and never a mobile device, whereas Unity
        /// reports the platform it runs on.
        /// </summary>
        public static bool isEditor { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static string identifier = "com.example.chatstory";
        /// <summary>
        /// The system's shared temporary folder, not the per-application data folder Unity gives.
        /// </summary>
        public static string persistentDataPath = System.IO.Path.GetTempPath();
        /// <summary>There is no browser: the URL is printed.</summary>
        public static void OpenURL(string url) { Engine.Print("[open] " + url); }
        /// <summary>
        /// Unity ignores Quit in the editor; here it prints and sets quitRequested, which ends
        /// Engine.Run.
        /// </summary>
        public static void Quit() { Engine.Print("[quit]"); Engine.quitRequested = true; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>The host's tap gives one frame with a touch that began and mouse button 0 down.</summary>
    public static class Input
    {
        static readonly List<Touch> touches = new List<Touch>();
        static bool mouseDown;
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static void Tap(Vector2 position)
        {
            touches.Add(new Touch { position = position, phase = TouchPhase.Began });
            mouseDown = true;
        }
        internal static void EndFrame() { touches.Clear(); mouseDown = false; }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>A loaded asset; name is the file name without extension.</summary>
    public class TextAsset : Object
    {
        public string text;
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Camera : Behaviour { }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    /// <summary>There is no sound device: a source counts what it was asked to play.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        [NonSerialized] public int timesPlayed;
        [NonSerialized] public AudioClip lastPlayed;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Without clip lengths, isPlaying stays true until Stop, whereas in Unity it turns false
        /// when the clip ends.
        /// </summary>
        public void Play() { Sound(clip); isPlaying = enabled; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { Sound(c); }
        public void PlayOneShot(AudioClip c, float volumeScale) { Sound(c); }
        void Sound(AudioClip c)
        {
            if (!isActiveAndEnabled) return;
            timesPlayed++;
            lastPlayed = c;
        }
    }

    /// <summary>Keeps the triggers it was sent, newest last; there are no animation clips to play.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] public readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) { triggers.Add(name); }
        public string lastTrigger { get { return triggers.Count == 0 ? null : triggers[triggers.Count - 1]; } }
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        [NonSerialized] public int emitted;
        public void Emit(int count) { emitted += count; }
    }

    /// <summary>The legacy particle emitter; the scripts only use it as a prefab reference.</summary>
    public class ParticleEmitter : Component { }
}

namespace UnityEngine.iOS
{
    public sealed class LocalNotification { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }
}
