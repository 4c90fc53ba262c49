// Stand-in for the Unity engine: only the members the game and the example call, and a plain player
// loop that the host runs a frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
    {
        // Only GameObject originals work here, and children are not copied; Unity clones any
        // Object together with its whole hierarchy.
        GameObject prefab = original as GameObject, go = new GameObject(prefab.name + "(Clone)") { tag = prefab.tag };
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.transform.parent = parent;
        go.components.AddRange(prefab.components.Skip(1).Select(c => c.Copy(go)));
        go.SendMessage("Awake", null);
        return go as T;
    }

    /// <summary>
    /// Only GameObjects can be destroyed here; Unity also destroys components.
    /// </summary>
    public static void Destroy(Object obj) => PlayerLoop.destroyed.Add((GameObject)obj);
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public Transform transform;
    internal List<Component> components = [];
    public bool activeSelf { get; private set; } = true;
    public GameObject gameObject => this;

    // A new object joins the scene; the host takes prefabs out of it.
    public GameObject(string name)
    {
        this.name = name;
        components.Add(transform = new Transform { gameObject = this });
        PlayerLoop.scene.Add(this);
    }

    // Shown again, its behaviours hear OnEnable.
    public void SetActive(bool value)
    {
        // Hiding sends no OnDisable here, unlike Unity, which sends it on deactivation.
        bool shown = value && !activeSelf;
        activeSelf = value;
        if (shown)
        {
            SendMessage("OnEnable", null);
        }
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public static GameObject Find(string name) => PlayerLoop.scene.FirstOrDefault(g => g.activeSelf && g.name == name);
    public static GameObject[] FindGameObjectsWithTag(string tag) => PlayerLoop.scene.Where(g => g.activeSelf && g.tag == tag).ToArray();

    public T AddComponent<T>() where T : Component, new()
    {
        T c = new T { gameObject = this };
        components.Add(c);
        // Awake runs here even on an inactive object, and no OnEnable follows; Unity waits for
        // activation before Awake and then calls OnEnable.
        if (PlayerLoop.scene.Contains(this))
        {
            (c as MonoBehaviour)?.Call("Awake", null);
        }
        return c;
    }

    public void SendMessage(string methodName, object value)
    {
        foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
        {
            b.Call(methodName, value);
        }
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal Component Copy(GameObject go)
    {
        Component c = (Component)MemberwiseClone();
        c.gameObject = go;
        return c;
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        Coroutine c = new Coroutine { routine = routine, owner = this };
        PlayerLoop.coroutines.Add(c);
        c.Step();
        return c;
    }

    public void StopCoroutine(Coroutine routine) => PlayerLoop.coroutines.Remove(routine);
    public static void print(object message) => Debug.Log(message);

    // Calls a message method by name, public or not, as Unity does.
    internal void Call(string methodName, object value)
    {
        MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
    }
}

public class Coroutine
{
    internal IEnumerator routine;
    internal MonoBehaviour owner;
    internal float until;

    internal void Step()
    {
        if (!routine.MoveNext())
        {
            PlayerLoop.coroutines.Remove(this);
        }
        until = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
    }
}

public class WaitForSeconds
{
    internal float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

// One frame: Start, Update, coroutines, trigger messages, then destroyed objects leave.
public static class PlayerLoop
{
    internal static List<GameObject> scene = [], destroyed = [];
    internal static List<Coroutine> coroutines = [];
    static List<(BoxCollider, BoxCollider)> touching = [];

    // The enabled components of a kind on shown objects.
    internal static List<T> All<T>() where T : Behaviour => scene.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<T>()).Where(b => b.enabled).ToList();

    public static void Frame(float seconds)
    {
        List<Coroutine> waiting = coroutines.ToList();
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        foreach (MonoBehaviour b in All<MonoBehaviour>())
        {
            if (!b.started)
            {
                b.started = true;
                b.Call("Start", null);
            }
            b.Call("Update", null);
        }
        foreach (Coroutine c in waiting.Where(c => coroutines.Contains(c) && Time.time >= c.until))
        {
            c.Step();
        }
        List<BoxCollider> boxes = All<BoxCollider>();
        // Every overlapping pair of enabled boxes gets trigger messages here, after Update; Unity
        // needs a trigger collider and a Rigidbody, and steps physics before Update.
        List<(BoxCollider, BoxCollider)> now = boxes.SelectMany((a, i) => boxes.Skip(i + 1).Where(a.Overlaps).Select(b => (a, b))).ToList();
        Trigger(now.Except(touching), "OnTriggerEnter");
        Trigger(touching.Except(now), "OnTriggerExit");
        touching = now;
        Flush();
    }

    static void Trigger(IEnumerable<(BoxCollider a, BoxCollider b)> pairs, string message)
    {
        foreach ((BoxCollider a, BoxCollider b) in pairs.Where(p => scene.Contains(p.a.gameObject) && scene.Contains(p.b.gameObject)).ToList())
        {
            a.gameObject.SendMessage(message, b);
            b.gameObject.SendMessage(message, a);
        }
    }

    internal static void Flush()
    {
        foreach (GameObject go in destroyed.Where(scene.Remove).ToList())
        {
            coroutines.RemoveAll(c => c.owner.gameObject == go);
            go.SendMessage("OnDestroy", null);
        }
        destroyed.Clear();
    }
}

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation;
    public Transform parent;
    public Vector3 forward => new Vector3((float)Math.Sin(rotation.yaw), 0, (float)Math.Cos(rotation.yaw));

    public void LookAt(Vector3 worldPosition)
    {
        Vector3 d = worldPosition - position;
        rotation.yaw = Math.Atan2(d.x, d.z);
    }
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 zero => default;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}

