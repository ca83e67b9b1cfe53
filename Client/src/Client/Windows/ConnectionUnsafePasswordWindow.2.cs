/*
 * Shows and changes the data source's connection unsafe password. The dialog opens in view mode
 * with the stored password shown in a disabled field, and Edit clears and enables the field while
 * swapping the Edit button for Apply and Cancel. Apply asks for confirmation, refreshes the
 * connections, sets the new password in the engine's data source settings, re-saves all
 * connections with those settings, refreshes the settings and main view, then reloads the
 * controls. A separate button shows a fixed block of decryption source text in a log window.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Helpers;
using System;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows
{
    public class ConnectionUnsafePasswordWindow : BaseModalDialog
    {
#pragma warning disable CS0649
        [Gtk.Builder.Object]
        private readonly Gtk.Button butEdit;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butApply;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butCancel;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butViewDecryptionCode;

        /// <summary>
        /// Not bound by Autoconnect; it is wrapped by hand around the builder object named
        /// "txtPassword" in the constructor.
        /// </summary>
        private readonly PasswordEntry txtPassword;
#pragma warning restore

        public ConnectionUnsafePasswordWindow(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionUnsafePasswordWindow(BaseConnectionDataSource dataSource, Gtk.Builder builder)
            : base(dataSource.Engine, builder.GetRawOwnedObject(nameof(ConnectionUnsafePasswordWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"));

            LoadInControls();
        }

        private void LoadInControls()
        {
            txtPassword.Sensitive = false;

            // Missing settings or a missing password both give an empty string, and in that case
            // the field is left as it is.
            var password = Engine.Context.DataSourceSettings?.ConnectionUnsafePassword ?? string.Empty;

            if (!string.IsNullOrEmpty(password))
            {
                txtPassword.Password = password;
            }

            // Every load ends in view mode.
            SetControlStates(false);
        }

        private void SetControlStates(bool editMode)
        {
            butEdit.Visible = !editMode;
            txtPassword.Sensitive = editMode;
            butApply.Visible = editMode;
            butCancel.Visible = editMode;
        }

        private void OnCancel(object sender, EventArgs args)
        {
            // Only leaves edit mode; nothing is saved.
            SetControlStates(false);
        }

        private void OnEdit(object sender, EventArgs args)
        {
            SetControlStates(true);
            // The field is cleared so the user types the new password from scratch.
            txtPassword.Password = string.Empty;
            txtPassword.GrabFocus();
        }

        private void OnApply(object sender, EventArgs args)
        {
            // If the user declines, the dialog returns to view mode and nothing is saved.
            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.ApplyingUnsafePassword))
            {
                SetControlStates(false);
                return;
            }

            // The connection list is refreshed and captured before the new password goes into the
            // settings, and then both are handed to ReSaveConnections together.
            ConnectionManager.RefreshConnections();

            var connections = Engine.Connections;

            Engine.DataSourceSettings.ConnectionUnsafePassword = txtPassword.Password;

            ConnectionManager.DataSource.ReSaveConnections(connections, Engine.DataSourceSettings);
            ConnectionManager.RefreshDataSourceSettings();
            UIManager.FrmMain.RefreshView(false);

            // Reloads the stored value and returns the dialog to view mode.
            LoadInControls();
        }

        private void OnViewDecryptionCode(object sender, EventArgs args)
        {
            const string decryptString = @"public static string Decrypt(string encryptedString, string key)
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
}";
            // The text is shown without scrolling to the end and cannot be cleared; the window is
            // disposed once Run returns.
            var viewLogWindow = new ViewLogWindow(decryptString, null, scrollToEnd: false, canClear: false);
            viewLogWindow.SetMonospace();
            viewLogWindow.Run();
            viewLogWindow.Dispose();
        }
    }
}
