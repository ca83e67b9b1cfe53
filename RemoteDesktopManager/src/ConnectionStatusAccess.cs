/*
 * Two status enums whose values follow their order. ConnectionStatusBehavior runs from Default = 0
 * to Maintenance = 23, and ConnectionStatusBehaviorLog runs from Default = 0 to ToVerify = 5.
 */
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Adding a member in the middle shifts the value of every member after it.
	/// </summary>
	[ProductFeatureTarget]
	public enum ConnectionStatusBehavior
	{
		Default,

		Locked,

		Disabled,

		Warning,

		Expired,
		None,
		Active,
		Deleted,
		NotResponding,
		Error,
		Offline,
		Empty,
		ConnectedIsIP,
		UnableToConnect,
		Unknown,
		SSLIssue,
		RunningElsewhereLocally,
		LockExternal,
		RunningElsewhereSession,
		Jump,
		Loading,
		Down,
		Broken,
		Maintenance,
	}

    public enum ConnectionStatusBehaviorLog
    {
        Default,

        NoCharge,

        Paid,

        Starred,

        ToBill,

        ToVerify,
    }
}
