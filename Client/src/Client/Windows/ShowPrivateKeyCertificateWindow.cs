/*
 * Shows private key or certificate text in a text view loaded from a builder object named after
 * the class. PrivateKeyCertificateData reads and replaces the text in the view's buffer.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows;

public  class ShowPrivateKeyCertificateWindow: BaseModalDialog
{
    [Builder.ObjectAttribute] private readonly TextView txtPrivateKeyCertificateData;

    public ShowPrivateKeyCertificateWindow() : this(BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// The builder goes to the base dialog first, and Autoconnect then fills the text view field.
    /// </summary>
    private ShowPrivateKeyCertificateWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(ShowPrivateKeyCertificateWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
    }

    public string PrivateKeyCertificateData
    {
        get { return this.txtPrivateKeyCertificateData.Buffer.Text; }
        set { this.txtPrivateKeyCertificateData.Buffer.Text = value; }
    }

    private void OnCopy(object sender, EventArgs args)
    {
        // The confirmation appears only when ClipboardManager.Copy reports success.
        if (ClipboardManager.Copy(Engine, PrivateKeyCertificateData))
        {
            UIManager.ShowMessage(MsgResources.PrivateKeyCopiedToClipboard);
        }
    }
}
