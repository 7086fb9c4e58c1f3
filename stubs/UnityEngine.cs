// A plain stand-in for the Unity engine, which these machines lack and which is not rebuilt: the
// members the four scripts call, and the few (Engine) that the host's part needs to build scenes
// and run frames. No physics, rendering or input device.
// Stand-in conventions: screen points have their origin at the top left, for taps and GUI rects
// alike; an object can be tapped when its box, transform.position in screen pixels with
// localScale as its size, holds the point (localScale is zero until the host sets it). Frames
// advance a game clock by a fixed Time.deltaTime and never sleep. What the player would see and
// hear is printed to Engine.output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static TextWriter output = Console.Out;

        public static Action[] levels = new Action[0];

        public static int level;

        public static double time;

        internal static readonly List<GameObject> scene = new List<GameObject>();

        private static readonly List<(IEnumerator routine, double due)> routines = new List<(IEnumerator, double)>();

        private static List<string> drawnBefore = new List<string>();

        public static void Print(string text)
        {
            output.WriteLine($"{time,7:0.00}s  {text}");
        }

        public static void Load(int index)
        {
            // An index with no builder keeps the current scene and only prints; Unity reports an
            // error for a level that is not in the build.
            if (index >= levels.Length)
            {
                Print($"level {index} was loaded (no scene for it in this code)");
                return;
            }
            scene.Clear();
            routines.Clear();
            drawnBefore = GUI.shown = new List<string>();
            level = index;
            levels[index]();
            Print($"level {index} loaded; tappable:" + string.Concat(scene.Where(o => o.transform.localScale.x > 0)
                .Select(o => $"\n           {o.name} at {o.transform.Box}")));
        }

        public static void Frame()
        {
            foreach (var behaviour in Behaviours().Where(b => !b.hasStarted))
            {
                behaviour.hasStarted = true;
                Call(behaviour, "Start", null);
            }
            foreach (var behaviour in Behaviours())
            {
                Call(behaviour, "Update", null);
            }
            foreach (var entry in routines.ToList().Where(r => r.due <= time))
            {
                routines.Remove(entry);
                Resume(entry.routine);
            }
            GUI.shown = new List<string>();
            // OnGUI is called once a frame here; Unity calls it once for each GUI event, often
            // several times a frame.
            foreach (var behaviour in Behaviours())
            {
                Call(behaviour, "OnGUI", null);
            }
            if (!GUI.shown.SequenceEqual(drawnBefore))
            {
                Print("screen:" + (GUI.shown.Count == 0 ? " (empty)" : string.Concat(GUI.shown.Select(s => "\n           " + s))));
            }
            drawnBefore = GUI.shown;
            Input.released = false;
            time += Time.deltaTime;
            if (Application.pending is int index)
            {
                Application.pending = null;
                Load(index);
            }
        }

        public static void Run(double seconds)
        {
            for (var end = time + seconds; time < end;)
            {
                Frame();
            }
        }

        public static void Tap(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Input.released = true;
            Frame();
        }

        private static List<MonoBehaviour> Behaviours() => scene.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add((routine, time + (routine.Current is WaitForSeconds wait ? wait.seconds : Time.deltaTime)));
            }
        }

        // Calls a script method found by name, as Unity does; one that returns IEnumerator is run as
        // a coroutine.
        internal static bool Call(MonoBehaviour behaviour, string name, object value)
        {
            var method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                return false;
            }
            if (method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value }) is IEnumerator routine)
            {
                Resume(routine);
            }
            return true;
        }
    }

    public class GameObject
    {
        public string name;

        public string tag = "Untagged";

        public readonly Transform transform;

        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public GUIText guiText => GetComponent<GUIText>();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => Engine.scene.Find(o => o.name == name);

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            var received = false;
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                received |= Engine.Call(behaviour, methodName, value);
            }
            if (!received)
            {
                Engine.Print($"SendMessage {methodName} has no receiver on {name}!");
            }
        }
    }

    public class Component
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public AudioSource audio => gameObject.GetComponent<AudioSource>();

        public Camera camera => gameObject.GetComponent<Camera>();

        public GUIText guiText => gameObject.guiText;
    }

    public class MonoBehaviour : Component
    {
        internal bool hasStarted;

        /// <summary>
        /// Nothing is returned here; Unity's StartCoroutine returns a Coroutine handle that can be
        /// passed to StopCoroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
    }

    public class Transform : Component
    {
        public Vector3 position;

        public Vector3 localScale;

        public Vector3 localEulerAngles;

        public string name => gameObject.name;

        public string tag => gameObject.tag;

        internal Rect Box => new Rect(position.x, position.y, localScale.x, localScale.y);

        /// <summary>
        /// Adds the angles axis by axis and wraps each into 0 to 360; Unity composes rotations as
        /// quaternions, which agrees with this only for turns about one axis.
        /// </summary>
        public void Rotate(Vector3 eulers)
        {
            localEulerAngles = new Vector3(Wrap(localEulerAngles.x + eulers.x), Wrap(localEulerAngles.y + eulers.y), Wrap(localEulerAngles.z + eulers.z));
        }

        private static float Wrap(float angle) => (angle % 360 + 360) % 360;
    }

    public class Camera : Component
    {
        /// <summary>
        /// The ray carries only the screen point as its origin, with no direction; Unity's is a
        /// world-space ray from the camera through that point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray { origin = position };
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) => Engine.Print($"sound: {clip.name}");
    }

    public class GUIText : Component
    {
        private string shownText;

        private Color shownColor = Color.white;

        public string text
        {
            get => shownText;
            set => shownText = Show(shownText, value, "");
        }

        public Color color
        {
            get => shownColor;
            set => shownColor = Show(shownColor, value, " colour");
        }

        // Prints the label's new text or colour when it changes.
        private T Show<T>(T before, T value, string what)
        {
            if (!Equals(before, value))
            {
                Engine.Print($"{gameObject.name}{what}: {value}");
            }
            return value;
        }
    }

    public class AudioClip
    {
        public string name;
    }

    public class Texture
    {
        public string name;
    }

    public class GUIStyle
    {
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public record struct Rect(float x, float y, float width, float height)
    {
        public bool Contains(Vector3 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;

        public override string ToString() => $"{x:0},{y:0} {width:0}x{height:0}";
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color white => new Color(1, 1, 1, 1);

        public static Color red => new Color(1, 0, 0, 1);

        public static Color green => new Color(0, 1, 0, 1);

        public static Color blue => new Color(0, 0, 1, 1);

        public static Color yellow => new Color(1, 0.92f, 0.016f, 1);
    }

    public struct Ray
    {
        public Vector3 origin;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        // The last object made whose box holds the point is hit; direction and distance are not used.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { transform = Engine.scene.LastOrDefault(o => o.transform.Box.Contains(ray.origin))?.transform };
            return hitInfo.transform != null;
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition;

        internal static bool released;

        public static bool GetMouseButtonUp(int button) => button == 0 && released;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size here; Unity reports the size of the actual window or display.
        /// </summary>
        public static int width = 480;

        public static int height = 800;
    }

    public static class GUI
    {
        // What OnGUI drew in the last frame, one line an item with its on-screen rect.
        public static List<string> shown = new List<string>();

        internal static Rect area;

        /// <summary>
        /// None of these calls uses the style argument; in Unity it sets how the control looks.
        /// </summary>
        public static bool Button(Rect position, string text, GUIStyle style) => Draw("button", $"\"{text}\"", position).Contains(Input.mousePosition) && Input.released;

        public static void Label(Rect position, string text, GUIStyle style) => Draw("label", $"\"{text}\"", position);

        public static void Label(Rect position, Texture image, GUIStyle style) => Draw("label", $"[image {image.name}]", position);

        public static void Box(Rect position, string text) => Draw("box", $"\"{text}\"", position);

        private static Rect Draw(string kind, string content, Rect position)
        {
            var rect = new Rect(position.x + area.x, position.y + area.y, position.width, position.height);
            shown.Add($"{kind} {content} at {rect}");
            return rect;
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// Areas do not nest here: EndArea puts the offset back to zero, not to an enclosing area
        /// as Unity's does.
        /// </summary>
        public static void BeginArea(Rect screenRect) => GUI.area = screenRect;

        public static void EndArea() => GUI.area = default;
    }

    public static class Application
    {
        internal static int? pending;

        // The level is loaded at the end of the frame, through the host's builder in Engine.levels.
        public static void LoadLevel(int index) => pending = index;
    }

    public static class PlayerPrefs
    {
        // Kept in a small text file, one "key=value" a line, so the balance carries over to the next run.
        public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "slot-machine-prefs.txt");

        private static Dictionary<string, int> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static bool HasKey(string key) => Read().ContainsKey(key);

        public static int GetInt(string key) => Read().TryGetValue(key, out var value) ? value : 0;

        public static void SetInt(string key, int value)
        {
            var prefs = Read();
            prefs[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, prefs.Select(p => $"{p.Key}={p.Value}"));
        }
    }

    public static class Random
    {
        // The host may give it a seeded source.
        public static System.Random source = new System.Random();

        // Never returns max, as Unity's Range(int, int).
        public static int Range(int min, int max) => source.Next(min, max);
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
    }
}
