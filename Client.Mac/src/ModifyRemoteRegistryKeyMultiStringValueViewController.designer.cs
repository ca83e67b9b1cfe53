//
// WARNING
//
// This file has been generated automatically by MonoDevelop to store outlets and
// actions made in the UI designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using Daldevel.RemoteDesktopManager;
using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ModifyRemoteRegistryKeyMultiStringValueViewController")]
	partial class ModifyRemoteRegistryKeyMultiStringValueViewController
	{
		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}
		}
	}
}
