// Stand-in for the Unity engine (namespace UnityEngine): a plain scene of GameObjects and their
// components, Instantiate and Destroy, coroutines on simulated time, input, random numbers and the
// few value types that src/ uses. Only the members that src/ and the start call; no rendering.
// The Unity player's own part (playing the scene, running frames, pressing keys) is Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Clones the whole hierarchy of a prefab or scene object under the parent. Public and
        /// [SerializeField] fields are copied, a reference into the original pointing at its
        /// counterpart in the clone; other fields keep what the constructor gives them.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var clones = new Dictionary<Object, Object>();
            var clone = Clone(original as GameObject ?? (original as Component).gameObject, clones);
            foreach (var pair in clones)
            {
                CopySerializedFields(pair.Key, pair.Value, clones);
            }
            clone.transform.SetParent(parent);
            Engine.Awaken(clone);
            return (T)clones[original];
        }

        private static GameObject Clone(GameObject original, Dictionary<Object, Object> clones)
        {
            var clone = new GameObject(original.name) { active = original.active };
            clones[original] = clone;
            clones[original.transform] = clone.transform;
            foreach (var component in original.components.Skip(1))
            {
                clones[component] = clone.AddComponent(component.GetType());
            }
            foreach (var child in original.transform.children)
            {
                Clone(child.gameObject, clones).transform.SetParent(clone.transform);
            }
            return clone;
        }

        private static void CopySerializedFields(Object original, Object clone, Dictionary<Object, Object> clones)
        {
            for (var type = original.GetType(); type != null; type = type.BaseType)
            {
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (var field in type.GetFields(flags))
                {
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        field.SetValue(clone, Remap(field.GetValue(original), clones));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> clones)
        {
            if (value is Object obj)
            {
                return clones.TryGetValue(obj, out var clone) ? clone : obj;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (var i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), clones), i);
                }
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Takes a GameObject and its children out of the scene at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var gameObject = (GameObject)obj;
            gameObject.transform.SetParent(null);
            Engine.roots.Remove(gameObject);
        }

        /// <summary>
        /// The first component of the type on an active object of the scene; prefabs are not searched.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.ActiveObjects().Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        /// <summary>
        /// A new object is a root of the scene. Every transform is a RectTransform here.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(RectTransform));
            Engine.roots.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Engine.Awaken(this);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)AddComponent(typeof(T));
            Engine.Awaken(this);
            return component;
        }

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Depth first over this object and its children, active objects only.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }
            var own = GetComponent<T>();
            return own != null ? own : transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position;

        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        public void SetParent(Transform parent)
        {
            this.parent?.children.Remove(this);
            Engine.roots.Remove(gameObject);
            this.parent = parent;
            if (parent == null)
            {
                Engine.roots.Add(gameObject);
            }
            else
            {
                parent.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// Engine.cs calls Awake, Start and Update by name, as Unity does.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// The first step runs at once; the rest run in later frames.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            coroutine.Step();
            if (!coroutine.done)
            {
                Engine.coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
            Engine.coroutines.Remove(routine);
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator _routine;
        internal bool done;
        private int _resumeFrame;
        private float _resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _routine = routine;
        }

        internal bool Ready => Engine.frameCount >= _resumeFrame && Time.time >= _resumeTime;

        /// <summary>
        /// Anything yielded waits at least a frame; WaitForSeconds waits its seconds.
        /// </summary>
        internal void Step()
        {
            if (!_routine.MoveNext())
            {
                done = true;
                return;
            }
            _resumeFrame = Engine.frameCount + 1;
            _resumeTime = Time.time + (_routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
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

    public static class Time
    {
        /// <summary>
        /// A fixed step a frame, a power of two so that simulated times add up exactly.
        /// </summary>
        public static float deltaTime => 1f / 64;
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        L,
        W,
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed) => _random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Resources
    {
        /// <summary>
        /// The sprites of a sliced texture under the Resources folder, in the order its .meta
        /// file lists them.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var meta = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png.meta");
            return File.ReadLines(meta).Select(line => line.Trim()).Where(line => line.StartsWith("- name: "))
                .Select(line => (T)(Object)new Sprite { name = line.Substring("- name: ".Length) }).ToArray();
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(d * a.x, d * a.y);
    }

    public struct Vector2Int
    {
        public int x, y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector2Int v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
    }
}
