using System;
using System.IO;
using Cinemachine;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Lays out each scene with the game's components, as the editor saved it, and starts it.
/// </summary>
public static class Scenes
{
    /// <summary>The course editor; returns the root of its UI.</summary>
    public static VisualElement CourseEditor() {
        Engine.LoadEmptyScene();
        Engine.Create("Camera").AddComponent<CinemachineVirtualCamera>();
        var editor = Engine.Create("CourseCreator");
        var document = editor.AddComponent<UIDocument>();
        document.visualTreeAsset = Path.Combine(AppContext.BaseDirectory, "CourseCreator.uxml");
        Engine.Set(editor.AddComponent<CourseCreator>(), ("startPrefab", Piece("Start")), ("basePrefab", Piece("Piece")), ("baseMaterial", new Material()));
        Engine.Play();
        return document.rootVisualElement;
    }

    private static GameObject Piece(string name) {
        var piece = Engine.Prefab(new GameObject(name));
        piece.AddComponent<MeshFilter>().mesh = new Mesh();
        piece.AddComponent<MeshRenderer>();
        return piece;
    }
}
