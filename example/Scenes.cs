/*
 * Builds each scene from an empty one: creates the objects and components, fills the scripts'
 * serialized fields by name with Engine.Set, then calls Engine.Play, directly or through
 * PlayAsHost. Play comes last, so every object and field is in place before any Awake or Start is
 * sent. Race and Lobby share Manager, which empties the scene and sets up the signed-in user, the
 * NetworkManager and the GameManager.
 */
using System;
using System.IO;
using Cinemachine;
using Steamworks;
using TMPro;
using TormeTec.Skripts.Course;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

// Lays out each scene with the game's components, as the editor saved it, and starts it.
public static class Scenes
{
    // Returns the root of the editor's UI.
    public static VisualElement CourseEditor() {
        Engine.LoadEmptyScene();
        Engine.Create("Camera").AddComponent<CinemachineVirtualCamera>();
        var editor = Engine.Create("CourseCreator");
        var document = editor.AddComponent<UIDocument>();
        // The document reads this file on the first use of rootVisualElement and keeps the tree,
        // so the root returned below is the same one the scripts got.
        document.visualTreeAsset = Path.Combine(AppContext.BaseDirectory, "CourseCreator.uxml");
        // The names must match the CourseCreator's fields exactly: Engine.Set has no check, so an
        // unknown name fails on a null FieldInfo.
        Engine.Set(editor.AddComponent<CourseCreator>(), ("startPrefab", Piece("Start")), ("basePrefab", Piece("Piece")), ("baseMaterial", new Material()));
        Engine.Play();
        return document.rootVisualElement;
    }

    // A kart driven by the host, with a name and a world label, on a course of three checkpoints.
    public static Kart Race() {
        Manager(true);
        Engine.Create("Spawnpoint", null, new Vector3(0, 1, -5));
        Engine.Create("SpeedText").AddComponent<TMP_Text>();
        Engine.Create("FollowCamera").AddComponent<CinemachineVirtualCamera>();
        var camera = Engine.Create("Main Camera", null, new Vector3(0, 2, -10));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        var kart = Engine.Create("Kart", null, new Vector3(2, 0, 3));
        kart.AddComponent<Rigidbody>();
        Engine.Create("Name", kart.transform).AddComponent<TMP_Text>();
        Engine.Create("Body", kart.transform).AddComponent<BoxCollider>();
        var wheels = new WheelCollider[4];
        var visuals = new GameObject[4];
        // Worked for i = 3: x = 3 % 2 - 0.5 = 0.5 (right) and z = -1 (rear), so that collider sits
        // at (0.5, 0.3, -1) from the kart.
        for (int i = 0; i < 4; i++) {
            // Front left, front right, rear left, rear right.
            wheels[i] = Engine.Create("WheelCollider" + i, kart.transform, new Vector3(i % 2 - 0.5f, 0.3f, i < 2 ? 1 : -1)).AddComponent<WheelCollider>();
            // Nothing simulates ground contact, so the colliders are set grounded by hand.
            wheels[i].isGrounded = true;
            visuals[i] = Engine.Create("Wheel" + i, kart.transform);
        }
        // The rear pair wheels[2..] goes in as driveWheel and the front pair wheels[..2] as
        // turnWheel; the numbers arrive boxed as float, so SetValue needs float fields to take
        // them.
        var script = Engine.Set(kart.AddComponent<Kart>(), ("m_Inputs", new VehicleInputs()), ("driveWheel", wheels[2..]), ("turnWheel", wheels[..2]),
            ("MAX_TORQUE", 2f), ("MAX_SPEED", 100f), ("DragMakeup", 0.1f), ("centerOfMass", Engine.Create("CenterOfMass", kart.transform, new Vector3(0, 0.2f, 0)).transform));
        // Axis(i) pairs colliders i and i + 1 with their visuals, so Axis(0) is the front axle and
        // Axis(2) the rear.
        WheelAxis Axis(int i) => new WheelAxis { left = wheels[i], right = wheels[i + 1], leftWheel = visuals[i], rightWheel = visuals[i + 1] };
        var animation = kart.AddComponent<KartAnimation>();
        (animation.frontWheels, animation.rearWheels) = (Axis(0), Axis(2));
        kart.AddComponent<KartPlayerAnimator>().PlayerAnimator = Engine.Create("Driver", kart.transform).AddComponent<Animator>();

        Engine.Create("Canvas", camera.transform).AddComponent<Canvas>();
        var label = new GameObject("Label");
        // Adding the RectTransform replaces the label's transform, so it must come before the
        // parent is set; a parent set earlier would stay on the dropped transform.
        var rect = label.AddComponent<RectTransform>();
        rect.parent = GameObject.Find("Canvas").transform;
        rect.sizeDelta = new Vector2(200, 50);
        Engine.Set(label.AddComponent<FollowWorld>(), ("rectTransform", rect), ("text", label.AddComponent<TMP_Text>()), ("_lookAt", kart));

        var course = Engine.Create("Course").AddComponent<Course>();
        course.lapText = Engine.Create("LapText").AddComponent<TMP_Text>();
        course.timerText = Engine.Create("TimerText").AddComponent<TMP_Text>();
        for (int i = 0; i < 3; i++) {
            var checkpoint = Engine.Create("Checkpoint" + i);
            checkpoint.tag = "Checkpoint";
            checkpoint.AddComponent<Checkpoint>();
        }
        PlayAsHost();
        return script;
    }

    // The main menu and the lobby; online unless the network object is inactive.
    public static GameManager Lobby(bool online) {
        var manager = Manager(online);
        var menu = Engine.Create("MainMenu");
        var lobby = Engine.Create("Lobby");
        Engine.Create("PlayerList", lobby.transform);
        // With the lobby inactive, its PlayerList child is inactive too, and neither Find nor
        // Engine.Send reaches them until the lobby is activated.
        lobby.SetActive(false);
        // The card is built with new GameObject and then taken out of the scene by Engine.Prefab,
        // together with its Name child, so it serves only as a template.
        var card = new GameObject("PlayerCard");
        card.AddComponent<PlayerCard>();
        Engine.Create("Name", card.transform).AddComponent<TMP_Text>();
        Engine.Set(manager, ("mainMenuParent", menu), ("lobbyParent", lobby), ("playerPrefab", Engine.Prefab(card)));
        PlayAsHost();
        return manager;
    }

    private static GameManager Manager(bool online) {
        Engine.LoadEmptyScene();
        SteamClient.Name = "Host";
        SteamClient.SteamId = new SteamId { Value = 100 };
        Engine.Create("NetworkManager").AddComponent<NetworkManager>();
        // The online networking object: while it is inactive, the game is played locally.
        var network = Engine.Create("Network");
        network.SetActive(online);
        return Engine.Set(Engine.Create("GameManager").AddComponent<GameManager>(), ("networkManager", network));
    }

    /// <summary>
    /// The roles are set before Play so the behaviours already have them in Awake and Start;
    /// FindObjectsByType skips inactive objects, so a behaviour under an inactive parent keeps all
    /// three false.
    /// </summary>
    private static void PlayAsHost() {
        foreach (var behaviour in Object.FindObjectsByType<NetworkBehaviour>(FindObjectsSortMode.None))
            behaviour.IsOwner = behaviour.IsServer = behaviour.IsHost = true;
        Engine.Play();
    }

    private static GameObject Piece(string name) {
        var piece = Engine.Prefab(new GameObject(name));
        piece.AddComponent<MeshFilter>().mesh = new Mesh();
        piece.AddComponent<MeshRenderer>();
        return piece;
    }
}
