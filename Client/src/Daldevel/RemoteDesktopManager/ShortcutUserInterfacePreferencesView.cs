/*
 * Registers a native view for shortcut preferences with the constructors that handle and coder
 * loading require.
 */
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ShortcutUserInterfacePreferencesView")]
	public class ShortcutUserInterfacePreferencesView : global::Client.BaseView
	{
		public ShortcutUserInterfacePreferencesView (System.IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public ShortcutUserInterfacePreferencesView (NSCoder coder) : base (coder)
		{
		}
    }
}
