/*
 * Builds the macOS settings form for an Active Directory console connection and can test an LDAP
 * connection from it. LoadView lays out rows in a grid and binds each control to
 * connectionModel.activeDirectoryConsole through key-value bindings, so edits flow straight into
 * the model. Two observers then drive the form: the credential source mode decides whether the
 * user name and password fields are enabled, and the domain type decides which rows are visible.
 * TestConnection reads the current settings, resolves credentials on a cloned connection, and runs
 * connect, root DSE load and bind in order, stopping at the first failure.
 */
using System;
using System.Linq;
using AppKit;
using Daldevel.Cadeau;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.CynoNor.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;


namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// The attribute links this controller to the Active Directory console descriptor type, and the
/// descriptor constructor passes the current UI engine to the base class.
/// </summary>
[EditorForTypeDescriptor(typeof(ActiveDirectoryConsoleConnectionTypeDescriptor))]
public class ActiveDirectoryConsoleConnectionSettingsViewController : BaseSettingsViewController
{
    /// <summary>
    /// Row references are kept so SetControlStates can show or hide rows after the layout is built.
    /// </summary>
    private UIRow domainRow;
    private UIRow hostRow;
    /// <summary>
    /// Backing value for LoginEnabled, which CredentialSourceModeChanged recomputes.
    /// </summary>
    private Boolean loginEnabled;
    private UIRow notSupportedRow;
    private UIRow organisationalUnitRow;
    private UIRow pathRow;

    public ActiveDirectoryConsoleConnectionSettingsViewController(NativeHandle handle) : base(handle)
    {
    }

    public ActiveDirectoryConsoleConnectionSettingsViewController(NSCoder coder) : base(coder)
    {
    }

    public ActiveDirectoryConsoleConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(EngineCurrencyManager.CurrentUIEngine, descriptor)
    {
    }

    /// <summary>
    /// Exported for key-value coding; the WillChangeValue/DidChangeValue pair notifies the
    /// "enabled" bindings on the user name and password controls so they refresh when the value
    /// changes.
    /// </summary>
    [Export("loginEnabled")]
    public Boolean LoginEnabled
    {
        get => this.loginEnabled;
        set
        {
            WillChangeValue("loginEnabled");
            this.loginEnabled = value;
            DidChangeValue("loginEnabled");
        }
    }

