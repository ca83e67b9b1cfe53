// WARNING
//
// This file has been generated automatically by Visual Studio for Mac.
// It will be regenerated with the information from the Xib file.
// All your changes will be lost!

using System.Linq;
using Client;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	public partial class EmbeddedWebBrowserPagerView
	{
        private void ReleaseDesignerOutlets()
        {

        }
	}
}
