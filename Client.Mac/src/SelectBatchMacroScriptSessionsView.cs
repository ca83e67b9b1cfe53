/*
 * Declares the native view for choosing batch macro sessions, registered with the Objective-C
 * runtime under its name and created from a handle or an archive.
 */
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectBatchMacroScriptSessionsView")]
	public class SelectBatchMacroScriptSessionsView : BaseView
	{
		public SelectBatchMacroScriptSessionsView(System.IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectBatchMacroScriptSessionsView(NSCoder coder) : base(coder)
		{
		}

		#region Dispose

		void ReleaseDesignerOutlets()
		{
		}
		#endregion
	}
}
