/*
 * Shared base for the PAM provider settings pages. LoadView builds a single grid box, lets each
 * subclass fill it through AddProviderSpecificSections, then sizes and embeds the grid.
 * TestProviderConnection tests the provider on a temporary connection that a subclass callback
 * fills and validates. When a credential connection is linked, it resolves credentials from that
 * connection first.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
namespace Daldevel.RemoteDesktopManager;

public abstract class BasePamProviderConnectionSettingsViewController : BaseSettingsViewController
{
    public BasePamProviderConnectionSettingsViewController(NativeHandle handle) : base(handle)
    {
    }

    [Export("initWithCoder:")]
    public BasePamProviderConnectionSettingsViewController(NSCoder coder) : base(coder)
    {
    }

    public BasePamProviderConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
    {
    }

    public override void LoadView()
    {
        base.LoadView();

        var uiGrid = new UIGrid.UIGrid(Class.Name ?? nameof(BasePamProviderConnectionSettingsViewController));

        var box = uiGrid.CreateBox();

        AddProviderSpecificSections(box);

        // The size is taken after the subclass has added its rows, so the preferred size covers
        // them.
        View.PreferredSize = uiGrid.GetMinimumSize(false, true);

        uiGrid.EmbedUnder((NSView)View);
    }

    protected abstract void AddProviderSpecificSections(UIBox box);

    protected void TestProviderConnection(PamConnectionType pamType, Func<Connection, bool> saveAndValidate)
    {
        var connection = new Connection { ConnectionType = ConnectionType.PAMProvider, PAMProvider = new PamProviderConnection { PamType = pamType } };

        // When editing an existing entry, the temporary connection carries that entry's ID. For a
        // new entry, the ID is left as the new Connection sets it.
        if (!IsNew && ConnectionModel?.Connection?.ID is not null)
        {
            connection.ID = ConnectionModel.Connection.ID;
        }

        // A false return means the callback rejected the input and has already shown its own
        // error, so the test is skipped with no further message.
        if (!saveAndValidate(connection))
        {
            return;
        }

        if (!string.IsNullOrEmpty(connection.PAMProvider.CredentialConnectionID))
        {
            // If the PAM provider is using a credential connection, we need to extract the credentials from the connection
            var credentials = ConnectionManager.ExtractCredentials(
                Engine,
                connection,
                true,
                new CredentialResolveParameters(connection) { CredentialResolveMode = CredentialResolveMode.Preview },
                true);

            // Resolved credentials replace the username and password copied by the callback. A
            // null result keeps the copied values.
            if (credentials is not null)
            {
                connection.PAMProvider.Username = credentials.UserName;
                connection.PAMProvider.Password = credentials.Password;
            }
        }

        var (success, message) = Engine.DataSource.Pam.TestProvider(connection);

        if (success)
        {
            UIManager.ShowMessage(MsgResources.ConnectedSuccessfully);
        }
        else
        {
            UIManager.ShowErrorMessage(LocalizationManager.GetUIText(message));
        }

    }
}
