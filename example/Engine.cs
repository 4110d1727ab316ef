using System.Linq;
using System.Reflection;
using UnityEngine;

// The engine's part: loads an empty scene, fills serialized fields, and sends the scripts their
// messages, one frame at a time.
public static class Engine
{
    public static void LoadEmptyScene() {
        foreach (var go in GameObject.all.ToArray()) Object.Destroy(go);
        Input.axes.Clear();
        Time.frameCount = 0;
    }

    public static GameObject Create(string name, Transform parent = null, Vector3 localPosition = default) {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        return go;
    }

    // A prefab is an asset, not part of the scene.
    public static GameObject Prefab(GameObject go) {
        GameObject.all.Remove(go);
        foreach (var child in go.transform.children) Prefab(child.gameObject);
        return go;
    }

    // Like Unity's serializer, this sets private fields too and leaves readonly ones alone.
    public static T Set<T>(T target, params (string field, object value)[] fields) {
        foreach (var (field, value) in fields) {
            var info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (!info.IsInitOnly) info.SetValue(target, value);
        }
        return target;
    }

    public static void Send(string message) {
        foreach (var go in GameObject.all.ToArray())
            if (!go.destroyed && go.activeInHierarchy) go.SendMessage(message);
    }

    public static void Play() {
        Send("Awake");
        Send("Start");
    }

    public static void Frame() {
        Time.frameCount++;
        Time.deltaTime = 0.02f;
        Send("FixedUpdate");
        Send("Update");
        Send("LateUpdate");
    }
}
