// Stand-in for Unity's player loop, time, scenes, application and console, not Unity's code; kept plain.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the frames that Unity's player would run.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float wait;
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
                if (behaviour && behaviour.started && behaviour.gameObject.activeInHierarchy)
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
                else if ((routine.wait -= Time.deltaTime) <= 0)
                {
                    Advance(routine);
                }
            }
            SceneManagement.SceneManager.LoadPending();
        }

        // The components of type T on active objects.
        internal static List<T> Components<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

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
            if (more)
            {
                routine.wait = (routine.steps.Current as WaitForSeconds)?.seconds ?? 0;
            }
            else
            {
                routines.Remove(routine);
            }
        }

        // As in Unity's console, an exception in a message is printed and the frame goes on.
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception error = e is TargetInvocationException ? e.InnerException : e;
                Console.WriteLine($"{error.GetType().Name}: {error.Message}");
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        // Nothing is drawn: there is no renderer.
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
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> build = new List<(string name, Action build)>();
        static int pending = -1;
        static Scene active;

        public static void AddToBuild(string sceneName, Action build) => SceneManager.build.Add((sceneName, build));

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadScene(build.FindIndex(s => s.name == sceneName));

        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static Scene GetActiveScene() => active;

        // At the end of the frame: every object goes, then the scene's build action makes its own.
        internal static void LoadPending()
        {
            if (pending < 0)
            {
                return;
            }
            (string name, Action makeScene) = build[pending];
            pending = -1;
            foreach (GameObject o in Engine.objects)
            {
                o.destroyed = true;
            }
            Engine.objects.Clear();
            Engine.routines.Clear();
            Physics.touching.Clear();
            active = new Scene { name = name };
            makeScene();
            Console.WriteLine($"[scene] {name}");
        }
    }
}
