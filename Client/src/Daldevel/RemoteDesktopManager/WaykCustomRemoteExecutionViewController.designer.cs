// WARNING
//
// This file has been generated automatically by Visual Studio to store outlets and
// actions made in the Xcode designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using Daldevel;
using Daldevel.RemoteDesktopManager.Utils;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    partial class WaykCustomRemoteExecutionViewController
    {
        [Outlet]
        NSButton btnExecute { get; set; }


        [Outlet]
        NSButton btnOpen { get; set; }


        [Outlet]
        NSPopUpButton cbType { get; set; }


        [Outlet]
        NSView cvBatch { get; set; }


        [Outlet]
        NSView cvCommand { get; set; }


        [Outlet]
        NSView cvProcess { get; set; }


        [Outlet]
        NSView cvTextfield { get; set; }


        [Outlet]
        NSTextField lblDirectory { get; set; }


        [Outlet]
        NSTextField lblExecutionType { get; set; }


        [Outlet]
        NSTextField lblFilename { get; set; }


        [Outlet]
        NSTextField lblParams { get; set; }


        [Outlet]
        NSButton rbCommand { get; set; }


        [Outlet]
        NSButton rbScript { get; set; }


        [Outlet]
        NSTextField txtCommand { get; set; }


        [Outlet]
        NSTextField txtDirectory { get; set; }


        [Outlet]
        NSTextField txtFilename { get; set; }


        [Outlet]
        NSTextField txtFilenameBatch { get; set; }


        [Outlet]
        NSTextField txtParams { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (btnExecute != null) {
                btnExecute.Dispose ();
                btnExecute = null;
            }

            if (btnOpen != null) {
                btnOpen.Dispose ();
                btnOpen = null;
            }

            if (cbType != null) {
                cbType.Dispose ();
                cbType = null;
            }

            if (cvBatch != null) {
                cvBatch.Dispose ();
                cvBatch = null;
            }

            if (cvCommand != null) {
                cvCommand.Dispose ();
                cvCommand = null;
            }

            if (cvProcess != null) {
                cvProcess.Dispose ();
                cvProcess = null;
            }

            if (cvTextfield != null) {
                cvTextfield.Dispose ();
                cvTextfield = null;
            }

            if (lblDirectory != null) {
                lblDirectory.Dispose ();
                lblDirectory = null;
            }

            if (lblExecutionType != null) {
                lblExecutionType.Dispose ();
                lblExecutionType = null;
            }

            if (lblFilename != null) {
                lblFilename.Dispose ();
                lblFilename = null;
            }

            if (lblParams != null) {
                lblParams.Dispose ();
                lblParams = null;
            }

            if (rbCommand != null) {
                rbCommand.Dispose ();
                rbCommand = null;
            }

            if (rbScript != null) {
                rbScript.Dispose ();
                rbScript = null;
            }

            if (txtCommand != null) {
                txtCommand.Dispose ();
                txtCommand = null;
            }

            if (txtDirectory != null) {
                txtDirectory.Dispose ();
                txtDirectory = null;
            }

            if (txtFilename != null) {
                txtFilename.Dispose ();
                txtFilename = null;
            }

            if (txtFilenameBatch != null) {
                txtFilenameBatch.Dispose ();
                txtFilenameBatch = null;
            }

            if (txtParams != null) {
                txtParams.Dispose ();
                txtParams = null;
            }
        }
    }
}
