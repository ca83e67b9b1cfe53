using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The iTerm editor's Connection tab: the command a command session runs, and the serial port with its line settings.
	/// </summary>
	public class ITermConnectionCommandSettingsViewController : ITermConnectionSettingsPageViewController
	{
		public ITermConnectionCommandSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor)
		{
		}

		protected override void AddRows()
		{
			Text(nameof(ITermConnection.CustomCommand), () => ITerm.CustomCommand, v => ITerm.CustomCommand = v);
			Text(nameof(ITermConnection.PortName), () => ITerm.PortName, v => ITerm.PortName = v);
			Check(nameof(ITermConnection.SetBaudRate), () => ITerm.SetBaudRate, v => ITerm.SetBaudRate = v);
			Number(nameof(ITermConnection.BaudRate), () => ITerm.BaudRate, v => ITerm.BaudRate = v);
			Check(nameof(ITermConnection.SetDataBits), () => ITerm.SetDataBits, v => ITerm.SetDataBits = v);
			Choice(nameof(ITermConnection.DataBits), () => ITerm.DataBits, v => ITerm.DataBits = v);
		}
	}
}
