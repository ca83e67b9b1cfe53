/*
 * Reports how a sign-in attempt ended as an integer code. The distinct codes run from 0 to 42, and
 * alias names map onto existing codes. Not every code other than 1 means rejection: InGracePeriod
 * (8) has the alias SuccessInGracePeriod, and codes 21 and 23 name a pending two-factor step.
 * Callers should switch on values, because a name read back from a value may be either alias.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Error is 0 and Success is 1, so an unset result reads as failure. Values 21 to 30 are
    /// two-factor steps and outcomes. Values 37 and 38 share their names with the
    /// PasswordBreachValidation members.
    /// </summary>
    [AngularModelGenerator]
    public enum ServerLoginResult
    {
        Error = 0,
        Success = 1,
        InvalidUserNamePassword = 2,
        InvalidDataSource = 3,
        DisabledDataSource = 4,
        InvalidSubscription = 5,
        TooManyUserForTheLicense = 6,
        ExpiredSubscription = 7,
        InGracePeriod = 8,
        DisabledUser = 9,
        UserNotFound = 10,
        LockedUser = 11,
        NotApprovedUser = 12,
        BlackListed = 13,
        InvalidIP = 14,
        UnableToCreateUser = 15,
        TwoFactorTypeNotConfigured = 16,
        TwoFactorTypeActivatedNotAllowedClientSide = 17,
        DomainNotTrusted = 18,
        UserDoesNotBelongToDefaultDomain = 19,
        InvalidGeoIP = 20,
        TwoFactorIsRequired = 21,
        TwoFactorPreconfigured = 22,
        TwoFactorSecondStepIsRequired = 23,
        TwoFactorUserIsDenied = 24,
        TwoFactorSmsSended = 25,
        TwoFactorTimeout = 26,
        TwoFactorUserLockedOut = 27,
        TwoFactorUserFraud = 28,
        TwoFactorUserEmailNotConfigured = 29,
        TwoFactorUserSmsNotConfigured = 30,
        NotInTrustedGroup = 31,
        ServerNotResponding = 32,
        NotAccessToApplication = 33,
        DirectoryNotResponding = 34,
        WindowsAuthenticationFailure = 35,
        ForcePasswordChange = 36,
        ShowPasswordBreachWarning = 37,
        ShowPasswordBreachError = 38,
        /// <summary>
        /// From here on, most names alias codes above; Failed equals 0, so it also reads as the
        /// unset default.
        /// </summary>
        Valid = Success,
        Failed = Error,
        AccessRefused = NotAccessToApplication,
        ChangePasswordRequired = ForcePasswordChange,
        /// <summary>
        /// This is a distinct code, 42, not an alias of InvalidDataSource (3) or
        /// InvalidSubscription (5), and it is the highest value.
        /// </summary>
        InvalidDataSourceSubscription = 42,
        /// <summary>
        /// This equals InGracePeriod (8), so a check for Success (1) alone does not match it.
        /// </summary>
        SuccessInGracePeriod = InGracePeriod,
        TwoFactorActivatedNotAllowedClientSide = TwoFactorTypeActivatedNotAllowedClientSide,
        TwoFactorCantConfigEmail = TwoFactorUserEmailNotConfigured,
        TwoFactorCantConfigSMS = TwoFactorUserSmsNotConfigured,
        TwoFactorChallenge = TwoFactorSecondStepIsRequired,
        TwoFactorPending = TwoFactorIsRequired,
        UserDisabled = DisabledUser,
        UserIsLocked = LockedUser,
        UserIsNotApproved = NotApprovedUser,
        /// <summary>
        /// Codes 39 to 41 continue after ShowPasswordBreachError (38), and 42 is already taken
        /// above.
        /// </summary>
        Unknown = 39,
        PasswordExpired = 40,
        Offline = 41,
    }
}
