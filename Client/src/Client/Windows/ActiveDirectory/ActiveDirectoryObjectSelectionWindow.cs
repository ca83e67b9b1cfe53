/*
 * Lets the user pick a directory object by ambiguous-name search. DoSearch builds an LDAP filter
 * from ObjectClasses and the search text, queries the whole subtree of the default naming context
 * and refills the store. It runs once at construction with empty text and again on each change of
 * the search box. The caller runs the dialog and reads SelectedObject, which returns the entry of
 * the selected row.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows.ActiveDirectory
{
    public class ActiveDirectoryObjectSelectionWindow : BaseModalDialog
    {
        [UI] private readonly SearchEntry txtSearch = null!;
        [UI] private readonly TreeView tvObjects = null!;
        [UI] private readonly ListStore storeObjects = null!;

        private readonly LDAPConnection ldapConnection;

        public ActiveDirectoryObjectSelectionWindow(LDAPConnection ldapConnection) : this(ldapConnection, BuilderHelper.CreateBuilder())
        {
            
        }

        /// <summary>
        /// Property initializers run before the constructor body, so the first search always uses
        /// these three classes. A value set afterwards, for example in an object initializer,
        /// affects only later searches.
        /// </summary>
        public string[] ObjectClasses { get; set; } = new[] { "user", "group", "computer" };

        private ActiveDirectoryObjectSelectionWindow(LDAPConnection ldapConnection, Builder builder) : base(builder.GetRawOwnedObject(nameof(ActiveDirectoryObjectSelectionWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.ldapConnection = ldapConnection;

            this.DoSearch(string.Empty);
        }

        public LDAPEntry? SelectedObject
        {
            get
            {
                if (!this.tvObjects.Selection.GetSelected(out var iter))
                {
                    return null;
                }

                // Column 2 holds the ActiveDirectoryEntryObject wrapper appended by DoSearch.
                // Columns 0 and 1 hold the image and common name shown in the list.
                return (this.tvObjects.Model.GetValue(iter, 2) as ActiveDirectoryEntryObject)?.Entry;
            }
        }

        private void OnSearchChange(object sender, System.EventArgs args)
        {
            this.DoSearch(this.txtSearch.Text);
        }

        private void DoSearch(string text)
        {
            string[] attributes = new[]
            {
                "name",
                "cn",
                "distinguishedName",
                "objectClass",
                "whenCreated",
                "msFVE-RecoveryGuid",
                "msFVE-RecoveryPassword",
                "dNSHostName",
                "userAccountControl"
            };

            var objectClassesFilters = new LDAPFilter[this.ObjectClasses.Length];
            for (int index = 0; index < this.ObjectClasses.Length; index++)
            {
                objectClassesFilters[index] = new LDAPFilter()
                {
                    FilterType = LDAPFilterType.EqualityMatch,
                    AttributeName = "objectClass",
                    AttributeValue = this.ObjectClasses[index]
                };
            }

            var anrFilter = new LDAPFilter()
            {
                FilterType = LDAPFilterType.EqualityMatch,
                AttributeName = "anr",
                AttributeValue = text
            };

            // A single class filter is used directly; otherwise the class filters are wrapped in
            // an Or. With the defaults the final filter is
            // (&(|(objectClass=user)(objectClass=group)(objectClass=computer))(anr=text)).
            var allObjectClassesFilter = objectClassesFilters.Length != 1
                ? new LDAPFilter()
                {
                    FilterType = LDAPFilterType.Or,
                    FilterComponents = objectClassesFilters
                }
                : objectClassesFilters[0];

            var searchFilter = new LDAPFilter()
            {
                FilterType = LDAPFilterType.And,
                FilterComponents = new[] { allObjectClassesFilter, anrFilter }
            };

            var searchResults = this.ldapConnection.Search(this.ldapConnection.DefaultNamingContext, LDAPScope.WholeSubtree, searchFilter, null, 1000, attributes);

            // The store is cleared only after the search returns, so a search that throws leaves
            // the previous results in place.
            this.storeObjects.Clear();

            foreach (var entry in searchResults.Entries)
            {
                var activeDirectoryEntryObject = new ActiveDirectoryEntryObject()
                {
                    Entry = entry
                };

                this.storeObjects.AppendValues(activeDirectoryEntryObject.ObjectImage, activeDirectoryEntryObject.CommonName, activeDirectoryEntryObject);
            }
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Activating a selected row answers the dialog with OK, so it acts like the OK button.
            if (!this.tvObjects.Selection.GetSelected(out _))
            {
                return;
            }

            this.Respond(ResponseType.Ok);
        }
    }
}
