// Plain stand-in of the Unity engine, written for the CosmicIntern scripts: objects, components,
// lifecycle, the frame loop, time, coroutines, Instantiate/Destroy and transforms. No drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// Header, Tooltip, Min and Range ignore their arguments, and nothing in the stub reads any of
    /// these field attributes, unlike Unity, where these attributes keep their values in public
    /// fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    /// <summary>
    /// Nothing in the stub checks this attribute, so AddComponent adds a second copy, where Unity
    /// does not add it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        internal readonly int order;
        public DefaultExecutionOrder(int order) { this.order = order; }
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        /// <summary>
        /// The load type is ignored. EngineHost.Boot calls every marked method before the first
        /// scene is built, in ordinal order of type full name. Unity runs the default
        /// AfterSceneLoad methods only after the first scene has loaded.
        /// </summary>
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }

    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value;
        public override string ToString() => name;

        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && !exists.destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !x, yNull = !y;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj)
        {
            if (obj && !Engine.pendingDestroy.Contains(obj)) Engine.pendingDestroy.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent);

        public static T[] FindObjectsByType<T>() where T : Object => Find<T>(false).ToArray();
        /// <summary>
        /// The sort mode is ignored, so results always follow the order in which the GameObjects
        /// were created, whereas Unity sorts by instance ID when InstanceID is asked for.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => Find<T>(false).ToArray();
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive) where T : Object
            => Find<T>(findObjectsInactive == FindObjectsInactive.Include).ToArray();
        public static T FindAnyObjectByType<T>() where T : Object => Find<T>(false).FirstOrDefault();
        public static T FindAnyObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object
            => Find<T>(findObjectsInactive == FindObjectsInactive.Include).FirstOrDefault();

        static IEnumerable<T> Find<T>(bool inactive) where T : Object
        {
            foreach (var go in Engine.objects.ToArray())
            {
                if (!go || !(inactive || go.activeInHierarchy)) continue;
                if (go is T g) yield return g;
                foreach (var c in go.components.ToArray())
                    if (c is T t && c) yield return t;
            }
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool selfActive = true;
        [NonSerialized] internal Scene scene;
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        internal int layer;

        public GameObject(string name) : this(name, Array.Empty<Type>()) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            scene = SceneManager.GetActiveScene();
            var rect = components.Contains(typeof(RectTransform));
            Engine.objects.Add(this);
            AddRaw(rect ? new RectTransform() : new Transform());
            foreach (var type in components)
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == selfActive) return;
            var before = activeInHierarchy;
            selfActive = value;
            if (before == activeInHierarchy) return;
            if (value) Engine.Activate(this); else Engine.Deactivate(this);
        }

        internal T AddRaw<T>(T component) where T : Component
        {
            component.go = this;
            components.Add(component);
            if (Engine.loading) Engine.created.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            var component = AddRaw((Component)Activator.CreateInstance(type, true));
            if (!Engine.loading && activeInHierarchy) Engine.Wake(component);
            return component;
        }

        internal Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        internal T[] GetComponents<T>() => components.Where(c => c is T && c).Cast<T>().ToArray();
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => transform.GetComponentsInChildren<T>(includeInactive);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, started, enableCalled;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        internal override string GetName() => go.name;
        internal override void SetName(string value) => go.name = value;

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (var c in t.gameObject.components)
                if (c is T x && c) list.Add(x);
            foreach (var child in t.children.ToArray()) Collect(child, includeInactive, list);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parentTransform)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.components)
                    if (c is T x && c) return x;
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!awoken || !go.activeInHierarchy) return;
                if (value) Engine.Enable(this); else Engine.Disable(this);
            }
        }

        public bool isActiveAndEnabled => isEnabled && go && go.activeInHierarchy;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt = -1;
        internal Coroutine waitingFor;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            // If the owner's GameObject is inactive, Step marks the routine done at once and it is
            // dropped without any message, whereas Unity logs an error and does not start it.
            Engine.Step(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

        public void StopAllCoroutines()
        {
            foreach (var co in Engine.coroutines) if (co.owner == (object)this) co.done = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        public virtual Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set => localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        internal Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var s = lossyScale;
            var p = Quaternion.Inverse(rotation) * (position - this.position);
            return new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentTransform) return;
            var wasActive = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            var rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                rotation = rot;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
                position = pos;
            }
            if (wasActive != go.activeInHierarchy)
            {
                if (wasActive) Engine.Deactivate(go); else Engine.Activate(go);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public void SetAsLastSibling()
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.parentTransform) if (t == parent) return true;
            return false;
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (var part in n.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null) return null;
            }
            return current;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Like unscaledTime, this grows by exactly 1/60 second per Frame call rather than by
        /// wall-clock time as in Unity. deltaTime likewise only changes through timeScale.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
        internal static float fixedTime;
    }

    /// <summary>The engine's own state and loop; the host drives it through <see cref="EngineHost"/>.</summary>
    internal static class Engine
    {
        internal const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> created = new List<Component>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool loading;
        internal static int exceptions;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Method(Type type, string name, int parameterCount = 0)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
            return methods[(type, name)] = found;
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            var m = Method(c.GetType(), message, args.Length);
            if (m == null) return;
            try
            {
                var result = m.Invoke(c, args);
                // Any message that returns an IEnumerator is run as a coroutine here, Awake and
                // Update included, whereas Unity does not allow Awake or Update to be coroutines.
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void Report(Exception e)
        {
            exceptions++;
            Console.Error.WriteLine(e);
        }

        internal static int Order(Component c) => c.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        internal static void Wake(Component c)
        {
            if (c.awoken || !c) return;
            c.awoken = true;
            Send(c, "Awake");
            if (c is Behaviour b && b.enabled && c && c.go.activeInHierarchy) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.enableCalled) return;
            b.enableCalled = true;
            Send(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Send(b, "OnDisable");
        }

        static IEnumerable<Component> Subtree(GameObject go) =>
            go.components.ToArray().Concat(go.transform.children.ToArray().SelectMany(t => Subtree(t.gameObject)));

        internal static void Activate(GameObject go)
        {
            if (loading) return;
            foreach (var c in Subtree(go).ToArray())
            {
                if (!c || !c.go.activeInHierarchy) continue;
                if (!c.awoken) Wake(c);
                else if (c is Behaviour b && b.enabled) Enable(b);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in Subtree(go).ToArray())
            {
                if (c is Behaviour b && b.awoken) Disable(b);
                foreach (var co in coroutines) if (co.owner == (object)c) co.done = true;
            }
        }

        static IEnumerable<MonoBehaviour> Running() => objects.ToArray()
            .Where(go => go && go.activeInHierarchy)
            .SelectMany(go => go.components.ToArray())
            .OfType<MonoBehaviour>()
            .Where(b => b && b.awoken && b.enabled)
            .OrderBy(Order);

        internal static void Call(string message, params object[] args)
        {
            foreach (var b in Running().ToArray())
                if (b && b.enabled && b.go.activeInHierarchy) Send(b, message, args);
        }

        internal static void Frame()
        {
            InputSystem.Keyboard.BeginFrame();
            EventSystems.EventSystem.ProcessFrame();
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            foreach (var b in Running().Where(b => !b.started).ToArray())
            {
                if (b.started || !b || !b.isActiveAndEnabled) continue;
                b.started = true;
                Send(b, "Start");
            }
            var frameDelta = Time.deltaTime;
            while (Time.timeScale > 0 && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;
            Call("Update");
            RunCoroutines();
            Call("LateUpdate");
            AudioSource.Advance(Time.unscaledDeltaTime);
            DestroyPending();
            SceneManager.LoadPending();
        }

        internal static void Step(Coroutine co)
        {
            while (!co.done && co.stack.Count > 0)
            {
                if (!co.owner || !co.owner.go.activeInHierarchy) { co.done = true; break; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; break; }
                if (!more) { co.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    case WaitForSeconds wait: co.resumeAt = Time.time + wait.seconds; return;
                    case Coroutine other: co.waitingFor = other; return;
                    default: co.resumeAt = -1; return;
                }
            }
            co.done = true;
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.waitingFor != null && !co.waitingFor.done) continue;
                if (co.resumeAt >= 0 && Time.time < co.resumeAt) continue;
                co.waitingFor = null;
                co.resumeAt = -1;
                Step(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var obj in batch) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Deactivate(go);
                    foreach (var c in Subtree(go).ToArray())
                    {
                        if (c.awoken) Send(c, "OnDestroy");
                        c.destroyed = true;
                        c.go.destroyed = true;
                        objects.Remove(c.go);
                    }
                    go.transform.parentTransform?.children.Remove(go.transform);
                    break;
                case Component c:
                    if (c is Behaviour b && b.awoken) Disable(b);
                    foreach (var co in coroutines) if (co.owner == (object)c) co.done = true;
                    if (c.awoken) Send(c, "OnDestroy");
                    c.destroyed = true;
                    c.go.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        internal static void Reset()
        {
            foreach (var go in objects.Where(g => g.transform.parentTransform == null).ToArray()) DestroyNow(go);
            objects.Clear();
            created.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            Time.time = Time.unscaledTime = Time.fixedTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            exceptions = 0;
        }
    }

    /// <summary>
    /// The host program's calls into the stand-in: what the Unity player itself does around the scripts.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>Resets the engine, runs every [RuntimeInitializeOnLoadMethod] of the assemblies, and loads the first scene.</summary>
        public static void Boot(params Assembly[] assemblies)
        {
            Engine.Reset();
            InputSystem.Keyboard.Reset();
            EventSystems.EventSystem.ResetPointer();
            Physics2D.Reset();
            QuitRequested = false;
            var inits = assemblies.SelectMany(a => a.GetTypes())
                .OrderBy(t => t.FullName, StringComparer.Ordinal)
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null);
            foreach (var m in inits) m.Invoke(null, null);
            SceneManager.Load(SceneManager.FirstScene);
        }

        public static void RegisterScene(string path, Action build) => SceneManager.Register(path, build);
        public static void Frame() => Engine.Frame();
        public static void SetKey(InputSystem.Key key, bool down) => InputSystem.Keyboard.SetKey(key, down);
        public static void MovePointer(Vector2 screenPoint) => EventSystems.EventSystem.MovePointer(screenPoint);
        public static void PressPointer() => EventSystems.EventSystem.SetPointerDown(true);
        public static void ReleasePointer() => EventSystems.EventSystem.SetPointerDown(false);
        public static void SetPrefsFile(string path) => PlayerPrefs.SetFile(path);
        /// <summary>The window loses or regains focus: OnApplicationFocus to every running script.</summary>
        public static void SetFocus(bool focused) => Engine.Call("OnApplicationFocus", focused);
        public static bool QuitRequested { get; internal set; }
        /// <summary>Exceptions the scripts threw since boot (each also printed to standard error).</summary>
        public static int Exceptions => Engine.exceptions;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string path { get; internal set; }
        public GameObject[] GetRootGameObjects()
        {
            var own = path;
            return Engine.objects.Where(g => g && g.transform.parent == null && g.scene.path == own).ToArray();
        }
    }

    public static class SceneManager
    {
        static readonly List<(string path, Action build)> scenes = new List<(string, Action)>();
        static Scene active;
        static string pending;

        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static string FirstScene => scenes[0].path;

        internal static void Register(string path, Action build)
        {
            scenes.RemoveAll(s => s.path == path);
            scenes.Add((path, build));
        }

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void LoadPending()
        {
            if (pending == null) return;
            var path = pending;
            pending = null;
            Load(path);
        }

        internal static void Load(string path)
        {
            // An unknown name makes First throw InvalidOperationException during the frame's
            // LoadPending, whereas Unity logs an error and keeps the current scene.
            var scene = scenes.First(s => s.path == path || System.IO.Path.GetFileNameWithoutExtension(s.path) == path);
            foreach (var go in Engine.objects.Where(g => g.transform.parent == null).ToArray()) Engine.DestroyNow(go);
            Engine.pendingDestroy.Clear();
            Engine.coroutines.Clear();
            active = new Scene { path = scene.path };
            Engine.created.Clear();
            Engine.loading = true;
            try { scene.build(); }
            finally { Engine.loading = false; }
            var loaded = Engine.created.ToArray();
            Engine.created.Clear();
            foreach (var c in loaded.OrderBy(Engine.Order))
                if (c && c.go.activeInHierarchy) Engine.Wake(c);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
