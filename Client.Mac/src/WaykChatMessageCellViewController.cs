/*
 * A view controller that loads its nib and exposes the sender, message and date text fields of a
 * chat message cell as read-only properties, so callers can fill the cell without reaching the
 * outlets.
 */
using AppKit;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WaykChatMessageCellViewController")]
    public class WaykChatMessageCellViewController : NSViewController
    {
		#region Constructors

		public WaykChatMessageCellViewController(IntPtr handle) : base(handle) { }


		[Export("initWithCoder:")]
		public WaykChatMessageCellViewController(NSCoder coder) : base(coder) { }


		public WaykChatMessageCellViewController() : base("WaykChatMessageCellViewController", NSBundle.MainBundle) { }

		#endregion

		/// <summary>
		/// Hides the base View property and casts it to the cell view type.
		/// </summary>
		public new WaykChatMessageCellView View => (WaykChatMessageCellView)base.View;

		public NSTextField TxtFrom => txtFrom;

		public NSTextField TxtMessage => txtMessage;

		public NSTextField TxtDate => txtDate;

		[Outlet]
		NSTextField txtDate { get; set; }

		[Outlet]
		NSTextField txtFrom { get; set; }

		[Outlet]
		NSTextField txtMessage { get; set; }

		/// <summary>
		/// Disposes each outlet that is set and clears it.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (txtFrom != null)
			{
				txtFrom.Dispose();
				txtFrom = null;
			}

			if (txtMessage != null)
			{
				txtMessage.Dispose();
				txtMessage = null;
			}

			if (txtDate != null)
			{
				txtDate.Dispose();
				txtDate = null;
			}
		}
	}
}
