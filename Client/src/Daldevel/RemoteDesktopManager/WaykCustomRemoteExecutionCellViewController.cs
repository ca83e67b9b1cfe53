using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("WaykCustomRemoteExecutionCellViewController")]
    public partial class WaykCustomRemoteExecutionCellViewController : BaseViewController
    {
        public WaykCustomRemoteExecutionCellViewController(IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public WaykCustomRemoteExecutionCellViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the WaykCustomRemoteExecutionCellViewController nib. The outlets below stay null
        /// until that load is done.
        /// </summary>
        public WaykCustomRemoteExecutionCellViewController() : base("WaykCustomRemoteExecutionCellViewController", NSBundle.MainBundle)
        {
        }

	    /// <summary>
	    /// These public properties let code outside this class fill in a cell's kind, command and
	    /// output through the designer outlets.
	    /// </summary>
	    public NSTextField LblCommandType { get => lblCommandType; set => lblCommandType = value; }

	    public NSTextField LblCommand { get => lblCommand; set => lblCommand = value; }

	    public NSTextField LblOutput { get => lblOutput; set => lblOutput = value; }

	    public NSTextView TxtOutput { get => txtOutput; set => txtOutput = value; }

		/// <summary>
		/// Casts the root view to the cell view type. This throws if the nib root is some other
		/// view.
		/// </summary>
		public new WaykCustomRemoteExecutionCellView View { get => (WaykCustomRemoteExecutionCellView)base.View; }
    }
}
