/*
 * Settings window for document entries, built on BaseConnectionSettingsWindow. It supplies a
 * document general view, and it lets the user change the type under the same AllowMultiEntryList
 * rule as other windows. When the window is opened for a template, it marks the connection as
 * either a local or a shared template.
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

public sealed class ConnectionDocumentSettingsWindow : BaseConnectionSettingsWindow
{
    public override bool AllowChangeType => AllowMultiEntryList;

    /// <summary>
    /// The template flags are set after the base constructor has run, on the base's Connection
    /// property.
    /// </summary>
    public ConnectionDocumentSettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionEditMode connectionEditMode, ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral = true, bool canChangeType = false, bool isTemplate = false, bool localTemplate = false) : base(connection, typeDescriptor, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType)
    {
        // When the window is not for a template, neither template flag is touched.
        if (!isTemplate)
        {
            return;
        }
        
        // localTemplate is read only when isTemplate is true. For example, isTemplate true with
        // localTemplate false sets SharedTemplate.
        if (localTemplate)
        {
            Connection.LocalTemplate = true;
        }
        else
        {
            Connection.SharedTemplate = true;
        }
    }

    protected override BaseGeneralSettingsView GetGeneralSettings()
    {
        return new GeneralDocumentSettingsView(Connection, ConnectionEditMode, Connection.Group);
    }
}
