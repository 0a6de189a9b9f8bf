// Stand-in for the engine's scene management (UnityEngine.SceneManagement): scenes are registered
// by the host as builder callbacks (AddScene); a load completes at the end of the frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string n;
        internal int i;
        public string name => n;
        public int buildIndex => i;
        /// <summary>
        /// Scenes compare by name here, so two loads of the same scene count as equal. The engine
        /// compares each loaded scene by its own handle instead.
        /// </summary>
        public static bool operator ==(Scene a, Scene b) => a.n == b.n;
        public static bool operator !=(Scene a, Scene b) => a.n != b.n;
        public override bool Equals(object o) => o is Scene s && s.n == n;
        public override int GetHashCode() => n?.GetHashCode() ?? 0;
    }

    public class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static Scene active = new Scene { n = "", i = -1 };
        static int pending = -1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        // Host-side: registers a scene; its build index is the order added.
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => LoadScene(scenes.FindIndex(s => s.name == sceneName), sceneName);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, "#" + sceneBuildIndex);

        static void LoadScene(int index, string label)
        {
            if (index < 0 || index >= scenes.Count) Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings.");
            else pending = index;
        }

        internal static void Finish()
        {
            if (pending < 0) return;
            int index = pending;
            pending = -1;
            var old = active;
            foreach (var g in World.objects.ToArray())
                if (g.tr.p == null && !g.keep) World.Kill(g);
            sceneUnloaded?.Invoke(old);
            scenes[index].build?.Invoke();
            active = new Scene { n = scenes[index].name, i = index };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            scenes.Clear();
            active = new Scene { n = "", i = -1 };
            pending = -1;
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
