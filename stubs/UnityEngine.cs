// Stand-in for the Unity engine (UnityEngine): only the members the scripts call. One scene at a
// time; no physics or rendering, and the example plays the engine's loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using N = System.Numerics;

[assembly: InternalsVisibleTo("Example")]
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }

    // As in Unity, a destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
        var copy = Instantiate(original, null);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }

    /// <summary>
    /// The copy gets no Awake here; Unity runs Awake on an active copy during Instantiate.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Transform parent) {
        var copy = original.Copy(parent);
        copy.name += "(Clone)";
        return copy;
    }

    /// <summary>
    /// Removal happens at once here; Unity delays the actual destruction until after the current
    /// Update loop.
    /// </summary>
    public static void Destroy(Object obj) {
        if (obj is GameObject go) {
            foreach (var child in go.transform.children.ToArray()) Destroy(child.gameObject);
            go.transform.parent?.children.Remove(go.transform);
            go.components.ForEach(c => c.destroyed = true);
            GameObject.all.Remove(go);
        }
        else if (obj is Component c) c.gameObject.components.Remove(c);
        if (obj is not null) obj.destroyed = true;
    }

    /// <summary>
    /// Does nothing here; Unity keeps the target alive across scene loads.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) { }

    public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
        GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

    public static T FindFirstObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
}

public enum FindObjectsSortMode { None }

public sealed class GameObject : Object
{
    internal static readonly List<GameObject> all = new();
    internal readonly List<Component> components = new();
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
    public Transform transform { get; private set; }

    public GameObject(string name) {
        this.name = name;
        transform = new Transform { gameObject = this };
        all.Add(this);
    }

    public void SetActive(bool value) => activeSelf = value;

    // Adding a Transform, such as a RectTransform, replaces the object's transform.
    public T AddComponent<T>() where T : Component, new() {
        var c = new T { gameObject = this };
        if (c is Transform t) transform = t; else components.Add(c);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public void SendMessage(string methodName) {
        // A message that no component handles is skipped silently here, where Unity by default
        // logs an error.
        foreach (var c in components.ToArray())
            c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(c, null);
    }

    /// <summary>
    /// Only plain names match here; Unity's Find also accepts a path with slashes.
    /// </summary>
    public static GameObject Find(string name) => all.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

    public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

    internal GameObject Copy(Transform parent) {
        var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
        copy.transform.parent = parent;
        copy.transform.localPosition = transform.localPosition;
        copy.transform.localRotation = transform.localRotation;
        foreach (var c in components) c.CopyTo(copy);
        foreach (var child in transform.children) child.gameObject.Copy(copy.transform);
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>() =>
        Descendants(transform).Where(t => t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

    private static IEnumerable<Transform> Descendants(Transform t) => t.children.SelectMany(Descendants).Prepend(t);

    internal void CopyTo(GameObject target) {
        // A shallow copy: a field pointing at an object inside the original still points at it,
        // whereas Unity's Instantiate redirects such references to the copies.
        var c = (Component)MemberwiseClone();
        c.gameObject = target;
        target.components.Add(c);
    }
}

public class Behaviour : Component { }

public class MonoBehaviour : Behaviour { }

// Keeps its pose relative to its parent; scale is left out.
public class Transform : Component
{
    internal readonly List<Transform> children = new();
    private Transform parentTransform;
    public Vector3 localPosition { get; set; }
    internal Quaternion localRotation = Quaternion.identity;

    // Unlike Unity's, setting the parent keeps the local pose.
    public Transform parent {
        get => parentTransform;
        set {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }

    public Vector3 position {
        get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation {
        get => parent is null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 forward => rotation * new Vector3(0, 0, 1);
    public Vector3 right => rotation * new Vector3(1, 0, 0);
    public Vector3 up => rotation * new Vector3(0, 1, 0);

    public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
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

    // The maths is System.Numerics'.
    public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);
    public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);

    public static Vector3 zero => default;
    public static Vector3 operator +(Vector3 a, Vector3 b) => N.Vector3.Add(a, b);
    public static Vector3 operator -(Vector3 a, Vector3 b) => N.Vector3.Subtract(a, b);
    public static Vector3 operator -(Vector3 a) => -(N.Vector3)a;
    public static Vector3 operator *(Vector3 a, float d) => (N.Vector3)a * d;
    public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a, b);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion
{
    private N.Quaternion q;

    public static Quaternion identity => new() { q = N.Quaternion.Identity };
    public static Quaternion Inverse(Quaternion rotation) => new() { q = N.Quaternion.Inverse(rotation.q) };
    public static Quaternion operator *(Quaternion a, Quaternion b) => new() { q = a.q * b.q };

    public static Vector3 operator *(Quaternion rotation, Vector3 point) => N.Vector3.Transform(point, rotation.q);

    // The rotation that turns +z to forward and +y toward upwards, in Unity's left-handed axes.
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
        var z = N.Vector3.Normalize(forward);
        var x = N.Vector3.Normalize(N.Vector3.Cross(upwards, z));
        var y = N.Vector3.Cross(z, x);
        return new() { q = N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1)) };
    }
}

public struct Rect
{
    public float width, height;
}

public static class Mathf
{
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    public static float Sign(float f) => f >= 0f ? 1f : -1f;
    public static float Abs(float f) => Math.Abs(f);
    public static int FloorToInt(float f) => (int)MathF.Floor(f);
}

public static class Time
{
    public static int frameCount { get; internal set; }
    public static float deltaTime { get; internal set; }
}

// Stands in for the keyboard: the example sets each axis by name.
public static class Input
{
    internal static readonly Dictionary<string, float> axes = new();
    /// <summary>
    /// An axis that was never set reads 0 here; Unity throws an ArgumentException for an axis not
    /// defined in its input settings.
    /// </summary>
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Application
{
    internal static bool quitRequested;
    /// <summary>
    /// Only records the request here; a Unity player quits, and the editor ignores the call.
    /// </summary>
    public static void Quit() => quitRequested = true;
}

public class Mesh : Object
{
    public Vector3[] vertices { get; set; } = new Vector3[0];
    /// <summary>
    /// No check that the indices are in range or come in threes, which Unity reports when triangles
    /// is set.
    /// </summary>
    public int[] triangles { get; set; } = new int[0];

