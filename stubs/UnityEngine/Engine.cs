// Stand-in for the Unity engine (host program): the frame loop with game time, coroutines, input,
// logging, PlayerPrefs and Resources. Engine is the host's side: it runs frames, taps and quits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> s_colliders = new List<Collider>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static HashSet<(Collider, Collider)> s_contacts = new HashSet<(Collider, Collider)>();
        internal static double s_time;
        internal static int s_frame;

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                s_behaviours.Add(behaviour);
            }
            else if (component is Collider collider)
            {
                s_colliders.Add(collider);
            }
        }

        internal static void Unregister(Component component)
        {
            s_behaviours.Remove(component as MonoBehaviour);
            s_colliders.Remove(component as Collider);
        }

        // The mouse button goes down for the next frame; onUi when the tap went to a UI button.
        public static void Tap(bool onUi)
        {
            Input.s_mouseDown = true;
            EventSystems.EventSystem.s_pointerOverUi = onUi;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
            {
                Step();
            }
        }

        // One frame: pending Starts, Update, coroutines, triggers, OnGUI, end of frame.
        public static void Step()
        {
            s_frame++;
            s_time += Time.deltaTime;
            GUI.s_labels.Clear();
            foreach (var behaviour in Live())
            {
                if (!behaviour.m_started)
                {
                    behaviour.m_started = true;
                    if (behaviour.SendMessage("Start") is IEnumerator routine)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
            SendToAll("Update");
            RunCoroutines(false);
            Triggers();
            SendToAll("OnGUI");
            RunCoroutines(true);
            s_coroutines.RemoveAll(c => c.m_done);
            Input.s_mouseDown = false;
            EventSystems.EventSystem.s_pointerOverUi = false;
        }

        private static void SendToAll(string message)
        {
            foreach (var behaviour in Live().Where(b => b.m_started))
            {
                behaviour.SendMessage(message);
            }
        }

        // OnApplicationQuit, then the scene is torn down and PlayerPrefs saved.
        public static void Quit()
        {
            SendToAll("OnApplicationQuit");
            Reset();
            PlayerPrefs.Save();
        }

        // Destroys every object and starts time again, for a new scene.
        public static void Reset()
        {
            foreach (var go in s_objects.ToList())
            {
                Object.Destroy(go);
            }
            s_coroutines.Clear();
            s_contacts.Clear();
            s_time = 0;
            s_frame = 0;
        }

        private static List<MonoBehaviour> Live() => s_behaviours.Where(b => !b.m_destroyed && b.gameObject.activeInHierarchy).ToList();

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in s_coroutines.ToList())
            {
                if (!coroutine.m_done && coroutine.m_endOfFrame == endOfFrame && coroutine.m_child == null
                    && (coroutine.m_resumeAt >= 0 ? s_time + 1e-6 >= coroutine.m_resumeAt : s_frame > coroutine.m_frame || endOfFrame))
                {
                    coroutine.Step();
                }
            }
        }

        // A trigger that starts to touch another collider sends OnTriggerEnter to both objects.
        private static void Triggers()
        {
            var active = s_colliders.Where(c => c.gameObject.activeInHierarchy).ToList();
            var contacts = new HashSet<(Collider, Collider)>();
            foreach (var trigger in active.Where(c => c.isTrigger))
            {
                var center = trigger.WorldCenter;
                foreach (var other in active.Where(c => c != trigger && trigger.Touches(c)).OrderBy(c => Vector3.Distance(center, c.WorldCenter)))
                {
                    contacts.Add((trigger, other));
                    if (!s_contacts.Contains((trigger, other)))
                    {
                        Send(trigger, other);
                        Send(other, trigger);
                    }
                }
            }
            s_contacts = contacts;
        }

        private static void Send(Collider to, Collider other)
        {
            foreach (var behaviour in to.gameObject.m_components.OfType<MonoBehaviour>().ToList())
            {
                if (to.gameObject.activeInHierarchy)
                {
                    behaviour.SendMessage("OnTriggerEnter", other);
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        private readonly IEnumerator m_routine;
        internal bool m_done;
        internal bool m_endOfFrame;
        internal double m_resumeAt = -1;
        internal int m_frame;
        internal Coroutine m_child;
        private Coroutine m_waiter;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
        }

        // Runs the routine to its next yield and records what it waits for.
        internal void Step()
        {
            m_child = null;
            m_endOfFrame = false;
            m_resumeAt = -1;
            m_frame = Engine.s_frame;
            bool more;
            try
            {
                more = m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                m_done = true;
                return;
            }
            if (!more)
            {
                m_done = true;
                if (m_waiter != null && !m_waiter.m_done)
                {
                    m_waiter.Step();
                }
                return;
            }
            switch (m_routine.Current)
            {
                case WaitForSeconds wait:
                    m_resumeAt = Engine.s_time + wait.m_seconds;
                    break;
                case WaitForEndOfFrame _:
                    m_endOfFrame = true;
                    break;
                case Coroutine child:
                    WaitFor(child);
                    break;
                case IEnumerator nested:
                    WaitFor(m_owner.StartCoroutine(nested));
                    break;
            }
        }

        private void WaitFor(Coroutine child)
        {
            if (child != null && !child.m_done)
            {
                m_child = child;
                child.m_waiter = this;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public static class Time
    {
        public static float deltaTime => 1f / 60f;

        public static float time => (float)Engine.s_time;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }

        public static bool isPlaying => true;
    }

    public static class Screen
    {
        public static int width => 1080;

        public static int height => 1920;
    }

    public struct Touch
    {
        public int fingerId { get; set; }
    }

    public static class Input
    {
        internal static bool s_mouseDown;

        public static int touchCount => 0;

        public static bool GetMouseButtonDown(int button) => button == 0 && s_mouseDown;

        public static Touch GetTouch(int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine(exception.GetType().Name + ": " + exception.Message);
        }
    }

    // Kept in memory, and in a file once the host names one with UseFile.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> s_values = new Dictionary<string, int>();
        private static string s_file;

        public static void UseFile(string file)
        {
            s_file = file;
            s_values.Clear();
            if (File.Exists(file))
            {
                foreach (var line in File.ReadAllLines(file).Select(l => l.Split('=')).Where(l => l.Length == 2))
                {
                    s_values[line[0]] = int.Parse(line[1]);
                }
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return s_values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            s_values[key] = value;
        }

        public static void DeleteAll()
        {
            s_values.Clear();
        }

        public static void Save()
        {
            if (s_file != null)
            {
                File.WriteAllLines(s_file, s_values.Select(p => p.Key + "=" + p.Value));
            }
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    // Loads from Resources/ beside the assembly: a TextAsset from any file of that name, other
    // assets from PATH.json with fields by name.
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        // The next Load of its path reads the file again.
        public static void UnloadAsset(Object asset)
        {
            foreach (var path in s_loaded.Where(p => p.Value == asset).Select(p => p.Key).ToList())
            {
                s_loaded.Remove(path);
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            if (!s_loaded.TryGetValue(path, out var asset))
            {
                var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                var dir = Path.GetDirectoryName(full);
                if (typeof(T) == typeof(TextAsset))
                {
                    var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
                    asset = file == null ? null : new TextAsset(File.ReadAllText(file));
                }
                else if (File.Exists(full + ".json"))
                {
                    using (var json = JsonDocument.Parse(File.ReadAllText(full + ".json")))
                    {
                        asset = (Object)Read(json.RootElement, typeof(T));
                    }
                }
                if (asset is null)
                {
                    return null;
                }
                asset.name = Path.GetFileName(full);
                s_loaded[path] = asset;
            }
            return asset as T;
        }

        private static object Read(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (type == typeof(string))
            {
                return json.GetString();
            }
            if (type == typeof(bool))
            {
                return json.GetBoolean();
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, json.GetString());
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(json.GetDouble(), type);
            }
            if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                var itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = json.EnumerateArray().Select(item => Read(item, itemType)).ToList();
                return type.IsArray ? Serialization.ToArray(items, itemType) : Serialization.ToList(items, type);
            }
            var result = Activator.CreateInstance(type);
            foreach (var property in json.EnumerateObject())
            {
                var field = Serialization.Fields(type).FirstOrDefault(f => f.Name == property.Name);
                field?.SetValue(result, Read(property.Value, field.FieldType));
            }
            return result;
        }
    }
}
