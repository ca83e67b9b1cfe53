namespace PririLix.Core;

/// <summary>
/// Transport-agnostic part of a processor's connection settings — what any processor
/// needs just to open a TCP connection, regardless of protocol. Each processor's
/// concrete settings type implements both this interface and the protocol-specific one.
/// </summary>
/// <remarks>
/// <para><i>Rule of thumb:</i> implement this interface <b>only</b> for settings that
/// really correspond to server host + port (TCP connection targets). Anything without that
/// shape — a USB device, a socket path, a video mode — belongs on the
/// protocol-specific interface alone.</para>
/// </remarks>
public interface ISessionSettings
{
    /// <summary>Host to connect to.</summary>
    string ServerAddress { get; set; }

    /// <summary>TCP port to connect to.</summary>
    int Port { get; set; }
}
