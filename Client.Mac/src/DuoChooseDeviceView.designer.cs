using Foundation;
using AppKit;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DuoChooseDeviceView")]
	partial class DuoChooseDeviceView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
