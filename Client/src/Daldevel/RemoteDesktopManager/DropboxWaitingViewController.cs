/*
 * Shows a spinner while polling once a second for a Dropbox access token, and closes its dialog
 * with OK as soon as a non-empty token is seen. AwakeFromNib makes the host's OK button the only
 * visible button, labels it Cancel, starts the spinner and starts the timer. Pressing that button
 * disposes the timer, stops the spinner and closes the dialog with Cancel. The token is read from
 * the Dropbox manager on each timer tick, and the close is passed to ThreadManager.Invoke.
 */
using System;
using System.Timers;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DropboxWaitingViewController")]
    public class DropboxWaitingViewController : BaseViewController
    {
        #region Fields
        private NSProgressIndicator _progressIndicator;
        /// <summary>
        /// Ticks every 1000 ms once started; with no synchronizing object set, its Elapsed handler
        /// runs on a thread-pool thread, not the UI thread.
        /// </summary>
        private Timer _timer = new Timer(1000);
        #endregion

        #region Constructors

        public DropboxWaitingViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DropboxWaitingViewController(NSCoder coder) : base(coder)
        {
        }

        public DropboxWaitingViewController() : base(nameof(DropboxWaitingViewController), NSBundle.MainBundle)
        {
        }

        #endregion

        public DropboxWaitingView View => (DropboxWaitingView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The Cancel button is hidden and OK is relabelled Cancel, so the one visible button
            // runs OnBeforeOKClick to abort the wait.
            DialogHost.CancelButton.Hidden = true;
            DialogHost.OKButton.Title = Properties.UIResources.butCancel;

            progressIndicator.StartAnimation(this);
            // With AutoReset the check repeats every second until a token is seen or the timer is
            // disposed.
            _timer.Elapsed += OnOkButtonEnabledCallback;
            _timer.AutoReset = true;
            _timer.Start();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            // Disposing also stops the timer, which ends the token polling.
            _timer.Dispose();
            progressIndicator.StopAnimation(this);
            // The dialog is closed here with Cancel, and the method still returns false.
            DialogHost?.Close(System.Windows.Forms.DialogResult.Cancel);

            return false;
        }

        private void OnOkButtonEnabledCallback(object sender, ElapsedEventArgs e)
        {
            // A null or empty token keeps the wait going until the next tick.
            if (!String.IsNullOrEmpty(Managers.DropBoxManager.DropboxAccessToken))
            {
                // Stopped before closing so that later ticks do not request a second Close.
                _timer.Stop();
                // The close goes through ThreadManager.Invoke because this handler runs on a pool
                // thread rather than the UI thread.
                Managers.ThreadManager.Invoke(() =>
                {
                    DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
                });
            }
        }

        #region Outlets

        [Outlet]
        private NSProgressIndicator progressIndicator
        {
            get => _progressIndicator;
            set => _progressIndicator = value;
        }

        /// <summary>
        /// Disposes and clears the progress indicator outlet, and does nothing when it is already
        /// null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (progressIndicator != null)
            {
                progressIndicator.Dispose();
                progressIndicator = null;
            }
        }

        #endregion
    }
}
