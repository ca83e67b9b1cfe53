/*
 * Shows the common name, DN and full attribute list of any directory entry. It also supplies the
 * two static helpers the group window uses. LoadAttributesListView fills a list store with one row
 * per schema attribute. OpenPropertyEditor opens the list or single-value editor for the activated
 * row and reloads the list after OK. The entry is re-read by DN in the constructor, and the
 * editors write to the server themselves.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows.ActiveDirectory
{
    public class ActiveDirectoryObjectPropertiesWindow : BaseModalDialog
    {
        [UI] private readonly Entry txtCommonName = null!;
        [UI] private readonly Entry txtDistinguishedName = null!;
        [UI] private readonly TreeView tvAttributes = null!;
        [UI] private readonly ListStore storeAttributes = null!;

        private readonly LDAPEntry activeDirectoryUser;
        private readonly LDAPConnection ldapConnection;

        public ActiveDirectoryObjectPropertiesWindow(LDAPEntry activeDirectoryUser, LDAPConnection ldapConnection) : this(activeDirectoryUser, ldapConnection, BuilderHelper.CreateBuilder())
        {
            
        }

        private ActiveDirectoryObjectPropertiesWindow(LDAPEntry activeDirectoryUser, LDAPConnection ldapConnection, Builder builder) : base(builder.GetRawOwnedObject(nameof(ActiveDirectoryObjectPropertiesWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.activeDirectoryUser = activeDirectoryUser;
            this.ldapConnection = ldapConnection;
            // Re-reads the entry by DN. When that returns null, the controls stay empty.
            this.activeDirectoryUser = ldapConnection.GetEntry(activeDirectoryUser.DistinguishedName);

            if (this.activeDirectoryUser == null)
            {
                return;
            }
            this.LoadDataInControls();
        }

        /// <summary>
        /// Rows come from the schema attributes for the entry, not from the attributes the entry
        /// holds. Unset attributes therefore appear with the localized lblNone text in angle
        /// brackets. The columns are name, display text and schema entry. The store is cleared
        /// first so the method can be called again to refresh.
        /// </summary>
        internal static void LoadAttributesListView(TreeView listView, LDAPEntry directoryEntry, LDAPConnection ldapConnection)
        {
            if (directoryEntry == null)
            {
                return;
            }

            if (listView.Model is not ListStore store)
            {
                return;
            }

            LDAPEntry[] schemaEntries = ldapConnection.GetSchemaProperties(directoryEntry.DistinguishedName);

            store.Clear();

            foreach (var attributeObject in schemaEntries)
            {
                string attributeName = attributeObject.Properties["lDAPDisplayName"].First().StringValue;
                string? schemaSyntax = attributeObject.Properties["attributeSyntax"].First().StringValue;
                // The value text is formatted according to the attribute's schema syntax.
                string attributeValue = directoryEntry.Properties[attributeName].ToString(schemaSyntax);

                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = string.Format("<{0}>", UIResources.lblNone);
                }

                store.AppendValues(attributeName, attributeValue, attributeObject);
            }
        }

        internal static void OpenPropertyEditor(TreeView listView, LDAPEntry directoryEntry, LDAPConnection ldapConnection)
        {
            // GetStringFromIter gives the row's path, which for a flat list store is its
            // zero-based row number, for example "3" for the fourth row. That number indexes a
            // fresh GetSchemaProperties result, so it relies on the server returning attributes in
            // the same order as when the list was filled.
            if (!listView.Selection.GetSelected(out var treeIter) || !int.TryParse(listView.Model.GetStringFromIter(treeIter), out var index))
            {
                return;
            }

            // Reassigns only the parameter. The entry is re-read so the editor starts from current
            // values, but the caller's own field keeps its earlier entry.
            directoryEntry = ldapConnection.GetEntry(directoryEntry?.DistinguishedName);
            if (directoryEntry == null)
            {
                return;
            }

            LDAPEntry schemaObject = ldapConnection.GetSchemaProperties(directoryEntry.DistinguishedName)[index];

            string propertyName = schemaObject.Properties["lDAPDisplayName"].First().StringValue;

            // Attributes whose schema gives isSingleValued as "FALSE" get the list editor; any
            // other value opens the single-value editor.
            if (schemaObject.Properties["isSingleValued"].First().StringValue == "FALSE")
            {
                using var window = new ActiveDirectoryPropertyListEditorWindow(directoryEntry, schemaObject, propertyName, ldapConnection);

                if (window.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                // After OK the entry is read again and the list rebuilt, so it shows what the
                // editor wrote.
                LDAPEntry updatedEntry = ldapConnection.GetEntry(directoryEntry.DistinguishedName);

                LoadAttributesListView(listView, updatedEntry, ldapConnection);
            }
            else
            {
                using var window = new ActiveDirectoryPropertyValueEditorWindow(directoryEntry, schemaObject, propertyName, ldapConnection);

                if (window.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                LDAPEntry updatedEntry = ldapConnection.GetEntry(directoryEntry.DistinguishedName);

                ActiveDirectoryObjectPropertiesWindow.LoadAttributesListView(listView, updatedEntry, ldapConnection);
            }
        }

        private void LoadDataInControls()
        {
            txtCommonName.Text = activeDirectoryUser.Properties["cn"][0].StringValue;
            txtDistinguishedName.Text = this.activeDirectoryUser.DistinguishedName;

            LoadAttributesListView(tvAttributes, activeDirectoryUser, ldapConnection);
        }

        private void OnAttributeActivated(object sender, RowActivatedArgs args)
        {
            OpenPropertyEditor(tvAttributes, activeDirectoryUser, ldapConnection);
        }
    }
}