    public override void LoadView()
    {
        // Starts with a 600x600 frame; the preferred size is replaced later by the grid's computed
        // minimum size.
        base.LoadView(new CoreGraphics.CGRect(0, 0, 600, 600));

        BindingOptions bindingOption = new BindingOptions { ContinuouslyUpdatesValue = true };

        var grid = new UIGrid.UIGrid(Class.Name);

        UIBox resourcesBox = grid.CreateBox(false);

        var cellMode = new UIPopUpButtonCell(200);
        // The popup lists the available domain types, and its selection writes domainType, which
        // LoadView also observes to rerun SetControlStates.
        cellMode.NativeButton.Bind("content", this, "self.connectionModel.activeDirectoryConsole.availableDomainTypes", null);
        cellMode.NativeButton.Bind("contentValues", this, "self.connectionModel.activeDirectoryConsole.availableDomainTypes.text", null);
        cellMode.NativeButton.Bind("selectedObject", this, "self.connectionModel.activeDirectoryConsole.domainType", null);
        resourcesBox.CreateStandardRow(new UILabelCell(UIResources.lblMode, 160, true), cellMode);

        // The not-supported message row is made visible only for the Auto domain type.
        var cell = new UILabelCell(MsgResources.NotSupportedOnMac, false) { TopPadding = 3 };

        cell.NativeLabel.Alignment = NSTextAlignment.Left;
        cell.NativeLabel.TextColor = NSColor.ControlAccent;
        this.notSupportedRow = resourcesBox.CreateCheckboxRow(new UISpaceCell(160), cell);

        var cellHost = new UITextFieldCell()
        {
            RightPadding = 1
        };
        // ContinuouslyUpdatesValue pushes every keystroke into the model instead of waiting for
        // editing to end.
        cellHost.NativeTextField.Bind("value", this, "self.connectionModel.activeDirectoryConsole.host", bindingOption);

        var browseHostButtons = new UIButtonCell(NSImage.ImageNamed(NSImageName.Network), false);
        EventSubscriptionHandler.RegisterEventHandler(this.BrowseHosts, (eventHandler) => browseHostButtons.NativeButton.Activated += eventHandler, (eventHandler) => browseHostButtons.NativeButton.Activated -= eventHandler);

        this.hostRow = resourcesBox.CreateStandardRow(new UILabelCell(UIResources.lblHost, 160, true), cellHost, browseHostButtons);

        var pathCell = new UITextFieldCell()
        {
            RightPadding = 1
        };
        // The path field is bound to the same host property as the host field; in Specific mode
        // TestConnection parses the first line of host as an LDAP URL.
        pathCell.NativeTextField.Bind("value", this, "self.connectionModel.activeDirectoryConsole.host", bindingOption);

        var infoButton = new UIButtonCell(Resources.InformationTemplate, false);
        EventSubscriptionHandler.RegisterEventHandler(this.ShowLDAPPathInfo, (eventHandler) => infoButton.NativeButton.Activated += eventHandler, (eventHandler) => infoButton.NativeButton.Activated -= eventHandler);

        this.pathRow = resourcesBox.CreateStandardRow(new UILabelCell(UIResources.lblPath, 160, true), pathCell, infoButton);

        var cellDomain = new UITextFieldCell(360);
        cellDomain.NativeTextField.Bind("value", this, "self.connectionModel.activeDirectoryConsole.domain", bindingOption);
        this.domainRow = resourcesBox.CreateStandardRow(new UILabelCell(UIResources.lblDomain, 160, true), cellDomain);

        var cellOrganisationalUnit = new UITextFieldCell(360);
        cellOrganisationalUnit.NativeTextField.Bind("value", this, "self.connectionModel.activeDirectoryConsole.organisationalUnit", bindingOption);
        this.organisationalUnitRow = resourcesBox.CreateStandardRow(new UILabelCell(UIResources.lblOUContainerDn, 160, true), cellOrganisationalUnit);

        var cellUseLdap = new UICheckBoxCell(UIResources.lblUseLDAPOverSSL);
        cellUseLdap.NativeButton.Bind("value", this, "self.connectionModel.activeDirectoryConsole.isLDAPS");
        resourcesBox.CreateCheckboxRow(new UISpaceCell(160), cellUseLdap);

        // DefaultPort 0 with the 389 label means no custom port; TestConnection then leaves the
        // LDAP connection's port unset.
        var cellPort = new UIPortSelectorViewCell(100)
        {
            NativePortSelectorView =
            {
                DefaultPort = 0,
                DefaultPortLabel = 389
            }
        };
        cellPort.NativePortSelectorView.Bind("port", this, "self.connectionModel.activeDirectoryConsole.lDAPSCustomPort");

        resourcesBox.CreateStandardRow(new UILabelCell(UIResources.lblPort, 160, true), cellPort);

        var cellName = new UITextFieldCell(360);
        cellName.NativeTextField.Bind("value", this, "self.connectionModel.activeDirectoryConsole.userName", bindingOption);
        // Disabled unless credentials are entered manually and this is not a batch edit, as
        // computed in CredentialSourceModeChanged.
        cellName.NativeTextField.Bind("enabled", this, "self.loginEnabled");
        resourcesBox.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 160, true), cellName);

        var cellPassword = new UIPasswordViewCell(engine:this.Engine, width: 360)
        {
            NativePasswordView =
            {
                ShowOptionButton = true,
                ShowToggleButton = true
            }
        };
        cellPassword.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.activeDirectoryConsole.password", bindingOption);
        cellPassword.NativePasswordView.Bind("enabled", this, "self.loginEnabled");
        resourcesBox.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 160, true), cellPassword);

        var testConnectionButton = new UIButtonCell(UIResources.butTestConnection, false);
        EventSubscriptionHandler.RegisterEventHandler(this.TestConnection, (eventHandler) => testConnectionButton.NativeButton.Activated += eventHandler, (eventHandler) => testConnectionButton.NativeButton.Activated -= eventHandler);
        resourcesBox.CreateStandardRow(new UISpaceCell(160), testConnectionButton);

        // The preferred size is taken from the grid's minimum size before the grid is embedded in
        // the view.
        View.PreferredSize = grid.GetMinimumSize(false, true);
        grid.EmbedUnder(View);

        // The Initial option runs the handler once immediately, so LoginEnabled is correct before
        // any change is observed.
        this.StartObserving("self.connectionModel.credentialSourceMode", NSKeyValueObservingOptions.Initial | NSKeyValueObservingOptions.New, CredentialSourceModeChanged);

        this.StartObserving("self.connectionModel.activeDirectoryConsole.domainType", NSKeyValueObservingOptions.Initial | NSKeyValueObservingOptions.New, SetControlStates);

        SetControlStates();
    }
    
    /// <summary>
    /// Lets the user pick a host from a selection dialog; a null result leaves the current host
    /// unchanged.
    /// </summary>
    private void BrowseHosts(Object sender, EventArgs e)
    {
        var result = Kernel.UIService.SelectHost(null);
        if (result is { })
        {
            this.ConnectionModel.ActiveDirectoryConsole.Host = result;
        }
    }

    /// <summary>
    /// LoginEnabled is true only when a credential source mode is set, it equals Manual, and the
    /// controller is not in batch edit; a null mode value yields false.
    /// </summary>
    private void CredentialSourceModeChanged()
    {
        this.LoginEnabled = this.ConnectionModel.CredentialSourceModeValue is { } && (CredentialSourceMode)this.ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.Manual && !this.BatchEdit;
    }

    /// <summary>
    /// Domain shows host, domain and OU rows; Specific shows only the path row; Auto shows the
    /// not-supported message and the OU row. Any other value leaves visibility as it was.
    /// </summary>
    private void SetControlStates()
    {
        switch (this.ConnectionModel.Connection.ActiveDirectoryConsole.DomainControllerSelection)
        {
            case ActiveDirectoryDomainType.Domain:
                this.notSupportedRow.Visible = false;
                this.hostRow.Visible = true;
                this.pathRow.Visible = false;
                this.domainRow.Visible = true;
                this.organisationalUnitRow.Visible = true;
                break;
            case ActiveDirectoryDomainType.Specific:
                this.notSupportedRow.Visible = false;
                this.hostRow.Visible = false;
                this.pathRow.Visible = true;
                this.domainRow.Visible = false;
                this.organisationalUnitRow.Visible = false;
                break;
            case ActiveDirectoryDomainType.Auto:
                this.notSupportedRow.Visible = true;
                this.hostRow.Visible = false;
                this.pathRow.Visible = false;
                this.domainRow.Visible = false;
                this.organisationalUnitRow.Visible = true;
                break;
        }
    }

    /// <summary>
    /// Opens a reference page about LDAP path syntax through the "open" command.
    /// </summary>
    private void ShowLDAPPathInfo(Object sender, EventArgs e)
    {
        ProcessManager.Start("open", "https://msdn.microsoft.com/en-us/library/aa746384(v=vs.85).aspx", true, false, 0, true);
    }

    /// <summary>
    /// Certificate decisions are handed to the user through a prompt that names the host from the
    /// model, not the host parsed from an LDAP URL.
    /// </summary>
    private Boolean SslCertificateCallback(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslpolicyerrors)
    {
        return Kernel.UIService.PromptForCertificate(certificate, this.ConnectionModel.ActiveDirectoryConsole.Host);
    }

    private void TestConnection(Object sender, EventArgs e)
    {
        // The wait indicator is shown first, and the finally block hides it on every path,
        // including early returns and exceptions.
        try
        {
            UIManager.ShowWaitProgress(MsgResources.TestingConnection);

            var host = this.ConnectionModel.ActiveDirectoryConsole.Host;
            var port = this.ConnectionModel.ActiveDirectoryConsole.LDAPSCustomPort;
            var organisationalUnit = this.ConnectionModel.ActiveDirectoryConsole.OrganisationalUnit;
            var isLdaps = this.ConnectionModel.ActiveDirectoryConsole.IsLDAPS;

            // Credentials are resolved on a clone, and the user name, password and domain are read
            // from that clone rather than from the edited connection.
            var cloneConnection = this.ConnectionModel.Connection.Clone(false, false);

            CredentialTypeManager.PrepareCredentials(this.Engine, cloneConnection,
                new CredentialResolveParameters(this.ConnectionModel.Connection) { CredentialConnectionID = this.ConnectionModel.Connection.ID.ToString() },
                null,
                null);

            var username = cloneConnection.ActiveDirectoryConsole.UserName;
            var password = cloneConnection.ActiveDirectoryConsole.Password;
            var domain = cloneConnection.ActiveDirectoryConsole.Domain;

            // A "CORP\alice" user name splits into domain "CORP" and user "alice", overriding the
            // domain field; only the first two parts are used.
            if (username.Contains('\\'))
            {
                var split = username.Split('\\', StringSplitOptions.None);
                domain = split[0];
                username = split[1];
            }

            switch (this.ConnectionModel.Connection.ActiveDirectoryConsole.DomainControllerSelection)
            {
                case ActiveDirectoryDomainType.Specific:
                    // In Specific mode the host text may hold several lines; only the first is
                    // parsed, and its host, port and base distinguished name replace the form
                    // values.
                    var ldapUrl = new LDAPUrl(host.Split("\n", StringSplitOptions.None).First());
                    host = ldapUrl.Host;
                    port = ldapUrl.Port;
                    organisationalUnit = ldapUrl.BaseDistinguisedName;

                    // With LDAPS checked and a URL port of 389, the port becomes 636; a secure URL
                    // also turns on LDAPS even if the checkbox is clear.
                    if (isLdaps && port == 389)
                    {
                        port = 636;
                    }
                    isLdaps |= ldapUrl.IsSecure;
                    break;
            }


            var connection = new LDAPConnection
            {
                Host = host,
                Login = username,
                Password = password,
                Domain = domain
            };

            // Certificate validation during the secure handshake goes through
            // SslCertificateCallback.
            connection.SSLCertificateCallback += new System.Net.Security.RemoteCertificateValidationCallback(this.SslCertificateCallback);

            if (isLdaps)
            {
                connection.UseSSL = true;
            }
            // A port of 0 leaves the connection's own default port in place.
            if (port != 0)
            {
                connection.Port = port;
            }

            // Connect, LoadRootDSE and Bind run in that order; a non-zero result code shows the
            // LDAP error and stops the test.
            var result = connection.Connect();

            if (result.ResultCode != 0)
            {
                ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                return;
            }

            result = connection.LoadRootDSE();

            if (result.ResultCode != 0)
            {
                ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                return;
            }

            result = connection.Bind();

            if (result.ResultCode != 0)
            {
                ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                return;
            }

            // The OU is checked only when one is given; a missing entry is reported as an invalid
            // organisational unit.
            if (!string.IsNullOrEmpty(organisationalUnit))
            {
                var ou = connection.GetEntry(organisationalUnit);
                if (ou == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.InvalidOrganizationalUnit);
                    return;
                }
            }

            UIManager.ShowMessage(MsgResources.ConnectionSuccessful);
        }
        catch (Exception ex)
        {
            // Exceptions are logged and their message is shown to the user. The
            // finally block still closes the wait indicator.
            LogManager.LogSilentError(ex, true);
            UIManager.ShowErrorMessage(ex.Message);
        }
        finally
        {
            UIManager.HideWaitProgress();
        }
    }
}
