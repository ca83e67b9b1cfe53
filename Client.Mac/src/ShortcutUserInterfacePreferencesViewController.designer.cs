using Client.Controls;
using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	partial class ShortcutUserInterfacePreferencesViewController
	{
		[Outlet]
		private AppKit.NSArrayController ignoredKeyCombinationArrayController { get; set; }

		[Outlet]
		private RDMTableView ignoredKeyCombinationTableView { get; set; }

		[Outlet]
		private Client.KeyCodeView keyCodeView { get; set; }

		[Outlet]
		private Client.KeyCodeView keyCombinationKeyCodeView { get; set; }

		[Outlet]
		private AppKit.NSObjectController selectedShortcutObjectController { get; set; }

		[Outlet]
		private AppKit.NSOutlineView shortcutOutlineView { get; set; }

		[Outlet]
		private AppKit.NSTreeController shortcutTreeController { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (ignoredKeyCombinationArrayController != null)
			{
				ignoredKeyCombinationArrayController.Dispose();
				ignoredKeyCombinationArrayController = null;
			}

			if (ignoredKeyCombinationTableView != null)
			{
				ignoredKeyCombinationTableView.Dispose();
				ignoredKeyCombinationTableView = null;
			}

			if (keyCodeView != null)
			{
				keyCodeView.Dispose();
				keyCodeView = null;
			}

			if (keyCombinationKeyCodeView != null)
			{
				keyCombinationKeyCodeView.Dispose();
				keyCombinationKeyCodeView = null;
			}

			if (selectedShortcutObjectController != null)
			{
				selectedShortcutObjectController.Dispose();
				selectedShortcutObjectController = null;
			}

			if (shortcutOutlineView != null)
			{
				shortcutOutlineView.Dispose();
				shortcutOutlineView = null;
			}

			if (shortcutTreeController != null)
			{
				shortcutTreeController.Dispose();
				shortcutTreeController = null;
			}
		}
	}
}
