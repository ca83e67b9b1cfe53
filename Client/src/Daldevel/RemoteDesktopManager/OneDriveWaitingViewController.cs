/*
 * Runs OneDrive authentication on a background thread while showing a spinner, and closes its
 * dialog with OK once a result arrives. AwakeFromNib starts the background call, which stores its
 * outcome in the public OneDriveAuthenticationResult tuple, and starts a one-second timer that
 * polls that tuple. The single visible button, labelled Cancel, stops the spinner and the timer
 * and closes the dialog with Cancel. The background call is not cancelled, so it may still assign
 * the tuple after the dialog has closed.
 */
using System;
using System.Timers;
using AppKit;
using Client;
using Core;
using Foundation;
using KoenZomers.OneDrive.Api;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("OneDriveWaitingViewController")]
    public class OneDriveWaitingViewController : BaseViewController
    {
        #region Fields

        private NSImageView _imgOneDrive;
        private NSProgressIndicator _progress;
        
        /// <summary>
        /// Written by the background thread and read on timer threads without locking. A value of
        /// (null, false) means no result yet, and either a non-null API or a true flag counts as
        /// done.
        /// </summary>
        public (OneDriveApi, bool) OneDriveAuthenticationResult = (null, false);
        private Timer _timer = new Timer(1000);
        #endregion

        #region Constructors

        public OneDriveWaitingViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OneDriveWaitingViewController(NSCoder coder) : base(coder)
        {
        }

        public OneDriveWaitingViewController() : base(nameof(OneDriveWaitingViewController), NSBundle.MainBundle)
        {
        }

        #endregion

        public OneDriveWaitingView View => (OneDriveWaitingView)base.View;
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Authentication is started before the buttons are set up and before the timer begins
            // polling.
            ThreadManager.ExecuteInBackground(o =>
            {
                OneDriveAuthenticationResult = OneDriveHelper.DoOneDriveAuthentication();
            });
            // The Cancel button is hidden and OK is relabelled Cancel, so the one visible button
            // runs OnBeforeOKClick.
            DialogHost.CancelButton.Hidden = true;
            DialogHost.OKButton.Title = UIResources.butCancel;
            progress.StartAnimation(this);
            // AutoReset keeps the check repeating every second until a result is seen or the timer
            // is stopped.
            _timer.Elapsed += OnAuthenticationCheck;
            _timer.AutoReset = true;
            _timer.Start();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            progress.StopAnimation(this);
            // Stopping, unhooking and disposing end the polling before the dialog is closed with
            // Cancel.
            _timer.Stop();
            _timer.Elapsed -= OnAuthenticationCheck;
            _timer.Dispose();
            DialogHost?.Close(System.Windows.Forms.DialogResult.Cancel);
            // The dialog is already closed here, and the method still returns false.
            return false;
        }

        private void OnAuthenticationCheck(object sender, ElapsedEventArgs e)
        {
            // For example, (null, true) or (api, false) both close the dialog with OK, while only
            // (null, false) keeps polling.
            if (OneDriveAuthenticationResult.Item2 || OneDriveAuthenticationResult.Item1 != null)
            {
                _timer.Stop();
                // The close goes through ThreadManager.Invoke because the timer handler runs on a
                // pool thread.
                ThreadManager.Invoke(() =>
                {
                    DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
                });
            }
        }

        #region Outlets

        [Outlet]
        private NSImageView imgOneDrive
        {
            get => _imgOneDrive;
            set => _imgOneDrive = value;
        }

        [Outlet]
        private NSProgressIndicator progress
        {
            get => _progress;
            set => _progress = value;
        }

        /// <summary>
        /// Disposes and clears each outlet that is non-null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (imgOneDrive != null)
            {
                imgOneDrive.Dispose();
                imgOneDrive = null;
            }
            if (progress != null)
            {
                progress.Dispose();
                progress = null;
            }
        }

        #endregion
    }
}
