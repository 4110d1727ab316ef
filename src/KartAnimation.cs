/*
 * On the owner, each LateUpdate copies the simulated pose of each of the four wheel colliders onto
 * its visible wheel object. This keeps the meshes in line with the colliders' suspension, steering
 * and spin.
 */
using Unity.Netcode;
using UnityEngine;

public class KartAnimation : NetworkBehaviour
{
    public WheelAxis frontWheels, rearWheels;

    void LateUpdate() {
        if (IsOwner) {
            frontWheels.right.GetWorldPose(out var pos, out var rot);
            frontWheels.rightWheel.transform.position = pos;
            frontWheels.rightWheel.transform.rotation = rot;
            frontWheels.left.GetWorldPose(out pos, out rot);
            frontWheels.leftWheel.transform.position = pos;
            frontWheels.leftWheel.transform.rotation = rot;

            rearWheels.right.GetWorldPose(out pos, out rot);
            rearWheels.rightWheel.transform.position = pos;
            rearWheels.rightWheel.transform.rotation = rot;
            rearWheels.left.GetWorldPose(out pos, out rot);
            rearWheels.leftWheel.transform.position = pos;
            rearWheels.leftWheel.transform.rotation = rot;
        }
    }
}
