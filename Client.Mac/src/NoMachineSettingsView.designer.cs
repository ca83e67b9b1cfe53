using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("NoMachineSettingsView")]
	public class NoMachineSettingsView : Client.BaseView
    {
		public NoMachineSettingsView (System.IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public NoMachineSettingsView(NSCoder coder) : base(coder)
		{
		}
	}
}
