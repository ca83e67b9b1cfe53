/*
 * Shows a waiting dialog while Google Drive sign-in runs. AwakeFromNib starts
 * GoogleDriveManager.DoGoogleDriveAuthentication in the background, storing its tuple in
 * GoogleDriveAuthenticationResult. It also starts a one-second timer that polls
 * GoogleDriveLoginCode. Once the code is non-empty, the timer is disabled and the dialog closes
 * with OK on the UI thread. The only visible button reads Cancel; pressing it stops the timer and
 * the animation.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager
{
	[Register("GoogleDriveWaitingView")]
	public class GoogleDriveWaitingView : BaseView
	{
		public GoogleDriveWaitingView(IntPtr handle) : base(handle) { }

		[Export ("initWithCoder:")]
		public GoogleDriveWaitingView(NSCoder coder) : base(coder) { }
	}
	
	[Register("GoogleDriveWaitingViewController")]
	public class GoogleDriveWaitingViewController : BaseViewController
	{
		public GoogleDriveWaitingViewController(IntPtr handle) : base(handle) { }
		
		[Export ("initWithCoder:")]
		public GoogleDriveWaitingViewController(NSCoder coder) : base(coder) { }

		public GoogleDriveWaitingViewController() : base("GoogleDriveWaitingView", NSBundle.MainBundle) { }

		public new GoogleDriveWaitingView View => (GoogleDriveWaitingView)base.View;

		/// <summary>
		/// Starts as (empty, false) and is overwritten from the background thread when the
		/// authentication call returns. Readers can still see the initial value before then.
		/// </summary>
		public (string, bool) GoogleDriveAuthenticationResult = (string.Empty, false);
		private Timer _timer = new Timer();
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			this.imgGoogleDrive.Image = ImageResources.SessionGoogleDriveLarge.ToNSImage();
			// Authentication runs off the UI thread so the dialog keeps animating and responding
			// while it waits.
			ThreadManager.ExecuteInBackground(o => GoogleDriveAuthenticationResult = GoogleDriveManager.DoGoogleDriveAuthentication());
			DialogHost.CancelButton.Hidden = true;
			DialogHost.OKButton.Title = UIResources.butCancel;
			_timer.Interval = 1000;
			_timer.Elapsed += TimerOnElapsed;
			this.progressIndicator.StartAnimation(this);
			_timer.Enabled = true;
		}

		void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Disabling the timer first keeps later ticks from queuing another close. The UI work
			// is sent to the UI thread because Elapsed runs on a pool thread.
			if (!string.IsNullOrEmpty(GoogleDriveManager.GoogleDriveLoginCode))
			{
				_timer.Enabled = false;
				ThreadManager.Invoke(() =>
				{
					this.progressIndicator.StopAnimation(this);
					DialogHost.Close(System.Windows.Forms.DialogResult.OK);
				}, false, false);	
			}	
		}

		[Outlet]
		private AppKit.NSImageView imgGoogleDrive { get; set; }
		
		[Outlet]
		private AppKit.NSProgressIndicator progressIndicator { get; set; }

		/// <summary>
		/// Runs when the button retitled Cancel is pressed. The timer is stopped and disposed so it
		/// cannot close the dialog afterwards, then true is returned.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			_timer.Stop();
			_timer.Dispose();
			this.progressIndicator.StopAnimation(this);
			return true;
		}
	}
}
