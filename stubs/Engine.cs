// Stand-in for Unity's player loop, scenes, audio and camera; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
        }

        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            List<Routine> running = routines.ToList();
            foreach (MonoBehaviour behaviour in Components<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start", null);
            }
            if (Time.deltaTime > 0)
            {
                Physics.Step();
            }
            foreach (MonoBehaviour behaviour in Components<MonoBehaviour>())
            {
                if (behaviour && behaviour.started)
                {
                    behaviour.Send("Update", null);
                }
            }
            foreach (Routine routine in running)
            {
                if (!routine.owner || !routine.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(routine);
                }
                else if (!(routine.steps.Current is WaitForSeconds wait && (wait.seconds -= Time.deltaTime) > 0))
                {
                    Advance(routine);
                }
            }
            SceneManagement.SceneManager.LoadPending();
        }

        internal static List<T> Components<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        /// <summary>
        /// Unity refuses to start a coroutine on an inactive object; this stub runs its first step
        /// regardless.
        /// </summary>
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine routine = new Routine { owner = owner, steps = steps };
            routines.Add(routine);
            Advance(routine);
        }

        static void Advance(Routine routine)
        {
            bool more = false;
            Guard(() => more = routine.steps.MoveNext());
            if (!more)
            {
                routines.Remove(routine);
            }
        }

        // As in Unity's console, an exception is printed and the frame goes on.
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception error = e.GetBaseException();
                Console.WriteLine($"{error.GetType().Name}: {error.Message}");
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Only raises quitting; the process keeps running, whereas a Unity player would close.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"[sound] {clip?.name}");
    }

    public class Camera : Component
    {
        public float fieldOfView = 60;
        public int pixelWidth = 1920, pixelHeight = 1080;

        /// <summary>
        /// Unity's Camera.main needs the MainCamera tag; here the first active camera is returned,
        /// whatever its tag.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        // Looks along its local z, the screen centre at half its pixel width and height.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float focal = pixelHeight / 2f / MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(pixelWidth / 2f + focal * local.x / local.z, pixelHeight / 2f + focal * local.y / local.z, local.z);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void DrawRay(Vector3 start, Vector3 direction, Color color, float duration)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string name, Action build)>();
        static int pending = -1;
        static Scene active;

        public static void AddToBuild(string sceneName, Action build) => scenes.Add((sceneName, build));

        /// <summary>
        /// An unregistered name gives index -1, and loading silently does nothing; Unity logs an
        /// error instead.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadScene(scenes.FindIndex(s => s.name == sceneName));

        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static Scene GetActiveScene() => active;

        // Every object goes and the scene's build action makes its own.
        internal static void LoadPending()
        {
            if (pending < 0)
            {
                return;
            }
            active = new Scene { name = scenes[pending].name };
            Action build = scenes[pending].build;
            pending = -1;
            // Old objects are only marked destroyed; unlike Unity, no OnDisable or OnDestroy is
            // sent.
            Engine.objects.ForEach(o => o.destroyed = true);
            Engine.objects.Clear();
            Engine.routines.Clear();
            Physics.touching.Clear();
            build();
            Console.WriteLine($"[scene] {active.name}");
        }
    }
}
