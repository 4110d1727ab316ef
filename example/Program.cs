/*
 * Builds three scenes in turn through Scenes, drives each by setting inputs directly (a slider
 * value, a button's clicked delegate, Input axes, the kart body's velocity) and stepping
 * Engine.Frame, then prints what the scripts left in the scene. Each Scenes call starts from an
 * empty scene, so the objects of the previous one are destroyed, while the editor's ui tree is a
 * plain object and stays usable. The local functions at the end read the scene back through Find
 * and FindObjectsByType, which see active objects only.
 */
using System;
using Cinemachine;
using Steamworks;
using TMPro;
using TormeTec.Skripts.Course;
using UnityEngine;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

// Loads each scene, plays the user's input and prints what the scripts produce.
var ui = Scenes.CourseEditor();
Console.WriteLine("Course editor (width 10)");
PrintCourse("opened");
// The Slider runs its change callbacks only when the new value differs from the current one, so 30
// must differ from the value the uxml gave it.
ui.Q<Slider>("lengthSlider").value = 30;
Engine.Frame();
Click("createButton");
PrintCourse("length 30, Create");
Click("toggleType");
Click("createButton");
PrintCourse("Toggle Type, Create");
Click("toggleTurn");
Click("createButton");
PrintCourse("Toggle Turn, Create");

var kart = Scenes.Race();
var body = kart.GetComponent<Rigidbody>();
var wheels = kart.GetComponentsInChildren<WheelCollider>();
var driver = kart.GetComponentInChildren<Animator>();
Input.axes["Throttle"] = 1;
// Ten frames with the speed stepping 1, 2, … 10 m/s along the kart's forward, so the last frame
// runs at 10 m/s.
for (int i = 1; i <= 10; i++) {
    // The physics stand-in moves nothing, so the body is given its speed.
    body.velocity = kart.transform.forward * i;
    Engine.Frame();
}
// wheels[2] is the rear left collider, one of the pair Scenes passes as driveWheel.
Console.WriteLine($"Race, as the host\n  Throttle to 10 m/s: {GameObject.Find("SpeedText").GetComponent<TMP_Text>().text}, rear torque {wheels[2].motorTorque:F1}");
Input.axes["Throttle"] = 0;
Input.axes["Brake"] = 1;
Engine.Frame();
Console.WriteLine($"  Brake: brake torque {wheels[0].brakeTorque}, rear torque {wheels[2].motorTorque}");
Input.axes["Brake"] = 0;
Input.axes["Horizontal"] = 1;
for (int i = 0; i < 5; i++) Engine.Frame();
Console.WriteLine($"  Steer 5 frames: front steer {wheels[0].steerAngle:F1}, Steering {driver.GetFloat("Steering"):F2}, Grounded {driver.GetBool("Grounded")}, "
    + $"front left wheel at {GameObject.Find("Wheel0").transform.position} as its collider");
Input.axes["Reset"] = 1;
Engine.Frame();
Input.axes["Reset"] = 0;
Console.WriteLine($"  Reset: kart at {kart.transform.position}");
kart.ApplyBoost(new Vector3(0, 0, 100));
kart.gameObject.SendMessage("OnConnectedToServer");
Engine.Frame();
var label = Object.FindFirstObjectByType<FollowWorld>();
var course = Object.FindFirstObjectByType<Course>();
Console.Write($"  Connected: kart at {kart.transform.position}, label size {label.text.fontSize:F1} at {label.transform.position}; laps {course.lapText.text}");
course.SetCourse(Object.FindObjectsByType<Checkpoint>(FindObjectsSortMode.None), 3);
Console.WriteLine($", after SetCourse(checkpoints, 3) {course.lapText.text}");

var manager = Scenes.Lobby(true);
Console.WriteLine($"Lobby, online as {manager.username}");
manager.HostCreated();
PrintLobby("HostCreated");
// The two friends share a name but not an id, and the one passed to LobbyMemberLeave is 202, so
// the print shows which of the two cards goes.
var sam = new Friend { Id = new SteamId { Value = 202 }, Name = "Sam" };
manager.LobbyMemberJoin(new Friend { Id = new SteamId { Value = 201 }, Name = "Sam" });
manager.LobbyMemberJoin(sam);
PrintLobby("two Sams join");
manager.LobbyMemberLeave(sam);
PrintLobby("Sam 202 leaves");
manager.Disconnected();
PrintLobby("Disconnected");
manager.Quit();
// Scenes.Lobby(false) empties the scene and builds the lobby again with the network object
// inactive.
Console.WriteLine($"  Quit asked: {Application.quitRequested}; local play username: {Scenes.Lobby(false).username}");

void PrintLobby(string step) {
    var cards = Object.FindObjectsByType<PlayerCard>(FindObjectsSortMode.None);
    // GameObject.Find sees only active objects, so an inactive Lobby prints as the main menu.
    Console.WriteLine($"  {step}: {(GameObject.Find("Lobby") != null ? "lobby" : "main menu")} shown; cards: "
        + string.Join(", ", Array.ConvertAll(cards, c => $"{c.name} '{c.GetComponentInChildren<TMP_Text>().text}'")));
}

// Invokes the delegate directly, which throws NullReferenceException if nothing was ever assigned
// to clicked.
void Click(string button) => ui.Q<Button>(button).clicked();

void PrintCourse(string step) {
    // Prefabs are kept out of GameObject.all, so only placed pieces count; they come in creation
    // order, so the last is the newest and piece 0 is the first placed.
    var pieces = Object.FindObjectsByType<MeshFilter>(FindObjectsSortMode.None);
    var last = pieces[^1];
    var panel = ui.Q<VisualElement>("curveSettings").style.display == DisplayStyle.Flex ? "curveSettings" : "straightSettings";
    Console.WriteLine($"  {step}: piece {pieces.Length - 1} at {last.transform.position} heading {last.transform.forward}, "
        + $"{last.mesh.vertices.Length} vertices, {last.mesh.triangles.Length / 3} triangles; {panel} shown; camera follows it: {Object.FindFirstObjectByType<CinemachineVirtualCamera>().Follow == last.transform}");
}
