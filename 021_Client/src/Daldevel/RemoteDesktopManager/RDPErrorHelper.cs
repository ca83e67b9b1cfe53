using Daldevel.Rdp;
using Daldevel.Rdp.Native;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager;

internal static class RDPErrorHelper
{
    /// <summary>
    /// Builds the text shown for a failed connection. Login (NLA/SSPI) failures are handled first;
    /// all other errors fall back to the connection error code.
    /// </summary>
    internal static string GetErrorMessage(Rdp.RdpError error)
    {
        string msgType;
        string codeHex;

        if (error.Detail is NlaSspiErrorDetail nlaSspiDetail)
        {
            var status = nlaSspiDetail.Status;
            switch (status)
            {
                case SecurityStatus.InternalError:
                    msgType = MsgResources.RdpErrorNlaInternalError;
                    break;
                case SecurityStatus.InvalidToken:
                    msgType = MsgResources.RdpErrorNlaInvalidToken;
                    break;
                case SecurityStatus.LogonDenied:
                    msgType = MsgResources.RdpErrorNlaLogonDenied;
                    break;
                case SecurityStatus.UnknownCredentials:
                    msgType = MsgResources.RdpErrorNlaUnknownCredentials;
                    break;
                case SecurityStatus.NoCredentials:
                    msgType = MsgResources.RdpErrorNlaNoCredentials;
                    break;
                case SecurityStatus.NoAuthenticatingAuthority:
                    msgType = MsgResources.RdpErrorNlaNoAuthority;
                    break;
                case SecurityStatus.WrongPrincipal:
                    msgType = MsgResources.RdpErrorNlaWrongPrincipal;
                    break;
                case SecurityStatus.TimeSkew:
                    msgType = MsgResources.RdpErrorNlaTimeSkew;
                    break;
                case SecurityStatus.SmartcardRequired:
                    msgType = MsgResources.RdpErrorNlaSmartcardRequired;
                    break;
                case SecurityStatus.ShutdownInProgress:
                    msgType = MsgResources.RdpErrorNlaShutdownInProgress;
                    break;
                case SecurityStatus.KdcInvalidRequest:
                    msgType = MsgResources.RdpErrorNlaKdcInvalidRequest;
                    break;
                default:
                    // An unknown status gets no localized text, so the detail's own description is
                    // used instead, if it has one.
                    msgType = string.Empty;
                    break;
            }

            // The status is cast to uint so codes with the high bit set print as eight hex digits,
            // with no minus sign; 255 prints as "0x000000FF".
            codeHex = $"0x{(uint)nlaSspiDetail.Status:X8}";

            var message = string.IsNullOrEmpty(msgType)
                ? (string.IsNullOrEmpty(nlaSspiDetail.Description)
                    ? string.Empty
                    : nlaSspiDetail.Description)
                : msgType;

            // Gives "Text (0x...)" when there is text; with neither localized text nor a
            // description, only the hex code is returned.
            return message.Length > 0
                ? $"{message} ({codeHex})"
                : codeHex;
        }

        {
            // This block runs for every error without NLA/SSPI detail; the code shown is
            // error.Code, not the connection error value used to pick the text.
            var connectError = error.ConnectError;
            switch (connectError)
            {
                case NativeRdp.ConnectErrors.PreConnectFailed:
                    msgType = MsgResources.RdpErrorPreConnectFailed;
                    break;
                case NativeRdp.ConnectErrors.Cancelled:
                    msgType = MsgResources.RdpErrorConnectionCancelled;
                    break;
                // Both a bad address and a failed name lookup are reported as host not found.
                case NativeRdp.ConnectErrors.BadAddress:
                case NativeRdp.ConnectErrors.NameResolutionFailure:
                    msgType = MsgResources.RdpErrorHostNotFound;
                    break;
                case NativeRdp.ConnectErrors.ConnectionTimeout:
                    msgType = MsgResources.ConnectionFailed;
                    break;
                case NativeRdp.ConnectErrors.ConnectTransportFailed:
                    msgType = MsgResources.RdpErrorTransportConnectFailed;
                    break;
                case NativeRdp.ConnectErrors.TLSConnectFailed:
                    msgType = MsgResources.RdpErrorTlsConnectFailed;
                    break;
                case NativeRdp.ConnectErrors.AuthenticationFailed:
                    msgType = MsgResources.RdpErrorAuthenticationFailed;
                    break;
                case NativeRdp.ConnectErrors.SecurityNegoConnectFailed:
                    msgType = MsgResources.RdpErrorSecurityNegoFailed;
                    break;
                case NativeRdp.ConnectErrors.PasswordExpired:
                case NativeRdp.ConnectErrors.PasswordCertainlyExpired:
                    msgType = MsgResources.RdpErrorPasswordExpired;
                    break;
                case NativeRdp.ConnectErrors.AccountDisabled:
                    msgType = MsgResources.RdpErrorAccountDisabled;
                    break;
                case NativeRdp.ConnectErrors.PasswordMustChange:
                    msgType = MsgResources.RdpErrorPasswordMustChange;
                    break;
                // A failed logon and a bad-password retry both show as invalid credentials.
                case NativeRdp.ConnectErrors.LogonFailed:
                case NativeRdp.ConnectErrors.BadPasswordRetry:
                    msgType = MsgResources.RdpErrorInvalidCredentials;
                    break;
                case NativeRdp.ConnectErrors.AccountRestriction:
                    msgType = MsgResources.RdpErrorAccountRestriction;
                    break;
                case NativeRdp.ConnectErrors.AccountLockedOut:
                    msgType = MsgResources.RdpErrorAccountLockedOut;
                    break;
                case NativeRdp.ConnectErrors.AccountExpired:
                    msgType = MsgResources.RdpErrorAccountExpired;
                    break;
                case NativeRdp.ConnectErrors.ActivationTimeout:
                    msgType = MsgResources.RdpErrorActivationTimeout;
                    break;
                default:
                    msgType = string.Empty;
                    break;
            }

            codeHex = $"0x{error.Code:X8}";

            // Localized text takes priority over the error's own description; the description is
            // used only for unmapped errors.
            if (msgType is {Length: > 0})
            {
                return $"{msgType} ({codeHex})";
            }

            return string.IsNullOrEmpty(error.Description)
                ? codeHex
                : $"{error.Description} ({codeHex})";
        }
    }
}
