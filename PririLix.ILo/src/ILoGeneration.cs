namespace PririLix.ILo;

/// <summary>The console's wire generation.</summary>
public enum ILoGeneration
{
    /// <summary>Probe v1 first and fall back to v2.</summary>
    Auto,

    /// <summary>iLO 4 and pre-AHS iLO 5 builds.</summary>
    V1,

    /// <summary>Later iLO 5 builds and newer.</summary>
    V2,
}
