/*
 * Settings window for contact entries, built on BaseConnectionSettingsWindow. It supplies a
 * contact general-settings view and the contact type descriptors through the base class's override
 * points. It also extends the type-selection handler so that a type change is broadcast after the
 * base class has handled it.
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

public sealed class ConnectionContactSettingsWindow : BaseConnectionSettingsWindow
{
    public ConnectionContactSettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionEditMode connectionEditMode, ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral = true, bool canChangeType = false) : base(connection, typeDescriptor, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType)
    {}

    protected override BaseGeneralSettingsView GetGeneralSettings()
    {
        // The general view gets the connection, the edit mode and the connection's group.
        return new ContactGeneralSettingsView(Connection, ConnectionEditMode, Connection.Group);
    }
    
    protected override IConnectionTypeDescriptor[] GetDescriptors()
    {
        // Contact windows take their type choices from ContactTypeManager rather than from the
        // base class's list.
        return ContactTypeManager.Descriptors;
    }

    protected override void TypeSelectionFormOnSelectedChanged(object sender, EventArgs args)
    {
        base.TypeSelectionFormOnSelectedChanged(sender, args);
        // The base handler runs first, then OptionChangeManager is signalled with the name
        // "SelectedTypeChanged". The sender must be a ContactTypeDescriptor, or the cast throws
        // InvalidCastException.
        OptionChangeManager.SignalChanges(sender, "SelectedTypeChanged", (ContactTypeDescriptor)sender);
    }
}
