// Stands in for Unity's player loop and scene loading: the host-facing calls (frames, keys, levels, prefabs) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host drives frames through Update, which gives each script Awake once, then Start, then
    /// Update, and then resumes coroutines; levels and prefabs are builders and component lists the
    /// host registers, and Reset destroys every object and clears this state.
    /// </summary>
    public static class Engine
    {
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "slgsanguo");
        public static bool QuitRequested { get; internal set; }

        internal static List<Component> all = new List<Component>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static HashSet<KeyCode> keysPending = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        internal static Dictionary<string, Action> levels = new Dictionary<string, Action>();
        internal static Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>();
        internal static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        internal static bool assetMode;
        internal static int frame;
        internal static double clock;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>
        /// Only Awake, Start and Update are sent here, with no OnEnable, OnDisable, LateUpdate,
        /// FixedUpdate or OnDestroy, all of which Unity also sends.
        /// </summary>
        public static void Update(float deltaTime)
        {
            frame++;
            clock += deltaTime;
            Time.deltaTime = deltaTime;
            keysDown = keysPending;
            keysPending = new HashSet<KeyCode>();
            all.RemoveAll(c => c.destroyed);
            Component[] snapshot = all.ToArray();
            foreach (Component c in snapshot)
            {
                if (!c.destroyed && c.gameObject.activeInHierarchy)
                {
                    Awake(c);
                }
            }
            foreach (Component c in snapshot)
            {
                if (c is MonoBehaviour mb && !c.started && Runs(mb))
                {
                    c.started = true;
                    Send(c, "Start");
                }
            }
            foreach (Component c in snapshot)
            {
                if (c is MonoBehaviour mb && c.started && Runs(mb))
                {
                    Send(c, "Update");
                }
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.lastFrame != frame)
                {
                    co.Step();
                }
            }
            coroutines.RemoveAll(co => co.done);
            keysDown.Clear();
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        public static void PressKey(KeyCode key)
        {
            keysPending.Add(key);
        }

        public static void RegisterLevel(string name, Action build)
        {
            levels[name] = build;
        }

        public static void RegisterPrefab(string path, params Type[] components)
        {
            prefabs[path] = components;
        }

        public static List<T> FindAll<T>() where T : Component
        {
            return all.Where(c => !c.destroyed).OfType<T>().ToList();
        }

        public static void Reset()
        {
            foreach (Component c in all.ToArray())
            {
                Object.Destroy(c.gameObject);
            }
            all.Clear();
            coroutines.Clear();
            levels.Clear();
            prefabs.Clear();
            loaded.Clear();
            keysPending.Clear();
            keysDown.Clear();
            QuitRequested = false;
            PlayerPrefs.prefs = null;
        }

        internal static GameObject MakeAsset(string name, IEnumerable<Type> types)
        {
            bool was = assetMode;
            assetMode = true;
            try
            {
                GameObject go = new GameObject(name);
                foreach (Type t in types)
                {
                    go.AddComponent(t);
                }
                return go;
            }
            finally
            {
                assetMode = was;
            }
        }

        internal static void Awake(Component c)
        {
            if (!c.awoken && !c.destroyed && !c.gameObject.isAsset && c is MonoBehaviour)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
        }

        static void Send(Component c, string message)
        {
            MethodInfo m = FindMethod(c.GetType(), message, 0);
            if (m != null)
            {
                Invoke(c, m, null);
            }
        }

        // A script's exception is printed and the frame goes on, as in Unity.
        internal static void Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("[exception] " + e.InnerException);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
                }
                methods[key] = found;
            }
            return found;
        }

        // The scene stand-in: null public fields of GameObject/Transform/component type get a child named after the field.
        internal static void Fill(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(c);
                if (ft.IsArray && Fillable(ft.GetElementType()))
                {
                    Array array = (Array)value;
                    if (array == null || array.Length == 0)
                    {
                        array = Array.CreateInstance(ft.GetElementType(), 4);
                        f.SetValue(c, array);
                    }
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (array.GetValue(i) == null)
                        {
                            array.SetValue(MakeChild(c, ft.GetElementType(), f.Name + i), i);
                        }
                    }
                }
                else if (value == null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Fillable(ft.GetGenericArguments()[0]))
                {
                    IList list = (IList)Activator.CreateInstance(ft);
                    list.Add(MakeChild(c, ft.GetGenericArguments()[0], f.Name + "0"));
                    f.SetValue(c, list);
                }
                else if (value == null && Fillable(ft))
                {
                    f.SetValue(c, MakeChild(c, ft, f.Name));
                }
            }
        }

        static bool Fillable(Type t)
        {
            return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
        }

        static object MakeChild(Component owner, Type type, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = owner.transform;
            if (type == typeof(GameObject))
            {
                return go;
            }
            return type == typeof(Transform) ? go.transform : go.AddComponent(type);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal bool done;
        internal int lastFrame;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        // Resumes when what it waits for is over; nested enumerators run to their end first.
        internal void Step()
        {
            // Only a destroyed owner ends the coroutine here; Unity also stops it when the owner's
            // object is deactivated.
            if (!owner)
            {
                done = true;
                return;
            }
            if (waitingFor is WWW www && !www.isDone || waitingFor is WaitForSeconds && Engine.clock + 1e-6 < resumeAt)
            {
                return;
            }
            lastFrame = Engine.frame;
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator e = stack.Peek();
                    if (!e.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    // A yielded Coroutine is not waited on here: it counts as a one-frame wait,
                    // while Unity resumes only after that coroutine ends.
                    waitingFor = e.Current;
                    if (waitingFor is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    if (waitingFor is WaitForSeconds wait)
                    {
                        resumeAt = Engine.clock + wait.seconds;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[exception] " + e);
            }
            done = true;
        }
    }
}
