/*
 * Outcomes of a login attempt, numbered from Error at 0 to NotAccessToApplication at 25; Success
 * (14) sits among the failure kinds, so a value of this type is not always a failure.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum LoginAttemptFailType
	{
		Error,
		UserName,
		Password,
		UserNamePassword,
		Expired,
		Locked,
		Disabled,
		InvalidIP,
		InvalidDataSource,
		DisabledDataSource,
		InvalidSubscription,
		TooManyUserForTheLicense,
		NotApproved,
		BlackListed,
		Success,
		UnableToCreateUser,
		/// <summary>
		/// The TwoFactor members hold 16 to 24.
		/// </summary>
		TwoFactorFailed,
		TwoFactorUserIsDenied,
		TwoFactorSecondStepIsRequired,
		TwoFactorTimeout,
		TwoFactorUserFraud,
		TwoFactorUserLockedOut,
		TwoFactorSmsSended,
		TwoFactorUserEmailNotConfigured,
		TwoFactorUserSmsNotConfigured,
		NotAccessToApplication
	}
}
