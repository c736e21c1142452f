// Stand-in for the engine: objects, components, transforms, the frame loop, coroutines, scenes,
// time, input and the small services the game's scripts call. Written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType;
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }

    public class Object
    {
        internal bool destroyed;
        string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override string ToString() => name;

        internal Object CloneRaw() => (Object)MemberwiseClone();

        public static void Destroy(Object obj) { if (!(obj is null)) Engine.pendingDestroy.Add(obj); }

        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        /// <summary>
        /// Reference-type fields are shared between copy and original here, except references into
        /// the copied tree; Unity's Instantiate gives the copy its own serialized arrays and lists.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var copy = Engine.Clone(original, out var root);
            root.transform.SetParent(parent, false);
            Engine.AwakeTree(root);
            return copy;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Engine.Clone(original, out var root);
            root.transform.position = position;
            root.transform.rotation = rotation;
            Engine.AwakeTree(root);
            return copy;
        }

        /// <summary>The first component of that type on an active object.</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.Live())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool keep, isAsset;
        bool active = true;

        public Transform transform { get; private set; }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws for a tag not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.objects.Add(this);
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !isAsset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Deactivating calls nothing here, and activating only wakes scripts not yet awoken; Unity
        /// also calls OnDisable and OnEnable.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) Engine.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            // Only Awake is called here, and only for a MonoBehaviour on an active object;
            // OnEnable, which Unity calls after Awake, is not called.
            if (activeInHierarchy && c is MonoBehaviour mb) Engine.Awake(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (!c.destroyed && c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.Live().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        /// <summary>Calls the method by name on every script of this object, private or public.</summary>
        public void SendMessage(string methodName) => Message(methodName, null);

        internal void Message(string method, object arg)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Engine.Invoke(mb, method, arg);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag here: changing it calls neither OnEnable nor OnDisable, as Unity does.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// A coroutine starts here even on an inactive object, while Unity refuses to start it and
        /// logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Engine.coroutines) if (c.routine == routine) c.done = true;
        }

        public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == this) c.done = true; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var o = (T)Activator.CreateInstance(typeof(T), true);
            o.name = typeof(T).Name;
            return o;
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, localScale.z == 0 ? 0 : p.z / localScale.z);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == this) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            if (newParent != null)
            {
                var s = newParent.lossyScale;
                localScale = new Vector3(scale.x / s.x, scale.y / s.y, s.z == 0 ? scale.z : scale.z / s.z);
            }
            else localScale = scale;
        }
    }

    public class RectTransform : Transform { }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object wait;
        internal int resumeFrame;
        internal float resumeTime;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { None, A, D, S, W, Space, Escape, Return, F11 }

    /// <summary>Says what the host holds this frame; a press is held now and was not in the last frame.</summary>
    public static class Input
    {
        static HashSet<string> held = new HashSet<string>(), last = new HashSet<string>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => held.Contains("key:" + key);
        public static bool GetKeyDown(KeyCode key) => Down("key:" + key);
        public static bool GetMouseButton(int button) => held.Contains("mouse:" + button);
        public static bool GetMouseButtonDown(int button) => Down("mouse:" + button);
        public static bool GetButtonDown(string name) => Down("button:" + name);
        /// <summary>
        /// An axis or button name the host never set reads as 0 or false here, while Unity throws
        /// for a name not set up in its Input Manager. Unity's GetAxis also smooths keyboard input,
        /// while this returns the held value at once.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;
        static bool Down(string id) => held.Contains(id) && !last.Contains(id);

        public static void SetKey(KeyCode key, bool down) => Set("key:" + key, down);
        public static void SetMouseButton(int button, bool down) => Set("mouse:" + button, down);
        public static void SetButton(string name, bool down) => Set("button:" + name, down);
        public static void SetAxis(string name, float value) { if (value == 0) axes.Remove(name); else axes[name] = value; }
        static void Set(string id, bool down) { if (down) held.Add(id); else held.Remove(id); }

        internal static void EndFrame() => last = new HashSet<string>(held);
        internal static void Reset() { held.Clear(); last.Clear(); axes.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[Log] " + message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        /// <summary>
        /// These draw nothing, while Unity shows the ray in the editor's scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        public static string dataPath { get; set; } = ".";
        public static bool quitRequested { get; internal set; }
        /// <summary>
        /// Only sets a flag that the host checks to stop reading commands, while Unity ends the
        /// player.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; private set; }
        /// <summary>
        /// Takes effect at once here, while Unity applies a new resolution when the frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
        internal static void Reset() => SetResolution(1920, 1080, false);
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponents<Camera>().FirstOrDefault(c => c.enabled);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
    }

    /// <summary>
    /// The engine's part the scripts don't see: the object list, the frame loop, scene loading.
    /// The host registers scene builders and calls Frame once per frame.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> pendingDestroy = new List<Object>();
        static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string pendingScene;
        public static int frameCount { get; private set; }

        public static void RegisterScene(string name, Action build) => builders[name] = build;

        /// <summary>Every live object of the scene and those kept across loads; prefabs are left out.</summary>
        public static List<GameObject> Live() => objects.Where(g => !g.destroyed && !g.isAsset).ToList();

        /// <summary>Keeps the object out of the scene, as a prefab asset is: no messages, not found.</summary>
        public static void MakeAsset(GameObject prefab)
        {
            prefab.isAsset = true;
            objects.Remove(prefab);
            foreach (var child in prefab.transform.children) MakeAsset(child.gameObject);
        }

        public static void RunBeforeSceneLoad(Assembly assembly)
        {
            foreach (var t in assembly.GetTypes())
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == RuntimeInitializeLoadType.BeforeSceneLoad)
                        m.Invoke(null, null);
        }

        /// <summary>Ends every object and resets time, input and the screen, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); pendingDestroy.Clear(); builders.Clear();
            pendingScene = null; SceneManagement.SceneManager.activeName = "";
            Time.time = 0; Time.deltaTime = 0; Time.timeScale = 1; frameCount = 0;
            Input.Reset(); Screen.Reset(); Cursor.visible = true; Application.quitRequested = false;
        }

        public static void Frame()
        {
            frameCount++;
            // Every frame here is a fixed 0.02 s times timeScale, with FixedUpdate and Update run
            // once each; in Unity frames vary in length and FixedUpdate may run zero or several
            // times per frame.
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var mb in Behaviours())
                if (!mb.started && Runs(mb)) { mb.started = true; Invoke(mb, "Start", null); }
            if (Time.timeScale != 0)
            {
                foreach (var mb in Behaviours()) if (mb.started && Runs(mb)) Invoke(mb, "FixedUpdate", null);
                Physics2D.Step(Time.deltaTime);
            }
            foreach (var mb in Behaviours()) if (mb.started && Runs(mb)) Invoke(mb, "Update", null);
            StepCoroutines();
            foreach (var go in Live())
                if (go.activeInHierarchy)
                    foreach (var a in go.GetComponents<Animator>()) if (a.enabled) a.Tick(Time.deltaTime);
            ProcessDestroys();
            if (pendingScene != null) LoadPending();
            Input.EndFrame();
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        static List<MonoBehaviour> Behaviours() =>
            Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Invoke(mb, "Awake", null);
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray()) if (!mb.destroyed) Awake(mb);
            foreach (var child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
        }

        internal static void Invoke(MonoBehaviour mb, string name, object arg)
        {
            var type = mb.GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[(type, name)] = m;
            }
            if (m == null) return;
            try { m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        static void Report(Exception e) =>
            Console.WriteLine("[Exception] " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());

        internal static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { Report(e); c.done = true; return; }
            c.wait = c.routine.Current;
            c.resumeFrame = frameCount + 1;
            if (c.wait is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
        }

        static void StepCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed) { c.done = true; continue; }
                bool ready = c.wait switch
                {
                    WaitForSeconds _ => frameCount >= c.resumeFrame && Time.time >= c.resumeTime - 1e-4f,
                    Coroutine inner => inner.done,
                    _ => frameCount >= c.resumeFrame,
                };
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static T Clone<T>(T original, out GameObject root) where T : Object
        {
            var src = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            root = CopyTree(src, map);
            foreach (var copy in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (var t = copy.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(copy) is Object v && map.TryGetValue(v, out var mapped))
                            f.SetValue(copy, mapped);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            { tag = src.tag, layer = src.layer };
            go.SetActive(src.activeSelf);
            var tr = go.transform;
            tr.localPosition = src.transform.localPosition; tr.localRotation = src.transform.localRotation; tr.localScale = src.transform.localScale;
            map[src] = go; map[src.transform] = tr;
            foreach (var c in src.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)c.CloneRaw();
                copy.gameObject = go;
                if (copy is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
                if (copy is Collider2D col) col.NewPhysicsId();
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(tr, false);
            return go;
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                go.destroyed = true;
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                go.transform.SetParent(null, false);
                foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                go.transform.destroyed = true;
                objects.Remove(go);
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb && mb.awoken) Invoke(mb, "OnDestroy", null);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void LoadPending()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (var go in Live())
                if (!go.transform.root.gameObject.keep) pendingDestroy.Add(go);
            ProcessDestroys();
            if (!builders.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            SceneManagement.SceneManager.activeName = name;
            build();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string activeName = "";
        public static Scene GetActiveScene() => new Scene { name = activeName };
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        /// <summary>Hands the object back to the active scene, so the next load destroys it.</summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) => go.keep = false;
    }
}
