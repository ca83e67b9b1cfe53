/*
 * Settings window for ordinary session entries, built on BaseConnectionSettingsWindow. It keeps
 * its own copy of the isNew argument for the general view. It builds each type-selection tile so
 * that only the tile matching the connection's current type and subtype is shown and selected. On
 * save, the sub-mode chosen in the selection view is copied back into the connection before the
 * base save runs.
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

public sealed class ConnectionSettingsWindow : BaseConnectionSettingsWindow
{
    /// <summary>
    /// A private copy of the constructor argument, used only by GetGeneralSettings.
    /// </summary>
    private bool isNew; 

    public override bool AllowChangeType => AllowMultiEntryList;

    public ConnectionSettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionEditMode connectionEditMode, ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral = true, bool canChangeType = false) : base(connection, typeDescriptor, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType)
    {
        this.isNew = isNew;
    }

    protected override BaseGeneralSettingsView GetGeneralSettings()
    {
        // The entry's group path is passed as is, including an empty string for the top level.
        return new ConnectionGeneralSettingsView(Connection, ConnectionEditMode, isNew, Connection.Group);
    }

    protected override ITypeDescriptorSelection GetTypeSelectionForm(IConnectionTypeDescriptor typeDescriptor)
    {
        // customizedView is the base-class field that holds the current type-specific view; the
        // tile keeps a reference to it as FrameUserControl.
        var view = new ConnectionTypeSelectionView
        {
            Image = typeDescriptor.GetLargeImage(),
            Text = typeDescriptor.Name,
            TypeDescriptor = typeDescriptor,
            FrameUserControl = customizedView
        };
        // Selection changes on the tile go to the base class's DispatchSignal handler.
        view.SelectedChanged += DispatchSignal;
        view.SubMode = Connection.SubMode;

        // One IsOfType check sets both Visible and Selected. A descriptor that does not match the
        // connection's current type and subtype gets a hidden, unselected tile.
        view.Visible = view.Selected = typeDescriptor.IsOfType(Connection.ConnectionType, Connection.ConnectionSubType);

        return view;
    }

    protected override void Save()
    {
        // The sub-mode is read from the base's typeSelectionView before base.Save, so the
        // connection already holds the user's choice when the base save runs.
        Connection.SubMode = typeSelectionView.SubMode;
        base.Save();
    }
}
