using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class MappedShortcutOptionEditorViewController
	{
		[Outlet]
		NSMenu mnuWindowsKeyCodeList { get; set; }

		[Outlet]
		KeyCodeView txtLocalKeyCode { get; set; }

		[Outlet]
		KeyCodeView txtRemoteKeyCode { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (mnuWindowsKeyCodeList != null) {
				mnuWindowsKeyCodeList.Dispose ();
				mnuWindowsKeyCodeList = null;
			}

			if (txtLocalKeyCode != null) {
				txtLocalKeyCode.Dispose ();
				txtLocalKeyCode = null;
			}

			if (txtRemoteKeyCode != null) {
				txtRemoteKeyCode.Dispose ();
				txtRemoteKeyCode = null;
			}
		}
	}
}
