namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    /// <summary>
    /// The outcome of a call to a Secret Server: success, or what went wrong (login, verification
    /// code, server address, folder access).
    /// </summary>
    public enum SecretServerResult
    {
        Default,
        Success,
        Error,
        UnknownError,
        AccessDenied,
        FailedLogin,
        LoginFailed,
        PasswordChangeNeeded,
        VerificationCodeNeeded,
        VerificationCodeFailed,
        IncorrectServerURL,
        InvalidUrl,
        ErrorCanNotCreateSSL,
        ErrorUnauthorized,
        ErrorFolderNotFound,
        ErrorFolderIsNotShared,
    }
}
