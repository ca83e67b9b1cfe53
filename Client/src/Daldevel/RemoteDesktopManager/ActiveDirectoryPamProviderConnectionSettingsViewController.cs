/*
 * Builds the settings editor for an Active Directory PAM provider. AddProviderSpecificSections
 * lays out rows for domain, domain controller, LDAPS, port, gateway, credentials and a test
 * button, binding each one by key path to the provider on ConnectionModel. The gateway popup takes
 * its list from AvailableGateways, which is filled once by LoadGateways, and it reads and writes
 * its selection through SelectedGateway, which keeps only the gateway ID on the provider. The
 * gateway checkbox and row follow that stored ID through a key-value observer, and unchecking the
 * box clears the ID. DiscoverDomainControllers asks the data source for domain controllers and
 * lets the user pick one. OnBeforeOKClick returns false with an error message at the first check
 * that fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Controls.PamProvider;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Mac;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager;

[EditorForTypeDescriptor(typeof(ActiveDirectoryPamProviderTypeDescriptor))]
public partial class ActiveDirectoryPamProviderConnectionSettingsViewController : BasePamProviderConnectionSettingsViewController
{

    /// <summary>
    /// Stays null until AvailableGateways is first read, and nothing in this class resets it, so
    /// each controller loads its gateway list at most once.
    /// </summary>
    NSArray availableGateways;
    NSPopUpButton popGateway;
    NSButton chkUseDaldevelGateway;
    PamProviderCredentialSelector credentialSelector;
    /// <summary>
    /// Null until AddProviderSpecificSections creates the row, which is why the visibility handlers
    /// check for null first.
    /// </summary>
    UIRow gatewayRow;

    /// <summary>
    /// Exported so the popup bindings on "self.availableGateways" and "self.availableGateways.name"
    /// can reach the list through key-value coding.
    /// </summary>
    [Export("availableGateways")]
    NSArray AvailableGateways
    {
        get
        {
            if (availableGateways == null)
            {
                // Loading can rewrite the provider's DaldevelGatewayID to a farm master node, so
                // the first read of this property may change the stored ID.
                availableGateways = LoadGateways();
            }

            return availableGateways;
        }
    }

    [Export("selectedGateway")]
    GatewayModel SelectedGateway
    {
        // The getter finds the model matching the stored gateway ID; the popup writes the chosen
        // model here and the gateway ID on the provider is what persists.
        get
        {
            // Read the list first, as loading it may point the stored ID at a farm node.
            var gateways = AvailableGateways;
            // A missing provider or an empty ID matches the placeholder GatewayModel, whose
            // GatewayID is empty, so the "None" entry is shown as selected.
            var gatewayID = ConnectionModel?.Connection?.PAMProvider?.DaldevelGatewayID ?? string.Empty;
            for (nuint i = 0; i < gateways.Count; i++)
            {
                // Walks the list by nuint index and returns the first model whose ID string is
                // equal to the stored one; if nothing matches, it returns null.
                var model = gateways.GetItem<GatewayModel>(i);
                if (model is not null && model.GatewayID == gatewayID)
                {
                    return model;
                }
            }

            return null;
        }
        set
        {
            // WillChangeValue and DidChangeValue wrap the write so that objects bound to
            // "selectedGateway" see the new value.
            WillChangeValue("selectedGateway");

            if ((ConnectionModel?.Connection?.PAMProvider) is not null)
            {
                // A null selection and the placeholder entry both store an empty string, so "no
                // gateway" is kept the same way in both cases.
                if (value == null || string.IsNullOrEmpty(value.GatewayID))
                {
                    ConnectionModel.Connection.PAMProvider.DaldevelGatewayID = string.Empty;
                }
                else
                {
                    ConnectionModel.Connection.PAMProvider.DaldevelGatewayID = value.GatewayID;
                }
            }

            DidChangeValue("selectedGateway");
        }
    }

    public ActiveDirectoryPamProviderConnectionSettingsViewController(NativeHandle handle) : base(handle)
    {
    }

    [Export("initWithCoder:")]
    public ActiveDirectoryPamProviderConnectionSettingsViewController(NSCoder coder) : base(coder)
    {
    }

    public ActiveDirectoryPamProviderConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor)
        : base(engine, descriptor)
    {
    }

    /// <summary>
    /// Runs the base checks first, then checks domain, domain controller, gateway and credentials
    /// in that order; the first failure shows its message and blocks the OK.
    /// </summary>
    public override bool OnBeforeOKClick()
    {
        if (!base.OnBeforeOKClick())
        {
            return false;
        }

        if ((ConnectionModel?.Connection?.PAMProvider) is null)
        {
            // With no provider loaded there is no field to check, so the dialog is accepted.
            return true;
        }

        // Validate domain field
        if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.DomainName))
        {
            UIManager.ShowErrorMessage(MsgResources.TheDomainIsRequired);
            return false;
        }

        // Validate domain controller when gateway is selected
        if (!string.IsNullOrEmpty(ConnectionModel.Connection.PAMProvider.DaldevelGatewayID) &&
            string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.DomainController))
        {
            // A gateway connection needs an explicit domain controller; without a gateway this
            // field may stay blank.
            UIManager.ShowErrorMessage("Domain controller is required when using Daldevel Gateway");
            return false;
        }

        // Validate gateway selection when checkbox is checked
        if (chkUseDaldevelGateway?.State == NSCellStateValue.On && string.IsNullOrEmpty(ConnectionModel.Connection.PAMProvider.DaldevelGatewayID))
        {
            // Catches the case where the box is checked but the popup is left on the "None" entry,
            // which stores an empty ID.
            UIManager.ShowErrorMessage("Please select a gateway or uncheck 'Use Daldevel Gateway'");
            return false;
        }

        // Validate credentials based on selector mode
        if (credentialSelector != null)
        {
            // If the selector is in neither custom nor linked mode, no credential fields are
            // checked.
            if (credentialSelector.IsCustomSelected)
            {
                if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.Username))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                    return false;
                }

                // The password is required only for new entries; when editing an existing entry,
                // an empty password passes this check.
                if (IsNew && string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.Password))
                {
                    UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                    return false;
                }
            }
            else if (credentialSelector.IsLinkedSelected)
            {
                // Validate credential link
                if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.PAMProvider.CredentialConnectionID))
                {
                    UIManager.ShowErrorMessage(MsgResources.CredentialIsRequired);
                    return false;
                }
            }
        }

        return true;
    }

    protected override void AddProviderSpecificSections(UIBox box)
    {
        // Use binding with continuous updating
        // ContinuouslyUpdatesValue = true ensures updates happen as user types
        var bindingOptions = new BindingOptions
        {
            ContinuouslyUpdatesValue = true
        };

        var textCell = new UITextFieldCell(300);
        // ContinuouslyUpdatesValue makes the bound domain name change with each keystroke, not
        // only when editing ends.
        textCell.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.domainName", bindingOptions);

        box.CreateStandardRow(
            new UILabelCell(UIResources.lblDomain, 160, true),
            textCell
        );

        var textCell2 = new UITextFieldCell(215) { RightPadding = 5 };
        textCell2.NativeTextField.Bind("value", this, "self.connectionModel.pamProvider.domainController", bindingOptions);

        var discoverButton = new UIButtonCell(UIResources.lblDiscover, false);
        // RegisterEventHandler gets both a subscribe and an unsubscribe delegate for the button's
        // Activated event.
        EventSubscriptionHandler.RegisterEventHandler(DiscoverDomainControllers,
            handler => discoverButton.NativeButton.Activated += handler,
            handler => discoverButton.NativeButton.Activated -= handler);

        box.CreateStandardRow(
            new UILabelCell(UIResources.lblDomainController, 160, true),
            textCell2,
            discoverButton
        );

        var ldapCheckBoxCell = new UICheckBoxCell("Use LDAPS");
        ldapCheckBoxCell.NativeButton.Bind("value", this, "self.connectionModel.pamProvider.lDAPSEnable");
        box.CreateCheckboxRow(
            new UILabelCell(UIResources.lblProtocol, 160, true),
            ldapCheckBoxCell
        );

        var portSelectorCell = new UIPortSelectorViewCell(100);
        // The selector treats 0 as its default value and labels it 389, the standard LDAP port.
        portSelectorCell.NativePortSelectorView.DefaultPort = 0;
        portSelectorCell.NativePortSelectorView.DefaultPortLabel = 389;
        portSelectorCell.NativePortSelectorView.Bind("port", this, "self.connectionModel.pamProvider.port");

        box.CreateStandardRow(
            new UILabelCell(UIResources.lblPort, 160, true),
            portSelectorCell
        );

        // Gateway selection row
        var gatewayCheckboxCell = new UICheckBoxCell(UIResources.lblUseDaldevelGateway);
        chkUseDaldevelGateway = gatewayCheckboxCell.NativeButton;
        // The Initial option calls UpdateGatewayVisibility right away, but gatewayRow is still
        // null at that point, so that first call returns early; the explicit call further down
        // covers the initial state.
        this.StartObserving("self.connectionModel.pamProvider.daldevelGatewayID", NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Initial, UpdateGatewayVisibility);

        EventSubscriptionHandler.RegisterEventHandler(OnGatewayCheckboxChanged,
            handler => chkUseDaldevelGateway.Activated += handler,
            handler => chkUseDaldevelGateway.Activated -= handler);

        box.CreateCheckboxRow(new UISpaceCell(160), gatewayCheckboxCell);

        var gatewayPopupCell = new UIPopUpButtonCell(300);
        popGateway = gatewayPopupCell.NativeButton;
        // The popup lists GatewayModel objects, shows their exported "name", and reads and writes
        // the chosen item through SelectedGateway.
        popGateway.Bind("content", this, "self.availableGateways");
        popGateway.Bind("contentValues", this, "self.availableGateways.name");
        popGateway.Bind("selectedObject", this, "self.selectedGateway");

        gatewayRow = box.CreateStandardRow(
            new UILabelCell(UIResources.lblGateway, 160, true),
            gatewayPopupCell
        );

        // Hidden by default and then shown only if an ID is already stored, because the observer's
        // initial call ran before this row existed.
        gatewayRow.Visible = false;
        UpdateGatewayVisibility();

        credentialSelector = new PamProviderCredentialSelector(Engine);
        // The selector is given the same provider object that the checks in OnBeforeOKClick read
        // from.
        credentialSelector.Setup(Engine, ConnectionModel.PamProvider, IsNew);
        credentialSelector.AddToGrid(box, 160, 300);

        // Add test connection button
        var testConnectionButton = new UIButtonCell(UIResources.lblTestConnection, false);
        EventSubscriptionHandler.RegisterEventHandler(TestConnection,
            handler => testConnectionButton.NativeButton.Activated += handler,
            handler => testConnectionButton.NativeButton.Activated -= handler);

        box.CreateStandardRow(
            new UISpaceCell(160),
            testConnectionButton
        );
    }

    /// <summary>
    /// Resolves credentials, asks the data source for controllers in the domain, shows them in a
    /// pick list, and writes the chosen name to the domain controller field.
    /// </summary>
    void DiscoverDomainControllers(object sender, EventArgs e)
    {
        if ((ConnectionModel?.Connection?.PAMProvider) is null)
        {
            return;
        }

        var domain = ConnectionModel.Connection.PAMProvider.DomainName ?? string.Empty;
        if (string.IsNullOrWhiteSpace(domain))
        {
            UIManager.ShowErrorMessage(MsgResources.TheDomainIsRequired);
            return;
        }

        // Extract credentials from linked credential (credential priority)
        var userName = ConnectionModel.Connection.PAMProvider.Username ?? string.Empty;
        var password = ConnectionModel.Connection.PAMProvider.Password ?? string.Empty;

        // A linked credential takes precedence over the typed user name and password; if
        // extraction returns null, the typed values are kept.
        if (!string.IsNullOrEmpty(ConnectionModel.Connection.PAMProvider.CredentialConnectionID))
        {
            // Extract credentials from linked credential connection
            var credentials = Managers.ConnectionManager.ExtractCredentials(Engine, ConnectionModel.Connection, true, new CredentialResolveParameters(ConnectionModel.Connection) { CredentialResolveMode = CredentialResolveMode.Last }, true);
            if (credentials is not null)
            {
                userName = credentials.UserName;
                password = credentials.Password;
            }
        }

        // Pass ConnectionID for editing mode, Guid.Empty for new discovery
        var connectionId = Guid.Empty;
        // New entries, or existing ones with an empty ID, pass Guid.Empty to the lookup.
        if (!IsNew && ConnectionModel.Connection.ID != Guid.Empty)
        {
            connectionId = ConnectionModel.Connection.ID;
        }

        try
        {
            // Any exception from the lookup or the dialog is reported as an error message instead
            // of being passed up.
            var dcNames = Engine.DataSource.Pam.GetDomainController(connectionId, domain, userName, password);

            if (dcNames == null || dcNames.Length == 0)
            {
                UIManager.ShowErrorMessage($"No domain controllers found for domain: {domain}");
                return;
            }

            // Table to store dialog data
            var morphedData = new Core.DataTable();
            morphedData.Columns.Add("DomainController", typeof(string));

            foreach (var dcName in dcNames)
            {
                // Null or empty names are dropped before the table goes to the pick list.
                if (!string.IsNullOrEmpty(dcName))
                {
                    morphedData.Rows.Add(new object[] { dcName });
                }
            }

            // Create the column definitions
            var columns = new[]
            {
                new ColumnBinding
                {
                    DataPropertyName = "DomainController",
                    HeaderText = UIResources.lblDomainController,
                    Name = "colDomainController",
                    Width = 400
                }
            };

            // Create and show the dialog
            var dialog = new SelectFromListViewController(Engine, morphedData, columns, false);
            dialog.Width = 500;

            // Only an OK with a non-empty selected name changes the field; cancelling leaves the
            // current value unchanged.
            if (DialogHelper.RunSheetForController(dialog) == System.Windows.Forms.DialogResult.OK)
            {
                var selectedRow = dialog.ListModel?.CurrentRow;
                if (selectedRow is not null)
                {
                    var dcName = selectedRow["DomainController"]?.ToString();
                    if (!string.IsNullOrEmpty(dcName))
                    {
                        ConnectionModel.PamProvider.DomainController = dcName;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            UIManager.ShowErrorMessage($"Failed to discover domain controllers: {ex.Message}");
        }
    }

    /// <summary>
    /// Returns a single placeholder when gateways are not supported. Otherwise it sorts gateways by
    /// name and puts a copy of the default gateway first. For example, a default named "Main"
    /// becomes "Default (Main)", using the lblDefault text. It also moves a stored farm-member ID
    /// to its farm master.
    /// </summary>
    NSArray LoadGateways()
    {
        if (!Engine.DataSource.DaldevelGateway.IsSupported)
        {
            NSArray notSupported = NSArray.FromNSObjects(new GatewayModel());
            return notSupported;
        }

        var allGateways = Engine.DataSource.DaldevelGateway.GetGateways()
            .OrderBy(g => g.Name)
            .ToList();

        // Get default gateway and insert it at the beginning with a "Default" prefix
        DaldevelGateway defaultGateway = allGateways.FirstOrDefault(g => g is not null && g.IsDefault);
        if (defaultGateway is not null)
        {
            // Create a copy with a "Default" prefix in name
            var gatewayName = defaultGateway.Name;
            // Cloned so the original entry keeps its own ID and name further down the list, which
            // therefore holds the default gateway twice.
            defaultGateway = defaultGateway.Clone();
            defaultGateway.ID = DaldevelGatewaySubDataSource.DEFAULT_GATEWAY_ID;
            defaultGateway.Name = UIResources.lblDefault + " (" + gatewayName + ")";
            allGateways.Insert(0, defaultGateway);
        }

        // Find the linked gateway or farm node containing it
        var currentGatewayID = ConnectionModel?.Connection?.PAMProvider?.DaldevelGatewayID ?? string.Empty;

        // First check if it is a direct gateway ID
        var linkedGateway = allGateways.FirstOrDefault(g => g.ID.ToString() == currentGatewayID);

        // If not found, check farm members
        if (linkedGateway is null)
        {
            // Searches the Members of every gateway; a match here is a member object, and its
            // FarmId is checked next.
            linkedGateway = allGateways
                .SelectMany(g => g.Members)
                .FirstOrDefault(member => member.ID.ToString() == currentGatewayID);
        }

        // If the linked gateway belongs to a farm
        if (linkedGateway?.FarmId != null)
        {
            // Change the connection to point to this farm master node instead
            var farmNode = allGateways.FirstOrDefault(g => g.ID == linkedGateway.FarmId);
            // The ID is changed on the provider only when the farm master is in the list, and a
            // later save keeps the master's ID.
            if (farmNode is not null && ConnectionModel?.Connection?.PAMProvider is not null)
            {
                ConnectionModel.Connection.PAMProvider.DaldevelGatewayID = farmNode.ID.ToString();
            }
        }

        var models = new List<GatewayModel>();
        foreach (var gateway in allGateways)
        {
            models.Add(new GatewayModel(gateway));
        }

        // Adds a placeholder so the popup is never empty, for example when the source returns no
        // gateways.
        if (models.Count < 1)
        {
            models.Add(new GatewayModel());
        }

        return NSArray.FromNSObjects([.. models]);
    }

    /// <summary>
    /// The lambda copies the current fields into the connection that TestProviderConnection passes
    /// in; it returns false after the domain error so the test does not run.
    /// </summary>
    void TestConnection(object sender, EventArgs e)
    {
        TestProviderConnection(PamConnectionType.Credentials, connection =>
        {
            if (string.IsNullOrWhiteSpace(ConnectionModel?.Connection?.PAMProvider?.DomainName))
            {
                UIManager.ShowErrorMessage(MsgResources.TheDomainIsRequired);
                return false;
            }

            connection.PAMProvider.DomainName = ConnectionModel.Connection.PAMProvider.DomainName;
            connection.PAMProvider.DomainController = ConnectionModel.Connection.PAMProvider.DomainController ?? string.Empty;
            connection.PAMProvider.LDAPSEnable = ConnectionModel.Connection.PAMProvider.LDAPSEnable;
            connection.PAMProvider.Port = ConnectionModel.Connection.PAMProvider.Port;
            connection.PAMProvider.DaldevelGatewayID = ConnectionModel.Connection.PAMProvider.DaldevelGatewayID ?? string.Empty;
            connection.PAMProvider.Username = ConnectionModel.Connection.PAMProvider.Username ?? string.Empty;
            connection.PAMProvider.Password = ConnectionModel.Connection.PAMProvider.Password ?? string.Empty;
            connection.PAMProvider.CredentialConnectionID = ConnectionModel.Connection.PAMProvider.CredentialConnectionID ?? string.Empty;
            return true;
        });
    }

    /// <summary>
    /// Shows or hides the gateway row to follow the checkbox; unchecking clears the stored gateway.
    /// </summary>
    void OnGatewayCheckboxChanged(object sender, EventArgs e)
    {
        // Events can arrive before the layout has created the checkbox or row; in that case
        // nothing is done.
        if (chkUseDaldevelGateway is null || gatewayRow is null)
        {
            return;
        }

        var isChecked = chkUseDaldevelGateway.State == NSCellStateValue.On;
        gatewayRow.Visible = isChecked;

        if (!isChecked && (ConnectionModel?.Connection?.PAMProvider) is not null)
        {
            ConnectionModel.Connection.PAMProvider.DaldevelGatewayID = string.Empty;
        }
    }

    /// <summary>
    /// Makes the checkbox and the gateway row follow the stored ID: a non-empty ID checks the box
    /// and shows the row, and an empty one does the reverse.
    /// </summary>
    void UpdateGatewayVisibility()
    {
        if (gatewayRow is null || (ConnectionModel?.Connection?.PAMProvider) is null)
        {
            return;
        }

        var hasGateway = !string.IsNullOrEmpty(ConnectionModel.Connection.PAMProvider.DaldevelGatewayID);
        gatewayRow.Visible = hasGateway;

        if (chkUseDaldevelGateway is not null)
        {
            chkUseDaldevelGateway.State = hasGateway ? NSCellStateValue.On : NSCellStateValue.Off;
        }
    }

    /// <summary>
    /// Wraps a gateway as an NSObject so the popup bindings can use it; the parameterless form is
    /// the "None" placeholder, with an empty GatewayID.
    /// </summary>
    sealed class GatewayModel : NSObject
    {
        public GatewayModel()
        {
            Gateway = null;
        }

        public GatewayModel(DaldevelGateway gateway)
        {
            Gateway = gateway;
        }

        public DaldevelGateway Gateway { get; }

        public string GatewayID => Gateway is not null ? Gateway.ID.ToString() : string.Empty;

        /// <summary>
        /// Exported so the "contentValues" binding can read the display text; the placeholder shows
        /// lblNone.
        /// </summary>
        [Export("name")]
        string Name => Gateway is not null ? Gateway.Name : UIResources.lblNone;
    }
}
