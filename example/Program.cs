using System;
using Cinemachine;
using UnityEngine;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

// Loads each scene, plays the user's input and prints what the scripts produce.
var ui = Scenes.CourseEditor();
Console.WriteLine("Course editor (width 10)");
PrintCourse("opened");
ui.Q<Slider>("lengthSlider").value = 30;
Engine.Frame();
ui.Q<Button>("createButton").clicked();
PrintCourse("length 30, Create");
ui.Q<Button>("toggleType").clicked();
ui.Q<Button>("createButton").clicked();
PrintCourse("Toggle Type, Create");
ui.Q<Button>("toggleTurn").clicked();
ui.Q<Button>("createButton").clicked();
PrintCourse("Toggle Turn, Create");

void PrintCourse(string step) {
    var pieces = Object.FindObjectsByType<MeshFilter>(FindObjectsSortMode.None);
    var last = pieces[^1];
    var panel = ui.Q<VisualElement>("curveSettings").style.display == DisplayStyle.Flex ? "curveSettings" : "straightSettings";
    var followed = Array.FindIndex(pieces, p => p.transform == Object.FindFirstObjectByType<CinemachineVirtualCamera>().Follow);
    Console.WriteLine($"  {step}: piece {pieces.Length - 1} at {last.transform.position} heading {last.transform.forward}, "
        + $"{last.mesh.vertices.Length} vertices, {last.mesh.triangles.Length / 3} triangles; {panel} shown; camera follows piece {followed}");
}
