using Daldevel;
using Daldevel.RemoteDesktopManager.Utils;
using Foundation;
using System;
using System.CodeDom.Compiler;
using AppKit;
using System.Timers;
using Daldevel.RemoteDesktopManager.Business;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The registered name lets the nib create this view by its class name.
	/// </summary>
	[Register ("WaykCustomRemoteExecutionCellView")]
	public class WaykCustomRemoteExecutionCellView : BaseView
	{
		/// <summary>
		/// This constructor is used when the runtime wraps an existing native view.
		/// </summary>
		public WaykCustomRemoteExecutionCellView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WaykCustomRemoteExecutionCellView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
