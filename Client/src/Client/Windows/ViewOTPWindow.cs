/*
 * Shows a one-time password for a connection in a modal dialog and keeps it current. The
 * constructor generates the first code through RefreshUI, and a one-second System.Timers.Timer
 * calls RefreshUI again on each tick until a non-valid status or closing stops it. Every status
 * passes through HandleStatusError, which on failure stops the timer, reports the error, and
 * rejects and hides the dialog. The first successful refresh caches the OTPInfo so later ticks
 * reuse it, and for admins or vault owners it also builds a QR image of the secret behind a check
 * box. isClosed, set by OnOk and OnDestroyed, keeps a late tick from restarting the timer.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using QRCoder;
using System;
using System.Timers;
using Action = System.Action;
using Button = Gtk.Button;
using Color = Gdk.Color;
using Config = Daldevel.RemoteDesktopManager.Business.Options.OptionExtension;

namespace Client.Windows
{
    public class ViewOTPWindow : BaseModalDialog
    {
        #region Controls

        [Builder.Object] private readonly Label lblCode;
        [Builder.Object] private readonly Label lblConnection;
        [Builder.Object] private readonly Label lblFolder;
        [Builder.Object] private readonly Label lblRemainingSeconds;
        [Builder.Object] private readonly CheckButton chkShowQRCode;
        [Builder.Object] private readonly Image imgSecretCodeQR;

        #endregion

        #region Fields

        private readonly Connection connection;
        private readonly OpenSessionComment prompt;
        private readonly Timer timer;
        /// <summary>
        /// Last generated code, so the copy handler copies what was produced rather than reading
        /// the label.
        /// </summary>
        private string code;
        /// <summary>
        /// Null until the first successful generation from the connection unless the caller
        /// supplies it; once set, each tick regenerates from the same info.
        /// </summary>
        private OTPInfo otpInfo;
        /// <summary>
        /// Set when the constructor's first refresh fails; OnShown then closes the dialog as soon
        /// as it appears.
        /// </summary>
        private bool isError;
        private bool isClosed;

        #endregion

        #region Constructors

        public ViewOTPWindow(Connection connection, OpenSessionComment prompt, OTPInfo otpInfo = null)
            : this(connection, prompt, otpInfo, BuilderHelper.CreateBuilder())
        {
        }

        private ViewOTPWindow(Connection connection, OpenSessionComment prompt, OTPInfo otpInfo, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(ViewOTPWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Shown += OnShown;
            Destroyed += OnDestroyed;

            this.connection = connection;
            this.otpInfo = otpInfo;
            this.prompt = prompt;

            lblConnection.Text = connection.Name;
            lblFolder.Text = this.connection.GetGroupNameFormatted(Engine);

            // One tick per second keeps the remaining-seconds label counting down and replaces the
            // code once it changes.
            timer = new Timer(1000);
            timer.Elapsed += TimerTick;

            // The QR code is built only on this first refresh, because ticks call RefreshUI
            // without it. On failure the timer is never started.
            if (!HandleStatusError(RefreshUI(true)))
            {
                isError = true;
            }
            else
            {
                timer.Start();
            }

            // Allowing to show secret to non vault owners greatly weakens its safety
            chkShowQRCode.Visible = Engine.IsAdminOrVaultOwner && !string.IsNullOrEmpty(this.otpInfo?.QRCodeAccountName) && lblCode.Text != "0" && imgSecretCodeQR.Pixbuf != null;
            // The image starts hidden unless the box is already ticked; OnShowQRCode keeps the two
            // in step afterwards.
            imgSecretCodeQR.Visible = chkShowQRCode.Active;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a status instead of throwing: a UserCancelConnectionException becomes Cancel and
        /// any other exception becomes Invalid. A non-valid result returns before any label is
        /// touched.
        /// </summary>
        private OTPResultStatus RefreshUI(bool generateQRCode = false)
        {
            OtpResult result;
            try
            {
                if (otpInfo == null)
                {
                    result = OtpHelper.Generate(Engine, connection);
                    otpInfo = result.OTPInfo;
                }
                else
                {
                    result = OtpHelper.Generate(Engine, otpInfo);
                }
            }
            catch (Exception ex)
            {
                return ex is UserCancelConnectionException ? OTPResultStatus.Cancel : OTPResultStatus.Invalid;
            }

            if (result.Status != OTPResultStatus.Valid)
            {
                return result.Status;
            }

            // A view is recorded only when a non-empty code differs from the one shown, so ticks
            // that return the same code within one period record nothing.
            if (!string.IsNullOrEmpty(result.Code) && lblCode.Text != result.Code)
            {
                DataEntryConnectionTypeManager.TouchViewPassword(Engine, connection, prompt);
            }

            lblCode.Text = code = result.Code;

            // A fixed code stored in OTPInfo.Code has no countdown, so remaining seconds are
            // written only for key-based codes.
            if (string.IsNullOrEmpty(otpInfo.Code))
            {
                lblRemainingSeconds.Text = result.RemainingSeconds.ToString();
            }

            if (Engine.IsAdminOrVaultOwner && generateQRCode)
            {
                if (!string.IsNullOrEmpty(otpInfo?.QRCodeAccountName))
                {
                    // Missing bytes, empty bytes and bytes that Pixbuf cannot decode all lead to
                    // the check box and image being hidden.
                    var imageBytes = GetQRCodeImage();
                    if (imageBytes != null && imageBytes.Length > 0)
                    {
                        try
                        {
                            imgSecretCodeQR.Pixbuf = new Pixbuf(imageBytes);
                        }
                        catch
                        {
                            // Hide QR Code controls if the image bytes are invalid.
                            chkShowQRCode.Visible = false;
                            imgSecretCodeQR.Visible = false;
                        }
                    }
                    else
                    {
                        chkShowQRCode.Visible = false;
                        imgSecretCodeQR.Visible = false;
                    }
                }
            }

            // Applied on every refresh, so the QR controls stay hidden for anyone who is not an
            // admin or vault owner.
            if (!Engine.IsAdminOrVaultOwner)
            {
                chkShowQRCode.Visible = false;
                imgSecretCodeQR.Visible = false;
            }

            return OTPResultStatus.Valid;
        }

        /// <summary>
        /// Encodes the key, issuer and account name as a one-time-password payload, then renders it
        /// with QRCoder at error-correction level M and 4 pixels per module as bitmap bytes. Any
        /// exception is logged silently and null is returned, which RefreshUI treats as having no
        /// image.
        /// </summary>
        private byte[] GetQRCodeImage()
        {
            try
            {
                var qrGenerator = new QRCodeGenerator();
                var payload = new PayloadGenerator.OneTimePassword
                {
                    Secret = otpInfo.Key,
                    Issuer = otpInfo.QRCodeApplicationName,
                    Label = otpInfo.QRCodeAccountName,
                };

                var qrCodeData = qrGenerator.CreateQrCode(payload.ToString(), QRCodeGenerator.ECCLevel.M);
                var qrCode = new BitmapByteQRCode(qrCodeData);
                return qrCode.GetGraphic(4);
            }
            catch (Exception ex)
            {
                BusinessManager.LogService.LogSilentError(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns true only for Valid. Any other status stops the timer, shows OtpHelper's message
        /// when it is non-empty, and closes the dialog with Reject, so a caller must not restart
        /// the timer after false.
        /// </summary>
        private bool HandleStatusError(OTPResultStatus status)
        {
            var errorMessage = string.Empty;

            if (status == OTPResultStatus.Valid)
            {
                return true;
            }

            errorMessage = OtpHelper.GetErrorMessage(status);

            timer.Stop();

            if (!string.IsNullOrEmpty(errorMessage))
            {
                UIManager.ShowErrorMessage(errorMessage);
            }

            Respond(ResponseType.Reject);
            Hide();

            return false;
        }

        #endregion

        #region Event Handlers

        private void TimerTick(object sender, ElapsedEventArgs e)
        {
            // Stopped during the refresh so a slow refresh can't overlap the next tick. It is
            // restarted only when the status was valid and the dialog is still open.
            timer.Stop();
            // System.Timers.Timer raises Elapsed on a pool thread, so the refresh, which updates
            // GTK widgets, is handed to ThreadManager.InvokeAndReturn.
            ThreadManager.InvokeAndReturn(() =>
            {
                if (HandleStatusError(RefreshUI()) && !isClosed)
                {
                    timer.Start();
                }

                return true;
            });
        }

        /// <summary>
        /// Copies the cached code, and the copy is recorded only when the clipboard call succeeds.
        /// </summary>
        private void OnCopyToClipboard(object sender, EventArgs args)
        {
            if (ClipboardManager.Copy(Engine, code, false, false))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.OneTimePasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyPassword));
                DataEntryConnectionTypeManager.TouchCopyOneTimePassword(Engine, connection, prompt);
            }
        }

        private void OnShowQRCode(object sender, EventArgs args)
        {
            imgSecretCodeQR.Visible = chkShowQRCode.Active;
        }

        private void OnShown(object sender, EventArgs args)
        {
            // The constructor's failed refresh has already rejected and hidden the dialog; this
            // closes it once more through OnOk when it is shown.
            if (isError)
            {
                OnOk(this, args);
            }
        }

        private void OnDestroyed(object sender, EventArgs args)
        {
            // Marking the dialog closed first means a tick that is already queued will not start
            // the timer again before it is disposed.
            isClosed = true;
            if (timer.Enabled)
            {
                timer.Stop();
            }

            timer.Dispose();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // The flag is set before the timer stops, so a refresh still in flight will not
            // restart it after the dialog responds Ok.
            isClosed = true;
            timer.Stop();
            Respond(ResponseType.Ok);
            Hide();
        }

        #endregion
    }
}
