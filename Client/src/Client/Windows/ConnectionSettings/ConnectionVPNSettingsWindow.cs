/*
 * Specializes the settings window for VPN entries by placing the type-specific settings view and
 * an advanced VPN view as two tabs of one notebook page. AddCustomView rebuilds the notebook on
 * every call, first removing the previous notebook from the stack when a custom view already
 * exists. The nested VPNNotebook implements the connection setting page interface, so the window
 * can save it like any other page. Its save forwards to each tab that is itself a setting page and
 * stops at the first one that fails.
 */
using Client.Utils;
using Client.Views.Connections;
using interfaces = Client.Interfaces;
using Client.Views.Connections.VPNSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Windows.ConnectionSettings
{
    public sealed class ConnectionVPNSettingsWindow : BaseConnectionSettingsWindow
    {
        /// <summary>
        /// Holds the current notebook so the next AddCustomView call can remove it from the view
        /// stack.
        /// </summary>
        private Gtk.Notebook notebook;
        /// <summary>
        /// Recreated on each AddCustomView call, always with VPNEnabled set to true before its
        /// control states are applied.
        /// </summary>
        private AdvancedVPNSettingsView advancedView;

        public ConnectionVPNSettingsWindow(ConnectionEngine engine, Connection connection, IConnectionTypeDescriptor typeDescriptor, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode, Daldevel.RemoteDesktopManager.ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral = true, bool canChangeType = false)
            : base(engine, connection, typeDescriptor, Daldevel.RemoteDesktopManager.ConnectionOverrideMode.Normal, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType, false, false, false)
        {

        }
        protected override BaseGeneralSettingsView GetGeneralSettings()
        {
            return new VPNGeneralSettingsView(Engine, Connection, this.ConnectionEditMode, this.IsNew, Connection.Group);
        }

        protected override void AddCustomView()
        {
            // The old notebook is removed only when a previous custom view exists; otherwise
            // nothing is taken off the stack.
            if (this.customizedView != null)
            {
                this.RemoveViewFromStack(notebook);
            }

            notebook = new VPNNotebook(Engine, Connection);
            // When the factory returns null, the notebook and advanced view are still created, but
            // no page is added below.
            customizedView = Client.SettingsViewFactories.SettingsView.Create(Descriptor, Engine, Connection, ConnectionEditMode);
            advancedView = new AdvancedVPNSettingsView(Engine, Connection) { VPNEnabled = true };
            advancedView.SetControlStates();

            if (this.customizedView != null)
            {
                // LoadInControls runs only when the view is a BaseVPNSettingsView; any other view
                // type is added without loading the entry.
                if ((customizedView as BaseVPNSettingsView) != null)
                {
                    (customizedView as BaseVPNSettingsView).LoadInControls(Connection);
                }

                // The connection view is the first tab and the advanced view the second, in the
                // order they are appended.
                notebook.AppendPage(this.customizedView, new Gtk.Label(UIResources.lblConnection));
                notebook.AppendPage(this.advancedView, new Gtk.Label(UIResources.lblAdvanced));

                // The page is titled with the descriptor's name, and its icon is the small SVG
                // image with no effect, converted to a pixbuf.
                this.AddPage(notebook, Descriptor.Name, ImageResources.GetSvgSmallImage(Descriptor.SvgName, effect: Daldevel.RemoteDesktopManager.Managers.ImageEffect.None).ToPixbuf());
            }
        }

        /// <summary>
        /// A tab container that also acts as a connection setting page, so the window can add and
        /// save it through AddPage like a single page.
        /// </summary>
        class VPNNotebook : Gtk.Notebook, Interfaces.IConnectionSettingPage
        {
            internal VPNNotebook(ConnectionEngine engine, Connection connection)
            {
                this.LoadEngine(engine);
                this.Connection = connection;
                this.Visible = true;
                this.Sensitive = true;
                this.BorderWidth = 10;
                this.MarginStart = 15;
                this.MarginEnd = 15;
            }

            #region IConnectionSettingPage Members

            public Connection Connection { get; set; }
            #endregion

            #region IEngine Members

            public ConnectionEngine Engine { get; private set; }

            /// <summary>
            /// Swaps in ConnectionEngine.Dummy; the doOnEngineChanged argument is not read.
            /// </summary>
            public void ClearEngine(bool doOnEngineChanged = true)
            {
                this.Engine = ConnectionEngine.Dummy;
            }

            public void LoadEngine(ConnectionEngine engine)
            {
                this.Engine = engine;
            }
            #endregion

            #region ISettingPage Members

            /// <summary>
            /// Saves into the entry given at construction through the Connection property.
            /// </summary>
            public bool Save()
            {
                return this.SaveInConnection(this.Connection);
            }
            #endregion

            #region IConnectionSettingPage Members

            /// <summary>
            /// Children that are not setting pages are skipped. The first false result returns
            /// false at once, so tabs after it are not saved: if the first tab fails, the second is
            /// never asked. With no setting-page children the result is true.
            /// </summary>
            public bool SaveInConnection(Connection connectionToSave)
            {
                foreach (Gtk.Widget page in this.Children)
                {
                    var connectionSetting = page as Interfaces.IConnectionSettingPage;
                    if (connectionSetting != null)
                    {
                        if (!connectionSetting.SaveInConnection(connectionToSave))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            #endregion
        }
    }
}
