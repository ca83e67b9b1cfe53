/*
 * Shows a waiting dialog while Google Drive authentication runs on a background thread. A
 * one-second timer polls GoogleDriveManager.GoogleDriveLoginCode. As soon as the code is
 * non-empty, it stops the spinner and closes the dialog with OK on the UI thread. The dialog's
 * only visible button is relabeled Cancel, and clicking it stops and disposes the timer.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Foundation;
	using System;
	using System.Threading;
	using System.Timers;
	using System.Windows.Forms;
	using Timer = System.Timers.Timer;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;

	[Register("GoogleDriveWaitingView")]
    public class GoogleDriveWaitingView : BaseView
    {
        public GoogleDriveWaitingView (IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GoogleDriveWaitingView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("GoogleDriveWaitingViewController")]
    public class GoogleDriveWaitingViewController : BaseViewController
    {
		#region Private Members

        private NSImageView imgGoogleDriveValue;
		private NSProgressIndicator progressIndicatorValue;

		/// <summary>
		/// Written from the background thread when authentication returns; until then it holds an
		/// empty message and false.
		/// </summary>
		public (string Message, bool IsProStandardEdition) GoogleDriveAuthenticationResult =
			new(string.Empty, false);

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, not on the UI thread.
		/// </summary>
		private Timer _timer = new();

		#endregion

		#region Constructors

		public GoogleDriveWaitingViewController (IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GoogleDriveWaitingViewController(NSCoder coder) : base(coder)
        {
        }

        public GoogleDriveWaitingViewController() : base("GoogleDriveWaitingViewController", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties

        public new GoogleDriveWaitingView View => (GoogleDriveWaitingView)base.View;

        [Outlet]
        private NSImageView imgGoogleDrive
        {
	        get => this.imgGoogleDriveValue;
	        set => this.imgGoogleDriveValue = value;
        }

        [Outlet]
        private NSProgressIndicator progressIndicator
        {
	        get => this.progressIndicatorValue;
	        set => this.progressIndicatorValue = value;
        }

        #endregion

        #region Methods

        public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.imgGoogleDrive.Image = ImageResources.SessionGoogleDriveLarge;

			// The authentication result is only stored here; closing the dialog is driven by the
			// timer seeing a login code.
			ThreadManager.ExecuteInBackground(state =>
			{
				this.GoogleDriveAuthenticationResult = GoogleDriveManager.DoGoogleDriveAuthentication();
			});
			
			// The Cancel button is hidden and OK is relabeled Cancel, so a user dismissal goes
			// through OnBeforeOKClick.
			this.DialogHost.CancelButton.Hidden = true;
			this.DialogHost.OKButton.Title = UIResources.butCancel;
			// Interval is in milliseconds, so the timer polls once per second.
			this._timer.Interval = 1000;
			this._timer.Elapsed += this._timer_Elapsed;

			this.progressIndicator.StartAnimation(this);
			this._timer.Enabled = true;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick()) { return false; }

			// Stopping and disposing the timer here ends the polling once the user dismisses the
			// dialog.
			this._timer.Stop();
			this._timer.Dispose();
			this.progressIndicator.StopAnimation(this);

			return true;

		}

		private void _timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (!String.IsNullOrEmpty(GoogleDriveManager.GoogleDriveLoginCode))
			{
				// The timer is disabled first so later ticks do not close the dialog again. UI
				// calls are sent through ThreadManager.Invoke because this handler runs on a pool
				// thread.
				this._timer.Enabled = false;
				ThreadManager.Invoke(() =>
				{
					progressIndicator.StopAnimation(this);
					this.DialogHost.Close(DialogResult.OK);
				});
			}
		}

		private void ReleaseDesignerOutlets()
		{
			if (this.imgGoogleDrive != null)
			{
				this.imgGoogleDrive.Dispose();
				this.imgGoogleDrive = null;
			}

			if (this.progressIndicator != null)
			{
				this.progressIndicator.Dispose();
				this.progressIndicator = null;
			}
		}
		
        #endregion
    }
}
