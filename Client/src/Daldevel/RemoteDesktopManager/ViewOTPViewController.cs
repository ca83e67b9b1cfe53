/*
 * Dialog that shows a connection's one-time code and refreshes it while visible. ViewDidLoad
 * creates a one-second refresh timer and a five-minute close timer, builds the close-on-copy
 * checkbox and generates the first code. Each refresh tick is marshalled to the main thread;
 * RefreshCode pauses the timer, calls GenerateCode and restarts only on success. HandleStatus
 * turns any failure into an optional error message plus closing the dialog. GenerateCode caches
 * the OTPInfo from the first generation and reuses it afterwards.
 */
using AppKit;
using CrossUI.iOS.Dialog.Elements;
using CrossUI.macOS.Dialog.Elements;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;
using System.Collections.Generic;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ViewOTPViewController")]
    public class ViewOTPViewController : Client.BaseViewController
    {
        /// <summary>
        /// Set only by the (connection, prompt) constructor; the runtime constructors leave both
        /// null.
        /// </summary>
        private readonly Connection _connection;
        private readonly OpenSessionComment _prompt;
        /// <summary>
        /// Started in ViewDidLoad and not stopped when the view disappears, so the dialog closes
        /// five minutes after loading even while it is hidden.
        /// </summary>
        private System.Timers.Timer _closeTimer;
        /// <summary>
        /// The previously shown code. GenerateCode compares against it to detect when a new code
        /// has appeared.
        /// </summary>
        private string _code;
        private string _remainingSeconds;
        /// <summary>
        /// Created in ViewDidLoad, so ViewDidAppear and RefreshCode rely on ViewDidLoad having run
        /// first.
        /// </summary>
        private System.Timers.Timer _refreshTimer;
        /// <summary>
        /// Checked on the main thread before refreshing, so a tick queued just before the view
        /// disappeared is ignored.
        /// </summary>
        private bool _isVisible;
        /// <summary>
        /// Taken from the first result whatever its status. If it comes back null, the next call
        /// generates from the connection again.
        /// </summary>
        private OTPInfo _otpInfo;
        /// <summary>
        /// Created with the field so AdditionalDialogControls can return it before ViewDidLoad
        /// configures it.
        /// </summary>
        private readonly NSButton _closeOnCopyButton = new NSButton();

        public ViewOTPViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public ViewOTPViewController(NSCoder coder) : base(coder)
        {
        }

        public ViewOTPViewController(Connection connection, OpenSessionComment prompt)
            : base("ViewOTPViewController", NSBundle.MainBundle)
        {
            _connection = connection;
            _prompt = prompt;
        }

        /// <summary>
        /// Builds a new array on each call, but it always holds the same checkbox instance.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { _closeOnCopyButton };

        [Export("code")]
        public string Code
        {
            get => _code;
            set
            {
                WillChangeValue("code");
                _code = value;
                DidChangeValue("code");
            }
        }

        [Export("remainingSeconds")]
        public string RemainingSeconds
        {
            get => _remainingSeconds;
            set
            {
                WillChangeValue("remainingSeconds");
                _remainingSeconds = value;
                DidChangeValue("remainingSeconds");
            }
        }

        public ViewOTPView View => (ViewOTPView)base.View;

        #region Actions

        [Action("butCopyToClipboardClick:")]
        private void ButCopyToClipboardClick(NSObject sender)
        {
            // Closing depends on the option's value at click time, which the checkbox below can
            // change.
            var copied = ClipboardManager.Copy(_code, false);

            if (OptionManager.OptionExtension.FrmCloseOnCopy)
            {
                CloseDialog();
            }
        }

        #endregion

        #region Methods
        private void ReleaseDesignerOutlets()
        {
        }

        #endregion

        #region Bindable Properties

        /// <summary>
        /// Backs the close-on-copy checkbox. Each change is saved at once, after the change
        /// notification.
        /// </summary>
        [Export("closeOnCopy")]
        private bool CloseOnCopy
        {
            get => OptionManager.OptionExtension.FrmCloseOnCopy;
            set
            {
                WillChangeValue("closeOnCopy");
                OptionManager.OptionExtension.FrmCloseOnCopy = value;
                DidChangeValue("closeOnCopy");
                OptionManager.SaveOptionExtension();
            }
        }

        #endregion

        #region Events

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            _isVisible = true;
            _refreshTimer.Start();
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            _isVisible = false;
            _refreshTimer.Stop();
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // 1000 ms; the timer auto-resets, so it keeps ticking until stopped.
            _refreshTimer = new System.Timers.Timer
            {
                Interval = 1000
            };
            _refreshTimer.Elapsed += RefreshTimerElapsed;

            _closeTimer = new System.Timers.Timer();
            // 60000 × 5 = 300000 ms, or five minutes. With AutoReset off it fires only once.
            _closeTimer.Interval = 60000 * 5;
            _closeTimer.AutoReset = false;
            _closeTimer.Elapsed += CloseTimerElapsed;
            _closeTimer.Start();

            _closeOnCopyButton.SetButtonType(NSButtonType.Switch);
            _closeOnCopyButton.Title = UIResources.lblCloseOnCopy;
            // Binding "Value" to closeOnCopy keeps the checkbox and the stored option in step in
            // both directions.
            _closeOnCopyButton.Bind("Value", this, "closeOnCopy", null);

            if (IsDialog)
            {
                DialogHost.CancelButton.Hidden = true;
            }

            // The first code is generated before the view appears; errors here are passed to
            // HandleStatus, which reports them and closes the dialog.
            var status = GenerateCode();
            HandleStatus(status);
        }

        private void CloseDialog()
        {
            // Stops the close timer so a dialog closed early is not closed again when the five
            // minutes run out.
            _closeTimer?.Stop();
            DialogHost?.Close();
        }

        private void RefreshCode()
        {
            // Starts at OK, and the timer is stopped so ticks cannot overlap a generation. If
            // GenerateCode throws, status is still OK, so the finally block restarts the timer
            // before the exception propagates.
            var status = OTPResultStatus.OK;
            _refreshTimer.Stop();

            try
            {
                status = GenerateCode();
            }
            finally
            {
                if (status == OTPResultStatus.OK)
                {
                    _refreshTimer.Start();
                }
            }

            HandleStatus(status);
        }

        /// <summary>
        /// Returns true for OK and any unlisted status. Each named error sets its message and jumps
        /// to ErrorOccured; for example, KeyInvalid stops the timer, shows its message, closes and
        /// returns false. ErrorOccured reached directly, as from a user cancel, keeps an empty
        /// message and closes silently.
        /// </summary>
        private Boolean HandleStatus(OTPResultStatus status)
        {
            string message = string.Empty;

            switch (status)
            {
                case OTPResultStatus.KeyInvalid:
                    message = MsgResources.TheKeyIsEitherEmptyOrContainsInvalidCharacters;
                    goto case OTPResultStatus.ErrorOccured;
                case OTPResultStatus.GenericError:
                    message = MsgResources.ThereWasAnErrorGeneratingTheCode;
                    goto case OTPResultStatus.ErrorOccured;
                case OTPResultStatus.OTPAttachmentNotFound:
                    message = MsgResources.TheOTPAttachedToThisRecordCouldNotBeFound;
                    goto case OTPResultStatus.ErrorOccured;
                case OTPResultStatus.InvalidOTPParameters:
                    message = MsgResources.ThereWasAnErrorParsingTheOTPData;
                    goto case OTPResultStatus.ErrorOccured;
                case OTPResultStatus.ErrorOccured:
                    _refreshTimer.Stop();

                    if (!string.IsNullOrEmpty(message))
                    {
                        var shown = UIManager.ShowErrorMessage(message);
                    }

                    CloseDialog();

                    return false;
            }

            return true;
        }

        private OTPResultStatus GenerateCode()
        {
            OtpResult result;

            try
            {
                // The first call generates from the connection; later calls reuse the cached
                // OTPInfo.
                if (_otpInfo == null)
                {
                    result = OtpHelper.Generate(_connection, false);
                    _otpInfo = result.OTPInfo;
                }
                else
                {
                    result = OtpHelper.Generate(_otpInfo);
                }
            }
            catch (Exception ex)
            {
                OTPResultStatus status;
                // A user cancel closes the dialog without a message; any other exception is
                // reported as a generic error.
                if (ex is UserCancelConnectionException)
                {
                    status = OTPResultStatus.ErrorOccured;
                }
                else
                {
                    status = OTPResultStatus.GenericError;
                }

                return status;
            }

            if (result.Status != OTPResultStatus.OK)
            {
                return result.Status;
            }

            // TouchViewPassword is called only when a non-empty code differs from the shown one.
            // The first code counts as new because Code starts null, so it runs once per distinct
            // code.
            if (!string.IsNullOrEmpty(result.Code))
            {
                if (Code != result.Code)
                {
                    DataEntryConnectionTypeManager.TouchViewPassword(_connection, _prompt);
                }
            }

            Code = result.Code;
            // Stored as text for the bound label.
            RemainingSeconds = result.RemainingSeconds.ToString();
            return OTPResultStatus.OK;
        }

        private void RefreshTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a pool thread, so the work is moved to the
            // main thread before touching UI-bound properties.
            NSApplication.SharedApplication.InvokeOnMainThread(() =>
            {
                if (_isVisible)
                {
                    RefreshCode();
                }
            });
        }

        private void CloseTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Closing also touches UI, so it is marshalled to the main thread like the refresh.
            NSApplication.SharedApplication.InvokeOnMainThread(() =>
            {
                CloseDialog();
            });
        }

        #endregion
    }
}
