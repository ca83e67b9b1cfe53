/*
 * Edits which item types are excluded for a data source. A single excludedTypes array is shared by
 * every editor: the constructor loads it from the editable settings, each button opens a modal
 * window seeded with the current array, and Save writes whatever the array holds at that moment. A
 * window's result replaces the array only when the window returns OK, so a cancelled dialog leaves
 * earlier choices intact. Sessions use their own window built from the engine, application tools
 * use a name-sorted tool list, and every other type uses the connection descriptors for that type.
 */
using System.Linq;
using Client.Helpers;
using Client.Windows.Options.ExcludedTypes;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    public class TypeAvailabilitySystemSettingsView : BaseSystemSettingsView
    {
#pragma warning disable 649
        [Builder.Object] private readonly Button butSession;
        [Builder.Object] private readonly Button butDataEntry;
        [Builder.Object] private readonly Button butContact;
        [Builder.Object] private readonly Button butDocument;
        [Builder.Object] private readonly Button butGroup;
        [Builder.Object] private readonly Button butCredentials;
        [Builder.Object] private readonly Button butSynchronizer;
        [Builder.Object] private readonly Button butVpn;
        [Builder.Object] private readonly Button butMacroScriptTool;
#pragma warning restore 649

        /// <summary>
        /// Holds the exclusions edited so far. It is replaced, not modified in place, each time a
        /// window returns OK.
        /// </summary>
        private string[] excludedTypes;

        public TypeAvailabilitySystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        private TypeAvailabilitySystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject("TypeAvailabilitySystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // These labels are assigned after Translate, so the business resource strings replace
            // any builder text. The macro/script-tool button shows the session-tool type name.
            this.butSession.Label = BusinessResources.ConnectionType_Session;
            this.butCredentials.Label = BusinessResources.ConnectionType_Credential;
            this.butGroup.Label = BusinessResources.ConnectionType_Group;
            this.butDocument.Label = BusinessResources.ConnectionType_Document;
            this.butContact.Label = BusinessResources.ConnectionType_Contact;
            this.butDataEntry.Label = BusinessResources.ConnectionType_DataEntry;
            this.butVpn.Label = BusinessResources.ConnectionType_VPN;
            this.butMacroScriptTool.Label = BusinessResources.ConnectionType_SessionTool;
            this.butSynchronizer.Label = BusinessResources.ConnectionType_Sync;
            this.LoadSettings(this.Engine.DataSource);
        }

        /// <summary>
        /// Always succeeds. It stores the array as it currently stands, even if no editor was ever
        /// opened.
        /// </summary>
        public override bool Save(DataSourceSettings dataSourceSettings)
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
        /// Shows the modal editor for one item type and commits its exclusions only on OK. The
        /// window is disposed after Run, whatever the response.
        /// </summary>
        private void Edit(ItemTypeEnum itemTypeEnum)
        {
            // Session is the only type routed to the engine-based window; every other value falls
            // through to the descriptor-based window below.
            if (itemTypeEnum == ItemTypeEnum.Session)
            {
                var excludedSessionOptionsWindow = new ExcludedSessionOptionsWindow(this.Engine);
                excludedSessionOptionsWindow.ExcludedTypes = this.excludedTypes;

                if (excludedSessionOptionsWindow.Run() == (int)ResponseType.Ok)
                {
                    this.excludedTypes = excludedSessionOptionsWindow.ExcludedTypes;
                }

                excludedSessionOptionsWindow.Dispose();
                return;
            }

            // Passes the type as well as its descriptors, so the window can tell which kind of
            // item it is listing.
            ExcludedTypeOptionsWindow excludedTypeOptionsWindow = new ExcludedTypeOptionsWindow(ConnectionManager.GetDescriptors(itemTypeEnum), itemTypeEnum);
            excludedTypeOptionsWindow.ExcludedTypes = this.excludedTypes;

            if (excludedTypeOptionsWindow.Run() == (int)ResponseType.Ok)
            {
                this.excludedTypes = excludedTypeOptionsWindow.ExcludedTypes;
            }

            excludedTypeOptionsWindow.Dispose();
        }

        private void OnSession(object sender, System.EventArgs args)
        {
            this.Edit(ItemTypeEnum.Session);
        }

        /// <summary>
        /// The handler names do not match the types they edit. This one edits DataEntry, OnFolder
        /// edits Group, and OnMacro edits ScriptTool.
        /// </summary>
        private void OnInformation(object sender, System.EventArgs args)
        {
            this.Edit(ItemTypeEnum.DataEntry);
        }

        private void OnContact(object sender, System.EventArgs args)
        {
            this.Edit(ItemTypeEnum.Contact);
        }

        private void OnDocument(object sender, System.EventArgs args)
        {
            this.Edit(ItemTypeEnum.Document);
        }

        private void OnFolder(object sender, System.EventArgs args)
        {
            this.Edit(ItemTypeEnum.Group);
        }

        private void OnCredential(object sender, System.EventArgs args)
        {
            this.Edit(ItemTypeEnum.Credential);
        }

        private void OnSynchronizer(object sender, System.EventArgs args)
        {
            this.Edit(ItemTypeEnum.Sync);
        }

        private void OnVPN(object sender, System.EventArgs args)
        {
            this.Edit(ItemTypeEnum.VPN);
        }

        private void OnMacro(object sender, System.EventArgs args)
        {
            this.Edit(ItemTypeEnum.ScriptTool);
        }

        /// <summary>
        /// Follows the same seed, run, commit-on-OK and dispose sequence as Edit, but lists the
        /// session tools sorted by Name.
        /// </summary>
        private void OnApplicationTool(object sender, System.EventArgs args)
        {
            var excludedTypeOptionsWindow = new ExcludedApplicationToolOptionsWindow(SessionToolManager.SessionTools.OrderBy(tool => tool.Name).ToArray());
            excludedTypeOptionsWindow.ExcludedTypes = this.excludedTypes;

            if (excludedTypeOptionsWindow.Run() == (int)ResponseType.Ok)
            {
                this.excludedTypes = excludedTypeOptionsWindow.ExcludedTypes;
            }

            excludedTypeOptionsWindow.Dispose();
        }
    }
}
