// Stand-in for the rest of UnityEngine that the scripts use: maths, time, screen, input, physics values,
// sound, resources, screenshots, logging, JsonUtility, attributes and scene loading. Only called members.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1E-05f ? this * (1f / magnitude) : zero;

        public void Normalize()
        {
            this = normalized;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Quaternion
    {
        /// <summary>
        /// This Quaternion has no components, so rotations carry no data; Unity's identity is (0,
        /// 0, 0, 1).
        /// </summary>
        public static Quaternion identity => new Quaternion();
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    // A frame lasts a fixed 1/60 s of real time.
    public static class Time
    {
        public static float timeScale = 1f;
        public static int frameCount;
        public static readonly float fixedDeltaTime = 0.02f;
        public static float deltaTime => timeScale / 60f;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        WindowsEditor,
        LinuxPlayer
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform;
    }

    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<string> keys = new HashSet<string>();
        public static Vector3 acceleration;

        /// <summary>
        /// An axis that was never set gives 0, whereas Unity throws for an axis name not set up in
        /// its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0f;
        public static bool GetKey(string name) => keys.Contains(name);
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
    }

    public enum ForceMode
    {
        Acceleration
    }

    // No simulation: a force only changes the velocity, as one fixed step of acceleration would.
    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += force * Time.fixedDeltaTime;
        }
    }

    public class Collider : Component
    {
    }

    public class Camera : Component
    {
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
    }

    public class Canvas : Component
    {
    }

    public class AudioClip : Object
    {
    }

    // There is no sound device here: playing only marks the source as playing its clip.
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }
    }

    // A prefab is Resources/<name>.txt: a line a child object, its path and its component types.
    public static class Resources
    {
        static readonly string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            var root = new GameObject(path);
            // A missing file throws FileNotFoundException, where Unity's Resources.Load returns
            // null.
            foreach (var line in File.ReadAllLines(Path.Combine(folder, path + ".txt")))
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var parent = root.transform;
                foreach (var part in words[0].Split('/'))
                {
                    var child = parent.Find(part);
                    if (child == null)
                    {
                        child = new GameObject(part).transform;
                        child.SetParent(parent);
                    }
                    parent = child;
                }
                foreach (var typeName in words.Skip(1))
                {
                    parent.gameObject.AddComponent(typeof(Object).Assembly.GetTypes().First(t => t.Name == typeName));
                }
            }
            Engine.objects.RemoveAll(o => o.transform.root == root.transform);
            return root;
        }

        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            // Every file in the folder gives a blank T named after it, with no filter by type. A
            // missing folder throws, where Unity's LoadAll returns an empty array.
            return Directory.GetFiles(Path.Combine(folder, path)).Select(file => new T { name = Path.GetFileNameWithoutExtension(file) }).ToArray();
        }
    }

    // There is no renderer here: a screenshot is a blank PNG, written at the end of the frame.
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            Engine.endOfFrame.Add(() => File.WriteAllBytes(filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg==")));
        }
    }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();

        public static void Log(object message)
        {
            if (unityLogger.logEnabled)
            {
                Console.WriteLine(message);
            }
        }

        public static void LogError(object message) => Log(message);
        public static void LogException(Exception exception) => Log(exception);
    }

    public interface ISerializationCallbackReceiver
    {
        void OnAfterDeserialize();
    }

    // Reads public and [SerializeField] fields, as Unity's serializer does.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            // Newtonsoft also fills dictionaries, which Unity's JsonUtility does not serialize.
            var value = JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { ContractResolver = new FieldResolver() });
            (value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return value;
        }

        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))).ToList<MemberInfo>();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class ExecuteAlways : Attribute
    {
    }

    public enum RuntimeInitializeLoadType
    {
        BeforeSceneLoad
    }

    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public readonly RuntimeInitializeLoadType loadType;

        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
            this.loadType = loadType;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.Load(sceneName, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Engine.Load(sceneName, operation);
            return operation;
        }
    }
}
