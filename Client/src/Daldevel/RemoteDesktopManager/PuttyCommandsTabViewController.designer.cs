// WARNING
//
// This file has been generated automatically by Visual Studio to store outlets and
// actions made in the UI designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using Foundation;
using System.CodeDom.Compiler;
namespace Daldevel.RemoteDesktopManager
{
	partial class PuttyCommandsTabViewController
	{
		[Outlet]
		AppKit.NSArrayController acCommands { get; set; }
		
		[Outlet]
		AppKit.NSTableView tvCommands { get; set; }

		[Action ("butAddCommandClick:")]
		partial void butAddCommandClick (Foundation.NSObject sender);

		[Action ("butRemoveCommandClick:")]
		partial void butRemoveCommandClick (Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets ()
		{
			if (acCommands != null) {
				acCommands.Dispose ();
				acCommands = null;
			}
			
			if (tvCommands != null) {
				tvCommands.Dispose ();
				tvCommands = null;
			}
		}
	}
}
