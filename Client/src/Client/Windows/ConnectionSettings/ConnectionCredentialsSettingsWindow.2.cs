/*
 * Settings window for credential entries, built on BaseConnectionSettingsWindow. It supplies a
 * credential general view and the credential type descriptors. On save, it copies the chosen
 * descriptor's type and subtype into Connection.Credentials before the base save runs. The
 * constructor passes three extra "my default" mode flags to the base class.
 */
using Client.Interfaces;
using Client.ViewFactories;
using Client.Views.Connections;
using Client.Views.Connections.ConnectionSettings;
using Client.Views.Connections.ContactSettings;
using Client.Views.Connections.CredentialSettings;
using Client.Views.Connections.DataEntrySettings;
using Client.Views.Connections.DocumentSettings;
using Client.Views.Connections.GroupSettings;
using Client.Views.Connections.RootSettings;
using Client.Views.Connections.VPNSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Daldevel.RemoteDesktopManager.Configurations;

namespace Client.Windows.ConnectionSettings;

public sealed class ConnectionCredentialsSettingsWindow : BaseConnectionSettingsWindow
{
    /// <summary>
    /// The type can be changed only when the base class's AllowMultiEntryList is true.
    /// </summary>
    public override bool AllowChangeType => AllowMultiEntryList;

    /// <summary>
    /// The three isMyDefault flags default to false and are only forwarded to the base constructor.
    /// </summary>
    public ConnectionCredentialsSettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionEditMode connectionEditMode, ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral = true, bool canChangeType = false, bool isMyDefaultPrivateKeyMode = false, bool isMyDefaultPrivilegedAccountMode = false, bool isMyDefaultCredentialsMode = false) : base(connection, typeDescriptor, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType, isMyDefaultPrivateKeyMode, isMyDefaultPrivilegedAccountMode, isMyDefaultCredentialsMode)
    {}

    protected override BaseGeneralSettingsView GetGeneralSettings()
    {
        return new CredentialGeneralSettingsView(Connection, ConnectionEditMode, Connection.Group);
    }

    protected override void Save()
    {
        // The descriptor's TypeValue is converted to the credential resolver type through
        // CredentialResolverConnectionTypeDescriptor before it is stored.
        Connection.Credentials.CredentialType = CredentialResolverConnectionTypeDescriptor.ToCredentialResolverConnectionType(Descriptor.TypeValue);
        Connection.Credentials.ConnectionSubType = Descriptor.SubType;
        // Both credential fields are written before base.Save, so the base save sees the type and
        // subtype of the currently selected descriptor.
        base.Save();
    }

    protected override IConnectionTypeDescriptor[] GetDescriptors()
    {
        return CredentialTypeManager.Descriptors;
    }
}
