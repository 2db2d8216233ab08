// Stand-in for the Unity engine: the loaded scene and its frame loop. This class is the stand-in's
// own; the host program drives it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class World
    {
        private const double FixedStep = 0.02;
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<MonoBehaviour> asleep = new List<MonoBehaviour>();
        private static readonly List<Coroutine> waiting = new List<Coroutine>();
        private static double unsimulated;

        /// <summary>Seconds since the scene was loaded, as of the current frame's start.</summary>
        public static double time { get; private set; }

        /// <summary>Empties the world for a new scene.</summary>
        public static void Clear()
        {
            components.Clear();
            asleep.Clear();
            waiting.Clear();
            Physics2D.ignored.Clear();
            Physics2D.contacts.Clear();
            time = 0;
            unsimulated = 0;
        }

        internal static void Add(Component component)
        {
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                asleep.Add(behaviour);
            }
        }

        internal static List<T> All<T>() => components.OfType<T>().ToList();

        /// <summary>Runs one frame: new behaviours wake, fixed steps catch up with the time, then
        /// coroutines resume and LateUpdate runs.</summary>
        public static void Frame()
        {
            List<MonoBehaviour> woken = new List<MonoBehaviour>(asleep);
            asleep.Clear();
            woken.ForEach(behaviour => Send(behaviour, "Awake"));
            woken.ForEach(behaviour => Send(behaviour, "Start"));

            double length = Application.targetFrameRate > 0 ? 1.0 / Application.targetFrameRate : FixedStep;
            time += length;
            for (unsimulated += length; unsimulated > FixedStep - 1e-9; unsimulated -= FixedStep)
            {
                Time.deltaTime = (float)FixedStep;
                Behaviours().ForEach(behaviour => Send(behaviour, "FixedUpdate"));
                Physics2D.Step((float)FixedStep);
            }
            Time.deltaTime = (float)length;
            Resume(false);
            Behaviours().ForEach(behaviour => Send(behaviour, "LateUpdate"));
            Resume(true);
        }

        private static List<MonoBehaviour> Behaviours() => All<MonoBehaviour>().Where(behaviour => behaviour.enabled).ToList();

        /// <summary>Calls the named message, private ones too, on the behaviours that have it.</summary>
        internal static void Send(object target, string message, params object[] args)
        {
            if (target is GameObject gameObject)
            {
                foreach (MonoBehaviour behaviour in gameObject.Components.OfType<MonoBehaviour>().ToList())
                {
                    Send(behaviour, message, args);
                }
                return;
            }
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null && method.GetParameters().Length == args.Length)
            {
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }

        /// <summary>Runs the routine at once up to its first yield.</summary>
        internal static Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            if (routine.MoveNext())
            {
                waiting.Add(coroutine);
            }
            return coroutine;
        }

        // Resumes, oldest first, the coroutines whose wait is over: at the end of the frame those
        // waiting on WaitForEndOfFrame, before it the others.
        private static void Resume(bool endOfFrame)
        {
            foreach (Coroutine coroutine in waiting.ToList())
            {
                object wait = coroutine.routine.Current;
                bool ready = wait switch
                {
                    WaitForEndOfFrame => endOfFrame,
                    WaitForSeconds seconds => !endOfFrame && time >= seconds.until - 1e-6,
                    WaitUntil until => !endOfFrame && until.predicate(),
                    _ => !endOfFrame
                };
                if (ready && !coroutine.routine.MoveNext())
                {
                    waiting.Remove(coroutine);
                }
            }
        }
    }
}
