using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ShortcutUserInterfacePreferencesView")]
	public class ShortcutUserInterfacePreferencesView : Client.BaseView
    {
		public ShortcutUserInterfacePreferencesView (System.IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public ShortcutUserInterfacePreferencesView(NSCoder coder) : base(coder)
		{
		}
	}
}
