/*
 * Shows one connection log entry in a dialog: the constructor wraps the entity in a model exported
 * for bindings, and AwakeFromNib sets the header title and image.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionLogEntryViewController")]
	public partial class ConnectionLogEntryViewController : Client.BaseViewController
	{
		public ConnectionLogEntryViewController (IntPtr handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public ConnectionLogEntryViewController (NSCoder coder) : base (coder) {}

		public ConnectionLogEntryViewController(ConnectionLogEntity connectionLogRow) : base ("ConnectionLogEntryViewController", NSBundle.MainBundle)
		{
			LogRowModel = new ConnectionLogEntityModel (connectionLogRow);

            // Duration is left null for entries with no message type and for
            // remote-session-continue entries; every other entry shows the model's duration text.
            if (LogRowModel.MessageType != null && LogRowModel.MessageType != ConnectionLogMessage.RemoteSessionContinue.ToString())
			   DurationValue = LogRowModel.DurationText;
		}

		[Export ("logRowModel")]
		public ConnectionLogEntityModel LogRowModel { get; set; }

		public new ConnectionLogEntryView View => (ConnectionLogEntryView)base.View;

		[Export ("durationValue")]
		public string DurationValue { get; set; }

        public override void AwakeFromNib()
	    {
	        base.AwakeFromNib();
		    headerView.Title = Properties.UIResources.FrmConnectionLogEntry_WizardTitle;
		    headerView.Image = ImageResources.RibbonNoteLarge;
        }

		/// <summary>
		/// Only defers to the base implementation.
		/// </summary>
		public override void LoadView()
		{
			base.LoadView();
		}
	}
}
