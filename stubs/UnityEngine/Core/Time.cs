// Stand-in for Unity (Time, Application, Screen), written for this project from the scripts' calls.
using System;
using System.IO;

namespace UnityEngine
{
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public enum RuntimePlatform { WindowsEditor, OSXPlayer, WindowsPlayer, LinuxPlayer, IPhonePlayer, Android }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60;
        public static float unscaledDeltaTime { get; internal set; } = 1f / 60;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        // When above 0, each frame is a fixed step of 1 / captureFramerate seconds and the loop does not sleep.
        public static int captureFramerate { get; set; }
        public static float realtimeSinceStartup { get { return (float)PlayerLoop.realTime; } }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        // Where the game keeps its files; the launcher sets it.
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "race-game");

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isEditor { get { return false; } }

        // The game runs as on a phone: the console's `key` tilts it (Input.acceleration).
        public static bool isMobilePlatform { get { return true; } }

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.ChineseSimplified;

        public static int targetFrameRate { get; set; }

        public static string identifier { get { return "com.race.game"; } }

        public static void RegisterLogCallback(LogCallback handler) { logMessageReceived += handler; }

        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        // The phone has a camera (EasyAR's stand-in films through it) that the game may use, as Android grants the
        // manifest's permissions; it has no microphone.
        public static bool HasUserAuthorization(UserAuthorization mode) { return mode == UserAuthorization.WebCam; }

        public static void Quit() { PlayerLoop.Quit(); }

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null)
                handler(condition, stackTrace, type);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; }
    }
}
