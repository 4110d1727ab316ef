/*
 * On the owner, feeds the driver's Animator a smoothed Horizontal input as the Steering float and
 * the kart's IsGrounded as the Grounded bool.
 */
using Unity.Netcode;
using UnityEngine;

public class KartPlayerAnimator : NetworkBehaviour
{
    private int m_SteerHash;
    private int m_GroundHash;

    public Animator PlayerAnimator;

    private float steeringSmoother;
    private Kart kart;

    void Awake() {
        kart = GetComponent<Kart>();
        m_SteerHash = Animator.StringToHash("Steering");
        m_GroundHash = Animator.StringToHash("Grounded");
    }

    void Update() {
        if (IsOwner) {
            var horizontal = Input.GetAxis("Horizontal");
            // Eases toward the input; at 60 fps it closes about 8% of the remaining gap each
            // frame.
            steeringSmoother = Mathf.Lerp(steeringSmoother, horizontal, Time.deltaTime * 5);
            PlayerAnimator.SetFloat(m_SteerHash, steeringSmoother);
            PlayerAnimator.SetBool(m_GroundHash, kart.IsGrounded);
        }
    }
}
