namespace Daldevel.RemoteDesktopManager
{
    public enum OTPResultStatus
    {
        Cancel,
        Error,
        ErrorOccured,
        GenericError,
        HasExpired,
        Invalid,
        InvalidKey,
        InvalidOTPParameters,
        KeyInvalid,
        KeyParsingError,
        NoOTP,
        NoPassphraseAccess,
        OTPAttachmentNotFound,
        OTPGenerationError,
        ParseDataFailed,
        PromptCanceledByUser,
        Reset,
        SecureGateInputBiometricCodeNotFound,
        Success,
        UnableToFindOTPStatus,
        UserCancel,
        OK = Success,
        Valid = Success,
    }
}
