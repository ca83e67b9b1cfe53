using System.Net.Sockets;

namespace Daldevel.AMT
{
    /// <summary>
    /// Used to indicate the type of port requested.
    /// </summary>
    internal enum PortType
    {
        /// <summary>
        /// Indicates the KVM port.
        /// </summary>
        KVM,
        /// <summary>
        /// Indicates the WEB port.
        /// </summary>
        WEB
    }

    /// <summary>
    /// Specifies the opt-in service setting.
    /// </summary>
    public enum OptInService : uint
    {
        /// <summary>
        /// Opt-in is disabled and further redirection requests are accepted.
        /// </summary>
        NotRequired = 0,
        /// <summary>
        /// Opt-in is configured for KVM only. Solutions other than KVM are to be enabled at start-up.
        /// </summary>
        RequiredKVM = 1,
        /// <summary>
        /// Opt-in is always required.
        /// </summary>
        RequiredAlways = 4294967295
    }

    /// <summary>
    /// Specifies the opt-in state.
    /// </summary>
    public enum State : ushort
    {
        /// <summary>
        /// Enabled
        /// </summary>
        Enabled = 2,
        /// <summary>
        /// Disabled
        /// </summary>
        Disabled = 3
    }

    /// <summary>
    /// Lists the supported AMT messages.
    /// </summary>
    internal enum MessageType : byte
    {
        /// <summary>
        /// Corresponds to <c>StartRedirectionSessionRequest</c>.
        /// </summary>
        StartRedirectionSession = 0x10,

        /// <summary>
        /// Corresponds to <c>StartRedirectionSessionReply</c>.
        /// </summary>
        StartRedirectionSessionReply = 0x11,

        /// <summary>
        /// Corresponds to <c>EndRedirectionSessionRequest</c>.
        /// </summary>
        EndRedirectionSession = 0x12,

        /// <summary>
        /// Corresponds to <c>AuthenticateSessionRequest</c>.
        /// </summary>
        AuthenticateSession = 0x13,

        /// <summary>
        /// Corresponds to <c>AuthenticateSessionReply</c>.
        /// </summary>
        AuthenticateSessionReply = 0x14,

        /// <summary>
        /// Corresponds to <c>StartKVMRedirectionRequest</c>.
        /// </summary>
        StartKVMRedirection = 0x40,

        /// <summary>
        /// Corresponds to <c>ReturnStatus</c> along with <c>StartKVMRedirectionReply</c>.
        /// </summary>
        StartKVMRedirectionReply = 0x41
    }

    /// <summary>
    /// This is the contract for an authentication scheme; Method names the scheme and Authenticate
    /// reports whether it succeeded.
    /// </summary>
    public interface IAuthenticator
    {
        string Method { get; }

        /// <summary>
        /// A false return means the authentication attempt failed, not that it raised an error.
        /// </summary>
        bool Authenticate();
    }
}
