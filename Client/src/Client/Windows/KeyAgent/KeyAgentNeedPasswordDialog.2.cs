/*
 * A modal dialog that shows a key's path and asks for the password that unlocks it. The private
 * constructor builds the widgets from the builder, connects and translates them, and then fills in
 * the path. Password reads the entry again on each access and converts it to a SecretString.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.Protocols;

namespace Client.Windows.KeyAgent
{
    public class KeyAgentNeedPasswordDialog : BaseModalDialog
    {
        #region Controls

        [UI] private readonly Gtk.Entry txtKeyPath = null;

        private readonly PasswordEntry txtPassword;

        #endregion

        #region Constructors

        public KeyAgentNeedPasswordDialog(string keyPath) : this(keyPath, BuilderHelper.CreateBuilder())
        {
        }

        private KeyAgentNeedPasswordDialog(string keyPath, Gtk.Builder builder) : base(BuilderHelper.GetRootWidget(builder))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)));

            this.txtKeyPath.Text = keyPath;
        }

        #endregion

        #region Properties

        public SecretString Password
        {
            get
            {
                // An empty entry gives null rather than an empty secret, so callers must check for
                // null before using the result.
                if (!string.IsNullOrEmpty(this.txtPassword.Password))
                    return SecretStringUtils.FromString(this.txtPassword.Password);

                return null;
            }
        }

        #endregion
    }
}
