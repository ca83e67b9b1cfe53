/*
 * Settings window for VPN entries. Instead of placing the type-specific view on the page stack
 * directly, it wraps it in a two-tab notebook with "Connection" and "Advanced" pages. The notebook
 * acts as one settings page whose save is passed on to each child page in turn. AddCustomView can
 * run more than once; each call removes the notebook left by the previous call and builds a new
 * one.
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

public sealed class ConnectionVPNSettingsWindow : BaseConnectionSettingsWindow
{
    /// <summary>
    /// The notebook that is currently on the page stack; RemoveViewFromStack needs this reference
    /// on the next call.
    /// </summary>
    private Notebook notebook;
    private AdvancedVPNSettingsView advancedView;

    public ConnectionVPNSettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionEditMode connectionEditMode, ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral = true, bool canChangeType = false) : base(connection, typeDescriptor, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType)
    {
    }

    protected override BaseGeneralSettingsView GetGeneralSettings()
    {
        return new VPNGeneralSettingsView(Connection, ConnectionEditMode, IsNew, Connection.Group);
    }
    
    protected override void AddCustomView()
    {
        // A non-null customizedView means an earlier call built a notebook, so that notebook is
        // removed before it is replaced.
        if (customizedView != null)
        {
            RemoveViewFromStack(notebook);
        }

        notebook = new VPNNotebook(Connection);

        // The factory may return null. In that case the new notebook and advanced view are built
        // but never added, so the VPN page is missing.
        customizedView = SettingsViewFactories.SettingsView.Create(Descriptor, [Connection, ConnectionEditMode]);

        // VPNEnabled is set before SetControlStates, so the control states are computed with VPN
        // turned on.
        advancedView = new AdvancedVPNSettingsView(Connection)
        {
            VPNEnabled = true
        };
        advancedView.SetControlStates();

        if (customizedView != null)
        {
            // Controls are filled from the connection only when the view derives from
            // BaseVPNSettingsView. Other views are added as returned.
            var vpnCustomizedView = customizedView as BaseVPNSettingsView;
            if (vpnCustomizedView != null)
            {
                vpnCustomizedView.LoadInControls(Connection);
            }

            // Tabs are appended in order, so the type-specific view is the first tab and the
            // advanced view is the second.
            notebook.AppendPage(customizedView, new Label(UIResources.lblConnection));
            notebook.AppendPage(advancedView, new Label(UIResources.lblAdvanced));

            // The page takes its title and small SVG icon from the current descriptor.
            AddPage(notebook, Descriptor.Name, ImageResources.GetSvgSmallImage(Descriptor.SvgName).ToPixbuf());
        }
    }

    /// <summary>
    /// Lets the tab container stand on the page stack as a single settings page.
    /// </summary>
    private class VPNNotebook : Notebook, IConnectionSettingPage
    {
        internal VPNNotebook(Connection connection)
        {
            Connection = connection;
            base.Visible = true;
            base.Sensitive = true;
            base.BorderWidth = 10;
            this.MarginStart = 15;
            this.MarginEnd = 15;
        }

        public Connection Connection { get; set; }

        /// <inheritdoc/>
        public new bool Save() => SaveInConnection(Connection);

        public bool SaveInConnection(Connection connectionToSave)
        {
            // Children are visited in tab order, and children that are not settings pages are
            // skipped. The loop stops at the first child that reports failure, so if the
            // Connection tab fails, the Advanced tab is never saved. A notebook with no
            // settings-page children returns true.
            foreach (var child in Children)
            {
                if (child is not IConnectionSettingPage connectionSettingPage)
                {
                    continue;
                }

                if (!connectionSettingPage.SaveInConnection(connectionToSave))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