    // Normals are the renderer's concern.
    public void RecalculateNormals() { }
}

public class MeshFilter : Component
{
    public Mesh mesh { get; set; }
}

public class MeshRenderer : Component
{
    public Material material { get; set; }
}

public class Material : Object { }

public class Camera : Behaviour
{
    public float fieldOfView = 60f;
    public Rect pixelRect = new() { width = 1920, height = 1080 };

    public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault()?.GetComponent<Camera>();

    // x and y in pixels from the bottom left, z the depth in front of the camera.
    public Vector3 WorldToScreenPoint(Vector3 position) {
        var p = transform.InverseTransformDirection(position - transform.position);
        var focal = pixelRect.height / 2 / MathF.Tan(fieldOfView * MathF.PI / 360f);
        return new Vector3(pixelRect.width / 2 + p.x * focal / p.z, pixelRect.height / 2 + p.y * focal / p.z, p.z);
    }
}

public class Canvas : Behaviour
{
    public Camera worldCamera { get; set; }
}

public class RectTransform : Transform
{
    public enum Axis { Horizontal, Vertical }

    public Vector2 sizeDelta;

    public void SetSizeWithCurrentAnchors(Axis axis, float size) {
        if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
    }
}

// No simulation: forces add up, and nothing moves by itself.
public class Rigidbody : Component
{
    public Vector3 velocity, angularVelocity, centerOfMass;
    internal Vector3 force;

    public void AddForce(Vector3 force) => this.force += force;
    public void AddForceAtPosition(Vector3 force, Vector3 position) => this.force += force;
}

public class BoxCollider : Component { }

public class WheelCollider : Component
{
    public float motorTorque, brakeTorque, steerAngle;
    public bool isGrounded { get; internal set; }

    /// <summary>
    /// Returns the collider transform's pose; Unity's also applies suspension travel and the
    /// wheel's spin.
    /// </summary>
    public void GetWorldPose(out Vector3 pos, out Quaternion quat) {
        pos = transform.position;
        quat = transform.rotation;
    }
}

public class Animator : Behaviour
{
    private readonly Dictionary<int, object> parameters = new();

    /// <summary>
    /// .NET randomizes string hashes per process, so these ids differ between runs, unlike Unity's
    /// fixed hash.
    /// </summary>
    public static int StringToHash(string name) => name.GetHashCode();
    public void SetFloat(int id, float value) => parameters[id] = value;
    public void SetBool(int id, bool value) => parameters[id] = value;
    /// <summary>
    /// A parameter never set throws KeyNotFoundException here; Unity logs a warning and returns 0.
    /// </summary>
    public float GetFloat(string name) => (float)parameters[StringToHash(name)];
    public bool GetBool(string name) => (bool)parameters[StringToHash(name)];
}

public struct Keyframe
{
    public float time, value;
    public Keyframe(float time, float value) { this.time = time; this.value = value; }
}

// Linear between keys, holding the end values outside them.
public class AnimationCurve
{
    private readonly Keyframe[] keys;

    public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
        new(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

    public float Evaluate(float time) {
        int i = Array.FindIndex(keys, k => k.time >= time);
        if (i <= 0) return i == 0 ? keys[0].value : keys[^1].value;
        var (a, b) = (keys[i - 1], keys[i]);
        return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
    }
}

public class SerializeField : Attribute { }

public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

public class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
