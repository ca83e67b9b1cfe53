/*
 * Collects one unseal key for a HashiCorp Vault server, showing how many keys have been given so
 * far against the number the passed SealStatus requires.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using VaultSharp.V1.SystemBackend;
using Gtk;

namespace Client.Windows;

public class HashiCorpVaultUnsealWindow : BaseModalDialog
{
    [Builder.Object]
    private readonly Image imgTitle;
    [Builder.Object]
    private readonly Label lblXYKeysProvided;
    private readonly PasswordEntry txtKey;

    public HashiCorpVaultUnsealWindow(SealStatus sealStatus) : this(sealStatus, BuilderHelper.CreateBuilder())
    {
    }

    private HashiCorpVaultUnsealWindow(SealStatus sealStatus, Builder builder) : base(builder.GetRawOwnedObject(nameof(HashiCorpVaultUnsealWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        
        var butReveal = new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealKey"));
        txtKey = new PasswordEntry(builder.GetRawOwnedObject("txtKey"), butReveal);

        imgTitle.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.RDM).ToPixbuf();
        // The format arguments are the seal progress first and the secret threshold second.
        lblXYKeysProvided.Text = string.Format(UIResources.lblXYKeysProvided, sealStatus.Progress, sealStatus.SecretThreshold);
    }

    /// <summary>
    /// Read from the entry each time, so it holds whatever was typed when the caller reads it.
    /// </summary>
    public string Key => txtKey.Password;
}
