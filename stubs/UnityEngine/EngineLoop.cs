// Stand-in for the 2D game engine, which can't be had here: the frame loop, scene loading and the
// trace that takes the place of the screen and the speakers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static int frame { get; private set; }
        public static TextWriter trace = Console.Out;
        public static string scene { get; private set; }
        public static int loads { get; private set; }
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static string pendingScene;

        /// <summary>One line of what a screen or a speaker would show or play, with the frame number.</summary>
        public static void Trace(string line)
        {
            trace.WriteLine(frame + " " + line.Replace("\n", "\\n"));
        }

        internal static string Num(float v)
        {
            return v.ToString("0.###", CultureInfo.InvariantCulture);
        }

        /// <summary>Forgets every object and starts the count of frames again.</summary>
        public static void Reset()
        {
            objects = new List<GameObject>();
            behaviours = new List<MonoBehaviour>();
            destroyQueue = new List<Object>();
            pendingScene = null;
            scene = null;
            frame = 0;
        }

        /// <summary>Destroys every object not kept by DontDestroyOnLoad, then builds the scene from the table.</summary>
        public static void Load(string name)
        {
            foreach (GameObject go in objects)
            {
                if (go.transform.parent == null && !go.kept) go.MarkDestroyed();
            }
            Sweep();
            scene = name;
            loads++;
            Trace("scene " + name);
            SceneManagement.SceneManager.scenes[name]();
        }

        /// <summary>Runs one frame: Start where due, every Update, then destroys and a scene load.</summary>
        public static void Step()
        {
            frame++;
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && Runs(mb))
                {
                    mb.started = true;
                    mb.start?.Invoke();
                }
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && Runs(mb)) mb.update?.Invoke();
            }
            foreach (Object o in destroyQueue) ((GameObject)o).MarkDestroyed();
            destroyQueue.Clear();
            Sweep();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                Load(name);
            }
        }

        /// <summary>Whether an object of that name is in the scene, without making one.</summary>
        public static bool Has(string name)
        {
            return objects.Exists(go => !go.destroyed && go.name == name);
        }

        /// <summary>Enabled components of type T on active objects, in the order the objects were made.</summary>
        internal static IEnumerable<T> Live<T>() where T : Behaviour
        {
            foreach (GameObject go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is T t && t.enabled) yield return t;
                }
            }
        }

        private static bool Runs(MonoBehaviour mb)
        {
            return mb.enabled && !mb.gameObject.destroyed && mb.gameObject.activeInHierarchy;
        }

        private static void Sweep()
        {
            foreach (GameObject go in objects)
            {
                if (go.destroyed && go.transform.parent != null && !go.transform.parent.gameObject.destroyed) go.transform.parent = null;
            }
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(mb => mb.gameObject.destroyed);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The build's scenes: the host fills it with what each scene holds.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            EngineLoop.pendingScene = sceneName;
        }
    }
}
