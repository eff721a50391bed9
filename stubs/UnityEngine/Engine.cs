// Stand-in for the Unity engine, not Unity's own code: the frame, time, keys and scene loading.
// Engine is no Unity class: it is what the engine's player does, for the host (example/, tests/).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>
        /// The name of the scene last loaded.
        /// </summary>
        public static string sceneName { get; internal set; }

        /// <summary>
        /// Names of the clips played, in order; the host empties it when it has shown them.
        /// </summary>
        public static readonly List<string> sounds = new List<string>();

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Takes a new object out of the scene: it is neither updated nor drawn, and Instantiate
        /// copies it in.
        /// </summary>
        public static void MakePrefab(GameObject prefab)
        {
            roots.Remove(prefab);
        }

        /// <summary>
        /// Every active object in the scene, parents before their children.
        /// </summary>
        public static List<GameObject> ActiveObjects()
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject root in roots)
            {
                Collect(root.transform, found);
            }
            return found;
        }

        static void Collect(Transform transform, List<GameObject> found)
        {
            if (transform.gameObject.active)
            {
                found.Add(transform.gameObject);
                foreach (Transform child in transform.children)
                {
                    Collect(child, found);
                }
            }
        }

        /// <summary>
        /// One frame of the given length in seconds with these keys held: Start for each script
        /// not yet started, then Update for each, on the active objects.
        /// </summary>
        public static void RunFrame(float length, params KeyCode[] held)
        {
            Input.before = Input.held;
            Input.held = held;
            Time.deltaTime = length * Time.timeScale;
            Time.timeSinceLevelLoad += Time.deltaTime;

            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject gameObject in ActiveObjects())
            {
                foreach (Component component in gameObject.components)
                {
                    if (component is MonoBehaviour script)
                    {
                        scripts.Add(script);
                    }
                }
            }
            foreach (MonoBehaviour script in scripts)
            {
                if (!script.started)
                {
                    script.started = true;
                    script.Call("Start");
                }
            }
            foreach (MonoBehaviour script in scripts)
            {
                script.Call("Update");
            }
        }
    }

    public static class Time
    {
        public static float timeScale = 1;

        /// <summary>
        /// The frame's length times timeScale.
        /// </summary>
        public static float deltaTime { get; internal set; }

        public static float timeSinceLevelLoad { get; internal set; }
    }

    public enum KeyCode
    {
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow
    }

    public static class Input
    {
        internal static KeyCode[] held = new KeyCode[0];
        internal static KeyCode[] before = new KeyCode[0];

        public static bool GetKey(KeyCode key)
        {
            return Array.IndexOf(held, key) >= 0;
        }

        /// <summary>
        /// True only in the first frame the key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return GetKey(key) && Array.IndexOf(before, key) < 0;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Takes every object not kept by DontDestroyOnLoad out of the scene, restarts
        /// timeSinceLevelLoad and builds the scene with the builder registered under its name.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.roots.RemoveAll(root => !root.kept);
            Time.timeSinceLevelLoad = 0;
            Engine.sceneName = sceneName;
            Engine.scenes[sceneName]();
        }
    }
}
