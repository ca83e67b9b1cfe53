/*
 * Shows a credential's username, domain, password and one-time code in a modal dialog, with copy
 * buttons that record each successful copy. Two System.Timers.Timer instances drive it:
 * refreshTimer calls RefreshUI every second to regenerate a key-based code, and closeTimer clicks
 * OK after five minutes. Both tick handlers hand their work to Gtk.Application.Invoke. RefreshUI
 * ends every pass, early returns included, with SetControlStates, which uses the current text to
 * decide which rows are shown and which controls are sensitive. OnOk stores the mask check box
 * state, and OnDestroy stops and disposes both timers.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Gtk;
using System;
using System.Timers;
using Config = Daldevel.RemoteDesktopManager.Business.Options.OptionExtension;
using CredentialInfo = global::RemoteDesktopManager.AddOn.CredentialInfo;

namespace Client.Windows
{
    public class ViewPasswordWindow : BaseModalDialog
    {
        #region Fields

        readonly Connection connection;
        readonly CredentialInfo credentialInfo;
        readonly bool showDomain;
        readonly bool showUsername;
        readonly string userName;
        readonly string domain;
        readonly string password;
        readonly OpenSessionComment prompt;
        readonly Timer closeTimer = new Timer();
        readonly Timer refreshTimer = new Timer();
        /// <summary>
        /// Comes from the credential in the constructor, or from the first valid result generated
        /// from the connection. A non-empty Code marks a fixed code that is never refreshed.
        /// </summary>
        OTPInfo otpInfo;
        /// <summary>
        /// Reentry guard: while a refresh is in progress, a nested RefreshUI call returns at once.
        /// </summary>
        bool isRefreshingUI;

        #endregion

        #region Controls

        [Builder.Object] readonly Entry txtUsername;
        [Builder.Object] readonly Entry txtDomain;
        [Builder.Object] readonly Entry txtOTPCode;
        [Builder.Object] readonly CheckButton chkMaskPassword;
        [Builder.Object] readonly Label lblConnection;
        [Builder.Object] readonly Label lblFolder;
        [Builder.Object] readonly Label lblTimeRemaining;
        [Builder.Object] readonly Label lblRemainingSeconds;
        [Builder.Object] readonly Button butCopyUsername;
        [Builder.Object] readonly Button butCopyDomain;
        [Builder.Object] readonly Button butCopyPassword;
        [Builder.Object] readonly Button butCopyOTP;
        [Builder.Object] readonly Button butOk;
        [Builder.Object] readonly Image imgConnection;
        [Builder.Object] readonly SizeGroup sgUsername;
        [Builder.Object] readonly SizeGroup sgDomain;
        [Builder.Object] readonly SizeGroup sgPassword;
        [Builder.Object] readonly SizeGroup sgOTP;
        /// <summary>
        /// Built in the constructor from the builder object instead of through Autoconnect, so that
        /// it can be paired with chkMaskPassword.
        /// </summary>
        readonly PasswordEntry txtPassword;

        #endregion

        #region Constructor

        public ViewPasswordWindow(Connection connection, CredentialInfo credentialInfo, OpenSessionComment prompt, bool showUsername = true, bool showDomain = true)
            : this(connection, credentialInfo, prompt, showUsername, showDomain, BuilderHelper.CreateBuilder())
        {
        }

        private ViewPasswordWindow(Connection connection, CredentialInfo credentialInfo, OpenSessionComment prompt, bool showUsername, bool showDomain, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(ViewPasswordWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // 5 * 60 * 1000 ms is 300000 ms, so the dialog closes itself after five minutes.
            closeTimer.Interval = 5 * 60 * 1000;
            closeTimer.Elapsed += CloseTimer_OnTick;
            closeTimer.Start();

            // One-second ticks keep the remaining-seconds label current.
            refreshTimer.Interval = 1000;
            refreshTimer.Elapsed += OnRefreshTimer_OnTick;
            refreshTimer.Start();

            // Wraps the "txtPassword" builder object together with chkMaskPassword and records
            // this connection as TouchConnection.
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), chkMaskPassword) { TouchConnection = connection };

            this.connection = connection;
            this.credentialInfo = credentialInfo;
            // A null prompt is replaced with a new one, so the Touch calls in RefreshUI and the
            // copy handlers always receive an object.
            this.prompt = prompt ?? new OpenSessionComment();
            this.showUsername = showUsername;
            this.showDomain = showDomain;

            // With no connection, the labels are blanked and a generic session image is shown.
            if (connection != null)
            {
                lblConnection.Text = connection.GetNameExpanded(Engine);
                lblFolder.Text = connection.GroupMain;
                imgConnection.Pixbuf = (Pixbuf)ImageManager.GetLargeImage(Engine, connection);
            }
            else
            {
                lblConnection.Text = string.Empty;
                lblFolder.Text = string.Empty;
                imgConnection.Pixbuf = (Pixbuf)ImageResources.GetRibbonLarge(SvgNames.Session);
            }

            if (credentialInfo != null)
            {
                txtUsername.Text = credentialInfo.UserName;
                txtDomain.Text = credentialInfo.Domain;
                txtPassword.Password = credentialInfo.Password;

                // If both OTP Key and OTP Code is available, use the key for auto refresh

                if (!string.IsNullOrEmpty(credentialInfo.OTPKey))
                {

                    // The key-based info carries the code size, hash, time step and QR fields
                    // converted from the credential. Its Code stays empty, so each tick
                    // regenerates the code.
                    otpInfo = new OTPInfo
                    {
                        CodeSize = OtpHelper.ToOTPCodeSize(credentialInfo.OTPCodeSize),
                        HashAlgorithm = OtpHelper.ToOTPHashAlgorithm(credentialInfo.OTPHashAlgorithm),
                        Key = credentialInfo.OTPKey,
                        QRCodeAccountName = credentialInfo.OTPAccountName,
                        QRCodeApplicationName = credentialInfo.OTPApplicationName,
                        TimeStep = credentialInfo.OTPTimeStep,
                    };
                }
                else if (!string.IsNullOrEmpty(credentialInfo.OTPCode))
                {
                    // A fixed code is shown as is. With Code set, the refresh tick skips
                    // regeneration and the countdown labels are hidden.
                    otpInfo = new OTPInfo { Code = credentialInfo.OTPCode };
                    txtOTPCode.Text = credentialInfo.OTPCode;
                }
            }

            // Masking is on when the saved state was masked or when saving is turned off. With
            // saving off the result is always true; with saving on it follows the stored value.
            chkMaskPassword.Active = OptionManager.OptionExtension.FrmViewPasswordMaskPassword || !OptionManager.Options.SaveViewPasswordMaskPasswordState;
            RefreshUI();
            SetControlStates();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Generates the current code into txtOTPCode. Any path that cannot produce a code stops
        /// refreshTimer, which ends refreshing for the rest of the dialog's life. The finally block
        /// clears the guard and reapplies control states on every exit.
        /// </summary>
        private void RefreshUI()
        {
            if (isRefreshingUI)
            {
                return;
            }

            isRefreshingUI = true;

            try
            {
                OtpResult result;
                if (otpInfo == null)
                {
                    // Do not attempt to refresh the code if it was not possible to retrieve
                    // an OTP Key previously, or a connection was not generated.
                    if (connection == null
                        || connection.Credentials.CredentialType is CredentialResolverConnectionType.Inherited or CredentialResolverConnectionType.FromVault or CredentialResolverConnectionType.None
                        || connection.Credentials.AllowOTPRetrieval)
                    {
                        refreshTimer.Stop();
                        return;
                    }

                    result = OtpHelper.Generate(Engine, connection, false);
                }
                else
                {
                    result = OtpHelper.Generate(Engine, otpInfo);
                }

                // A null result, a non-valid status or the code "0" all count as having no code.
                if (result == null || result.Status != OTPResultStatus.Valid || result.Code == "0")
                {
                    refreshTimer.Stop();
                    return;
                }

                // Only the first valid result fills otpInfo; later ticks generate from the cached
                // info.
                otpInfo ??= result.OTPInfo;

                // A view is recorded only when a new non-empty code replaces the shown one, so
                // repeated ticks within one period record it once.
                if (!string.IsNullOrEmpty(result.Code) && txtOTPCode.Text != result.Code)
                {
                    DataEntryConnectionTypeManager.TouchViewPassword(Engine, connection, prompt);
                }

                txtOTPCode.Text = result.Code;

                // Remaining seconds apply only to generated codes, because fixed codes have none.
                if (string.IsNullOrEmpty(otpInfo.Code))
                {
                    lblRemainingSeconds.Text = result.RemainingSeconds.ToString();
                }
            }
            finally
            {
                isRefreshingUI = false;
                SetControlStates();
            }
        }

        /// <summary>
        /// The countdown labels show whenever there is no fixed code, and that includes the case
        /// where otpInfo is null.
        /// </summary>
        private void SetControlStates()
        {
            SetPasswordTextbox();

            lblRemainingSeconds.Visible = string.IsNullOrEmpty(otpInfo?.Code);
            lblTimeRemaining.Visible = string.IsNullOrEmpty(otpInfo?.Code);
        }

        private void SetPasswordTextbox()
        {
            // Username rows follow showUsername alone, even when the name is empty; in that case
            // the field and its copy button are only made insensitive.
            sgUsername.Widgets.ForEach(widget =>
            {
                widget.Visible = showUsername;
            });

            txtUsername.Sensitive = butCopyUsername.Sensitive = !string.IsNullOrEmpty(txtUsername.Text);

            // Domain rows need both showDomain and a non-empty domain.
            sgDomain.Widgets.ForEach(widget =>
            {
                widget.Visible = showDomain && !string.IsNullOrEmpty(txtDomain.Text);
            });

            txtDomain.Sensitive = butCopyDomain.Sensitive = !string.IsNullOrEmpty(txtDomain.Text);

            // Checks the PasswordEntry's Password value rather than any text the widget displays.
            txtPassword.Sensitive = butCopyPassword.Sensitive = !string.IsNullOrEmpty(txtPassword.Password);

            txtOTPCode.Sensitive = butCopyOTP.Sensitive = !string.IsNullOrEmpty(txtOTPCode.Text);
            // The OTP rows are hidden for an empty code and for "0", which matches RefreshUI
            // treating "0" as no code.
            sgOTP.Widgets.ForEach(widget =>
            {
                widget.Visible = !string.IsNullOrEmpty(txtOTPCode.Text) && txtOTPCode.Text != "0";
            });
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Elapsed runs on a pool thread, so the close is queued to the GTK main loop. Clicking
        /// butOk sends it down the same path as a click by the user.
        /// </summary>
        private void CloseTimer_OnTick(object sender, EventArgs e)
        {
            Gtk.Application.Invoke(delegate
            {
                if (otpInfo == null)
                {
                    return;
                }

                closeTimer.Stop();
                butOk.Click();
            });
        }

        /// <summary>
        /// Queued to the GTK main loop every second, where RefreshUI's guard covers any nested
        /// call.
        /// </summary>
        private void OnRefreshTimer_OnTick(object s, EventArgs args)
        {
            Gtk.Application.Invoke(delegate
            {
                // If the OTP Code is available (OTP:C), the dialog does not need to refresh the code

                if (!string.IsNullOrEmpty(otpInfo?.Code))
                {
                    return;
                }

                RefreshUI();
            });
        }

        private void OnCopyUsername(object sender, EventArgs args)
        {
            // Each copy is recorded only on success.
            if (ClipboardManager.Copy(Engine, txtUsername.Text, false, false))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyUserName), true);
                DataEntryConnectionTypeManager.TouchCopyUserName(Engine, connection, prompt);
            }
        }

        private void OnCopyDomain(object sender, EventArgs args)
        {
            // The domain record takes only the connection and the prompt.
            if (ClipboardManager.Copy(Engine, txtDomain.Text, false, false))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.DomainWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyDomain), true);
                DataEntryConnectionTypeManager.TouchCopyDomain(connection, prompt);
            }
        }

        private void OnCopyPassword(object sender, EventArgs args)
        {
            if (ClipboardManager.Copy(Engine, txtPassword.Password, false, false))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyPassword), true);
                // The credential description is passed with the record, and it is null when no
                // credential was given.
                DataEntryConnectionTypeManager.TouchCopyPassword(connection, prompt, credentialInfo?.Description);
            }
        }

        private void OnCopyOTP(object sender, EventArgs args)
        {
            if (ClipboardManager.Copy(Engine, txtOTPCode.Text, false, false))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.OneTimePasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyOTP), true);
                DataEntryConnectionTypeManager.TouchCopyOneTimePassword(Engine, connection, prompt);
            }
        }

        /// <summary>
        /// Stores the mask state, which the constructor reads back only when saving the state is
        /// enabled.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            OptionManager.OptionExtension.FrmViewPasswordMaskPassword = chkMaskPassword.Active;
            Hide();
        }

        /// <summary>
        /// Stops each timer before disposing it, so no further Elapsed events are raised.
        /// </summary>
        private void OnDestroy(object sender, EventArgs args)
        {
            closeTimer.Stop();
            closeTimer.Dispose();
            refreshTimer.Stop();
            refreshTimer.Dispose();
        }

        #endregion
    }
}
