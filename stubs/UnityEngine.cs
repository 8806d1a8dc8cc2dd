// Stand-in for the Unity engine's core (UnityEngine): the GameObject/Component tree, MonoBehaviour
// messages, Instantiate's copy of a prefab, math types, Screen, Time, Input, Application, Resources,
// PlayerPrefs, textures and audio. Frames, taps and keys are driven by StandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Only a GameObject can be copied in this stub, since the cast fails for anything else;
        /// Unity's Instantiate also copies a component's object and returns the copied component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)(Object)Cloner.Copy((GameObject)(Object)original, parent);

        /// <summary>
        /// Destroy acts at once in this stub, detaching the object and sending OnDestroy; Unity
        /// delays it until after the current frame's update loop.
        /// </summary>
        public static void Destroy(Object obj) {
            if (obj is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; return; }
            var go = (GameObject)obj;
            go.transform.Detach();
            foreach (var g in go.Tree())
                foreach (var component in g.components) {
                    if (component is MonoBehaviour m && m.awoken) Engine.Call(m, "OnDestroy");
                    component.destroyed = g.destroyed = true;
                }
        }

        /// <summary>
        /// Only a GameObject is accepted in this stub; Unity also takes a component and keeps its
        /// object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).transform.root.gameObject.kept = true;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        /// <summary>
        /// Every object gets a RectTransform in this stub; an object made with new GameObject in
        /// Unity gets a plain Transform.
        /// </summary>
        public GameObject(string name = "GameObject") {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(transform);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only Awake is sent when an object becomes active in this stub; Unity also sends
        /// OnEnable, and OnDisable when it deactivates.
        /// </summary>
        public void SetActive(bool value) {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) Engine.Awaken(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.type) == null) AddComponent(required.type);
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy) Engine.Awaken(this);
            return component;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>
        /// Inactive objects are searched too in this stub, by this method and by
        /// GetComponentInChildren; Unity skips them unless includeInactive is passed.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Tree().SelectMany(g => g.components.OfType<T>()).ToArray();

        internal List<GameObject> Tree() {
            var list = new List<GameObject> { this };
            foreach (var child in transform.children.ToList()) list.AddRange(child.gameObject.Tree());
            return list;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position {
            // Position combines only parent positions and scales in this stub, with no rotation;
            // Unity's transform also applies rotation.
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set {
                Vector3 offset = parent == null ? value : value - parent.position, scale = parent == null ? Vector3.one : parent.lossyScale;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        public void SetParent(Transform newParent, bool worldPositionStays) {
            Vector3 kept = position;
            Detach();
            parent = newParent;
            Siblings.Add(this);
            if (worldPositionStays) position = kept;
        }

        public void SetAsFirstSibling() { Siblings.Remove(this); Siblings.Insert(0, this); }
        public void SetAsLastSibling() { Siblings.Remove(this); Siblings.Add(this); }

        List<Transform> Siblings => parent == null ? Engine.roots : parent.children;
        internal void Detach() => Siblings.Remove(this);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(d * a.x, d * a.y, d * a.z);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + t * (b - a);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Sign(float f) => f >= 0 ? 1f : -1f;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed in this stub until SetResolution is called; Unity reports the
        /// real screen.
        /// </summary>
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
    }

    public static class Application
    {
        public static string identifier => "com.example.wordescape";
        public static string persistentDataPath => Engine.DataPath;
        public static string temporaryCachePath => Directory.CreateDirectory(Path.Combine(Engine.DataPath, "cache")).FullName;
        public static void Quit() { Console.WriteLine("[quit]"); Engine.QuitRequested = true; }
        public static void OpenURL(string url) => Console.WriteLine("[url] " + url);
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("[vibrate]");
    }

    public static class Resources
    {
        /// <summary>
        /// Any file found under Resources next to the program is read as text in this stub,
        /// whatever its kind; Unity loads the asset as its own type.
        /// </summary>
        public static Object Load(string path) {
            if (Engine.assets.TryGetValue(path, out var asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var found = Directory.Exists(Path.GetDirectoryName(file)) ? Directory.GetFiles(Path.GetDirectoryName(file), Path.GetFileName(file) + ".*") : new string[0];
            return found.Length == 0 ? null : new TextAsset { name = path, text = File.ReadAllText(found[0]) };
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Engine.DataPath, "prefs.txt");

        static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1].Trim())
            : new Dictionary<string, string>();

        internal static void Reload() => values = null;
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static void SetString(string key, string value) => Values[key] = value;
        /// <summary>
        /// Only Save writes the file in this stub; Unity also writes the prefs when the application
        /// quits.
        /// </summary>
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
    }

    public class Texture2D : Object
    {
        public readonly int width, height;
        Color[] pixels;

        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
            var block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++) Array.Copy(pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public void Apply() { }

        // Rows are kept bottom-up as in Unity; PNG wants them top-down.
        public byte[] EncodeToPNG() {
            var data = new byte[width * height * 4];
            for (int i = 0; i < pixels.Length; i++) {
                Color c = pixels[(height - 1 - i / width) * width + i % width];
                float[] channels = { c.r, c.g, c.b, c.a };
                for (int k = 0; k < 4; k++) data[i * 4 + k] = (byte)(Math.Clamp(channels[k], 0, 1) * 255);
            }
            var stream = new MemoryStream();
            new ImageWriter().WritePng(data, width, height, ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Only the name is kept in this stub; Unity makes a clip with the given length, channels
        /// and frequency.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        bool muted;

        public bool mute {
            get => muted;
            set { if (muted != value) Console.WriteLine("[sound] " + clip?.name + (value ? " muted" : " unmuted")); muted = value; }
        }

        /// <summary>
        /// Play and PlayOneShot only print the clip's name in this stub; Unity plays the sound.
        /// </summary>
        public void Play() => Console.WriteLine("[sound] " + clip?.name + (loop ? " (loop)" : ""));
        public void PlayOneShot(AudioClip oneShot) => Console.WriteLine("[sound] " + oneShot?.name);
    }

    public class Canvas : Component { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static GameObject Copy(GameObject original, Transform parent) {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, parent, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, typeof(Component), map);
            if (copy.activeInHierarchy) Engine.Awaken(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
            // The copy keeps the source's name in this stub; Unity's Instantiate adds (Clone) to
            // the name of the copied root.
            var copy = new GameObject(source.name) { activeSelf = source.activeSelf };
            copy.transform.SetParent(parent, false);
            RectTransform from = (RectTransform)source.transform, to = (RectTransform)copy.transform;
            (to.localPosition, to.localScale, to.sizeDelta) = (from.localPosition, from.localScale, from.sizeDelta);
            map[source] = copy;
            map[from] = to;
            foreach (var component in source.components.Skip(1)) {
                var added = (Component)Activator.CreateInstance(component.GetType(), true);
                added.gameObject = copy;
                copy.components.Add(added);
                map[component] = added;
            }
            foreach (var child in from.children) CopyTree(child.gameObject, to, map);
            return copy;
        }

        // Copies what Unity serializes: public fields and [SerializeField] ones, in base classes too.
        static void CopyFields(object from, object to, Type stop, Dictionary<Object, Object> map) {
            for (var type = from.GetType(); type != stop && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(Fields))
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly)
                        field.SetValue(to, Clone(field.GetValue(from), map));
        }

        static object Clone(object value, Dictionary<Object, Object> map) {
            switch (value) {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Delegate d: return d.Target is Object t && map.TryGetValue(t, out var target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d;
                case string _: case ValueType _: return value;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(Clone(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) listCopy.Add(Clone(item, map));
                    return listCopy;
            }
            if (!value.GetType().IsDefined(typeof(SerializableAttribute), false)) return value;
            var copy = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, copy, typeof(object), map);
            return copy;
        }
    }
}
