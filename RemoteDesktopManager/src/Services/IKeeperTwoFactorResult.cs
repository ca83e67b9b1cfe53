/*
 * Holds the read-only outcome of a two-factor prompt: the dialog result, the entered code, the
 * duration, the push action and the channel.
 */
using KeeperSecurity.Authentication;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IKeeperTwoFactorResult
	{
		System.Windows.Forms.DialogResult DialogResult { get; }
		string Code { get; }
		TwoFactorDuration Duration { get; }
		TwoFactorPushAction PushAction { get; }
		ITwoFactorChannelInfo ChannelInfo { get; }
	}
}
