using System;
using UnityEngine;

/// <summary>
/// One axle: its two wheel colliders and the visual wheels that copy their poses.
/// </summary>
[Serializable]
public class WheelAxis
{
    public WheelCollider left, right;
    public GameObject leftWheel, rightWheel;
}
