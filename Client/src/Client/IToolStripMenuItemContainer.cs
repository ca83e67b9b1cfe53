/*
 * Exposes the container as an NSObject and answers bool validation checks for its menu and toolbar
 * items.
 */
using AppKit;
using Daldevel.NativeHelper;
using Foundation;

namespace Client
{
	public interface IToolStripMenuItemContainer
	{
		NSObject ToNSObject();

		bool ValidateMenuItem(ToolStripMenuItem item);

		bool ValidateToolbarItem(NSToolbarItem item, ToolStripMenuItem toolStripItem);
	}
}
