using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The iTerm editor's Other tab: the keyboard (option keys, delete), the mouse and the bell.
	/// </summary>
	public class ITermConnectionInputSettingsViewController : ITermConnectionSettingsPageViewController
	{
		public ITermConnectionInputSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor)
		{
		}

		protected override void AddRows()
		{
			Choice(nameof(ITermConnection.OptionLeft), () => ITerm.OptionLeft, v => ITerm.OptionLeft = v);
			Choice(nameof(ITermConnection.OptionRight), () => ITerm.OptionRight, v => ITerm.OptionRight = v);
			Check(nameof(ITermConnection.DeleteSendsControlH), () => ITerm.DeleteSendsControlH, v => ITerm.DeleteSendsControlH = v);
			Check(nameof(ITermConnection.EnableXTermMouseReporting), () => ITerm.EnableXTermMouseReporting, v => ITerm.EnableXTermMouseReporting = v);
			Check(nameof(ITermConnection.SilenceBell), () => ITerm.SilenceBell, v => ITerm.SilenceBell = v);
		}
	}
}
