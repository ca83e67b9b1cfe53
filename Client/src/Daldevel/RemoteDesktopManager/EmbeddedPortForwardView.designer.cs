using Foundation;
using ObjCRuntime;
using CoreGraphics;

using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	partial class EmbeddedPortForwardView
	{

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
