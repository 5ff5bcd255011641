// Stand-in for the Unity player: the loop that calls the scripts' messages, runs their coroutines and destroys
// objects. Host is not part of Unity; the example and the tests call it to do the host's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, double time)> destroys = new List<(Object, double)>();
        static readonly Queue<Action> answers = new Queue<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysPressed = new HashSet<KeyCode>();
        internal static int frameCount;
        internal static double time;
        internal static float deltaTime;
        static int building;

        /// <summary>
        /// A fresh player: no objects, scenes, resources or prefs, the clock at 0, and every stand-in reset.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            answers.Clear();
            resources.Clear();
            keysDown.Clear();
            keysPressed.Clear();
            frameCount = 0;
            time = 0;
            deltaTime = 0;
            building = 0;
            SceneManager.Reset();
            PlayerPrefs.prefs.Clear();
            Application.Reset();
            LayerMask.userLayers.Clear();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            UnityEditor.Tools.lockedLayers = 0;
            UnityEditor.Tools.visibleLayers = -1;
            Photon.Pun.PhotonNetwork.Reset();
            PlayFab.PlayFabClientAPI.Reset();
            DG.Tweening.DOTween.Reset();
        }

        /// <summary>
        /// One frame: scene loads, the network's answers, Start, FixedUpdate, Update, tweens, coroutines,
        /// LateUpdate, end-of-frame coroutines and destroys.
        /// </summary>
        public static void Frame(float deltaTime = 0.02f)
        {
            frameCount++;
            Host.deltaTime = deltaTime;
            time += deltaTime;
            keysDown = keysPressed;
            keysPressed = new HashSet<KeyCode>();
            SceneManager.ProcessLoads();
            for (int i = answers.Count; i > 0; i--)
            {
                Guard(answers.Dequeue());
            }
            foreach (MonoBehaviour b in Running().Where(b => !b.started))
            {
                if (!b.running || b.started) continue;
                b.started = true;
                Send(b, "Start");
            }
            // FixedUpdate runs exactly once per frame, whatever deltaTime is, whereas Unity's
            // player runs it zero or more times per frame on its fixed timestep (0.02 seconds by
            // default). So Frame(0.1f) gives one FixedUpdate here where Unity would give five.
            Each("FixedUpdate");
            Each("Update");
            DG.Tweening.DOTween.Step(deltaTime);
            RunCoroutines(false);
            Each("LateUpdate");
            RunCoroutines(true);
            foreach (var entry in destroys.Where(d => d.time <= time + 1e-6).ToList())
            {
                destroys.Remove(entry);
                DestroyNow(entry.target);
            }
            keysDown.Clear();
        }

        /// <summary>
        /// Frames of deltaTime until that much time has passed.
        /// </summary>
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            double end = time + seconds - 1e-6;
            while (time < end)
            {
                Frame(deltaTime);
            }
        }

        /// <summary>
        /// Input.GetKeyDown(key) is true during the next frame.
        /// </summary>
        public static void PressKey(KeyCode key) => keysPressed.Add(key);

        /// <summary>
        /// An empty prefab to build on: what is added to it or parented under it never runs and is never found.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.sceneData = SceneManager.prefabScene;
            return prefab;
        }

        /// <summary>
        /// What Resources.Load(path) returns.
        /// </summary>
        public static void AddResource(string path, Object asset) => resources[path] = asset;

        /// <summary>
        /// A scene in build order, built by build when it loads.
        /// </summary>
        public static void AddScene(string name, Action build) => SceneManager.buildScenes.Add((name, build));

        internal static void Later(Action answer) => answers.Enqueue(answer);

        internal static void Register(GameObject g)
        {
            g.sceneData = SceneManager.creationScene;
            objects.Add(g);
        }

        internal static IEnumerable<GameObject> LiveObjects() =>
            objects.Where(g => !g.destroyed && g.transform.root.gameObject.sceneData.loaded).ToList();

        internal static IEnumerable<GameObject> Hierarchy(GameObject g) =>
            new[] { g }.Concat(g.transform.Cast<Transform>().SelectMany(t => Hierarchy(t.gameObject)));

        static IEnumerable<MonoBehaviour> Running() =>
            LiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.running).ToList();

        static void Each(string message)
        {
            foreach (MonoBehaviour b in Running().Where(b => b.started))
            {
                if (b.running) Send(b, message);
            }
        }

        internal static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
        }

        /// <summary>
        /// Calls Awake, OnEnable and OnDisable as the objects under g become live or stop being live.
        /// </summary>
        internal static void Refresh(GameObject g)
        {
            if (building > 0 || g.destroyed) return;
            foreach (GameObject go in Hierarchy(g).ToList())
            {
                bool live = go.activeInHierarchy && go.transform.root.gameObject.sceneData.loaded;
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (live && !b.awoken && !b.destroyed)
                    {
                        b.awoken = true;
                        Send(b, "Awake");
                    }
                    bool run = live && b.awoken && b.enabled && !b.destroyed;
                    if (run != b.running)
                    {
                        b.running = run;
                        Send(b, run ? "OnEnable" : "OnDisable");
                    }
                    if (!go.activeInHierarchy) StopCoroutines(c => c.owner == b);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            if (!methods.TryGetValue((type, name, parameters), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                }
                methods[(type, name, parameters)] = method;
            }
            return method;
        }

        internal static void Send(Component target, string message, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), message, args.Length);
            if (method != null) Guard(() => method.Invoke(target, args));
        }

        /// <summary>
        /// As Unity does, an exception in a script is logged and the loop goes on.
        /// </summary>
        static void Guard(Action call)
        {
            try { call(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void SendMessage(GameObject g, string message, object value)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (value != null && FindMethod(b.GetType(), message, 1) != null) Send(b, message, value);
                else Send(b, message);
            }
        }

        internal static void ApplicationMessage(string message)
        {
            foreach (MonoBehaviour b in LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()))
            {
                Send(b, message);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static void Step(Coroutine c)
        {
            bool more = false;
            Guard(() => more = c.routine.MoveNext());
            if (!more || c.done)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            c.wait = c.routine.Current;
            c.yieldFrame = frameCount;
            if (c.wait is WaitForSeconds w) c.resumeAt = time + w.seconds;
            // WaitForSecondsRealtime is timed on the same host clock as WaitForSeconds, which
            // Frame advances by each deltaTime, rather than on real elapsed time as in Unity. So
            // Run(1f) resumes a WaitForSecondsRealtime(1) however fast the loop actually runs.
            if (c.wait is WaitForSecondsRealtime r) c.resumeAt = time + r.waitTime;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) continue;
                bool ready;
                switch (c.wait)
                {
                    case WaitForEndOfFrame _: ready = endOfFrame; break;
                    case WaitForSeconds _:
                    case WaitForSecondsRealtime _: ready = !endOfFrame && frameCount > c.yieldFrame && time >= c.resumeAt - 1e-6; break;
                    case Coroutine other: ready = !endOfFrame && other.done; break;
                    case AsyncOperation operation: ready = !endOfFrame && operation.isDone; break;
                    default: ready = !endOfFrame && frameCount > c.yieldFrame; break;
                }
                if (ready) Step(c);
            }
        }

        internal static void Destroy(Object target, float delay)
        {
            if (target) destroys.Add((target, delay > 0 ? time + delay : double.MinValue));
        }

        internal static void DestroyNow(Object target)
        {
            if (!target) return;
            if (target is Component component && !(target is Transform))
            {
                Retire(component);
                component.gameObject.components.Remove(component);
                return;
            }
            if (!(target is GameObject g))
            {
                target.destroyed = true;
                return;
            }
            List<GameObject> all = Hierarchy(g).ToList();
            g.transform.Detach();
            all.ForEach(go => go.components.ForEach(Retire));
            all.ForEach(go => go.destroyed = true);
            objects.RemoveAll(all.Contains);
        }

        static void Retire(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.running)
                {
                    b.running = false;
                    Send(b, "OnDisable");
                }
                if (b.awoken) Send(b, "OnDestroy");
                StopCoroutines(co => co.owner == b);
            }
            c.destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? ((Component)target).gameObject;
            g.transform.root.gameObject.sceneData = SceneManager.dontDestroyScene;
        }

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            GameObject copy = null;
            Build(() =>
            {
                copy = Copy(source, copies);
                foreach (var pair in copies.Where(p => p.Key is Component))
                {
                    foreach (FieldInfo field in SerializedFields(pair.Key.GetType()))
                    {
                        field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), copies));
                    }
                }
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                    copy.transform.rotation = rotation.Value;
                }
            });
            Refresh(copy);
            return (T)copies[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name, source.transform.GetType()) { layer = source.layer, tag = source.tag, hideFlags = source.hideFlags };
            copy.active = source.active;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[c] = clone;
            }
            foreach (Transform child in source.transform)
            {
                Copy(child.gameObject, copies).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            switch (value)
            {
                case Object o:
                    return copies.TryGetValue(o, out Object copy) ? copy : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), copies), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, copies));
                    return newList;
                // Values that are not Unity objects, arrays or generic lists are returned as they
                // are. A [System.Serializable] class field therefore ends up as one instance
                // shared by the original and the clone, whereas Unity's Instantiate gives the
                // clone its own copy. A new list or array still holds those same shared items.
                default:
                    return value;
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Any public or [SerializeField] field is copied whatever its type, including
                    // types Unity does not serialize, such as a Dictionary, which then stays
                    // shared with the original. Unity would leave the clone with the value its own
                    // constructor gives.
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))) yield return f;
                }
            }
        }

        /// <summary>
        /// Unity's serialized defaults: a null list, array, string or [System.Serializable] class field gets an empty one.
        /// </summary>
        internal static void ApplySerializedDefaults(Component component)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()).Where(f => f.GetValue(component) == null))
            {
                Type type = field.FieldType;
                if (type == typeof(string)) field.SetValue(component, "");
                else if (type.IsArray) field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                    || type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
                    && !typeof(Object).IsAssignableFrom(type) && !type.IsGenericType && type.Namespace?.StartsWith("System") != true)
                {
                    field.SetValue(component, Activator.CreateInstance(type));
                }
            }
        }
    }
}
