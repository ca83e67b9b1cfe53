/*
 * Shows the current one-time password for a connection and refreshes it once a second, with an
 * optional QR code of the secret for admins and vault owners. The constructor runs RefreshUI once
 * with QR generation and passes the status to HandleStatusError; on failure it only sets isError,
 * and OnShown then closes the dialog. Each timer tick stops the timer, runs RefreshUI and
 * HandleStatusError on the UI thread through ThreadManager, and restarts the timer only on
 * success. Destroying the window stops and disposes the timer.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Gdk;
using Gtk;
using Daldevel.Utils;
using Timer = System.Timers.Timer;
using Window = Gtk.Window;
using QRCoder;

namespace Client.Windows
{
    public class ViewOTPWindow : BaseModalDialog
    {
        #pragma warning disable CS0649, IDE0044

        [Builder.Object]
        private readonly Label lblCode = default;
        [Builder.Object]
        private readonly Label lblConnection = default;
        [Builder.Object]
        private readonly Label lblFolder = default;
        [Builder.Object]
        private readonly Label lblRemainingSeconds = default;
        [Builder.Object]
        private readonly CheckButton chkShowQRCode = default;
        [Builder.Object]
        private readonly Image imgSecretCodeQR = default;

        #pragma warning restore CS0649, IDE0044

        private readonly Connection connection;
        private readonly OpenSessionComment prompt;
        private readonly Timer timer;
        /// <summary>
        /// Holds the last generated code, which the copy handler puts on the clipboard.
        /// </summary>
        private string code;
        /// <summary>
        /// Null until the first generation from the connection; after that it is reused, so later
        /// ticks do not go back to the connection.
        /// </summary>
        private OTPInfo otpInfo;
        private bool isError;

        public ViewOTPWindow(Connection connection, OpenSessionComment prompt, OTPInfo otpInfo = null) : this(connection, prompt, otpInfo, BuilderHelper.CreateBuilder())
        {
        }

        private ViewOTPWindow(Connection connection, OpenSessionComment prompt, OTPInfo otpInfo, Builder builder) : base(connection.EngineOrDefault(), builder.GetRawOwnedObject("ViewOTPWindow"))
        {
            builder.Autoconnect(this);

            this.Translate();
            
            this.Shown += this.OnShown;
            this.Destroyed += this.OnDestroyed;

            this.connection = connection;
            this.otpInfo = otpInfo;
            this.prompt = prompt;
            
            this.lblConnection.Text = connection.Name;
            this.lblFolder.Text = connection.GetGroupNameFormatted();
            // System.Timers.Timer raises Elapsed every 1000 ms on a thread-pool thread, not the
            // GTK thread, which is why TimerTick marshals its UI work.
            this.timer = new Timer(1000);
            this.timer.Elapsed += this.TimerTick;
            
            if (!this.HandleStatusError(this.RefreshUI(true)))
            {
                this.isError = true;
            }
            else
            {
                this.timer.Start();
            }

            // The checkbox appears only for admins or vault owners, when the OTP info has a QR
            // account name and the code shown is not "0".
            this.chkShowQRCode.Visible = this.Engine.IsAdminOrVaultOwner && !string.IsNullOrEmpty(this.otpInfo?.QRCodeAccountName) && this.lblCode.Text != "0";

            this.imgSecretCodeQR.Visible = this.chkShowQRCode.Active;
        }

        /// <summary>
        /// Returns Success after updating the labels, or the failure status. Exceptions are not
        /// rethrown: UserCancelConnectionException maps to UserCancel and anything else to
        /// GenericError.
        /// </summary>
        private OTPResultStatus RefreshUI(bool generateQRCode = false)
        {
            OtpResult result;
            
            try
            {
                if (this.otpInfo == null)
                {
                    result = OtpHelper.Generate(connection, true);
                    this.otpInfo = result.OTPInfo;
                }
                else
                {
                    result = OtpHelper.Generate(this.otpInfo);
                }
            }
            catch (Exception ex)
            {
                return ex is UserCancelConnectionException ? OTPResultStatus.UserCancel : OTPResultStatus.GenericError;
            }

            if (result.Status != OTPResultStatus.Success)
            {
                return result.Status;
            }
            
            // The view is recorded only when a non-empty code differs from the one already shown,
            // so repeated ticks with the same code record nothing.
            if (!string.IsNullOrEmpty(result.Code) && this.lblCode.Text != result.Code)
            {
                DataEntryConnectionTypeManager.TouchViewPassword(this.connection, this.prompt);
            }

            this.lblCode.Text = this.code = result.Code;

            // Remaining seconds are updated only when the stored OTPInfo has no Code of its own.
            if (string.IsNullOrEmpty(this.otpInfo.Code))
            {
                this.lblRemainingSeconds.Text = result.RemainingSeconds.ToString();
            }

            // The QR image is built only on the call from the constructor. If no bytes come back
            // or the Pixbuf cannot be created, the checkbox and image are hidden.
            if (this.Engine.IsAdminOrVaultOwner && generateQRCode && !string.IsNullOrEmpty(this.otpInfo?.QRCodeAccountName))
            {
                var pixels = this.GetQRCodeImage();
                if (pixels != null && pixels.Length > 0)
                {
                    try
                    {
                       var pixBuf = new Gdk.Pixbuf(pixels);
                       this.imgSecretCodeQR.Pixbuf = pixBuf;
                    }
                    catch
                    {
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

            if (!this.Engine.IsAdminOrVaultOwner)
            {
                chkShowQRCode.Visible = false;
                imgSecretCodeQR.Visible = false;
            }

            return OTPResultStatus.Success;
        }
        
        /// <summary>
        /// Encodes the key, issuer and account name as a one-time-password payload and renders it
        /// as bitmap bytes at error-correction level M with 4 pixels per module. If any step
        /// throws, the error is logged and null is returned.
        /// </summary>
        private byte[] GetQRCodeImage()
        {
            try
            {
                QRCodeGenerator qrGenerator = new QRCodeGenerator();
                var otpGenerator = new PayloadGenerator.OneTimePassword()
                {
                    Secret = this.otpInfo.Key,
                    Issuer = this.otpInfo.QRCodeApplicationName,
                    Label = this.otpInfo.QRCodeAccountName
                };
                
                string payload = otpGenerator.ToString();
                QRCodeData qrCodeData = qrGenerator.CreateQrCode(payload, QRCodeGenerator.ECCLevel.M);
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
        /// Returns true for Success. Any other status stops the timer, shows the message if there
        /// is one, then responds Reject and hides the dialog before returning false.
        /// </summary>
        private bool HandleStatusError(OTPResultStatus status)
        {
            string message = string.Empty;
            
            if (status == OTPResultStatus.Success)
            {
                return true;
            }

            message = OtpHelper.GetErrorMessage(status);
            this.timer.Stop();
            
            if (!string.IsNullOrEmpty(message))
            {
                UIManager.ShowErrorMessage(message);
            }

            this.Respond(ResponseType.Reject);
            this.Hide();
            return false;
            
        }

        /// <summary>
        /// Stopping first keeps a slow refresh from running into the next tick, and the timer
        /// restarts only when the status was handled as Success.
        /// </summary>
        private void TimerTick(object sender, ElapsedEventArgs e)
        {
            this.timer.Stop();
            OTPResultStatus status = ThreadManager.InvokeAndReturn(() => this.RefreshUI(false));
            if (ThreadManager.InvokeAndReturn(() => this.HandleStatusError(status)))
            {
                this.timer.Start();
            }
        }

        /// <summary>
        /// The notification and the copy record happen only when the clipboard copy succeeds.
        /// </summary>
        private void OnCopyToClipboard(object sender, EventArgs e)
        {
            if (ClipboardManager.Copy(this.code))
            {
                TrayNotifierManager.ShowStatusToolTip(
                    MsgResources.ClipboardNotification,
                    MsgResources.OneTimePasswordWasCopiedInTheClipboard,
                    ImageResources.RibbonCopyPasswordLarge);
                DataEntryConnectionTypeManager.TouchCopyOneTimePassword(this.connection, this.prompt);
            }
        }

        private void OnShowQRCode(object sender, EventArgs e)
        {
            this.imgSecretCodeQR.Visible = this.chkShowQRCode.Active;
        }

        [SuppressMessage("ReSharper", "RedundantArgumentDefaultValue")]
        private void OnShown(object sender, EventArgs e)
        {
            // When the constructor's refresh failed, the dialog is closed through OnOk as soon as
            // it is shown.
            if (this.isError)
            {
                this.OnOk(this, e);
            }
        }

        /// <summary>
        /// Disposing here ends the ticks once the window is gone.
        /// </summary>
        private void OnDestroyed(object sender, EventArgs e)
        {
            if (this.timer.Enabled)
            {
                this.timer.Stop();
            }

            this.timer.Dispose();
        }

        private void OnOk(object sender, EventArgs e)
        {
            this.timer.Stop();
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}
