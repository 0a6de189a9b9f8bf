// Stand-in for the engine's platform services (UnityEngine): Screen, Cursor, Application, Debug.
// Nothing reaches a real window, browser or process; what the scripts ask for is kept for the host to read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class Screen
    {
        public static bool fullScreen { get; set; } = true;
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }

        internal static void Reset() { SetResolution(1920, 1080, true); }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        internal static void Reset() { visible = true; }
    }

    public static class Application
    {
        static string dataPath;

        // Host-settable; by default one fixed folder per user, as the engine's is per product, so what
        // one run saves the next run reads. Created on demand; Reset keeps it.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
                    dataPath = Path.Combine(home.Length > 0 ? home : Path.GetTempPath(), "game-data");
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static string version => "1.0";

        public static event Func<bool> wantsToQuit;

        // Host-readable records.
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static bool QuitRequested { get; set; }

        public static void OpenURL(string url) { OpenedUrls.Add(url); }

        public static void Quit()
        {
            bool quit = true;
            if (wantsToQuit != null)
                foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
                    if (!handler()) quit = false;
            if (quit) QuitRequested = true;
        }

        internal static void Reset()
        {
            wantsToQuit = null;
            OpenedUrls.Clear();
            QuitRequested = false;
        }
    }

    public static class Debug
    {
        // Host-readable: every line written, in order, as printed ("[Log] ...", "[Warning] ...", "[Error] ...",
        // "[Exception] ..." for what a script's message or coroutine threw).
        public static List<string> Logs { get; } = new List<string>();

        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }

        // The script's frames only, as the engine prints them, not the host's that called it.
        internal static void Exception(System.Exception e)
        {
            var frames = (e.StackTrace ?? "").Split('\n').TakeWhile(l => !l.Contains("InvokeStub_") && !l.Contains("System.Reflection.") && !l.Contains("UnityEngine.World."));
            Write("Exception", e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", frames));
        }

        static void Write(string kind, object message)
        {
            string line = "[" + kind + "] " + (message == null ? "Null" : message.ToString());
            Logs.Add(line);
            Console.Out.WriteLine(line);
        }

        internal static void Reset() { Logs.Clear(); }
    }
}
