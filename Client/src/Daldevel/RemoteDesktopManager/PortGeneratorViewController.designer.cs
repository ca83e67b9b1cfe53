using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
namespace Daldevel.RemoteDesktopManager 
{
	[Register ("PortGeneratorViewController")]
	partial class PortGeneratorViewController
	{
		[Outlet]
		AppKit.NSArrayController acPorts { get; set; }

		[Outlet]
		Client.SimpleCollectionView cvPorts { get; set; }

		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (acPorts != null) {
				acPorts.Dispose ();
				acPorts = null;
			}

			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}

			if (cvPorts != null) {
				cvPorts.Dispose ();
				cvPorts = null;
			}
		}
	}
}
