// WARNING
//
// This file has been generated automatically by Visual Studio to store outlets and
// actions made in the Xcode designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
    partial class WaykCustomRemoteExecutionCellViewController
    {
        [Outlet]
        AppKit.NSTextField lblCommand { get; set; }


        [Outlet]
        AppKit.NSTextField lblCommandType { get; set; }


        [Outlet]
        AppKit.NSTextField lblOutput { get; set; }


        [Outlet]
        AppKit.NSTextView txtOutput { get; set; }
        
        void ReleaseDesignerOutlets ()
        {
            if (lblCommand != null) {
                lblCommand.Dispose ();
                lblCommand = null;
            }

            if (lblCommandType != null) {
                lblCommandType.Dispose ();
                lblCommandType = null;
            }

            if (lblOutput != null) {
                lblOutput.Dispose ();
                lblOutput = null;
            }

            if (txtOutput != null) {
                txtOutput.Dispose ();
                txtOutput = null;
            }
        }
    }
}
