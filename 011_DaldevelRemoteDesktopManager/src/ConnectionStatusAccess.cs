using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Default is 0, which means no special status is applied to the connection.
	/// </summary>
	[ProductFeatureTarget]
	public enum ConnectionStatusBehavior
	{
		Default,

		Locked,

		Disabled,

		Warning,

		Expired,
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
