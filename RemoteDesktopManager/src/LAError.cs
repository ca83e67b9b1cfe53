namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Every member is negative, from -1 to -10, and there is no 0 member, so default(LAError) is
	/// not a named error.
	/// </summary>
	public enum LAError
	{
		/// <summary>
		/// Authentication was not successful because the user failed to provide valid credentials.
		/// </summary>
		AuthenticationFailed = -1,

		/// <summary>
		/// Authentication was canceled by the user (e.g. the user tapped Cancel in the dialog).
		/// </summary>
		UserCanceled = -2,

		/// <summary>
		/// Authentication was canceled because the user tapped the fallback button in the dialog.
		/// </summary>
		UsraFallback = -3,

		/// <summary>
		/// Authentication was canceled by the system. This can happen, for example, if another application is brought to the foreground while authentication is ongoing.
		/// </summary>
		SystemCancel = -4,

		/// <summary>
		/// Authentication could not start because the passcode is not set on the device.
		/// </summary>
		PasscodeNotSet = -5,

		/// <summary>
		/// Authentication could not start because Touch ID is not available on the device.
		/// </summary>
		TouchIDNotAvailable = -6,

		/// <summary>
		/// Authentication could not start because Touch ID has no enrolled fingers.
		/// </summary>
		TouchIDNotEnrolled = -7,

		/// <summary>
		/// Authentication was not successful, because there were too many failed Touch ID attempts and Touch ID is now locked.Passcode is required to unlock Touch ID.
		/// </summary>
		TouchIDLockout = -8,

		/// <summary>
		/// Authentication was canceled by application (e.g. invalidate was called while authentication was in progress).
		/// </summary>
		AppCancel = -9,

		/// <summary>
		/// The context is invalid because it has already been evaluated.
		/// </summary>
		InvalidContext = -10
	}
}
