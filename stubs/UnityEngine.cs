// Stand-in for the Unity engine (UnityEngine), which cannot run here: a plain host with only the
// members that the game's scripts and the example call. Nothing is rendered or played; art and
// sound are blank placeholders that remember what they were told. Host.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => this == other as Object;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>
        /// This handles only GameObjects. Unity names a copy "name(Clone)", but here the copy keeps
        /// the original's exact name.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject;
            GameObject clone = Clone(source, null);
            clone.SetActive(source.activeSelf);
            return clone as T;
        }

        private static GameObject Clone(GameObject source, Transform parent)
        {
            GameObject clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            clone.activeSelf = false;
            clone.transform.parent = parent;
            clone.transform.localPosition = source.transform.localPosition;
            if (source.transform is RectTransform rect) ((RectTransform)clone.transform).sizeDelta = rect.sizeDelta;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                // Components are copied field by field, so a reference to another object in the
                // original hierarchy still points at the original. Unity would point it at the
                // matching object in the copy.
                Component copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                clone.components.Add(copy);
                if (copy is MonoBehaviour behaviour)
                {
                    behaviour.awoken = behaviour.started = false;
                    Host.behaviours.Add(behaviour);
                }
            }
            foreach (Transform child in source.transform) Clone(child.gameObject, clone.transform).activeSelf = child.gameObject.activeSelf;
            return clone;
        }

        /// <summary>
        /// Destruction takes effect at once, while Unity destroys at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Host.Propagate(go, false);
                go.transform.parent = null;
                Host.roots.Remove(go);
                Host.MarkDestroyed(go);
            }
            else if (obj) obj.destroyed = true;
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
        {
            return Host.roots.ToArray().SelectMany(r => r.transform.GetComponentsInChildren<T>(includeInactive)).FirstOrDefault();
        }

        /// <summary>
        /// This is empty here, while in Unity the object survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Host.roots.Add(this);
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Host.Propagate(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Host.behaviours.Add(behaviour);
                if (activeInHierarchy) Host.Wake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>Finds an active object by its path from the scene's roots.</summary>
        public static GameObject Find(string name)
        {
            // The name is always read as a path from the roots, so a bare name only matches a root
            // object. Unity's Find also matches a bare name anywhere in the hierarchy.
            Transform found = Transform.FindPath(Host.roots.Select(r => r.transform), name.TrimStart('/'));
            return found && found.gameObject.activeInHierarchy ? found.gameObject : null;
        }

        /// <summary>Calls methodName(value) on every script of this object, as the Android side's messages do.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                Host.Call(behaviour, Host.Method(behaviour.GetType(), methodName, value.GetType()), value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            if (includeInactive || gameObject.activeInHierarchy) found.AddRange(gameObject.GetComponents<T>());
            foreach (Transform child in transform) found.AddRange(child.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour behaviour && behaviour.awoken && gameObject.activeInHierarchy)
                {
                    Host.Call(this, Host.Method(GetType(), value ? "OnEnable" : "OnDisable"));
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Host.now + time));
        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public void StartCoroutine(IEnumerator routine) => Host.Resume(this, routine);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                // The local position is kept, so the world position moves with the new parent,
                // while Unity's parent setter keeps the world position instead.
                parentTransform?.children.Remove(this);
                Host.roots.Remove(gameObject);
                parentTransform = value;
                if (value is null) Host.roots.Add(gameObject);
                else value.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Positions here only add up, while Unity also applies rotation and scale.
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>Finds a descendant by child names, inactive ones too; a leading "/" starts at the scene's roots.</summary>
        public Transform Find(string path) => path.StartsWith("/") ? FindPath(Host.roots.Select(r => r.transform), path.Substring(1)) : FindPath(children, path);

        internal static Transform FindPath(IEnumerable<Transform> level, string path)
        {
            Transform found = null;
            foreach (string part in path.Split('/'))
            {
                found = level.FirstOrDefault(t => t.name == part);
                if (found is null) return null;
                level = found.children;
            }
            return found;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    /// <summary>Screen and world are one plane here: screen point = world point.</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// This is the first camera found, while Unity's Camera.main is the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // This always returns true and skips the pivot, rotation and plane test that Unity
            // applies.
            localPoint = cam.ScreenToWorldPoint(screenPoint) - rect.position;
            return true;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time => (float)Host.now;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class SpriteRenderer : Component
    {
        public int sortingOrder;
    }

    public class Animator : Behaviour
    {
        /// <summary>The state last played, in place of an animation.</summary>
        public string state { get; private set; }
        public void Play(string stateName, int layer = -1) => state = stateName;
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset, float normalizedTransitionTime) => state = stateName;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>The clip last played, in place of sound.</summary>
        public AudioClip lastPlayed { get; private set; }
        public void PlayOneShot(AudioClip clip) => lastPlayed = clip;
    }

    /// <summary>Stand-in for the Android activity: every call is written to the log and does nothing else.</summary>
    public class AndroidJavaObject
    {
        public void Call(string methodName, params object[] args) => Debug.Log($"Android: {methodName}({string.Join(", ", args)})");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// The class name is ignored. GetStatic below also ignores the field name and always gives
        /// a fresh AndroidJavaObject.
        /// </summary>
        public AndroidJavaClass(string className) { }
        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject();
    }
}
