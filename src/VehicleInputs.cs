using System;

/// <summary>
/// Names of the input axes that drive a kart.
/// </summary>
[Serializable]
public class VehicleInputs
{
    public string ThrottleInput = "Throttle";
    public string BrakeInput = "Brake";
    public string TurnInput = "Horizontal";
    public string ResetInput = "Reset";
}
