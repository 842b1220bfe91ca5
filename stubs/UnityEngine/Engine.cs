// Stand-in for the Unity engine: the host API (scene, prefabs, frame loop), time, input, cursor, log, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking;

namespace UnityEngine
{
    public static class Engine
    {
        sealed class Invocation { public MonoBehaviour owner; public string name; public double due; public float rate; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static int frame;
        static double now, accrued;
        static List<(Object obj, double due)> destroys = new List<(Object, double)>();
        static List<Invocation> invokes = new List<Invocation>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static int ErrorCount { get; internal set; }
        public static List<string> Log { get; } = new List<string>();

        internal static IEnumerable<GameObject> SceneObjects => objects.Where(g => !g.IsAsset).ToList();

        public static GameObject CreatePrefab(string name) => new GameObject(name) { prefab = true };

        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            destroys.Clear();
            invokes.Clear();
            coroutines.Clear();
            frame = 0;
            now = accrued = 0;
            Time.time = Time.deltaTime = 0f;
            Input.Clear();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            ErrorCount = 0;
            Log.Clear();
            NetworkServer.Reset();
            Random.rng = new System.Random(1);
            Physics.ResetState();
        }

        public static void Run(float _seconds, float _deltaTime = 1 / 60f)
        {
            int n = (int)Math.Ceiling(_seconds / _deltaTime - 1e-4);
            for (int i = 0; i < n; i++) Step(_deltaTime);
        }

        public static void Step(float _deltaTime)
        {
            frame++;
            now += _deltaTime;
            accrued += _deltaTime;
            // Time.time keeps this frame's value through the FixedUpdate loop below, unlike Unity,
            // where reading it inside FixedUpdate gives the fixed-step time.
            Time.time = (float)now;
            while (accrued >= Time.fixedDeltaTime - 1e-6)
            {
                accrued -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                SendAll("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.deltaTime = _deltaTime;
            RunStarts();
            SendAll("Update");
            foreach (Invocation i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || i.due > now + 1e-6) continue;
                if (i.rate > 0f) i.due += i.rate; else invokes.Remove(i);
                Send(i.owner, i.name);
            }
            foreach (Coroutine c in coroutines.ToArray())
                if (coroutines.Contains(c) && c.frame < frame && c.due <= now + 1e-6) Advance(c);
            SendAll("LateUpdate");
            // OnAnimatorIK is sent every frame with layer 0 to each started behaviour whose object
            // has an enabled Animator, unlike Unity, which calls it only for layers with IK Pass
            // turned on.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && mb.started && mb.GetComponent<Animator>() is Animator a && a.enabled) Send(mb, "OnAnimatorIK", 0);
            for (int k; (k = destroys.FindIndex(d => d.due <= now + 1e-6)) >= 0;)
            {
                Object o = destroys[k].obj;
                destroys.RemoveAt(k);
                DestroyNow(o);
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && !mb.started) { mb.started = true; Send(mb, "Start"); }
        }

        static void SendAll(string _message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.live && mb.started) Send(mb, _message);
        }

        static MethodInfo Method(Type _type, string _name)
        {
            if (methods.TryGetValue((_type, _name), out MethodInfo m)) return m;
            for (Type t = _type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == _name && x.GetParameters().Length <= 1);
            return methods[(_type, _name)] = m;
        }

