/*
 * Shows a key file path and asks for the password that goes with it. The private constructor fills
 * the builder-bound fields first, then wraps the password entry and shows the path. The Password
 * property reads the entry each time it is used.
 */
using Client.Helpers;
using Client.Managers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Protocols;
using Gtk;

namespace Client.Windows.KeyAgent
{
    public class KeyAgentNeedPasswordDialog : BaseModalDialog
    {
        /// <summary>
        /// A new secret is built from the entry text on each read. An empty entry gives null, not
        /// an empty secret.
        /// </summary>
        public SecretString Password => string.IsNullOrEmpty(txtPassword.Password) ? null : SecretStringUtils.FromString(txtPassword.Password);

        [UI]
        private readonly Entry txtKeyPath;

        private readonly PasswordEntry txtPassword;

        public KeyAgentNeedPasswordDialog(string keyPath) : this(keyPath, BuilderHelper.CreateBuilder())
        {
        }

        private KeyAgentNeedPasswordDialog(string keyPath, Builder builder) : base(BuilderHelper.GetRootWidget(builder))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // This field has no builder attribute, so it is wrapped by hand from the raw builder
            // object once Autoconnect has run.
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"));

            
            txtKeyPath.Text = keyPath;
        }
    }
}
