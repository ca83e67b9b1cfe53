/*
 * Controller for a cell view loaded from the WaykCustomRemoteExecutionCellView nib in the main
 * bundle. The nib wires three labels and an output text view as outlets, and public properties
 * expose them so callers can read or replace them. Dispose_UserCode disposes each outlet that is
 * set and nulls it, so a repeated call skips them.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WaykCustomRemoteExecutionCellViewController")]
    public class WaykCustomRemoteExecutionCellViewController : BaseViewController
    {

        [Outlet]
        private NSTextField lblCommand { get; set; }

        [Outlet]
        private NSTextField lblCommandType { get; set; }

        [Outlet]
        private NSTextField lblOutput { get; set; }

        [Outlet]
        private NSTextView txtOutput { get; set; }

        #region Constructors

        public WaykCustomRemoteExecutionCellViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public WaykCustomRemoteExecutionCellViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Used when building the cell in code. The other two constructors serve native
        /// instantiation and decoding.
        /// </summary>
        public WaykCustomRemoteExecutionCellViewController() : base("WaykCustomRemoteExecutionCellView", NSBundle.MainBundle)
        {
        }
        #endregion

        private void Dispose_UserCode()
        {
            // Each outlet is checked for null because any of them may be unwired or already
            // released.
            if (lblCommand != null)
            {
                lblCommand.Dispose();
                // Clearing the reference after disposal keeps a later call from disposing the same
                // object again.
                lblCommand = null;
            }
            if (lblCommandType != null)
            {
                lblCommandType.Dispose();
                lblCommandType = null;
            }
            if (lblOutput != null)
            {
                lblOutput.Dispose();
                lblOutput = null;
            }
            if (txtOutput != null)
            {
                txtOutput.Dispose();
                txtOutput = null;
            }
        }

        /// <summary>
        /// The setter replaces the outlet reference itself, so whatever is assigned here is what
        /// Dispose_UserCode later disposes.
        /// </summary>
        public NSTextField LblCommandType
        {
            get => lblCommandType;
            set => lblCommandType = value;
        }

        public NSTextField LblCommand
        {
            get => lblCommand;
            set => lblCommand = value;
        }

        public NSTextField LblOutput
        {
            get => lblOutput;
            set => lblOutput = value;
        }

        public NSTextView TxtOutput
        {
            get => txtOutput;
            set => txtOutput = value;
        }

        /// <summary>
        /// Narrows the base view to the registered cell view type. The cast throws if the loaded
        /// nib's view is of another type.
        /// </summary>
        public new WaykCustomRemoteExecutionCellView View => (WaykCustomRemoteExecutionCellView) base.View;
    }
}
