namespace PririLix.IronVnc.Core;

/// <summary>
/// Client-selected resolution quality.
/// </summary>
public enum VncResolutionQuality
{
    /// <summary>
    /// Low is 0 and the default value of an unset field.
    /// </summary>
    Low,
    High,
}
