using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The iTerm editor's Advanced tab: the terminal type, locale, session logs, the idle code, SSH forwarding and what happens on disconnection.
	/// </summary>
	public class ITermConnectionAdvancedSettingsViewController : ITermConnectionSettingsPageViewController
	{
		public ITermConnectionAdvancedSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor)
		{
		}

		protected override void AddRows()
		{
			Text(nameof(ITermConnection.TerminalName), () => ITerm.TerminalName, v => ITerm.TerminalName = v);
			Check(nameof(ITermConnection.AutoSetLocaleVariables), () => ITerm.AutoSetLocaleVariables, v => ITerm.AutoSetLocaleVariables = v);
			Check(nameof(ITermConnection.LogSessions), () => ITerm.LogSessions, v => ITerm.LogSessions = v);
			Text(nameof(ITermConnection.LogDirectory), () => ITerm.LogDirectory, v => ITerm.LogDirectory = v);
			Check(nameof(ITermConnection.SendIdleCode), () => ITerm.SendIdleCode, v => ITerm.SendIdleCode = v);
			Number(nameof(ITermConnection.IdleCode), () => ITerm.IdleCode, v => ITerm.IdleCode = v);
			Check(nameof(ITermConnection.SshAgentForwarding), () => ITerm.SshAgentForwarding, v => ITerm.SshAgentForwarding = v);
			Check(nameof(ITermConnection.SshX11Forwarding), () => ITerm.SshX11Forwarding, v => ITerm.SshX11Forwarding = v);
			Check(nameof(ITermConnection.CloseWindowOnDisconnect), () => ITerm.CloseWindowOnDisconnect, v => ITerm.CloseWindowOnDisconnect = v);
		}
	}
}
