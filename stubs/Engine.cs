// Stand-in for the Unity engine's own side, which the host (example/ and tests/) calls:
// it runs the frames, presses keys, loads serialized fields, registers scenes and clears all.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static HashSet<KeyCode> next = new HashSet<KeyCode>();
        static int frame;

        // The key is down for the next frame
        public static void Press(KeyCode key) => next.Add(key);

        public static void Register(string sceneName, Action build) => scenes[sceneName] = build;

        // Sets a field, [SerializeField] private ones too, as a scene load does
        public static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info == null) continue;
                info.SetValue(target, value);
                return;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        // Destroys everything at once, with no messages, and forgets the saved prefs
        public static void Clear()
        {
            foreach (var g in objects)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            coroutines.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            PlayerPrefs.floats.Clear();
        }

        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            down = next;
            next = new HashSet<KeyCode>();
            foreach (var b in Live<MonoBehaviour>().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in Live<Behaviour>().Where(b => b is not MonoBehaviour m || m.started)) Call(b, "Update");
            foreach (var c in coroutines.ToList())
                if (!c.stopped && frame >= c.frame && Time.time >= c.time - deltaTime / 2) Step(c);
            coroutines.RemoveAll(c => c.stopped);
            DG.Tweening.DOTween.Step(deltaTime);
            foreach (var b in Live<Behaviour>()) Call(b, "LateUpdate");
        }

        static IEnumerable<T> Live<T>() where T : Behaviour
        {
            // Only each object's own activeSelf is checked here, while Unity also skips Start,
            // Update and LateUpdate on a component whose parent object is inactive
            // (activeInHierarchy).
            foreach (var b in objects.SelectMany(g => g.components).OfType<T>().ToList())
                if (!b.destroyed && b.awake && b.enabled && b.gameObject.activeSelf) yield return b;
        }

        internal static void Wake(Component c)
        {
            if (!c.awake)
            {
                c.awake = true;
                Call(c, "Awake");
            }
            if (!c.destroyed && c is Behaviour b && b.enabled) Call(c, "OnEnable");
        }

        internal static bool Call(Component c, string method, object value = null)
        {
            var info = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info == null) return false;
            var args = info.GetParameters().Length == 0 ? null : new[] { value };
            // An exception thrown inside a message method goes straight out to whoever called
            // Frame or Call, while Unity logs it and goes on with the other scripts.
            info.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs to the next yield: null waits a frame, WaitForSeconds its time
        static void Step(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                c.stopped = true;
                return;
            }
            c.frame = frame + 1;
            c.time = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(which)) c.stopped = true;
        }
    }
}
