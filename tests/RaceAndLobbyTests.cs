using System.Linq;
using Steamworks;
using TMPro;
using TormeTec.Skripts.Course;
using UnityEngine;
using Xunit;

public class RaceTests
{
    [Fact]
    public void ThrottleDrivesTheRearWheelsAndResetReturnsToTheSpawn() {
        var kart = Scenes.Race();
        var wheels = kart.GetComponentsInChildren<WheelCollider>();
        kart.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
        Input.axes["Throttle"] = 1;
        Engine.Frame();
        // 10 m/s forward times 3.6 gives 36 km/h.
        Assert.Equal("KMH: 36", GameObject.Find("SpeedText").GetComponent<TMP_Text>().text);
        // Only the wheels from index 2 on get drive torque.
        Assert.All(wheels[2..], w => Assert.True(w.motorTorque > 100));

        Input.axes["Reset"] = 1;
        Engine.Frame();
        Assert.Equal(GameObject.Find("Spawnpoint").transform.position, kart.transform.position);
        Assert.Equal(Vector3.zero, kart.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void ThrottleAgainstTheMotionBrakesAndFromStandstillReverses() {
        var kart = Scenes.Race();
        var wheels = kart.GetComponentsInChildren<WheelCollider>();
        kart.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
        Input.axes["Brake"] = 1;
        Engine.Frame();
        // Braking against forward motion puts 1500 brake torque on all four wheels and cuts drive
        // torque to a tiny positive value.
        Assert.All(wheels, w => Assert.Equal(1500, w.brakeTorque));
        Assert.Equal(0.0001f, wheels[2].motorTorque);

        // With the same brake input at standstill, the brakes release and the rear wheel drives
        // backwards.
        kart.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Engine.Frame();
        Assert.All(wheels, w => Assert.Equal(0, w.brakeTorque));
        Assert.True(wheels[2].motorTorque < -100);
    }

    [Fact]
    public void DownforcePressesDownBothWaysOnTheOwnersStepsAndBoostPushes() {
        var body = Scenes.Race().GetComponent<Rigidbody>();
        // Downforce must point down both when driving forward and in reverse.
        foreach (var speed in new[] { 10f, -10f }) {
            body.force = Vector3.zero;
            body.velocity = new Vector3(0, 0, speed);
            Engine.Frame();
            Assert.True(body.force.y < 0);
        }
        body.force = Vector3.zero;
        // Once `IsOwner` is false, a frame adds no force, so the force after the boost equals the
        // boost vector exactly.
        body.GetComponent<Kart>().IsOwner = false;
        Engine.Frame();
        body.GetComponent<Kart>().ApplyBoost(new Vector3(0, 0, 100));
        Assert.Equal("(0.00, 0.00, 100.00)", body.force.ToString());
    }

    [Fact]
    public void VisualWheelsTakeTheirCollidersPoses() {
        var kart = Scenes.Race();
        // A diagonal heading makes both the position and the forward check meaningful.
        kart.transform.rotation = Quaternion.LookRotation(new Vector3(1, 0, 1), new Vector3(0, 1, 0));
        Engine.Frame();
        for (int i = 0; i < 4; i++) {
            var (wheel, collider) = (GameObject.Find("Wheel" + i).transform, GameObject.Find("WheelCollider" + i).transform);
            Assert.Equal(collider.position + " " + collider.forward, wheel.position + " " + wheel.forward);
        }
    }

    [Fact]
    public void DriverSteeringEasesTowardTheInputAndGroundedFollowsTheWheels() {
        var kart = Scenes.Race();
        var driver = kart.GetComponentInChildren<Animator>();
        Input.axes["Horizontal"] = 1;
        Engine.Frame();
        // After one frame with full input, the steering parameter has moved a tenth of the way, to
        // 0.1.
        Assert.Equal(0.1f, driver.GetFloat("Steering"), 4);
        Assert.True(driver.GetBool("Grounded"));
        // Taking a single wheel off the ground is enough to clear `Grounded`.
        kart.GetComponentInChildren<WheelCollider>().isGrounded = false;
        Engine.Frame();
        Assert.False(driver.GetBool("Grounded"));
    }

    [Fact]
    public void LapDisplayShowsTheLastLapAfterAwakeAndSetCourse() {
        Scenes.Race();
        var course = Object.FindFirstObjectByType<Course>();
        // `Awake` already shows the first lap of two, and `SetCourse` with three laps updates the
        // text.
        Assert.Equal("1 / 2", course.lapText.text);
        course.SetCourse(Object.FindObjectsByType<Checkpoint>(FindObjectsSortMode.None), 3);
        Assert.Equal("1 / 3", course.lapText.text);
    }

    [Fact]
    public void LabelFollowsAndShrinksWithDistanceAndHidesBehindTheCameraOrTooFar() {
        var kart = Scenes.Race();
        var label = Object.FindFirstObjectByType<FollowWorld>();
        kart.transform.position = new Vector3(0, 2, 15);
        Engine.Frame();
        // A kart straight ahead lands at the screen centre (960, 540) at depth 25.
        Assert.Equal(18.1f, label.text.fontSize, 3);
        Assert.Equal("(960.00, 540.00, 25.00)", label.transform.position.ToString());
        // At z = -20 the kart is behind the camera and at z = 45 it is too far, and both cases set
        // the font size to 0.
        foreach (var hidden in new[] { -20f, 45f }) {
            kart.transform.position = new Vector3(0, 2, hidden);
            Engine.Frame();
            Assert.Equal(0, label.text.fontSize);
        }
    }
}

public class LobbyTests
{
    [Fact]
    public void LobbyKeepsACardPerMemberAndUsesTheSteamNameOnlineAndTheClientIdLocally() {
        var manager = Scenes.Lobby(true);
        manager.HostCreated();
        var otherSam = new Friend { Id = new SteamId { Value = 202 }, Name = "Sam" };
        // Two members share the name Sam, so the leave must remove the card by Steam id and not by
        // name.
        manager.LobbyMemberJoin(new Friend { Id = new SteamId { Value = 201 }, Name = "Sam" });
        manager.LobbyMemberJoin(otherSam);
        manager.LobbyMemberLeave(otherSam);
        Assert.Equal(new ulong[] { 100, 201 }, Cards().Select(c => c.steamId.Value));
        Assert.Equal(new[] { "Host", "Sam" }, Cards().Select(c => c.GetComponentInChildren<TMP_Text>().text));

        // A disconnect removes every card and switches back to the main menu, but keeps the host's
        // username.
        manager.Disconnected();
        Assert.Empty(Cards());
        Assert.NotNull(GameObject.Find("MainMenu"));
        Assert.Null(GameObject.Find("Lobby"));
        Assert.Equal("Host", manager.username);
        // Offline, the username comes from the client id instead of the Steam name.
        Assert.Equal("0", Scenes.Lobby(false).username);
    }

    private static PlayerCard[] Cards() => Object.FindObjectsByType<PlayerCard>(FindObjectsSortMode.None);
}