// Turns about the vertical axis only, all that this game does.
public struct Quaternion
{
    internal double yaw;
    /// <summary>
    /// The x and z angles are ignored here, unlike Unity.
    /// </summary>
    public static Quaternion Euler(float x, float y, float z) => new Quaternion { yaw = y * Math.PI / 180 };
}

public class Collider : Behaviour { }

// An axis-aligned box round the object's position.
public class BoxCollider : Collider
{
    public Vector3 center, size = new Vector3(1, 1, 1);
    internal Vector3 Min => transform.position + center - size * 0.5f;
    internal Vector3 Max => transform.position + center + size * 0.5f;

    /// <summary>
    /// The box ignores rotation here; Unity's box turns with its object.
    /// </summary>
    internal bool Overlaps(BoxCollider o) => Min.x < o.Max.x && o.Min.x < Max.x && Min.y < o.Max.y && o.Min.y < Max.y && Min.z < o.Max.z && o.Min.z < Max.z;
}

// The camera's rays point straight down.
public struct Ray
{
    public Vector3 origin;
}

public struct RaycastHit
{
    public Collider collider;
    public Vector3 point;
}

public static class Physics
{
    // The hit is the highest box top under the ray's origin.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo)
    {
        Vector3 o = ray.origin;
        hitInfo = PlayerLoop.All<BoxCollider>().Where(b => o.x >= b.Min.x && o.x <= b.Max.x && o.z >= b.Min.z && o.z <= b.Max.z && b.Max.y <= o.y)
            .OrderByDescending(b => b.Max.y).Select(b => new RaycastHit { collider = b, point = new Vector3(o.x, b.Max.y, o.z) }).FirstOrDefault();
        return hitInfo.collider != null;
    }
}

// Orthographic and looking straight down: screen x is world x, screen y is world z.
public class Camera : Behaviour
{
    public float orthographicSize;
    /// <summary>
    /// With no camera tagged MainCamera this throws, where Unity returns null.
    /// </summary>
    public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponent<Camera>();

    public Ray ScreenPointToRay(Vector3 pos)
    {
        float unit = orthographicSize * 2 / Screen.height;
        return new Ray { origin = transform.position + new Vector3(pos.x - Screen.width / 2f, 0, pos.y - Screen.height / 2f) * unit };
    }
}

public static class Input
{
    public static Vector3 mousePosition;
    internal static bool down, up;
    /// <summary>
    /// Any button number reads the same flag here, unlike Unity, where each button has its own
    /// state.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => down;
    public static bool GetMouseButtonUp(int button) => up;
}

public static class Screen
{
    public static int width, height;
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
}

public static class Random
{
    static System.Random random = new();
    public static void InitState(int seed) => random = new(seed);
    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
}

public static class Time
{
    public static float timeScale = 1, deltaTime, time;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class PlayerPrefs
{
    static Dictionary<string, int> ints = [];
    /// <summary>
    /// Values live only in memory and are lost when the program ends, unlike Unity, which saves
    /// them.
    /// </summary>
    public static int GetInt(string key) => ints.GetValueOrDefault(key);
    public static void SetInt(string key, int value) => ints[key] = value;
}

public class TextAsset : Object
{
    public string text;
}

// Prefabs that the host holds, else a text file under Resources/ beside the program.
public static class Resources
{
    internal static Dictionary<string, Object> held = [];

    public static Object Load(string path, Type systemTypeInstance)
    {
        string[] files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*");
        return held.GetValueOrDefault(path) ?? (files.Length == 0 ? null : new TextAsset { name = path, text = File.ReadAllText(files[0]) });
    }
}

// No sound here.
public class AudioSource : Behaviour
{
    public void Play() { }
}
