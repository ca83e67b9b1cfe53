/*
 * Provides two OneDrive dialog pages. The waiting page starts authentication on a background
 * thread and checks every second for a result, then closes its dialog with OK. Its only visible
 * button is retitled Cancel; pressing it stops the timer and closes the dialog with Cancel. The
 * account page loads the stored username and refresh token and lets the user validate or clear the
 * account. It writes both values back to user settings only when OK is pressed, and its key-value
 * exported properties drive the labels bound in the interface file.
 */
using AppKit;
using Client;
using KoenZomers.OneDrive.Api;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using System;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager
{
    [Register("OneDriveWaitingView")]
    public class OneDriveWaitingView : BaseView
    {
        public OneDriveWaitingView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OneDriveWaitingView(Foundation.NSCoder coder) : base(coder)
        {
        }
    }

    [Register("OneDriveWaitingViewController")]
    public class OneDriveWaitingViewController : BaseViewController
    {
        /// <summary>
        /// The background authentication writes this value and the timer callback reads it. While
        /// it still holds (null, false), authentication has not finished.
        /// </summary>
        public (OneDriveApi oneDriveApi, bool shouldExit) OneDriveAuthenticationResult = (null, false);

        /// <summary>
        /// The interval is 1000 ms, so the page checks for a result about once per second.
        /// </summary>
        private Timer timer = new Timer(1000);

        public OneDriveWaitingViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OneDriveWaitingViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public OneDriveWaitingViewController() : base("OneDriveWaiting", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Hides the base View with a typed cast; the cast throws if the loaded view is of another
        /// type.
        /// </summary>
        public new OneDriveWaitingView View => (OneDriveWaitingView)base.View;

        [Outlet]
        private NSImageView imgOneDrive { get; set; }

        [Outlet]
        private NSProgressIndicator progress { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Authentication runs off the UI thread so the progress indicator keeps animating. The
            // whole tuple is replaced in one step when the call returns.
            ThreadManager.ExecuteInBackground((action) =>
            {
                OneDriveAuthenticationResult = OneDriveHelper.DoOneDriveAuthentication();
            });

            // The cancel button is hidden and the OK button is titled Cancel, so the only button
            // the user sees leads to OnBeforeOKClick as a cancel.
            DialogHost.CancelButton.Hidden = true;
            DialogHost.OKButton.Title = Properties.UIResources.butCancel;
            progress.StartAnimation(this);
            timer.Elapsed += Timer_Elapsed;
            timer.AutoReset = true;
            timer.Start();
        }

        /// <summary>
        /// Acts as cancel. It stops the animation, unsubscribes and disposes the timer so no later
        /// tick can close the dialog again, and closes with Cancel. It returns false so the OK path
        /// does not go on as an acceptance.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            progress.StopAnimation(this);
            timer.Stop();
            timer.Elapsed -= Timer_Elapsed;
            timer.Dispose();
            DialogHost?.Close(System.Windows.Forms.DialogResult.Cancel);

            return false;
        }

        /// <summary>
        /// Runs on a timer thread. Either a request to exit or a non-null API counts as done. The
        /// timer is stopped first so later ticks skip, and the close is sent through
        /// ThreadManager.Invoke to reach the UI.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (OneDriveAuthenticationResult.shouldExit || OneDriveAuthenticationResult.oneDriveApi != null)
            {
                timer.Stop();

                ThreadManager.Invoke(() =>
                {
                    DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
                }, false);
            }
        }

        /// <summary>
        /// Disposes each designer outlet that is set and clears the reference so it is not disposed
        /// twice.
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
    }

    [Register("OneDriveMyAccountSettingsView")]
    public class OneDriveMyAccountSettingsView : BaseView
    {
        public OneDriveMyAccountSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OneDriveMyAccountSettingsView(Foundation.NSCoder coder) : base(coder)
        {
        }
    }

    [Register("OneDriveMyAccountSettingsViewController")]
    public class OneDriveMyAccountSettingsViewController : BaseViewController
    {
        /// <summary>
        /// A null or empty token means the account is not validated. The token stays in memory
        /// until OnBeforeOKClick saves it.
        /// </summary>
        private string refreshToken;

        public OneDriveMyAccountSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OneDriveMyAccountSettingsViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public OneDriveMyAccountSettingsViewController() : base("OneDriveMyAccountSettings", NSBundle.MainBundle)
        {
        }

        public new OneDriveMyAccountSettingsView View => (OneDriveMyAccountSettingsView)base.View;

        [Outlet]
        private HeaderView hvHeader { get; set; }

        /// <summary>
        /// Each exported property wraps its setter in WillChangeValue/DidChangeValue, so observers
        /// of the key are told that the value changed.
        /// </summary>
        [Export("butValidateTitle")]
        private string ButValidateTitle
        {
            get => butValidateTitle;
            set
            {
                WillChangeValue(nameof(ButValidateTitle));
                butValidateTitle = value;
                DidChangeValue(nameof(ButValidateTitle));
            }
        }
        private string butValidateTitle;

        [Export("accountStatusMessage")]
        private string AccountStatusMessage
        {
            get => accountStatusMessage;
            set
            {
                WillChangeValue(nameof(AccountStatusMessage));
                accountStatusMessage = value;
                DidChangeValue(nameof(AccountStatusMessage));
            }
        }
        private string accountStatusMessage;

        [Export("liveID")]
        private string Username
        {
            get => username;
            set
            {
                WillChangeValue(nameof(Username));
                username = value;
                DidChangeValue(nameof(Username));
            }
        }
        private string username;

        /// <summary>
        /// Loads the stored values first, then calls UpdateAccountStatus so the message and button
        /// title match the loaded token.
        /// </summary>
        public override void AwakeFromNib()
        {
            hvHeader.Title = Properties.UIResources.gbOneDriveMyAccountSettings;
            hvHeader.Image = ImageResources.DashboardOneDriveLarge;

            base.AwakeFromNib();

            Username = DataSourceManager.UserSettings.OneDriveUsername;
            refreshToken = DataSourceManager.UserSettings.OneDriveRefreshToken;
            UpdateAccountStatus();
        }

        /// <summary>
        /// Saves the username and token in memory, including a token cleared by the validate
        /// button, and then writes them to user settings.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            DataSourceManager.UserSettings.OneDriveUsername = Username;
            DataSourceManager.UserSettings.OneDriveRefreshToken = refreshToken;
            DataSourceManager.SaveUserSettings();

            return true;
        }

        /// <summary>
        /// With a token such as "abc", the message reads validated and the button offers to clear.
        /// With a null or "" token, the message reads not validated and the button offers to
        /// validate. string.Format fills the first placeholder with an empty string.
        /// </summary>
        private void UpdateAccountStatus()
        {
            bool isNotValidated = string.IsNullOrEmpty(refreshToken);
            AccountStatusMessage = !isNotValidated ?
                string.Format(Properties.MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, string.Empty) :
                Properties.MsgResources.TheAccountNotValidatedYet;

            ButValidateTitle = isNotValidated ? Properties.UIResources.butValidate : Properties.UIResources.butClearValidation;
        }

        /// <summary>
        /// Works as a toggle. Without a token it runs validation and keeps the returned refresh
        /// token; a null result at any step leaves the token null, so the state stays not
        /// validated. With a token it sets it to empty. Neither change is saved until OK.
        /// </summary>
        [Action("butValidateOneDrive:")]
        private void butValidateOneDrive(Foundation.NSObject sender)
        {
            refreshToken = string.IsNullOrEmpty(refreshToken) ? OneDriveHelper.ValidateOneDriveAccount()?.AccessToken?.RefreshToken : string.Empty;
            UpdateAccountStatus();
        }

        /// <summary>
        /// Disposes the header outlet if it is set and clears the reference.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }
    }
}
