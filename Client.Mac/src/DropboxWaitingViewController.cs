/*
 * Shows a waiting dialog until a Dropbox access token is available. A one-second timer polls
 * DropBoxManager.DropboxAccessToken and closes the dialog with OK on the UI thread once it is
 * non-empty. The single visible button is relabelled Cancel and closes the dialog with Cancel.
 */
using System;
using System.Threading;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Timers = System.Timers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DropboxWaitingView")]
	public class DropboxWaitingView : BaseView
	{
		public DropboxWaitingView(IntPtr handle) : base(handle) { }

		[Export ("initWithCoder:")]
		public DropboxWaitingView(NSCoder coder) : base(coder) { }
	}
	
	[Register("DropboxWaitingViewController")]
	public class DropboxWaitingViewController : BaseViewController
	{
		public DropboxWaitingViewController(IntPtr handle) : base(handle) { }

		[Export ("initWithCoder:")]
		public DropboxWaitingViewController(NSCoder coder) : base(coder) { }

		public DropboxWaitingViewController() : base("DropboxWaitingView", NSBundle.MainBundle) { }
		

		public new DropboxWaitingView View => (DropboxWaitingView)base.View;

		/// <summary>
		/// Elapsed fires every 1000 ms on a pool thread, not the UI thread. AutoReset is set in
		/// AwakeFromNib so polling repeats until stopped.
		/// </summary>
		Timers.Timer _timer = new Timers.Timer(1000);

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// With Cancel hidden and OK retitled, the one remaining button acts as the cancel
			// action.
			this.DialogHost.CancelButton.Hidden = true;
			this.DialogHost.OKButton.Title = UIResources.butCancel;
			this.progressIndicator.StartAnimation(this);
			_timer.Elapsed += _timer_Elapsed;
			_timer.AutoReset = true;
			_timer.Start();
		}

		/// <summary>
		/// The dialog is closed here with a Cancel result, and false is returned so the click is
		/// not accepted as OK.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			_timer.Dispose();
			this.progressIndicator.StopAnimation(this);
			DialogHost?.Close(System.Windows.Forms.DialogResult.Cancel);
			return false;
		}

		void _timer_Elapsed(object sender, Timers.ElapsedEventArgs e)
		{
			// The timer is stopped before closing so later ticks cannot queue a second close.
			// Close is marshalled through ThreadManager.Invoke because this runs off the UI
			// thread.
			if (!string.IsNullOrEmpty(DropBoxManager.DropboxAccessToken))
			{
				_timer.Stop();
				ThreadManager.Invoke(() => this.DialogHost?.Close(System.Windows.Forms.DialogResult.OK), false, false);
			}
		}

		[Outlet]
		private AppKit.NSProgressIndicator progressIndicator { get; set; }
	}
}
