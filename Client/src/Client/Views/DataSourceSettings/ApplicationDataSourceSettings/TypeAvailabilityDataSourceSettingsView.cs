/*
 * Lets the user choose which item types, session kinds and application tools a data source
 * excludes. A single excludedTypes array is loaded from the data source's edit settings and handed
 * to a dialog for each category. It is replaced only when that dialog returns Ok, and Save writes
 * it into the given settings. Sessions, other item types and application tools each use a
 * different dialog class, but they all read and write the same field, so choices confirmed in one
 * dialog are what the next dialog starts from.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Windows.Options.ExcludedTypes;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using GLib;
using Window = Gtk.Window;

namespace Client.Views.DataSourceSettings.ApplicationDataSourceSettings
{
    public class TypeAvailabilityDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
        #region Widgets
        [Builder.Object] private readonly Gtk.Button butSession;
        [Builder.Object] private readonly Gtk.Button butDataEntry;
        [Builder.Object] private readonly Gtk.Button butContact;
        [Builder.Object] private readonly Gtk.Button butDocument;
        [Builder.Object] private readonly Gtk.Button butGroup;
        [Builder.Object] private readonly Gtk.Button butCredentials;
        [Builder.Object] private readonly Gtk.Button butSynchronizer;
        [Builder.Object] private readonly Gtk.Button butVpn;
        [Builder.Object] private readonly Gtk.Button butMacroScriptTool;
        #endregion

        #region Variables
        /// <summary>
        /// Working value shared by every dialog. It keeps the loaded value until a dialog returns
        /// Ok, and whatever it holds when Save runs is stored, including null if the settings had
        /// none.
        /// </summary>
        private string[] excludedTypes;
        #endregion

        #region Constructor
        public TypeAvailabilityDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect binds the button fields and signal handlers first; the labels and
        /// LoadSettings below depend on those fields being set.
        /// </summary>
        private TypeAvailabilityDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();

            // Captions come from the item-type names in BusinessResources rather than from the
            // builder definition.
            this.butSession.Label = BusinessResources.ConnectionType_Session;
            this.butCredentials.Label = BusinessResources.ConnectionType_Credential;
            this.butGroup.Label = BusinessResources.ConnectionType_Group;
            this.butDocument.Label = BusinessResources.ConnectionType_Document;
            this.butContact.Label = BusinessResources.ConnectionType_Contact;
            this.butDataEntry.Label = BusinessResources.ConnectionType_DataEntry;
            this.butVpn.Label = BusinessResources.ConnectionType_VPN;
            this.butMacroScriptTool.Label = BusinessResources.ConnectionType_SessionTool;
            this.butSynchronizer.Label = BusinessResources.ConnectionType_Sync;

            LoadSettings(dataSource);
        }
        #endregion

        #region Method
        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.ExcludedTypes = this.excludedTypes;
            
            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();

            this.excludedTypes = settings.ExcludedTypes;
        }

        /// <summary>
        /// Opens the exclusion dialog for one item type and blocks in Run until it closes. Session
        /// uses its own window built from the current UI engine. Every other type gets a window
        /// that lists the connection descriptors ConnectionManager returns for that type.
        /// </summary>
        private void Edit(Daldevel.RemoteDesktopManager.ItemTypeEnum itemTypeEnum)
        {
            if (itemTypeEnum == Daldevel.RemoteDesktopManager.ItemTypeEnum.Session)
            {
                var sessionWindow = new ExcludedSessionOptionsWindow(EngineCurrencyManager.CurrentUIEngine);

                sessionWindow.ExcludedTypes = this.excludedTypes;
                // Only an Ok response copies the dialog's list back; Cancel or closing the window
                // keeps the previous array.
                if (sessionWindow.Run() == (int)ResponseType.Ok)
                {
                    this.excludedTypes = sessionWindow.ExcludedTypes;
                }

                sessionWindow.Destroy();
                // Returning here stops the session case from also opening the generic window
                // below.
                return;
            }

            var typeWindow = new ExcludedTypeOptionsWindow(ConnectionManager.GetDescriptors(itemTypeEnum), itemTypeEnum);

            typeWindow.ExcludedTypes = this.excludedTypes;
            if (typeWindow.Run() == (int)ResponseType.Ok)
            {
                this.excludedTypes = typeWindow.ExcludedTypes;
            }

            typeWindow.Destroy();
        }
        #endregion

        #region Event
        /// <summary>
        /// Each handler in this region is bound by Autoconnect through the builder's signal names.
        /// Apart from the application tool handler, each one only forwards a fixed item type to
        /// Edit.
        /// </summary>
        private void OnSession(object sender, EventArgs args)
        {
            this.Edit(Daldevel.RemoteDesktopManager.ItemTypeEnum.Session);
        }

        private void OnInformation(object sender, EventArgs args)
        {
            this.Edit(Daldevel.RemoteDesktopManager.ItemTypeEnum.DataEntry);
        }

        private void OnContact(object sender, EventArgs args)
        {
            this.Edit(Daldevel.RemoteDesktopManager.ItemTypeEnum.Contact);
        }

        private void OnDocument(object sender, EventArgs args)
        {
            this.Edit(Daldevel.RemoteDesktopManager.ItemTypeEnum.Document);
        }

        private void OnFolder(object sender, EventArgs args)
        {
            // Folders are edited as the VirtualFolder item type.
            this.Edit(Daldevel.RemoteDesktopManager.ItemTypeEnum.VirtualFolder);
        }

        private void OnCredential(object sender, EventArgs args)
        {
            this.Edit(Daldevel.RemoteDesktopManager.ItemTypeEnum.Credential);
        }

        private void OnSynchronizer(object sender, EventArgs args)
        {
            // The synchronizer handler edits the Login item type.
            this.Edit(Daldevel.RemoteDesktopManager.ItemTypeEnum.Login);
        }

        private void OnVPN(object sender, EventArgs args)
        {
            this.Edit(Daldevel.RemoteDesktopManager.ItemTypeEnum.VPN);
        }

        private void OnMacro(object sender, EventArgs args)
        {
            this.Edit(Daldevel.RemoteDesktopManager.ItemTypeEnum.SessionTool);
        }

        private void OnApplicationTool(object sender, EventArgs args)
        {
            // Application tools are not an item type, so this bypasses Edit. The dialog gets every
            // known session tool, sorted by name, and follows the same pattern: copy back only on
            // Ok, then Destroy.
            var excludedTypes = new ExcludedApplicationToolOptionsWindow(SessionToolManager.SessionTools.OrderBy(tool => tool.Name).ToArray());
            
            excludedTypes.ExcludedTypes = this.excludedTypes;
            if (excludedTypes.Run() == (int)ResponseType.Ok)
            {
                this.excludedTypes = excludedTypes.ExcludedTypes;
            }

            excludedTypes.Destroy();
        }
        #endregion
    }
}