        internal static void Send(MonoBehaviour mb, string _message, object _arg = null)
        {
            MethodInfo m = Method(mb.GetType(), _message);
            if (m == null) return;
            try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { _arg }); }
            catch (Exception e) { LogException(e is TargetInvocationException t ? t.InnerException : e); }
        }

        internal static void LogException(Exception e)
        {
            ErrorCount++;
            Log.Add(e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        // Awake once when first active in the hierarchy, then OnEnable / OnDisable as the behaviour goes live or not.
        internal static void Sync(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (mb.go.activeInHierarchy && !mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            bool on = mb.go.activeInHierarchy && mb._enabled && !mb.dying && !mb.destroyed;
            if (on && !mb.live) { mb.live = true; Send(mb, "OnEnable"); }
            else if (!on && mb.live) { mb.live = false; Send(mb, "OnDisable"); }
            if (!mb.go.activeInHierarchy) coroutines.RemoveAll(c => c.owner == (object)mb);
        }

        internal static void Refresh(GameObject g)
        {
            foreach (GameObject o in Tree(g).ToList())
                foreach (MonoBehaviour mb in o.components.OfType<MonoBehaviour>().ToArray()) Sync(mb);
        }

        static IEnumerable<GameObject> Tree(GameObject g)
            => new[] { g }.Concat(g.transform.children.ToArray().SelectMany(t => Tree(t.go)));

        internal static void Destroy(Object obj, float t)
        {
            // Any object is queued here, but when its time comes a Transform is skipped silently,
            // unlike Unity, which logs an error for destroying a Transform.
            if (obj != null) destroys.Add((obj, now + t));
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                g.dying = true;
                Refresh(g);
                g.transform._parent?.children.Remove(g.transform);
                foreach (GameObject d in Tree(g).ToList())
                {
                    foreach (Component c in d.components) Remove(c);
                    d.destroyed = true;
                    objects.Remove(d);
                }
            }
            else if (o is Component c && !(c is Transform))
            {
                c.dying = true;
                if (c is MonoBehaviour mb) Sync(mb);
                c.go.components.Remove(c);
                Remove(c);
            }
            else if (!(o is Transform)) o.destroyed = true;
        }

        static void Remove(Component c)
        {
            c.destroyed = true;
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Remove(mb);
            invokes.RemoveAll(i => i.owner == (object)mb);
            coroutines.RemoveAll(r => r.owner == (object)mb);
        }

        internal static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = Clone(src, null, map);
            root.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> p in map)
                if (p.Key is Component c && !(c is Transform)) CopyFields(c, (Component)p.Value, map);
            root.transform.position = position;
            root.transform.rotation = rotation;
            Refresh(root);
            return (T)map[original];
        }

        static GameObject Clone(GameObject s, Transform _parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(s.name) { tag = s.tag, layer = s.layer, _active = s.activeSelf };
            g.transform.localPosition = s.transform.localPosition;
            g.transform.localRotation = s.transform.localRotation;
            g.transform.localScale = s.transform.localScale;
            g.transform._parent = _parent;
            _parent?.children.Add(g.transform);
            map[s] = g;
            map[s.transform] = g.transform;
            foreach (Component c in s.components.Where(c => !(c is Transform)))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
            }
            foreach (Transform ch in s.transform.children.ToArray()) Clone(ch.go, g.transform, map);
            return g;
        }

        // Engine state is copied whole; a script's public and [SerializeField] fields are copied, references into
        // the copied hierarchy (also in arrays) pointing at their copies; other fields keep their initializers.
        static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
        {
            for (Type t = s.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    if (t.Assembly != typeof(Object).Assembly && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    // A non-array reference field other than string, such as a public List, is
                    // skipped below and keeps its initializer, unlike Unity, which copies
                    // serializable lists and classes on Instantiate.
                    object v = f.GetValue(s);
                    if (v is Object o) v = map.TryGetValue(o, out Object m) ? m : o;
                    else if (v is Array a)
                    {
                        Array n = (Array)a.Clone();
                        for (int i = 0; i < n.Length; i++)
                            if (n.GetValue(i) is Object e && map.TryGetValue(e, out Object m2)) n.SetValue(m2, i);
                        v = n;
                    }
                    else if (v != null && !(v is string) && !f.FieldType.IsValueType) continue;
                    f.SetValue(d, v);
                }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (!more) { coroutines.Remove(c); return; }
            c.frame = frame;
            // Any yielded value other than WaitForSeconds, including a Coroutine or a nested
            // IEnumerator, only waits until the next frame, unlike Unity, which waits for a
            // yielded coroutine to finish.
            c.due = c.routine.Current is WaitForSeconds w ? now + w.seconds : now;
        }

        internal static void Invoke(MonoBehaviour mb, string _name, float _time, float _rate)
        {
            if (Method(mb.GetType(), _name) == null)
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + _name + " couldn't be called.");
            else
                invokes.Add(new Invocation { owner = mb, name = _name, due = now + _time, rate = _rate });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string _name) => invokes.RemoveAll(i => i.owner == (object)mb && i.name == _name);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double due;
        internal int frame;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 and read-only here, unlike Unity, where fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Input
    {
        static Dictionary<string, int> held = new Dictionary<string, int>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();

        static void Set(string _key, bool _held)
        {
            if (!_held) held.Remove(_key);
            else if (!held.ContainsKey(_key)) held[_key] = Engine.frame + 1;
        }

        static bool Down(string _key) => held.TryGetValue(_key, out int f) && f == Engine.frame;

        internal static void Clear() { held.Clear(); axes.Clear(); }

        public static void SetButton(string buttonName, bool held) => Set("b" + buttonName, held);
        public static void SetKey(KeyCode key, bool held) => Set("k" + key, held);
        public static void SetMouseButton(int button, bool held) => Set("m" + button, held);
        public static void SetAxisRaw(string axisName, float value) => axes[axisName] = value;

        /// <summary>
        /// An undefined button name simply reads as false here, unlike Unity, which throws an
        /// ArgumentException for a button that is not set up in the input settings.
        /// </summary>
        public static bool GetButton(string buttonName) => held.ContainsKey("b" + buttonName);
        public static bool GetButtonDown(string buttonName) => Down("b" + buttonName);
        public static bool GetKey(KeyCode key) => held.ContainsKey("k" + key);
        public static bool GetKeyDown(KeyCode key) => Down("k" + key);
        public static bool GetMouseButton(int button) => held.ContainsKey("m" + button);
        /// <summary>
        /// An undefined axis reads as 0 here, unlike Unity, which throws an ArgumentException for
        /// an axis that is not set up.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            string s = message == null ? "Null" : message.ToString();
            Engine.Log.Add(s);
            Console.WriteLine(s);
        }

        public static void LogError(object message)
        {
            string s = message == null ? "Null" : message.ToString();
            Engine.ErrorCount++;
            Engine.Log.Add(s);
            Console.Error.WriteLine(s);
        }
    }
}
