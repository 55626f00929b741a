// Stand-in for the Unity engine: only the members that src/, example/ and tests/ call, with no renderer.
// Player.RunFrame plays the part of Unity's player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

    internal N.Vector3 ToNumerics() => new N.Vector3(x, y, z);
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero => new Vector2(0, 0);

    public Vector2 normalized { get { var v = this; v.Normalize(); return v; } }

    // As in Unity, a vector too short to have a direction becomes zero.
    public void Normalize()
    {
        float length = Mathf.Sqrt(x * x + y * y);
        this = length > 1e-5f ? new Vector2(x / length, y / length) : zero;
    }

    public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
}

public struct Quaternion
{
    internal N.Quaternion value;

    internal Quaternion(N.Quaternion value) { this.value = value; }

    internal static readonly Quaternion identity = new Quaternion(N.Quaternion.Identity);

    // Unity's order: z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) =>
        new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

    public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
    {
        N.Vector3 from = N.Vector3.Normalize(fromDirection.ToNumerics()), to = N.Vector3.Normalize(toDirection.ToNumerics());
        float dot = N.Vector3.Dot(from, to);
        // A zero vector (NaN once normalized) or one direction twice needs no turn.
        if (float.IsNaN(dot) || dot > 0.999999f)
            return identity;
        if (dot < -0.999999f)
        {
            N.Vector3 axis = N.Vector3.Cross(from, N.Vector3.UnitX);
            if (axis.LengthSquared() < 1e-6f)
                axis = N.Vector3.Cross(from, N.Vector3.UnitY);
            return new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), MathF.PI));
        }
        return new Quaternion(N.Quaternion.Normalize(new N.Quaternion(N.Vector3.Cross(from, to), 1 + dot)));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.value * b.value);

    public static Vector3 operator *(Quaternion rotation, Vector3 point)
    {
        N.Vector3 v = N.Vector3.Transform(point.ToNumerics(), rotation.value);
        return new Vector3(v.X, v.Y, v.Z);
    }
}

public static class Mathf
{
    public const float Deg2Rad = MathF.PI / 180f;

    public static float Sqrt(float f) => MathF.Sqrt(f);
}

public class Transform
{
    public Transform parent;

    Quaternion localRotation = Quaternion.identity;

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : new Quaternion(N.Quaternion.Inverse(parent.rotation.value)) * value;
    }

    public Vector3 forward => rotation * new Vector3(0, 0, 1);
}

public class Object
{
    /// <summary>
    /// Returns the first component of the type in the order the components were added, including
    /// those on inactive game objects. Unity's FindObjectOfType skips inactive objects.
    /// </summary>
    public static T FindObjectOfType<T>() where T : Object => Player.components.OfType<T>().FirstOrDefault();
}

public class GameObject : Object
{
    public string name;
    public readonly Transform transform = new Transform();
    public bool activeSelf { get; private set; } = true;

    public GameObject(string name)
    {
        this.name = name;
        Player.objects.Add(this);
    }

    /// <summary>
    /// Only flips the flag. Unlike Unity, it sends no OnEnable or OnDisable.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        Player.components.Add(component);
        Player.Send(component, "Awake");
        return component;
    }

    public static GameObject Find(string name) => Player.objects.Find(o => o.activeSelf && o.name == name);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;
}

public class MonoBehaviour : Component
{
    internal bool started;

    /// <summary>
    /// Returns nothing here, unlike Unity, which hands back a Coroutine.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) => Player.Resume(routine);

    public static void print(object message) => Console.WriteLine(message);
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject, new()
    {
        var instance = new T();
        Player.Send(instance, "Awake");
        return instance;
    }
}

public class SerializeField : Attribute { }

public class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public static class Resources
{
    // Reads Resources/<path>.json under the current directory into the serialized fields of the same names.
    public static Object Load(string path, Type systemTypeInstance)
    {
        string file = Path.Combine("Resources", path + ".json");
        if (!File.Exists(file))
            return null;
        var instance = (Object)Activator.CreateInstance(systemTypeInstance);
        using (var json = JsonDocument.Parse(File.ReadAllText(file)))
        {
            foreach (var property in json.RootElement.EnumerateObject())
            {
                var field = systemTypeInstance.GetField(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    field.SetValue(instance, property.Value.Deserialize(field.FieldType));
            }
        }
        Player.Send(instance, "Awake");
        return instance;
    }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Screen
{
    public static float dpi;
    public static int width, height;
}

public enum RuntimePlatform { LinuxPlayer, Android }

public static class Application
{
    public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
}

public enum TouchPhase { Began, Moved }

public struct Touch
{
    public TouchPhase phase;
    public Vector2 deltaPosition;
}

public static class Input
{
    public static Touch[] touches = new Touch[0];

    public static int touchCount => touches.Length;

    public static Touch GetTouch(int index) => touches[index];
}

/// <summary>
/// Stand-in only: runs the scene made so far, frame by frame, as Unity's player does.
/// </summary>
public static class Player
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Component> components = new List<Component>();
    static readonly List<(IEnumerator routine, double at)> waiting = new List<(IEnumerator, double)>();
    static double time;

    public static void RunFrame(float seconds)
    {
        time += seconds;
        // Every MonoBehaviour gets Start, Update and LateUpdate, even one whose game object is
        // inactive. Unity leaves out behaviours on inactive objects.
        var behaviours = components.OfType<MonoBehaviour>().ToList();
        foreach (var behaviour in behaviours.Where(b => !b.started))
        {
            behaviour.started = true;
            Send(behaviour, "Start");
        }
        foreach (var behaviour in behaviours)
            Send(behaviour, "Update");
        foreach (var due in waiting.Where(w => w.at <= time).ToList())
        {
            waiting.Remove(due);
            Resume(due.routine);
        }
        foreach (var behaviour in behaviours)
            Send(behaviour, "LateUpdate");
    }

    // Empties the scene, for a new one.
    public static void Clear()
    {
        objects.Clear();
        components.Clear();
        waiting.Clear();
    }

    internal static void Resume(IEnumerator routine)
    {
        // A routine that yields null, or anything other than WaitForSeconds, is due at the current
        // time. If it was started from Start or Update, it therefore resumes in the same frame's
        // coroutine pass. Unity resumes it in the next frame.
        if (routine.MoveNext())
            waiting.Add((routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
    }

    // Unity calls these messages by name, private as they are.
    internal static void Send(object target, string message)
    {
        target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}
