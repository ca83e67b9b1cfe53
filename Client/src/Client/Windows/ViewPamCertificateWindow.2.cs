/*
 * Modal dialog that shows a PAM account's certificate and passphrase. The constructor fills the
 * labels from the account view model (folder name and label) and fills the text widgets from the
 * certificate info. Two handlers copy either the passphrase or the certificate text to the
 * clipboard. A tray tooltip follows only when the clipboard copy reports success.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using GLib;
using Gtk;

namespace Client.Windows;

public class ViewPamCertificateWindow : BaseModalDialog
{
    [Builder.Object] private readonly Image imgDialog;
    [Builder.Object] private readonly Label lblCertificateName;
    [Builder.Object] private readonly Label lblPam;
    [Builder.Object] private readonly TextView txtCertificate;
    [Builder.Object] private readonly Entry txtPassphrase;

    public ViewPamCertificateWindow(IPamAccountViewModel account, PamCertificateInfo certificateInfo)
        : this(account, certificateInfo, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// Loads the dialog root named after the class from the builder, and Autoconnect binds the
    /// Builder.Object fields before the constructor assigns them any values.
    /// </summary>
    private ViewPamCertificateWindow(IPamAccountViewModel account, PamCertificateInfo certificateInfo, Builder builder)
        : base(builder.GetRawOwnedObject(nameof(ViewPamCertificateWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        imgDialog.Pixbuf = (Pixbuf)ImageManager.ApplicationLarge;
        lblPam.Text = account.FolderName;
        lblCertificateName.Text = account.Label;
        // The certificate goes into a TextView buffer rather than an Entry, so OnCopyCertificate
        // reads it back through Buffer.Text instead of Text.
        txtCertificate.Buffer.Text = certificateInfo.Certificate;
        txtPassphrase.Text = certificateInfo.Passphrase;
    }

    private void OnCopyPassphrase(object sender, EventArgs args)
    {
        if (ClipboardManager.Copy(txtPassphrase.Text))
        {
            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
                MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge, false);
        }
    }

    private void OnCopyCertificate(object sender, EventArgs args)
    {
        if (ClipboardManager.Copy(txtCertificate.Buffer.Text))
        {
            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
                MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge, false);
        }
    }
}
