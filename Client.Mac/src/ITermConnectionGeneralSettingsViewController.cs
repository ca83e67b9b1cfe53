using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The iTerm editor's General tab: how the terminal connects (a command, SSH, Telnet or a serial port) and as whom.
	/// </summary>
	public class ITermConnectionGeneralSettingsViewController : ITermConnectionSettingsPageViewController
	{
		public ITermConnectionGeneralSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor)
		{
		}

		protected override void AddRows()
		{
			Choice(nameof(ITermConnection.ProtocolType), () => ITerm.ProtocolType, v => ITerm.ProtocolType = v);
			Text(nameof(ITermConnection.UserName), () => ITerm.UserName, v => ITerm.UserName = v);
			Choice(nameof(ITermConnection.PrivateKeyType), () => ITerm.PrivateKeyType, v => ITerm.PrivateKeyType = v);
			Text(nameof(ITermConnection.PrivateKeyFileName), () => ITerm.PrivateKeyFileName, v => ITerm.PrivateKeyFileName = v);
		}
	}
}
