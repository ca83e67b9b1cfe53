/*
 * Shows a PAM account's certificate and passphrase in a modal dialog, and the constructor fills
 * the labels, text view and entry once from the account and the certificate info. Each copy
 * handler reads the widget's current text at click time, so whatever the control holds is what
 * reaches the clipboard. A tray notification appears only when ClipboardManager.Copy reports
 * success.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Windows
{
    public class ViewPamCertificateWindow : BaseModalDialog
    {
        #region Controls

        [Builder.Object] readonly Image imgDialog;
        [Builder.Object] readonly Label lblCertificateName;
        [Builder.Object] readonly Label lblPam;
        [Builder.Object] readonly TextView txtCertificate;
        [Builder.Object] readonly Entry txtPassphrase;

        #endregion

        #region Constructors

        public ViewPamCertificateWindow(IPamAccountViewModel account, PamCertificateInfo certificateInfo)
            : this(account, certificateInfo, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The builder object named after the class becomes the dialog itself. Autoconnect must run
        /// before the controls are used, because it fills the [Builder.Object] fields.
        /// </summary>
        private ViewPamCertificateWindow(IPamAccountViewModel account, PamCertificateInfo certificateInfo, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(ViewPamCertificateWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            imgDialog.Pixbuf = (Gdk.Pixbuf)ImageManager.ApplicationLarge;
            lblPam.Text = account.FolderName;
            lblCertificateName.Text = account.Label;
            txtCertificate.Buffer.Text = certificateInfo.Certificate;
            txtPassphrase.Text = certificateInfo.Passphrase;
        }

        #endregion

        #region Event Handlers

        private void OnCopyPassphrase(object sender, EventArgs args)
        {
            // The passphrase is read from the entry rather than from certificateInfo.
            if (ClipboardManager.Copy(Engine, txtPassphrase.Text, false, false))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyPassword));
            }
        }

        private void OnCopyCertificate(object sender, EventArgs args)
        {
            // The certificate is taken from the text view's buffer, and the notification reuses
            // the password message.
            if (ClipboardManager.Copy(Engine, txtCertificate.Buffer.Text, false, false))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyPassword));
            }
        }

        #endregion
    }
}
