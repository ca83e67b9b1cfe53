using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Error is 0, so a result that was never set reads as a failure; Success is 1.
    /// </summary>
    [AngularModelGenerator]
    public enum SaveResult
    {
        Error = 0,
        Success = 1,
        AccessDenied = 2,
        InvalidData = 3,
        AlreadyExists = 4,
        MaximumReached = 5,
        NotFound = 6,
        LicenseExpired = 7,
        Unknown = 8,
        TwoFactorTypeNotConfigured = 9,
        WebApiRedirectToLogin = 10,
        DuplicateLoginEmail = 11,
        InvalidMasterKey = 12,
        TechnicalError = 13,

        // Names the client uses for the same results.
        Ok = Success,
        Save = Success,
        UnknownError = Unknown
    }
}
