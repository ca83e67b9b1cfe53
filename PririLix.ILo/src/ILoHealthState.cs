namespace PririLix.ILo;

/// <summary>System health as the iLO reports it.</summary>
public enum ILoHealthState
{
    Unknown,
    Ok,
    Warning,
    Critical,
}
