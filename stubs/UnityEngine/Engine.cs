// Stand-in for the Unity engine: the player loop, which the host drives one frame at a time, with
// coroutines, scene loads and the application's settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        /// <summary>The host's builder for each scene, making the objects that the scene holds.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        /// <summary>Set by Application.Quit; it ends the host's loop.</summary>
        public static bool quit;
        internal static readonly List<Object> destroys = new List<Object>();
        internal static string nextScene;
        static readonly List<Routine> routines = new List<Routine>();
        static int frameCount;

        public static void Reset()
        {
            objects.Clear();
            scenes.Clear();
            destroys.Clear();
            routines.Clear();
            quit = false;
            nextScene = null;
            frameCount = 0;
            Time.time = 0;
            string platform = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
            Application.platform = platform == null ? RuntimePlatform.OSXEditor : Enum.Parse<RuntimePlatform>(platform);
            Application.streamingAssetsPath = Environment.GetEnvironmentVariable("STREAMING_ASSETS")
                ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        }

        /// <summary>
        /// One frame: Start once for each active behaviour not yet started, Update, the coroutines
        /// that are due, then the pending Destroys and scene load.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> waiting;
            while ((waiting = Behaviours().Where(b => !b.started).ToList()).Count > 0)
                foreach (MonoBehaviour behaviour in waiting.Where(b => b.gameObject.activeInHierarchy))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.gameObject.activeInHierarchy))
                Call(behaviour, "Update");
            foreach (Routine routine in routines.ToList())
                if (routine.Due()) Step(routine);
            foreach (GameObject gameObject in destroys.OfType<GameObject>().ToList())
                Remove(gameObject);
            destroys.Clear();
            if (nextScene == null) return;
            string scene = nextScene;
            nextScene = null;
            foreach (GameObject root in objects.Where(o => o.transform.parent == null && !o.kept).ToList())
                Remove(root);
            scenes[scene]();
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        }

        /// <summary>Calls a method without parameters by name, public or not, as Unity calls Start and inspector wiring.</summary>
        internal static void Call(Object target, string method)
        {
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (info != null) Run(() => info.Invoke(target, null));
        }

        /// <summary>An exception in a script is logged, and the frame goes on, as in Unity.</summary>
        internal static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError(e is TargetInvocationException ? e.InnerException : e); }
        }

        static void Remove(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform.children.ToList())
                Remove(child.gameObject);
            StopCoroutines(gameObject);
            gameObject.transform.SetParent(null);
            objects.Remove(gameObject);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        /// <summary>Drops the coroutines of the behaviours on gameObject and below it.</summary>
        internal static void StopCoroutines(GameObject gameObject)
        {
            foreach (Routine routine in routines.ToList())
                for (Transform t = routine.owner.transform; t != null; t = t.parent)
                    if (t == gameObject.transform)
                    {
                        routine.stopped = true;
                        routines.Remove(routine);
                        break;
                    }
        }

        static void Step(Routine routine)
        {
            bool more = false;
            Run(() => more = routine.body.MoveNext());
            if (!more || routine.stopped)
            {
                routines.Remove(routine);
                return;
            }
            routine.frame = frameCount;
            routine.wait = routine.body.Current;
            if (routine.wait is WaitForSeconds wait) routine.until = Time.time + wait.seconds;
        }

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public float until;
            public int frame;
            public bool stopped;

            /// <summary>WaitForSeconds waits in game time, a request until it is done, anything else a frame.</summary>
            public bool Due()
            {
                if (stopped || frame == frameCount) return false;
                if (wait is WaitForSeconds) return Time.time >= until;
                return !(wait is AsyncOperation operation) || operation.isDone;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum RuntimePlatform { OSXEditor, Android, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        /// <summary>The setting UNITY_PLATFORM, OSXEditor when unset.</summary>
        public static RuntimePlatform platform { get; set; }
        /// <summary>The setting STREAMING_ASSETS, the StreamingAssets folder beside the program when unset.</summary>
        public static string streamingAssetsPath { get; set; }

        public static void Quit()
        {
            Engine.quit = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame, through the host's builder for the scene.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.nextScene = sceneName;
        }
    }
}
