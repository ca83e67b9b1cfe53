/*
 * Prompts for a password for a given user name in a modal dialog. The user name is shown
 * pre-filled but is not read back; only Password is exposed.
 */
using System;
using Gtk;
using Object = Gtk.Builder.ObjectAttribute;
using Client.Helpers;

namespace Client.Windows
{
    public class ExternalCredentialsPomptWindow : BaseModalDialog
    {
        [Object] private readonly Entry txtPassword = null;
        [Object] private readonly Entry txtUsername = null;
        [Object] private readonly Image imgTitle = null;
        [Object] private readonly Label lblTitle = null;

        public ExternalCredentialsPomptWindow(string username) : this(username, BuilderHelper.CreateBuilder())
        {
            
        }

        private ExternalCredentialsPomptWindow(string username, Builder builder) : base(builder.GetRawOwnedObject("ExternalCredentialsPromptWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            txtUsername.Text = username;
        }
        public string Password
        {
            // Read straight from the entry, so it reflects whatever is typed when it is called.
            get => txtPassword.Text;
        }
    }
}
