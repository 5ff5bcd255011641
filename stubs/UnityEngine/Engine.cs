// Stand-in for the Unity engine (UnityEngine): time, input, logging, application, prefs, resources, physics,
// rendering and audio components, and the attributes the scripts use. It renders nothing and plays no sound.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Host.deltaTime;
        public static float unscaledDeltaTime => Host.deltaTime;
        public static float time => (float)Host.time;
        public static float unscaledTime => (float)Host.time;
    }

    public enum KeyCode { Space = 32, RightShift = 303, LeftShift = 304 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.keysDown.Contains(key);
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarningFormat(string format, params object[] args) => Write(string.Format(format, args), LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception exception) =>
            Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace);

        static void Write(object message, LogType type, string stackTrace = null)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, stackTrace ?? StackTraceUtility.ExtractStackTrace(), type);
        }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() => Environment.StackTrace;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
        }

        /// <summary>
        /// The browser is the host's: the address is printed.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        /// <summary>
        /// This only sends OnApplicationQuit to the scripts on active live objects, and Frame keeps
        /// running afterwards, whereas a Unity player exits.
        /// </summary>
        public static void Quit() => Host.ApplicationMessage("OnApplicationQuit");
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary, hold floats only, and are gone after Host.Reset,
        /// whereas Unity's PlayerPrefs keeps ints, floats and strings on disk between runs.
        /// </summary>
        internal static readonly Dictionary<string, float> prefs = new Dictionary<string, float>();

        public static float GetFloat(string key, float defaultValue = 0) => prefs.TryGetValue(key, out float value) ? value : defaultValue;
        public static void SetFloat(string key, float value) => prefs[key] = value;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json with IncludeFields reads public fields and properties only, so a
        /// private [SerializeField] field stays at its default here, whereas Unity's JsonUtility
        /// fills it. Invalid JSON raises a JsonException rather than Unity's ArgumentException.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public static class Resources
    {
        public static Object Load(string path) => Host.resources.TryGetValue(path, out Object asset) ? asset : null;
        public static Object Load(string path, Type systemTypeInstance) => systemTypeInstance.IsInstanceOfType(Load(path)) ? Load(path) : null;
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal string methodName;
        internal object wait;
        internal int yieldFrame;
        internal double resumeAt;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public virtual bool isDone => done;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider ? collider.transform : null;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest enabled BoxCollider (a world-aligned box) on a layer in the mask that the ray enters
        /// within maxDistance.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>().Where(b => b.enabled && (layerMask & (1 << b.gameObject.layer)) != 0))
            {
                // The transform's scale is not applied to size or center, whereas Unity's
                // BoxCollider bounds grow and shrink with the transform's scale.
                Vector3 min = box.transform.position + box.center - box.size * 0.5f, max = min + box.size;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(d[i]) < 1e-9f)
                    {
                        if (origin[i] < min[i] || origin[i] > max[i]) far = -1;
                        continue;
                    }
                    float t1 = (min[i] - origin[i]) / d[i], t2 = (max[i] - origin[i]) / d[i];
                    if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); axis = i; }
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near < 0 || near > far || near > maxDistance || hitInfo.collider && near >= hitInfo.distance) continue;
                Vector3 normal = Vector3.zero;
                normal[axis] = -Math.Sign(d[axis]);
                hitInfo = new RaycastHit { point = origin + d * near, normal = normal, distance = near, collider = box };
            }
            return hitInfo.collider;
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center, m_Size = Vector3.one;
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
    }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Drag;
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class AudioClip : Object { }
    public class Material : Object { }
    public class Texture : Object { }
    public class ScriptableObject : Object { }

    public class AudioSource : Behaviour
    {
        [SerializeField] float m_Volume = 1;
        [SerializeField] bool m_Loop;
        [SerializeField] AudioClip m_Clip;

        public float volume { get { return m_Volume; } set { m_Volume = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, even with no clip or after a non-looping clip would
        /// have ended; in Unity it turns false in both cases.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1)
        {
            // The object made here is never destroyed, whereas Unity destroys its one-shot object
            // once the clip has played.
            var oneShot = new GameObject("One shot audio");
            oneShot.transform.position = position;
            AudioSource source = oneShot.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
