/*
 * Shows the data source's unsafe password and lets the user replace it. The window opens in view
 * mode, with the password box disabled and showing the stored value. Edit switches to edit mode
 * with an empty box, and Cancel switches back. Apply asks for confirmation, saves the new password
 * into the data source settings and re-saves all connections with those settings. It then reloads
 * the settings and the main view and returns to view mode. A separate button shows a fixed
 * decryption routine as text.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows
{
    public class ConnectionUnsafePasswordWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Button butEdit;
        [Builder.Object] private readonly Button butApply;
        [Builder.Object] private readonly Button butCancel;
        [Builder.Object] private readonly Button butViewDecryptionCode;
        /// <summary>
        /// Not filled by Autoconnect; the constructor wraps the builder object named "txtPassword",
        /// and this must happen before LoadInControls uses it.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        public ConnectionUnsafePasswordWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder()) { }

        private ConnectionUnsafePasswordWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(ConnectionUnsafePasswordWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();

            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"));

            LoadInControls();
        }

        private void LoadInControls()
        {
            txtPassword.Sensitive = false;
            // Null settings or a null password both become empty; an empty value leaves the box as
            // it is.
            var currentUnsafePassword = Engine.Context.DataSourceSettings?.ConnectionUnsafePassword ?? string.Empty;

            if (!string.IsNullOrEmpty(currentUnsafePassword))
                txtPassword.Password = currentUnsafePassword;

            SetControlStates(false);
        }

        /// <summary>
        /// editMode true enables the box and shows Apply and Cancel while hiding Edit; false does
        /// the reverse.
        /// </summary>
        private void SetControlStates(bool editMode)
        {
            butEdit.Visible = !editMode;

            txtPassword.Sensitive = editMode;
            butApply.Visible = editMode;
            butCancel.Visible = editMode;
        }

        private void OnCancel(object sender, System.EventArgs args)
        {
            SetControlStates(false);
        }

        private void OnEdit(object sender, System.EventArgs args)
        {
            SetControlStates(true);
            // The box is cleared so that the new password is typed from empty, and focus moves to
            // it.
            txtPassword.Password = string.Empty;
            txtPassword.GrabFocus();
        }

        private void OnApply(object sender, System.EventArgs args)
        {
            // Declining the confirmation returns to view mode and saves nothing.
            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.ApplyingUnsafePassword))
            {
                SetControlStates(false);
                return;
            }

            // Connections are refreshed first so that the re-save writes the current list. The
            // password is set before ReSaveConnections so those connections are saved with the new
            // value.
            ConnectionManager.RefreshConnections(Engine);
            var connections = Engine.Connections;
            Engine.DataSourceSettings.ConnectionUnsafePassword = txtPassword.Password;
            ConnectionManager.DataSource.ReSaveConnections(Engine, connections, Engine.DataSourceSettings);
            ConnectionManager.RefreshDataSourceSettings(Engine);
            UIManager.FrmMain.RefreshView(false);
            // Reloads the stored password into the disabled box and returns the window to view
            // mode.
            LoadInControls();
        }

        private void OnViewDecryptionCode(object sender, System.EventArgs args)
        {
            // The fixed source text is shown in a monospace viewer; the viewer is disposed after
            // its modal Run returns.
            var window = new ViewLogWindow(@"public static string Decrypt(string encryptedString, string key)
{
    if (string.IsNullOrEmpty(encryptedString))
    {
        return encryptedString;
    }

    try
    {
        TripleDESCryptoServiceProvider tripleDesCryptoServiceProvider = new TripleDESCryptoServiceProvider();
        MD5CryptoServiceProvider cryptoServiceProvider = new MD5CryptoServiceProvider();

        string strTempKey = key;

        byte[] byteHash = cryptoServiceProvider.ComputeHash(Encoding.ASCII.GetBytes(strTempKey));

        tripleDesCryptoServiceProvider.Key = byteHash;

        tripleDesCryptoServiceProvider.Mode = CipherMode.ECB;

        byte[] byteBuff = Convert.FromBase64String(encryptedString);

        string strDecrypted =
            Encoding.UTF8.GetString(
                tripleDesCryptoServiceProvider.CreateDecryptor().TransformFinalBlock(
                    byteBuff, 0, byteBuff.Length));

        return strDecrypted;
    }
    catch (Exception)
    {
        return null;
    }
}");
            window.SetMonospace();
            window.Run();
            window.Dispose();
        }
    }
}
