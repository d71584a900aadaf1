// Stand-in for the Unity player loop: object registry, lifecycle messages, coroutines, destruction, cloning,
// scene loading through registered builders, and the filling of serialized fields that scenes would deserialize.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<(Object obj, float time)> _pendingDestroy = new List<(Object, float)>();
        static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static string _pendingScene;
        static bool _building;
        static readonly List<MonoBehaviour> _sceneInstances = new List<MonoBehaviour>();

        // Number of entries given to every serialized array that the scene leaves empty.
        public const int SerializedArrayLength = 15;
        public static int FrameCount { get; private set; }
        public static string CurrentScene { get; private set; }
        public static bool QuitRequested { get; internal set; }

        public static IReadOnlyList<GameObject> Objects => _objects;

        public static void RegisterScene(string name, Action builder) { _sceneBuilders[name] = builder; }

        /// <summary>Destroys everything, clears static time and input state; used by the host before a run.</summary>
        public static void Reset()
        {
            foreach (var go in _objects.ToList()) DestroyNow(go);
            _objects.Clear();
            _pendingDestroy.Clear();
            _pendingScene = null;
            Time.Reset();
            Input.Reset();
            Random.InitState(1);
            QuitRequested = false;
            FrameCount = 0;
        }

        public static void LoadScene(string name)
        {
            if (!_sceneBuilders.TryGetValue(name, out var builder)) throw new ArgumentException("No scene named " + name);
            foreach (var go in _objects.Where(o => !o._destroyed && o.transform.parent == null && !o._dontDestroy).ToList()) DestroyNow(go);
            CurrentScene = name;
            _building = true;
            _sceneInstances.Clear();
            var before = new HashSet<GameObject>(_objects);
            try { builder(); }
            finally { _building = false; }
            var created = _objects.Where(o => !before.Contains(o)).ToList();
            foreach (var go in created) go._placeholder = true;
            foreach (var go in created) foreach (var mb in go._components.OfType<MonoBehaviour>()) _sceneInstances.Add(mb);
            foreach (var mb in _sceneInstances.ToList()) FillSerializedFields(mb);
            created = _objects.Where(o => !before.Contains(o)).ToList();
            foreach (var go in created) go._placeholder = true;
            foreach (var go in created.Where(g => g.transform.parent == null)) if (go.activeInHierarchy) OnBecameActive(go);
            Debug.Log("Scene loaded: " + name);
        }

        internal static void RequestScene(string name) { _pendingScene = name; }

        internal static void Register(GameObject go) { _objects.Add(go); }

        internal static Type Concrete(Type t)
        {
            if (t == typeof(Collider)) return typeof(BoxCollider);
            if (t == typeof(Renderer)) return typeof(MeshRenderer);
            if (t == typeof(UI.Graphic)) return typeof(UI.Image);
            return t;
        }

        static bool IsProjectType(Type t) => t.Assembly != typeof(Engine).Assembly;
        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && f.GetCustomAttribute<NonSerializedAttribute>() == null;

        /// <summary>Fills the serialized fields a scene or prefab would have set, where still empty.</summary>
        internal static void FillSerializedFields(Component c)
        {
            if (!(c is MonoBehaviour) || !IsProjectType(c.GetType())) return;
            for (Type t = c.GetType(); t != null && IsProjectType(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    object v = f.GetValue(c);
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) { if (v == null) f.SetValue(c, ""); continue; }
                    if (ft.IsArray)
                    {
                        Type et = ft.GetElementType();
                        if (v != null || !IsFillable(et)) continue;
                        // Unity deserializes a serialized array left empty in the scene as a
                        // zero-length array, but this stub gives it SerializedArrayLength entries,
                        // each a new placeholder.
                        var arr = Array.CreateInstance(et, SerializedArrayLength);
                        for (int i = 0; i < arr.Length; i++) arr.SetValue(MakeValue(c, et, f.Name + i, true), i);
                        f.SetValue(c, arr);
                        continue;
                    }
                    if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        if (v == null) f.SetValue(c, Activator.CreateInstance(ft));
                        continue;
                    }
                    if (v is Object o && o) continue;
                    if (v != null && !(v is Object)) continue;
                    // Unity leaves an unassigned reference field null, but this stub fills it with
                    // a placeholder. That is a new child object, one of its components, a blank
                    // asset, or an existing scene behaviour of the same type.
                    if (IsFillable(ft)) f.SetValue(c, MakeValue(c, ft, f.Name, false));
                }
            }
        }

        // Assets (materials, sprites, clips...) that a scene references are blank placeholders.
        static bool IsAsset(Type t) => typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && t != typeof(Object);

        static bool IsFillable(Type t) =>
            t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || IsAsset(t) ||
            (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.GetCustomAttribute<SerializableAttribute>() != null && IsProjectType(t));

        static object MakeValue(Component owner, Type t, string name, bool inArray)
        {
            if (!typeof(Object).IsAssignableFrom(t) || IsAsset(t)) return Activator.CreateInstance(t, true);
            if (typeof(MonoBehaviour).IsAssignableFrom(t) && IsProjectType(t) && !inArray)
            {
                var existing = _sceneInstances.FirstOrDefault(m => t.IsInstanceOfType(m) && !m._destroyed);
                if (existing != null) return existing;
            }
            var go = new GameObject(name, owner.gameObject._isAsset) { _placeholder = true };
            go.transform.SetParent(owner.transform, false);
            if (t == typeof(GameObject)) return go;
            if (t == typeof(Transform) || t == typeof(RectTransform)) return go.transform;
            var comp = go.AddComponent(Concrete(t));
            if (comp is MonoBehaviour mb && !inArray) _sceneInstances.Add(mb);
            return comp;
        }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (_methods.TryGetValue((t, name), out var m)) return m;
            for (Type b = t; b != null && m == null; b = b.BaseType)
                m = b.GetMethods(All | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            _methods[(t, name)] = m;
            return m;
        }

        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void OnComponentAdded(Component c)
        {
            if (_building) return;
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) AwakeBehaviour(mb);
        }

        static void AwakeBehaviour(MonoBehaviour mb)
        {
            if (mb._awakened || mb._destroyed) return;
            mb._awakened = true;
            Call(mb, "Awake");
            if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void OnBecameActive(GameObject go)
        {
            if (_building) return;
            foreach (var g in Hierarchy(go).Where(g => g.activeInHierarchy).ToList())
                foreach (var mb in g._components.OfType<MonoBehaviour>().ToList())
                {
                    if (!mb._awakened) AwakeBehaviour(mb);
                    else if (mb.enabled) Call(mb, "OnEnable");
                }
        }

        internal static void OnBecameInactive(GameObject go)
        {
            foreach (var g in Hierarchy(go).ToList())
                foreach (var mb in g._components.OfType<MonoBehaviour>().ToList())
                {
                    // Unity stops every coroutine of a behaviour whose object is deactivated.
                    foreach (var c in mb._coroutines) c._done = true;
                    if (mb._awakened && mb.enabled) Call(mb, "OnDisable");
                }
        }

        static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform._children.ToList())
                foreach (var g in Hierarchy(child.gameObject)) yield return g;
        }

        internal static void ScheduleDestroy(Object o, float t) { _pendingDestroy.Add((o, Time.time + t)); }

        internal static void DestroyNow(Object o)
        {
            if (o._destroyed) return;
            if (o is Component c)
            {
                // Unity refuses to destroy a Transform component, but this stub destroys the whole
                // game object instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb)
                {
                    foreach (var co in mb._coroutines) co._done = true;
                    if (mb._awakened) Call(mb, "OnDestroy");
                }
                c._destroyed = true;
                c.gameObject._components.Remove(c);
                return;
            }
            if (o is GameObject go)
            {
                foreach (var child in go.transform._children.ToList()) DestroyNow(child.gameObject);
                foreach (var comp in go._components.ToList())
                    if (comp is MonoBehaviour mb)
                    {
                        foreach (var co in mb._coroutines) co._done = true;
                        if (mb._awakened) Call(mb, "OnDestroy");
                        mb._destroyed = true;
                    }
                foreach (var comp in go._components) comp._destroyed = true;
                go.transform.parent?._children.Remove(go.transform);
                go._destroyed = true;
                _objects.Remove(go);
                return;
            }
            o._destroyed = true;
        }

        /// <summary>Clones a hierarchy with its components and their field values; references inside the clone are remapped.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = _building;
            _building = true;
            GameObject root;
            try
            {
                root = CloneObject(original, null, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component src && pair.Value is Component dst && !(src is Transform)) CopyFields(src, dst, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Transform st && pair.Value is Transform dt)
                    {
                        dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
                        if (st is RectTransform sr && dt is RectTransform dr) dr.sizeDelta = sr.sizeDelta;
                    }
                if (root._placeholder)
                    foreach (var go in Hierarchy(root).ToList())
                        foreach (var comp in go._components.ToList()) FillSerializedFields(comp);
            }
            finally { _building = wasBuilding; }
            root.name = original.name + "(Clone)";
            if (root.activeInHierarchy && !_building) OnBecameActive(root);
            return root;
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, _placeholder = src._placeholder, _activeSelf = src._activeSelf };
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var c in src._components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(go);
                go._components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform._children.ToList()) CloneObject(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool project = IsProjectType(src.GetType());
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || (project && IsProjectType(t) && !IsSerialized(f))) continue;
                    if (f.DeclaringType == typeof(MonoBehaviour) || f.DeclaringType == typeof(Object)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            // Unity's Instantiate copies an event's persistent listeners, but here the clone gets
            // a new, empty event.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType());
            if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) copy.Add(Remap(e, map));
                return copy;
            }
            return v;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var co = new Coroutine { _owner = owner, _root = routine, _name = name };
            if (routine == null) { co._done = true; return co; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co._done = true;
                return co;
            }
            co._stack.Push(routine);
            owner._coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co._done)
            {
                if (Engine.FrameCount < co._minFrame) return;
                if (co._waitUntil >= 0) { if (Time.time + 1e-5f < co._waitUntil) return; co._waitUntil = -1; }
                if (co._waitFor != null) { if (!co._waitFor._done) return; co._waitFor = null; }
                var e = co._stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co._done = true; return; }
                if (co._done) return;
                if (!moved)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0) { co._done = true; return; }
                    continue;
                }
                object y = e.Current;
                if (!(y is IEnumerator) && !(y is Coroutine)) co._minFrame = FrameCount + 1;
                if (y is WaitForSeconds w) { co._waitUntil = Time.time + w._seconds; return; }
                if (y is Coroutine other) { co._waitFor = other; continue; }
                if (y is IEnumerator nested) { co._stack.Push(nested); continue; }
                // Unity resumes a coroutine after an AsyncOperation only once the operation
                // completes, but here it resumes on the next frame. The requested scene is loaded
                // at the end of the current Frame.
                if (y is AsyncOperation) return;
                return; // null, numbers, WaitForEndOfFrame: resume next frame
            }
        }

        /// <summary>Runs one frame: Start, Update, coroutines, physics, late destroys and pending scene loads.</summary>
        public static void Frame()
        {
            FrameCount++;
            Time.Advance();
            var behaviours = _objects.Where(o => o.activeInHierarchy).SelectMany(o => o._components.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in behaviours)
                if (mb._awakened && !mb._started && mb.enabled && mb.gameObject.activeInHierarchy && !mb._destroyed) { mb._started = true; Call(mb, "Start"); }
            Physics.Step();
            foreach (var mb in behaviours)
                if (mb._started && mb.enabled && mb.gameObject.activeInHierarchy && !mb._destroyed) Call(mb, "Update");
            foreach (var mb in behaviours)
            {
                foreach (var co in mb._coroutines.ToList()) if (!co._done) Step(co);
                mb._coroutines.RemoveAll(c => c._done);
            }
            foreach (var mb in behaviours)
                if (mb._started && mb.enabled && mb.gameObject.activeInHierarchy && !mb._destroyed) Call(mb, "LateUpdate");
            foreach (var mb in _objects.Where(o => o.activeInHierarchy).SelectMany(o => o._components.OfType<MonoBehaviour>()).ToList())
                if (mb._started && mb.enabled && !mb._destroyed && FindMethod(mb.GetType(), "OnGUI") != null) Call(mb, "OnGUI");
            GUI.EndFrame();
            Input.EndFrame();
            foreach (var d in _pendingDestroy.Where(p => p.time <= Time.time + 1e-5f).ToList())
            {
                _pendingDestroy.Remove(d);
                DestroyNow(d.obj);
            }
            PlayerPrefs.Flush();
            if (_pendingScene != null)
            {
                string s = _pendingScene;
                _pendingScene = null;
                LoadScene(s);
            }
        }

        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.FixedFrame);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        public static IEnumerable<T> FindAll<T>() => _objects.Where(o => !o._destroyed).SelectMany(o => o._components).OfType<T>().ToList();
        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    public static class Time
    {
        public const float FixedFrame = 1f / 60f;
        public static float timeScale = 1f;
        public static float time { get; private set; }
        /// <summary>
        /// Unity measures the real length of each frame, but here every frame lasts exactly 1/60
        /// second times timeScale. So at scale 1, time reaches 1 after 60 frames.
        /// </summary>
        public static float deltaTime => FixedFrame * timeScale;
        public static float unscaledDeltaTime => FixedFrame;
        internal static void Advance() { time += deltaTime; }
        internal static void Reset() { time = 0; timeScale = 1; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate = 60;
        public static string bundleIdentifier = "com.example.jumpwarrior";
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Unity loads the scene over later frames and reports progress, but here the load is only
        /// requested and happens when the current Engine.Frame ends.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string name) { Engine.RequestScene(name); return new AsyncOperation(); }
        /// <summary>
        /// This only logs the URL, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// Unity closes the player, but here it logs, saves PlayerPrefs and sets QuitRequested,
        /// which stops Engine.RunSeconds.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); PlayerPrefs.Save(); Engine.QuitRequested = true; }
    }

    public enum KeyCode { None, Escape, Mouse0 }

    public static class Input
    {
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        /// <summary>
        /// This stays at the screen centre unless the host writes it, while Unity reports the real
        /// pointer position.
        /// </summary>
        public static Vector3 mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        /// <summary>Host side: presses a key; GetKeyDown is true for the next frame.</summary>
        public static void Press(KeyCode k) { _down.Add(k); }
        public static void Release(KeyCode k) { _up.Add(k); }
        public static bool GetKeyDown(KeyCode k) => _down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => _up.Contains(k);

        internal static void EndFrame() { _down.Clear(); _up.Clear(); }
        internal static void Reset() { _down.Clear(); _up.Clear(); mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0); }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable values, unlike Unity's read-only Screen.width and
        /// Screen.height, which report the actual window.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
    }

    public static class Debug
    {
        public static Action<string> Output = Console.WriteLine;
        public static void Log(object o) { Output?.Invoke(o?.ToString() ?? "Null"); }
        public static void LogWarning(object o) { Output?.Invoke("Warning: " + o); }
        public static void LogError(object o) { Output?.Invoke("Error: " + o); }
        public static void LogException(Exception e) { Output?.Invoke("Exception: " + e); }
    }
}
