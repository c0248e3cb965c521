namespace ZenriZo.Domain.Model;

/// <summary>The system a low-voltage line serves.</summary>
public enum LowVoltageSystem
{
    Network,
    Television,
    Intercom,
    Video,
    Alarm,
    /// <summary>A 25 V supply line, always laid in twisted pair.</summary>
    LowVoltage25,
}
