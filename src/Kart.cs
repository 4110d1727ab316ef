/*
 * Networked kart: the owner samples axis input every physics step and sends it to the server,
 * which applies the wheel torques, braking and downforce. Start sets up each copy by role. The
 * owner broadcasts its name and binds the speed label and camera, and other copies ask the owner
 * for the name. Owner and server both cache the Rigidbody, spawn point and wheel colliders.
 */
using Cinemachine;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;


[RequireComponent(typeof(Rigidbody))]
public class Kart : NetworkBehaviour
{
    [Header("Inputs")]
    [SerializeField] internal VehicleInputs m_Inputs;

    [Header("Wheels")]
    [SerializeField] private WheelCollider[] driveWheel = new WheelCollider[0];
    [SerializeField] private WheelCollider[] turnWheel = new WheelCollider[0];
    internal WheelCollider[] wheels = new WheelCollider[0];

    [SerializeField] private readonly AnimationCurve turnInputCurve = AnimationCurve.Linear(-1.0f, -1.0f, 1.0f, 1.0f);
    [Header("Behaviour")]
    [SerializeField] private readonly AnimationCurve motorTorque = new AnimationCurve(new Keyframe(0, 200), new Keyframe(50, 300), new Keyframe(200, 0));
    [SerializeField] private readonly float brakeForce = 1500f;
    [Range(0, 50)][SerializeField] private readonly float steerAngle = 30f;
    [Range(0.001f, 1f)][SerializeField] private readonly float steerSpeed = 0.2f;
    [Range(0.5f, 10f)][SerializeField] private readonly float downforce = 1f;

    [Header("Wheels")]
    public TMP_Text text;
    private bool isGrounded;
    private int lastGroundCheck;
    [SerializeField] private float MAX_TORQUE;
    [SerializeField] private float MAX_SPEED;
    [Range(0.01f, 1f)][SerializeField] private float DragMakeup;

    [SerializeField] private Transform spawnTransform;
    [SerializeField] private Transform centerOfMass;

    [SerializeField] private float speed;

    private string _name;
    private Rigidbody rb;

    private string throttleInput => m_Inputs.ThrottleInput;
    private string brakeInput => m_Inputs.BrakeInput;
    private string turnInput => m_Inputs.TurnInput;
    private string resetInput => m_Inputs.ResetInput;

    /// <summary>
    /// Recomputed at most once per frame. It is true only when every wheel is active and grounded,
    /// and true when there are no wheels.
    /// </summary>
    public bool IsGrounded {
        get {
            if (lastGroundCheck != Time.frameCount) {
                lastGroundCheck = Time.frameCount;

                isGrounded = true;
                // for every wheel, test to see if it is touching the ground
                foreach (WheelCollider wheel in wheels) {
                    if (!wheel.gameObject.activeSelf || !wheel.isGrounded) {
                        isGrounded = false;
                    }
                }
            }

            return isGrounded;
        }
    }

    [Rpc(SendTo.Everyone)]
    void UpdateNameToRpc(string name) {
        GetComponentInChildren<TMP_Text>().text = name;
    }

    /// <summary>
    /// Runs on the owner, which rebroadcasts its name to all copies, so a copy that spawns later
    /// still gets the label.
    /// </summary>
    [Rpc(SendTo.Owner)]
    void RequestNameFromOwnerRpc() {
        UpdateNameToRpc(_name);
    }

    void OnConnectedToServer() {
        transform.position = new Vector3(-5, 0, 0);
    }

    void Start() {
        if (IsOwner) {
            _name = GameManager.instance.username;
            UpdateNameToRpc(_name);
            text = GameObject.Find("SpeedText").GetComponent<TMP_Text>();
            var cam = GameObject.FindFirstObjectByType<CinemachineVirtualCamera>();
            cam.Follow = transform;
            cam.LookAt = GetComponentInChildren<BoxCollider>().transform;
        }
        else {
            RequestNameFromOwnerRpc();
        }

        if (IsOwner || IsServer) {
            rb = GetComponent<Rigidbody>();
            spawnTransform = GameObject.Find("Spawnpoint").transform;
            if (rb != null && centerOfMass != null)
                rb.centerOfMass = centerOfMass.localPosition;
            wheels = GetComponentsInChildren<WheelCollider>();
            foreach (WheelCollider wheel in wheels) {
                wheel.motorTorque = .0001f;
            }
        }
    }

    void FixedUpdate() {
        if (IsOwner) {
            ApplyPhysicsToKartServerRpc(GetInput(throttleInput), GetInput(turnInput), GetInput(brakeInput));
        }
    }
    public void ApplyBoost(Vector3 boost) {
        rb.AddForceAtPosition(boost, centerOfMass.position);
    }
    [ServerRpc]
    public void ApplyPhysicsToKartServerRpc(float throttleInp, float steerInp, float brakeInp) {
        if (IsServer || IsHost) {
            var throttle = throttleInp - brakeInp;
            var steer = turnInputCurve.Evaluate(steerInp) * steerAngle;

            // Local forward velocity converted from m/s to km/h; the value is negative when
            // reversing.
            speed = transform.InverseTransformDirection(rb.velocity).z * 3.6f;

            foreach (var wheel in turnWheel) {
                wheel.steerAngle = Mathf.Lerp(wheel.steerAngle, steer, steerSpeed);
            }

            foreach (WheelCollider wheel in wheels) {
                // Each step first clears torque and braking on all wheels, so only this step's
                // branch below takes effect.
                wheel.motorTorque = .0001f;
                wheel.brakeTorque = 0f;
            }

            // Throttle drives when the kart is nearly stopped (under 4 km/h) or already moving in
            // the throttle's direction; a throttle against the motion brakes instead. At 30 km/h
            // with throttle -1, every wheel gets 1500 brake torque.
            if (throttle != 0 && (Mathf.Abs(speed) < 4f || Mathf.Sign(speed) == Mathf.Sign(throttle))) {
                foreach (var wheel in driveWheel) {
                    // The curve is sampled at speed over the adjusted top speed; with MAX_SPEED
                    // 100 and DragMakeup 0.2, 60 km/h samples it at 0.5. The torque is split
                    // evenly across the drive wheels.
                    wheel.motorTorque = throttle * motorTorque.Evaluate(speed / (MAX_SPEED + MAX_SPEED * DragMakeup)) * MAX_TORQUE / driveWheel.Length;
                }
            }
            else if (throttle != 0) {
                foreach (var wheel in wheels) {
                    wheel.brakeTorque = Mathf.Abs(throttle) * brakeForce;
                }
            }
            // Downforce scales with the speed's size, so it presses down while reversing too.
            rb.AddForce(-transform.up * Mathf.Abs(speed) * downforce);
            // text is assigned only on the owner, so a server simulating another client's kart
            // skips the label.
            if (text != null) text.text = "KMH: " + Mathf.Abs(Mathf.FloorToInt(speed));

            if (GetInput(resetInput) != 0) {
                ResetPos();
            }
        }
    }

    /// <summary>
    /// Velocities are cleared so the kart does not carry its momentum out of the spawn point.
    /// </summary>
    public void ResetPos() {
        transform.position = spawnTransform.position;
        transform.rotation = spawnTransform.rotation;

        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
    }

    private float GetInput(string input) {
        // The named axis from the legacy Input manager, typically in -1..1.
        return Input.GetAxis(input);
    }
}
