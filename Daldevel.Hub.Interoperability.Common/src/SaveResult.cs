/*
 * Reports the outcome of a save as an integer code. The distinct codes run from 0 to 24, and
 * further names alias existing codes. Success checks should compare against the value 1, which
 * eight names share.
 */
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
        /// <summary>
        /// Save, Saved and the other success spellings here all equal 1, so each of them parses as
        /// Success.
        /// </summary>
        Save = Success,
        UnknownError = Unknown,
        Saved = Success,
        OK = Success,
        SUCCESS = Success,
        Successful = Success,
        Sucess = Success,
        AlreadyExist = AlreadyExists,
        /// <summary>
        /// AuthFailure is a distinct code, 24, and the highest one; Unauthorized is a different
        /// code, AccessDenied (2).
        /// </summary>
        AuthFailure = 24,
        Unauthorized = AccessDenied,
        InvalidRequest = InvalidData,
        FatalError = TechnicalError,
        /// <summary>
        /// Codes 14 to 23 follow on from TechnicalError (13) in order, so a new code would take 25.
        /// </summary>
        Busy = 14,
        ConcurrencyFailure = 15,
        FileChanged = 16,
        MaxSizeAttachmentReached = 17,
        OverReplicationQuota = 18,
        OverSizeLimit = 19,
        OverStorageQuota = 20,
        New = 21,
        NotSupported = 22,
        VersionInvalid = 23,
    }
}
