// Stand-in for the Unity engine (UnityEngine): only the members that src/ and host/ call. A frame is one fixed
// step of 0.02 s; bodies move by their velocity, with no gravity and no collisions; Quaternion only holds Euler
// angles; nothing is drawn or heard. Host-facing, not of the engine's own API: Input.touching, Input.axes,
// Input.pressed, LayerMask.names and Time.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    string _name = "";
    public virtual string name { get => _name; set => _name = value; }

    static bool Alive(Object o) => o is not null && !o.destroyed;
    public static implicit operator bool(Object o) => Alive(o);
    public static bool operator ==(Object a, Object b) => !Alive(a) && !Alive(b) || ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => o is Object u && this == u;
    public override int GetHashCode() => base.GetHashCode();

    // Every original here is a prefab: the copy is switched on.
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        GameObject o = (GameObject)original, c = new GameObject(o.name + "(Clone)");
        foreach (Component k in o.components) c.Attach((Component)k.MemberwiseClone());
        c.transform.position = position;
        c.transform.rotation = rotation;
        return c;
    }

    static readonly List<(Object o, float at)> doomed = new();
    public static void Destroy(Object o, float t = 0) => doomed.Add((o, Time.now + t));
    internal static void DestroyDue()
    {
        foreach (var d in doomed.ToList())
            if (Time.now >= d.at - 0.001f) { doomed.Remove(d); if (d.o) d.o.DestroyNow(); }
    }
    internal virtual void DestroyNow() => destroyed = true;

    public static T[] FindObjectsOfType<T>() where T : Component =>
        GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    public static T FindObjectOfType<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault();
    public static void DontDestroyOnLoad(Object o) => ((GameObject)o).keep = true;
}

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new();
    internal readonly List<Component> components = new();
    internal bool keep;
    bool active = true;
    public int layer;
    public Transform transform { get; }

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        all.Add(this);
    }

    public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    public bool activeSelf => active;
    public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Switching an object off calls no OnDisable here, unlike Unity.
    /// </summary>
    public void SetActive(bool value)
    {
        if (active == value) return;
        active = value;
        if (activeInHierarchy && !SceneManager.loading) Enable(this);
    }

    static void Enable(GameObject g)
    {
        foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) b.Wake(true);
        foreach (Transform c in g.transform.children.ToList())
            if (c.gameObject.active) Enable(c.gameObject);
    }

    internal void Attach(Component c)
    {
        c.gameObject = this;
        components.Add(c);
        if (c is MonoBehaviour b && activeInHierarchy && !SceneManager.loading) b.Wake(false);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T c = new T();
        Attach(c);
        return c;
    }

    /// <summary>
    /// The Transform is not in the component list, so GetComponent&lt;Transform&gt;() gives null
    /// here, while Unity returns the transform.
    /// </summary>
    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>() where T : Component
    {
        if (!activeInHierarchy) return null;
        return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary>
    /// A message that no script handles is ignored here; by default, Unity reports an error.
    /// </summary>
    public void SendMessage(string method, object value)
    {
        foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) b.Call(method, value);
    }

    internal override void DestroyNow()
    {
        base.DestroyNow();
        foreach (Component c in components) c.destroyed = true;
        foreach (Transform c in transform.children.ToList()) c.gameObject.DestroyNow();
        transform.parent = null;
        all.Remove(this);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();

    internal override void DestroyNow()
    {
        base.DestroyNow();
        gameObject.components.Remove(this);
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
    class Job { public MonoBehaviour owner; public IEnumerator routine; public string invoke; public float due; public int frame; }
    static readonly List<Job> jobs = new();

    internal bool Running => awoken && enabled && !destroyed && gameObject.activeInHierarchy;

    internal void Wake(bool again)
    {
        if (!awoken)
        {
            awoken = true;
            Call("Awake");
            if (enabled) Call("OnEnable");
        }
        else if (again && enabled) Call("OnEnable");
    }

    internal void Call(string method, object arg = null)
    {
        for (Type t = GetType(); t != null; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1))
                {
                    try { m.Invoke(this, arg == null ? null : new[] { arg }); }
                    catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
                    return;
                }
    }

    /// <summary>
    /// StartCoroutine returns nothing here, while Unity returns a Coroutine that can be stopped.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) => Step(new Job { owner = this, routine = routine });

    static void Step(Job j)
    {
        try
        {
            if (!j.routine.MoveNext()) return;
            j.due = Time.now + (j.routine.Current is WaitForSeconds w ? w.seconds : 0);
            j.frame = Time.frame;
            jobs.Add(j);
        }
        catch (Exception e) { Debug.LogError(e); }
    }

    public void Invoke(string method, float time) => jobs.Add(new Job { owner = this, invoke = method, due = Time.now + time, frame = Time.frame });
    public void CancelInvoke(string method) => jobs.RemoveAll(j => ReferenceEquals(j.owner, this) && j.invoke == method);
    public static void print(object message) => Debug.Log(message);

    internal static void RunDue()
    {
        foreach (Job j in jobs.ToList())
        {
            // Coroutines here keep running while their object is inactive and stop only when it is
            // destroyed; Unity stops them when the object is deactivated.
            if (!jobs.Contains(j) || j.owner && (j.frame == Time.frame || Time.now < j.due - 0.001f)) continue;
            jobs.Remove(j);
            if (!j.owner) continue;
            if (j.invoke != null) j.owner.Call(j.invoke);
            else Step(j);
        }
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();
    Transform _parent;
    Vector3 angles;
    public Vector3 localPosition;

    // Children and boxes turn with the z angle only.
    public Vector3 position
    {
        get => _parent is null ? localPosition : _parent.position + Turn(localPosition, _parent.angles.z);
        set => localPosition = _parent is null ? value : Turn(value - _parent.position, -_parent.angles.z);
    }

    internal static Vector3 Turn(Vector3 v, float degrees)
    {
        float c = MathF.Cos(degrees * MathF.PI / 180), s = MathF.Sin(degrees * MathF.PI / 180);
        return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
    }

    public Vector3 eulerAngles { get => angles; set => angles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
    static float Wrap(float a) => (a % 360 + 360) % 360;
    public Quaternion rotation { get => Quaternion.Euler(angles); set => eulerAngles = value.euler; }
    public Vector3 right => Turn(new Vector3(1, 0), angles.z);
    public Vector3 up => Turn(new Vector3(0, 1), angles.z);

    public Transform parent
    {
        get => _parent;
        set
        {
            Vector3 p = position;
            _parent?.children.Remove(this);
            _parent = value;
            value?.children.Add(this);
            position = p;
        }
    }

    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public Transform FindChild(string name) => children.FirstOrDefault(c => c.name == name);
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => default;
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => default;
    public static Vector3 down => new Vector3(0, -1);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => a * -1;
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
}

public struct Quaternion
{
    internal Vector3 euler;
    public static Quaternion identity => default;
    public static Quaternion Euler(Vector3 euler) => new Quaternion { euler = euler };
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public static class Mathf
{
    public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
    public static int Clamp(int v, int min, int max) => Math.Clamp(v, min, max);
    public static int RoundToInt(float f) => (int)Math.Round(f);
}

public static class Random
{
    static readonly System.Random rng = new();
    /// <summary>
    /// The maximum is never returned here, while Unity's float Range includes it.
    /// </summary>
    public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float angularVelocity, mass = 1;
    public bool freezeRotation;
    public void AddForce(Vector2 force) => velocity += force * (Time.deltaTime / mass);
    public void AddTorque(float torque) => angularVelocity += torque * Time.deltaTime / mass;
    public void AddForceAtPosition(Vector2 force, Vector2 at)
    {
        AddForce(force);
        AddTorque((at.x - transform.position.x) * force.y - (at.y - transform.position.y) * force.x);
    }

    internal void Move()
    {
        transform.position += (Vector3)(velocity * Time.deltaTime);
        if (!freezeRotation) transform.eulerAngles += new Vector3(0, 0, angularVelocity * Time.deltaTime);
    }
}

public abstract class Collider2D : Behaviour
{
    public bool isTrigger;
    public Rigidbody2D attachedRigidbody
    {
        get
        {
            for (Transform t = transform; t; t = t.parent)
                if (t.GetComponent<Rigidbody2D>() is Rigidbody2D r) return r;
            return null;
        }
    }
    internal abstract bool Contains(Vector2 p);
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = new Vector2(1, 1);
    internal override bool Contains(Vector2 p)
    {
        Vector3 d = Transform.Turn((Vector3)p - transform.position, -transform.eulerAngles.z);
        return MathF.Abs(d.x) <= size.x / 2 && MathF.Abs(d.y) <= size.y / 2;
    }
}

public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;
    internal override bool Contains(Vector2 p) => ((Vector2)(transform.position - (Vector3)p)).magnitude <= radius;
}

/// <summary>
/// This joint holds no settings and joins nothing, while Unity's WheelJoint2D ties two bodies
/// together with suspension and a motor.
/// </summary>
public class WheelJoint2D : Behaviour { }

public struct RaycastHit2D
{
    public Collider2D collider;
    public Vector2 point;
    public Transform transform => collider ? collider.transform : null;
    public static implicit operator bool(RaycastHit2D hit) => hit.collider;
}

public static class Physics2D
{
    /// <summary>
    /// Triggers are never hit here, while Unity's queries hit them under
    /// Physics2D.queriesHitTriggers, which is on by default.
    /// </summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask = -1) =>
        RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

    // Steps along the ray; a ray that starts inside a collider hits it at once.
    public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask = -1)
    {
        Collider2D[] colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && !c.isTrigger && (layerMask >> c.gameObject.layer & 1) == 1).ToArray();
        List<RaycastHit2D> hits = new();
        Vector2 d = direction * (1 / direction.magnitude);
        for (float s = 0; s <= distance; s += 0.02f)
            foreach (Collider2D c in colliders)
                if (c.Contains(origin + d * s) && !hits.Any(h => h.collider == c)) hits.Add(new RaycastHit2D { collider = c, point = origin + d * s });
        return hits.ToArray();
    }

    static readonly HashSet<(Collider2D, Rigidbody2D)> inside = new();
    /// <summary>
    /// A body counts as inside when its origin lies in the trigger, and only the trigger's object
    /// gets OnTriggerEnter2D. Unity tests collider shapes, also sends Stay and Exit, and tells both
    /// sides.
    /// </summary>
    internal static void Triggers()
    {
        Rigidbody2D[] bodies = Object.FindObjectsOfType<Rigidbody2D>();
        foreach (Collider2D t in Object.FindObjectsOfType<Collider2D>())
            foreach (Rigidbody2D b in bodies)
            {
                if (!(t.isTrigger && t.enabled && t.Contains(b.transform.position))) inside.Remove((t, b));
                else if (inside.Add((t, b))) t.gameObject.SendMessage("OnTriggerEnter2D", b.GetComponent<Collider2D>());
            }
    }
}

