/*
 * Binds this tab view to the Objective-C runtime by name, handing all construction to BaseView.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Business;
	using Client;
	using Foundation;
	using System;

	[Register("RDMOAdvancedTabView")]
	public class RDMOAdvancedTabView : BaseView
	{
		public RDMOAdvancedTabView (IntPtr handle) : base (handle)
		{
		}
		
		/// <summary>
		/// Runs when the view is unarchived from a nib.
		/// </summary>
		[Export("initWithCoder:")]
		public RDMOAdvancedTabView (NSCoder coder) : base (coder)
		{
		}

		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
