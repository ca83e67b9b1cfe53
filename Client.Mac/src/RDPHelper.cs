using Daldevel.Rdp.Native;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What the RDP views read from a connect result's code, written from their callers over the RDP engine's own
    /// error table (Daldevel.Rdp's ErrorInfo): the connect errors the views act on, and the code's readable name.
    /// </summary>
    public static class RDPHelper
    {
        /// <summary>
        /// The connect errors the views tell apart; every other code is NONE.
        /// </summary>
        public enum ConnectError
        {
            NONE,
            INVALID_CREDENTIALS,
            KDC_UNREACHABLE,
            MSTSC_AUTH,
            CONNECT_FAILED_PDU_AND_UNAUTH,
        }

        /// <summary>
        /// A refused logon or password is INVALID_CREDENTIALS; the engine's unreachable KDC is KDC_UNREACHABLE. The
        /// engine has no code of its own for MSTSC_AUTH. CONNECT_FAILED_PDU_AND_UNAUTH is a connect the other NLA
        /// setting may pass: the server's negotiation failure PDU asking for NLA, or a failed NLA authentication.
        /// </summary>
        public static ConnectError GetConnectError(int code)
        {
            switch (ErrorInfo.GetConnectError(code))
            {
                case NativeRdp.ConnectErrors.LOGON_FAILURE:
                case NativeRdp.ConnectErrors.WRONG_PASSWORD:
                    return ConnectError.INVALID_CREDENTIALS;
                case NativeRdp.ConnectErrors.KDC_UNREACHABLE:
                    return ConnectError.KDC_UNREACHABLE;
                case NativeRdp.ConnectErrors.HYBRID_REQUIRED_BY_SERVER:
                case NativeRdp.ConnectErrors.AUTHENTICATION_FAILED:
                    return ConnectError.CONNECT_FAILED_PDU_AND_UNAUTH;
                default:
                    return ConnectError.NONE;
            }
        }

        /// <summary>
        /// The code's name with its hex value, for example "LOGON_FAILURE (0x00020014)", or the bare hex value.
        /// </summary>
        public static string GetErrorInfo(int code)
        {
            return ErrorInfo.GetErrorInfo(code);
        }
    }
}
