/*
 * Turns an RDP connection error into a user-facing message that ends with the error code in
 * hexadecimal. An NLA SSPI detail takes precedence: a known security status maps to a localized
 * resource string, otherwise the detail's own description is used, otherwise only the code is
 * shown. For any other error, the connect error is mapped the same way, falling back to the
 * error's description. The result is either "message (0xXXXXXXXX)" or the bare hex code.
 */
using Daldevel.Rdp;
using Daldevel.Rdp.Native;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager;

internal static class RDPErrorHelper
{
    internal static string GetErrorMessage(Rdp.RdpError error)
    {
        string msgType;
        string codeHex;

        // When the detail is an NLA SSPI detail, ConnectError is never consulted.
        if (error.Detail is NlaSspiErrorDetail nlaSspiDetail)
        {
            var status = nlaSspiDetail.Status;
            switch (status)
            {
                case SecurityStatus.SEC_E_INTERNAL_ERROR:
                    msgType = MsgResources.RdpErrorNlaInternalError;
                    break;
                case SecurityStatus.SEC_E_INVALID_TOKEN:
                    msgType = MsgResources.RdpErrorNlaInvalidToken;
                    break;
                case SecurityStatus.SEC_E_LOGON_DENIED:
                    msgType = MsgResources.RdpErrorNlaLogonDenied;
                    break;
                case SecurityStatus.SEC_E_UNKNOWN_CREDENTIALS:
                    msgType = MsgResources.RdpErrorNlaUnknownCredentials;
                    break;
                case SecurityStatus.SEC_E_NO_CREDENTIALS:
                    msgType = MsgResources.RdpErrorNlaNoCredentials;
                    break;
                case SecurityStatus.SEC_E_NO_AUTHENTICATING_AUTHORITY:
                    msgType = MsgResources.RdpErrorNlaNoAuthority;
                    break;
                case SecurityStatus.SEC_E_WRONG_PRINCIPAL:
                    msgType = MsgResources.RdpErrorNlaWrongPrincipal;
                    break;
                case SecurityStatus.SEC_E_TIME_SKEW:
                    msgType = MsgResources.RdpErrorNlaTimeSkew;
                    break;
                case SecurityStatus.SEC_E_SMARTCARD_LOGON_REQUIRED:
                    msgType = MsgResources.RdpErrorNlaSmartcardRequired;
                    break;
                case SecurityStatus.SEC_E_SHUTDOWN_IN_PROGRESS:
                    msgType = MsgResources.RdpErrorNlaShutdownInProgress;
                    break;
                case SecurityStatus.SEC_E_KDC_INVALID_REQUEST:
                    msgType = MsgResources.RdpErrorNlaKdcInvalidRequest;
                    break;
                // An unlisted status leaves msgType empty, so the description fallback below
                // applies.
                default:
                    msgType = string.Empty;
                    break;
            }

            // The status is cast to uint and padded to eight uppercase hex digits; a status value
            // of 255 gives "0x000000FF".
            codeHex = $"0x{(uint)nlaSspiDetail.Status:X8}";

            // Resource text wins over the detail description, and a null description becomes an
            // empty string so the Length check below is valid.
            var message = string.IsNullOrEmpty(msgType)
                ? (string.IsNullOrEmpty(nlaSspiDetail.Description)
                    ? string.Empty
                    : nlaSspiDetail.Description)
                : msgType;

            // With no text available, only the code is returned, without parentheses.
            return message.Length > 0
                ? $"{message} ({codeHex})"
                : codeHex;
        }

        {
            // This block runs for every error that has no NLA SSPI detail.
            var connectError = error.ConnectError;
            switch (connectError)
            {
                case NativeRdp.ConnectErrors.PRE_CONNECT_FAILED:
                    msgType = MsgResources.RdpErrorPreConnectFailed;
                    break;
                case NativeRdp.ConnectErrors.CONNECT_CANCELLED:
                    msgType = MsgResources.RdpErrorConnectionCancelled;
                    break;
                case NativeRdp.ConnectErrors.DNS_ERROR:
                // Both DNS codes share one host-not-found message; the password-expired and
                // invalid-credential pairs below are grouped the same way.
                case NativeRdp.ConnectErrors.DNS_NAME_NOT_FOUND:
                    msgType = MsgResources.RdpErrorHostNotFound;
                    break;
                case NativeRdp.ConnectErrors.CONNECT_FAILED:
                    msgType = MsgResources.ConnectionFailed;
                    break;
                case NativeRdp.ConnectErrors.CONNECT_TRANSPORT_FAILED:
                    msgType = MsgResources.RdpErrorTransportConnectFailed;
                    break;
                case NativeRdp.ConnectErrors.TLS_CONNECT_FAILED:
                    msgType = MsgResources.RdpErrorTlsConnectFailed;
                    break;
                case NativeRdp.ConnectErrors.AUTHENTICATION_FAILED:
                    msgType = MsgResources.RdpErrorAuthenticationFailed;
                    break;
                case NativeRdp.ConnectErrors.SECURITY_NEGO_CONNECT_FAILED:
                    msgType = MsgResources.RdpErrorSecurityNegoFailed;
                    break;
                case NativeRdp.ConnectErrors.PASSWORD_EXPIRED:
                case NativeRdp.ConnectErrors.PASSWORD_CERTAINLY_EXPIRED:
                    msgType = MsgResources.RdpErrorPasswordExpired;
                    break;
                case NativeRdp.ConnectErrors.ACCOUNT_DISABLED:
                    msgType = MsgResources.RdpErrorAccountDisabled;
                    break;
                case NativeRdp.ConnectErrors.PASSWORD_MUST_CHANGE:
                    msgType = MsgResources.RdpErrorPasswordMustChange;
                    break;
                case NativeRdp.ConnectErrors.LOGON_FAILURE:
                case NativeRdp.ConnectErrors.WRONG_PASSWORD:
                    msgType = MsgResources.RdpErrorInvalidCredentials;
                    break;
                case NativeRdp.ConnectErrors.ACCOUNT_RESTRICTION:
                    msgType = MsgResources.RdpErrorAccountRestriction;
                    break;
                case NativeRdp.ConnectErrors.ACCOUNT_LOCKED_OUT:
                    msgType = MsgResources.RdpErrorAccountLockedOut;
                    break;
                case NativeRdp.ConnectErrors.ACCOUNT_EXPIRED:
                    msgType = MsgResources.RdpErrorAccountExpired;
                    break;
                case NativeRdp.ConnectErrors.ACTIVATION_TIMEOUT:
                    msgType = MsgResources.RdpErrorActivationTimeout;
                    break;
                // Unlisted connect errors fall through to the error's description.
                default:
                    msgType = string.Empty;
                    break;
            }

            // The hex part comes from error.Code, not from the ConnectError value matched above.
            codeHex = $"0x{error.Code:X8}";

            // The pattern also rejects null, although every switch branch assigns a string.
            if (msgType is {Length: > 0})
            {
                return $"{msgType} ({codeHex})";
            }

            // For example, an unmapped error with description "x" and code 5 gives "x
            // (0x00000005)", and with no description it gives "0x00000005".
            return string.IsNullOrEmpty(error.Description)
                ? codeHex
                : $"{error.Description} ({codeHex})";
        }
    }
}
