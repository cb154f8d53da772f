// Stand-in for the Unity engine (not on these machines): its player loop, one frame at a time, drawing the active
// Texts on the console. Only what the scripts in src/ and the start need.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Builds a scene's objects by name, as the scene files would (set by the start).</summary>
        public static Action<string> sceneBuilder;
        public static readonly List<GameObject> scene = new List<GameObject>();
        public static bool quit;
        internal static string pendingScene;
        private static readonly List<Routine> routines = new List<Routine>();
        private static string shown = "";

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float wakeAt;
            public bool stopped;
        }

        public static void LoadScene(string name)
        {
            // Unity calls OnDisable and OnDestroy on the objects a load removes; this stub clears
            // them without calling anything.
            scene.Clear();
            routines.Clear();
            sceneBuilder(name);
        }

        /// <summary>One frame: the keys typed since the last one become its input, then Start, Update and the
        /// coroutines that are due run; a scene load asked for during the frame happens at its end.</summary>
        public static void Frame(string keys, float deltaTime)
        {
            Time.time += deltaTime;
            Input.BeginFrame(keys);
            var behaviours = Active().ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours)
            {
                Call(behaviour, "Update");
            }
            foreach (var routine in routines.Where(r => r.wakeAt <= Time.time).ToList())
            {
                if (!routine.stopped) Step(routine);
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
            Draw();
        }

        /// <summary>Runs the loop on the console until Application.Quit, Escape or the end of piped input.</summary>
        public static void Run(string firstScene)
        {
            var typed = new System.Collections.Concurrent.ConcurrentQueue<char>();
            if (Console.IsInputRedirected)
            {
                new Thread(() =>
                {
                    int c;
                    while ((c = Console.In.Read()) >= 0) typed.Enqueue((char)c);
                    typed.Enqueue('\x1b');
                }) { IsBackground = true }.Start();
            }
            LoadScene(firstScene);
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!quit)
            {
                while (!Console.IsInputRedirected && Console.KeyAvailable)
                {
                    var key = Console.ReadKey(true);
                    typed.Enqueue(key.Key == ConsoleKey.Backspace ? '\b' : key.KeyChar);
                }
                string keys = "";
                while (typed.TryDequeue(out char c)) keys += c == '\n' ? '\r' : c;
                if (keys.Contains('\x1b')) break;
                double now = clock.Elapsed.TotalSeconds;
                Frame(keys, (float)(now - last));
                last = now;
                Thread.Sleep(30);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var routine in routines.Where(r => r.owner == owner)) routine.stopped = true;
            routines.RemoveAll(r => r.owner == owner);
        }

        private static void Step(Routine routine)
        {
            bool more;
            try
            {
                more = routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                more = false;
            }
            if (!more || routine.stopped)
            {
                routines.Remove(routine);
                return;
            }
            // Any yielded value other than WaitForSeconds counts as no wait, so a nested routine
            // does not run and the caller resumes on the next pass, where Unity would wait for the
            // nested one to finish.
            routine.wakeAt = Time.time + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0);
        }

        private static void Call(MonoBehaviour behaviour, string message)
        {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        private static IEnumerable<MonoBehaviour> Active()
        {
            // Unity also skips disabled scripts and objects whose parent is inactive; this stub
            // has neither, so only activeSelf decides.
            return scene.Where(o => o.activeSelf).SelectMany(o => o.components);
        }

        private static void Draw()
        {
            string screen = string.Join("\n", Active().OfType<UI.Text>().Select(t => t.text));
            if (screen == shown) return;
            shown = screen;
            if (Console.IsOutputRedirected) Console.WriteLine();
            else Console.Clear();
            Console.WriteLine(screen);
        }
    }
}
