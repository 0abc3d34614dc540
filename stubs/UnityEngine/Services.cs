// Stand-in for the game engine's services (UnityEngine): time, application and scene loading,
// logging, audio, text assets and the coroutine yield instructions. Output services print one
// line each through StandIn.Engine; there is no real sound or network.
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static float _deltaTime;
        internal static float _unscaledDeltaTime;
        internal static float _realtimeSinceStartup;

        public static float timeScale { get; set; }

        public static float deltaTime { get { return _deltaTime; } }
        public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return _realtimeSinceStartup; } }

        internal static void Reset()
        {
            timeScale = 1;
            _deltaTime = 0;
            _unscaledDeltaTime = 0;
            _realtimeSinceStartup = 0;
        }

        static Time() { Reset(); }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        IPhonePlayer
    }

    public static class Application
    {
        /// <summary>
        /// Fixed to the working directory here, where Unity gives a per-application user data
        /// folder.
        /// </summary>
        internal static string _persistentDataPath = ".";

        public static string persistentDataPath { get { return _persistentDataPath; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static void LoadLevel(string name)
        {
            Engine.Print("scene: load " + name);
            Engine.RequestLoad(name, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            Engine.Print("scene: load " + name + " additive");
            Engine.RequestLoad(name, true);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            Engine.Print("scene: load " + name + " additive async");
            return Engine.RequestLoadAsync(name);
        }

        /// <summary>
        /// Only prints the address in this stub; Unity hands it to the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Engine.Print("url: " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print("log: " + message); }
        public static void LogError(object message) { Engine.Print("log error: " + message); }
        /// <summary>
        /// Both draw nothing here, while Unity shows these lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float _seconds;

        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal string _scene;
        internal int _framesLeft;
        internal bool _isDone;

        public bool isDone { get { return _isDone; } }
    }

    public class AudioClip : Object
    {
        internal AudioClip(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        readonly string _text;

        public TextAsset(string text) { _text = text; }

        public string text { get { return _text; } }
    }

    public static class AudioListener
    {
        public static float volume { get; set; }

        static AudioListener() { volume = 1; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] internal AudioClip _clip;
        [SerializeField] internal bool _playOnAwake = true;

        public AudioClip clip { get { return _clip; } set { _clip = value; } }
        public bool playOnAwake { set { _playOnAwake = value; } }

        void Report(string what, AudioClip c)
        {
            Engine.Print("audio: " + Engine.PathOf(gameObject) + " " + what + " " + (c == null ? "nothing" : c.name)
                + (AudioListener.volume > 0 ? "" : " (muted)"));
        }

        public void Play()
        {
            Report("plays", _clip);
        }

        public void PlayOneShot(AudioClip c)
        {
            if (c != null) Report("plays once", c);
        }

        public void Stop()
        {
            Report("stops", _clip);
        }
    }
}
