/*
 * Registers the account panel's view class with Objective-C so nib loading can create it; both
 * constructors only forward to BaseView.
 */
namespace Daldevel.RemoteDesktopManager;

[Register("NavigationAccountView")]
public class NavigationAccountView : Client.BaseView
{
	public NavigationAccountView(NativeHandle handle) : base(handle)
	{}

	[System.Runtime.Versioning.SupportedOSPlatform("macos")]
	[Export("initWithCoder:")]
	public NavigationAccountView(NSCoder coder) : base(coder)
	{}
}
