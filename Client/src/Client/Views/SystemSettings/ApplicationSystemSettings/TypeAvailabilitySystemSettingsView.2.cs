/*
 * Lets an administrator choose which entry types are excluded for a data source. It holds one
 * array of excluded type names, loaded from the edit settings. Each button opens a modal window
 * seeded with the current array, and the window's result replaces the array only when the user
 * answers OK. Sessions, application tools and the other item kinds each use their own window
 * class. Save writes the array as it stands back into the settings.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Windows.Options.ExcludedTypes;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class TypeAvailabilitySystemSettingsView : BaseSystemSettingsView
    {
        #region Widgets

        [Builder.Object] private readonly Button butSession = null;
        [Builder.Object] private readonly Button butDataEntry  = null;
        [Builder.Object] private readonly Button butContact  = null;
        [Builder.Object] private readonly Button butDocument  = null;
        [Builder.Object] private readonly Button butGroup  = null;
        [Builder.Object] private readonly Button butCredentials  = null;
        [Builder.Object] private readonly Button butSynchronizer = null;
        [Builder.Object] private readonly Button butVpn = null;
        [Builder.Object] private readonly Button butMacroScriptTool = null;

        #endregion

        #region Private Fields

        /// <summary>
        /// One array shared by every editor window, so exclusions accepted in one window are the
        /// starting point for the next.
        /// </summary>
        private string[] excludedTypes;

        #endregion

        #region Constructors

        public TypeAvailabilitySystemSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private TypeAvailabilitySystemSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("TypeAvailabilitySystemSettingsView"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // The button captions are assigned here after Translate runs, taking their text from
            // the business resource strings for each connection type.
            this.butSession.Label = BusinessResources.ConnectionType_Session;
            this.butCredentials.Label = BusinessResources.ConnectionType_Credential;
            this.butGroup.Label = BusinessResources.ConnectionType_Group;
            this.butDocument.Label = BusinessResources.ConnectionType_Document;
            this.butContact.Label = BusinessResources.ConnectionType_Contact;
            this.butDataEntry.Label = BusinessResources.ConnectionType_DataEntry;
            this.butVpn.Label = BusinessResources.ConnectionType_VPN;
            this.butMacroScriptTool.Label = BusinessResources.ConnectionType_SessionTool;
            this.butSynchronizer.Label = BusinessResources.ConnectionType_Sync;

            this.LoadSettings(dataSource);
        }

        #endregion

        #region Base Override

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            // Stores the current array reference and always reports success.
            dataSourceSettings.ExcludedTypes = this.excludedTypes;
            return true;
        }

        #endregion

        #region Private Methods

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
            // Only the array is loaded; no widget shows its contents, so nothing else needs
            // refreshing.
            this.excludedTypes = dataSourceSettings.ExcludedTypes;
        }

        /// <summary>
        /// Opens the editor window that matches the item kind and keeps the result only on OK.
        /// </summary>
        private void Edit(ItemTypeEnum itemTypeEnum)
        {
            if (itemTypeEnum == ItemTypeEnum.Session)
            {
                // Sessions get a dedicated window built around the current UI engine instead of a
                // descriptor list.
                using (var window = new ExcludedSessionOptionsWindow(EngineCurrencyManager.CurrentUIEngine))
                {
                    window.ExcludedTypes = this.excludedTypes;

                    // Run blocks until the dialog closes. Any response other than Ok keeps the
                    // previous array, and the using block disposes the window either way.
                    if (window.Run() == (int)ResponseType.Ok)
                    {
                        this.excludedTypes = window.ExcludedTypes;
                    }
                }
            }
            else
            {
                // Every other kind gets a window fed with that kind's descriptors from
                // ConnectionManager plus the kind itself, so one class serves them all.
                using (var window = new ExcludedTypeOptionsWindow(ConnectionManager.GetDescriptors(itemTypeEnum), itemTypeEnum))
                {
                    window.ExcludedTypes = this.excludedTypes;

                    if (window.Run() == (int)ResponseType.Ok)
                    {
                        this.excludedTypes = window.ExcludedTypes;
                    }
                }
            }
        }

        #endregion

        #region Events

        private void OnSession(object sender, EventArgs args)
        {
            this.Edit(ItemTypeEnum.Session);
        }

        /// <summary>
        /// The information button maps to the DataEntry item type.
        /// </summary>
        private void OnInformation(object sender, EventArgs args)
        {
            this.Edit(ItemTypeEnum.DataEntry);
        }

        private void OnContact(object sender, EventArgs args)
        {
            this.Edit(ItemTypeEnum.Contact);
        }

        private void OnDocument(object sender, EventArgs args)
        {
            this.Edit(ItemTypeEnum.Document);
        }

        /// <summary>
        /// The folder button maps to the Group item type.
        /// </summary>
        private void OnFolder(object sender, EventArgs args)
        {
            this.Edit(ItemTypeEnum.Group);
        }

        private void OnCredential(object sender, EventArgs args)
        {
            this.Edit(ItemTypeEnum.Credential);
        }

        private void OnSynchronizer(object sender, EventArgs args)
        {
            this.Edit(ItemTypeEnum.Sync);
        }

        private void OnVPN(object sender, EventArgs args)
        {
            this.Edit(ItemTypeEnum.VPN);
        }

        /// <summary>
        /// The macro button maps to the SessionTool item type.
        /// </summary>
        private void OnMacro(object sender, EventArgs args)
        {
            this.Edit(ItemTypeEnum.SessionTool);
        }

        private void OnApplicationTool(object sender, EventArgs args)
        {
            // The known session tools are sorted by Name before reaching the window. The same
            // accept-only-on-Ok rule applies to them.
            using (var window = new ExcludedApplicationToolOptionsWindow(SessionToolManager.SessionTools.OrderBy(tool => tool.Name).ToArray()))
            {
                window.ExcludedTypes = this.excludedTypes;

                if (window.Run() == (int)ResponseType.Ok)
                {
                    this.excludedTypes = window.ExcludedTypes;
                }
            }
        }

        #endregion
    }
}
