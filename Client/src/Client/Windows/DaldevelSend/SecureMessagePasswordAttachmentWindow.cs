/*
 * Asks for a title, a username and a password, and exposes them as read-only properties for the
 * caller. A change to any of the three fields recomputes whether OK can be pressed.
 */
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows.DaldevelSend;

public class SecureMessagePasswordAttachmentWindow : BaseModalDialog
{
    #pragma warning disable 649
    [UI] private readonly Button butOk;
    [UI] private readonly Entry txtTitle;
    [UI] private readonly Entry txtUsername;
    #pragma warning restore 649

    private readonly PasswordEntry txtPassword;

    public SecureMessagePasswordAttachmentWindow() : base(Utils.BuilderHelper.GetBuilderFullPath())
    {
        txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordbuttonBox(Builder.GetRawOwnedObject("boxPasswordEntryButtons"), true, false, true));
        
        txtPassword.Changed += (sender, args) => SetControlStates();
        txtTitle.Changed += (sender, args) => SetControlStates();
        txtUsername.Changed += (sender, args) => SetControlStates();
    }

    public string Password => txtPassword.Password;

    public string Title => txtTitle.Text;

    public string Username => txtUsername.Text;

    private void SetControlStates()
    {
        // OK is enabled only when all three fields are non-empty.
        butOk.Sensitive = !string.IsNullOrEmpty(txtTitle.Text) && !string.IsNullOrEmpty(txtUsername.Text) && !string.IsNullOrEmpty(txtPassword.Password);
    }
}
