/*
 * Edits the RDP gateway credential settings of a connection in a modal dialog, with three places
 * to keep the password: a linked credential entry picked from a combo box, the connection's own
 * stored password, or the local computer. The constructor clones the connection, records its
 * gateway hostname and calls LoadSettings, which fills the combo box, picks the radio option from
 * the stored credential ID and password, and copies the stored fields into the entries.
 * RadioGroupChanged keeps the password entry and the clear and save buttons in step with the
 * chosen option. Save writes the entries back to the clone and answers Apply, while Cancel answers
 * Cancel without copying anything back.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Enum = System.Enum;
using Image = Gtk.Image;
namespace Client.Windows;

public class GatewayCredentialsWindow : BaseModalDialog
{
    [Builder.Object]
    private Button btnClear;
    [Builder.Object]
    private Button btnSave;
    [Builder.Object]
    private ComboBox cbRepository;
    [Builder.Object]
    private Entry txtUserName;
    [Builder.Object]
    private Entry txtDomain;
    [Builder.Object]
    private Entry txtDatabase;
    [Builder.Object]
    private Entry txtLocalComputer;
    [Builder.Object]
    private RadioButton rbVault;
    [Builder.Object]
    private RadioButton rbDatabase;
    [Builder.Object]
    private RadioButton rbLocalComputer;

    /// <summary>
    /// Gateway hostname captured once at construction; SavePassword uses it as the target name and
    /// returns early when it is null or empty.
    /// </summary>
    private readonly string credentialTarget;
    private bool canClearPassword;
    private bool canSavePassword;

    public GatewayCredentialsWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// Combo box source: the prompt placeholder first, then each credential entry from the current
    /// UI engine; LoadSettings also searches it for the stored credential ID.
    /// </summary>
    private readonly List<Connection> availableCredentials = new();

    private GatewayCredentialsWindow(Connection connection, Builder builder) :
        base(builder.GetRawOwnedObject(nameof(GatewayCredentialsWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        // All edits and the result of Save go to the object returned by Clone, exposed through
        // Connection, which the caller reads after an Apply response.
        Connection = connection.Clone();
        credentialTarget = Connection.RDP.GatewayHostname;

        canClearPassword = false;
        canSavePassword = false;
        LoadSettings();
    }

    public Connection Connection { get; }

    /// <summary>
    /// Records which of the three radio options the loaded settings chose; the boolean properties
    /// below read and switch it.
    /// </summary>
    private enum StorePassword
    {
        Database,
        LocalMachine,
        Credential
    }

    private StorePassword storePassword;

    private bool StorePasswordCredential
    {
        get
        {
            return storePassword == StorePassword.Credential;
        }
        // Entering credential mode with true clears the stored gateway password, since the linked
        // credential supplies it; assigning again while already in this mode does nothing.
        set
        {
            if (storePassword == StorePassword.Credential)
                return;

            storePassword = StorePassword.Credential;
            if (value)
            {
                Connection.RDP.GatewayPassword = string.Empty;
            }
        }
    }

    private bool StorePasswordLocalMachine
    {
        get
        {
            return storePassword == StorePassword.LocalMachine;
        }
        // Entering local-machine mode with true clears both the stored password and the linked
        // credential ID, so neither stays on the connection.
        set
        {
            if (storePassword == StorePassword.LocalMachine)
                return;

            storePassword = StorePassword.LocalMachine;
            if (value)
            {
                Connection.RDP.GatewayPassword = string.Empty;
                Connection.RDP.GatewayCredentialConnectionID = string.Empty;
            }
        }
    }

    private bool StorePasswordDatabase
    {
        get
        {
            return storePassword == StorePassword.Database;
        }
        // Entering database mode changes no connection fields; the stored password stays as
        // loaded.
        set
        {
            if (storePassword == StorePassword.Database)
                return;

            storePassword = StorePassword.Database;
        }
    }

    private void LoadSettings()
    {
        // The prompt placeholder gets an empty ID and a localized name wrapped in dashes; Populate
        // recognizes it by reference, not by ID.
        var prompt = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential);
        prompt.ID = Guid.Empty;
        prompt.Name = "--- " + LocalizationManager.Source.GetTranslationWithNull("lblPromptOnConnection", LocalizationManager.UICulture) + " ---";
        availableCredentials.Add(prompt);

        var entries = EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries;
        foreach (var entry in entries)
        {
            availableCredentials.Add(entry);
        }

        // Entries are matched by ID against the stored credential ID, as is the membership check
        // below.
        Populate(cbRepository, availableCredentials.ToArray(), value => Guid.TryParse(Connection.RDP.GatewayCredentialConnectionID, out var id) && value.ID == id, value => ReferenceEquals(value, prompt));

        // Mode choice: a stored credential ID comes first, then an empty password means local
        // computer, otherwise the password stays in the connection. For example, no credential ID
        // and a password of "x" selects rbDatabase.
        if (!string.IsNullOrEmpty(Connection.RDP.GatewayCredentialConnectionID))
        {
            var credential = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential);
            credential.ID = new Guid(Connection.RDP.GatewayCredentialConnectionID);

            // An ID not in the list falls back to local-machine mode and the user is warned the link
            // will be lost.
            if (availableCredentials.Exists(c => c.ID == credential.ID))
            {
                rbVault.Active = true;
                StorePasswordCredential = true;
            }
            else
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionForTheGatewayThisSettingWillBeLost);
                rbLocalComputer.Active = true;
                StorePasswordLocalMachine = true;
            }
        }
        else if (string.IsNullOrEmpty(Connection.RDP.GatewayPassword))
        {
            rbLocalComputer.Active = true;
            StorePasswordLocalMachine = true;
        }
        else
        {
            rbDatabase.Active = true;
            StorePasswordDatabase = true;
        }

        // The database field is editable only when the database option is selected.
        txtDatabase.Sensitive = rbDatabase.Active;

        // The entries are filled after the mode is chosen, so a local-computer fallback that
        // cleared the password leaves txtDatabase empty.
        txtUserName.Text = Connection.RDP.GatewayUserName;
        txtDomain.Text = Connection.RDP.GatewayDomain;
        txtDatabase.Text = Connection.RDP.GatewayPassword;
    }

    /// <summary>
    /// Appends each item with its localized text in column 0 and the item itself in column 1, the
    /// column Save reads back. Both predicates set the active row; since rows are appended in order
    /// and isDefault is tested after isPrompt, a matching stored credential replaces the prompt
    /// selection. Nothing is appended when the combo box model is not a ListStore.
    /// </summary>
    private void Populate<T>(ComboBox comboBox, T[] list, Predicate<T> isDefault, Predicate<T> isPrompt)
    {
        var store = comboBox.Model as ListStore;
        EnumHelper.EachLocalizedValuesFromList(list, (value, text) =>
        {
            var iter = store?.AppendValues(text, value) ?? TreeIter.Zero;

            if (isPrompt(value))
            {
                comboBox.SetActiveIter(iter);
            }

            if (isDefault(value))
            {
                comboBox.SetActiveIter(iter);
            }
        }, null, null);
    }

    /// <summary>
    /// Answers Cancel and hides; nothing from the entries is copied into Connection.
    /// </summary>
    public void Cancel(object sender, EventArgs args)
    {
        Respond(ResponseType.Cancel);
        Hide();
    }

    private void ClearPassword(object sender, EventArgs args)
    {
        
    }

    /// <summary>
    /// Copies the entries into the cloned connection and answers Apply, after which the caller
    /// reads Connection.
    /// </summary>
    public void Save(object sender, EventArgs args)
    {
        Connection.RDP.GatewayDomain = txtDomain.Text;
        Connection.RDP.GatewayUserName = txtUserName.Text;
        // The typed password is kept only under the database option; the vault and local-computer
        // options store an empty password.
        Connection.RDP.GatewayPassword = rbDatabase.Active ? txtDatabase.Text : string.Empty;
        // Only the vault option keeps a linked credential; other modes save none.
        Connection.RDP.GatewayCredentialConnectionID = rbVault.Active && cbRepository.GetActiveIter(out var iter) && cbRepository.Model.GetValue(iter, 1) is Connection credential
            ? credential.ID.ToString()
            : string.Empty;
        Respond(ResponseType.Apply);
        Hide();
    }

    private void RadioGroupChanged(object sender, EventArgs args)
    {
        // The database field is editable only while the database option is selected.
        if (rbLocalComputer.Active || rbVault.Active)
        {
            txtDatabase.Sensitive = false;
        }
        else
        {
            txtDatabase.Sensitive = true;
        }

        // Clearing and saving the local password are offered only under the local-computer option.
        btnClear.Sensitive = rbLocalComputer.Active;
        btnSave.Sensitive = rbLocalComputer.Active;
    }

    /// <summary>
    /// Returns early when there is no gateway hostname to use as the target or when the data source
    /// settings disable local passwords; otherwise passes the typed user name and hostname to
    /// SetPassword.
    /// </summary>
    private void SavePassword(object sender, EventArgs args)
    {
        if (string.IsNullOrEmpty(credentialTarget))
        {
            return;
        }

        if (ConnectionManager.DataSourceSettings.DisableLocalPassword)
        {
            return;
        }

        SetPassword(txtUserName.Text, credentialTarget);
    }

    private void SetPassword(string userName, string targetName)
    {
        
    }
}
