/*
 * Contract extending IForm with the macOS window controller and MDI button.
 */
namespace Daldevel.RemoteDesktopManager.Forms
{
	using AppKit;
	
	public interface IFormMac : IForm
	{
		NSButton ActiveMdiChildButton { get; }
		Client.BaseWindowController ToForm();
	}
}