public static class LayerMask
{
    public static readonly string[] names = new string[32];
    public static int NameToLayer(string name) => Array.IndexOf(names, name);
}

public enum KeyCode { Space, A }

public static class Input
{
    public static bool touching;
    public static readonly Dictionary<string, float> axes = new();
    public static readonly HashSet<KeyCode> pressed = new();
    /// <summary>
    /// Every button number reads the same touch flag here.
    /// </summary>
    public static bool GetMouseButton(int button) => touching;
    public static float GetAxis(string name) => axes.GetValueOrDefault(name);
    public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
}

public static class Time
{
    public static float deltaTime => 0.02f;
    internal static int frame;
    internal static float now => frame * 0.02f;

    // One frame: FixedUpdate, bodies move, triggers, Update, due invokes and coroutines, destroys, a scene load.
    public static void Frame()
    {
        frame++;
        foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
            if (!b.started && b.Running) { b.started = true; b.Call("Start"); }
        foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
            if (b.started && b.Running) b.Call("FixedUpdate");
        foreach (Rigidbody2D r in Object.FindObjectsOfType<Rigidbody2D>()) r.Move();
        Physics2D.Triggers();
        foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
            if (b.started && b.Running) b.Call("Update");
        MonoBehaviour.RunDue();
        Object.DestroyDue();
        Input.pressed.Clear();
        SceneManager.LoadPending();
    }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
}

public static class PlayerPrefs
{
    static readonly Dictionary<string, int> values = new();
    /// <summary>
    /// Values live only in memory for this process, while Unity's PlayerPrefs keeps them between
    /// runs.
    /// </summary>
    public static int GetInt(string key, int defaultValue = 0) => values.GetValueOrDefault(key, defaultValue);
    public static void SetInt(string key, int value) => values[key] = value;
}

public class AudioClip : Object { }

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop, playOnAwake, mute;
    public float volume = 1, pitch = 1;
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}

public class ParticleSystem : Component
{
    public float emissionRate;
}

public class Canvas : Behaviour { }

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }
public class Header : Attribute { public Header(string header) { } }
