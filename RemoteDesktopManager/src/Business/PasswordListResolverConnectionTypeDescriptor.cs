/*
 * Shows a credential entry's list of passwords as a CSV table and lets a user pick one row as a
 * dynamic credential value. GetCsvColumns, GetCsvRowCount and GetCsvValues describe the same six
 * columns in the same order, read from Credentials.PasswordList. Browsing sorts the list by its
 * sort priority and shows a selection dialog. The chosen item's Id becomes the stored value.
 */
using System.Collections.Generic;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    using Core;

    public class PasswordListResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public PasswordListResolverConnectionTypeDescriptor()
            : base(BusinessResources.CredentialResolverConnectionType_PasswordList, CredentialResolverConnectionType.PasswordList, SvgNames.PasswordList)
        {
            // Unlike the defaults of the base class, this type is available in the free edition
            // and is listed as a general credential.
            IsExcludedFromFree = false;
            UniversalCategory = ConnectionUniversalCategory.Credential;
        }

        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            return GetCredentialDynamicParameterBrowseResult(connection, credentials);
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialPasswordListResolver(credentialsConnection);
        }


        /// <summary>
        /// The order of the columns must match the array built in GetCsvValues.
        /// </summary>
        public override string[] GetCsvColumns(Connection connection)
        {
            return new[] { "Name", "Host", "Username", "Domain", "Password", "Description" };
        }

        public override int GetCsvRowCount(Connection connection)
        {
            // A null list counts as an empty table.
            if (connection.Credentials.PasswordList == null)
            {
                return 0;
            }

            return connection.Credentials.PasswordList.Length;
        }

        public override string[] GetCsvValues(Connection connection, bool allowPassword, int rowIndex)
        {
            List<string> returnList = new List<string>();
            // A null list or a row index past the end gives an empty array rather than an
            // exception.
            if (connection.Credentials.PasswordList != null && rowIndex < connection.Credentials.PasswordList.Length)
            {
                PasswordListItem passwordListItem = connection.Credentials.PasswordList[rowIndex];

                // When passwords are not allowed, the password column stays in place but is blank,
                // so the columns still line up with the headers.
                string password = allowPassword ? passwordListItem.Password : string.Empty;

                returnList.AddRange(new[] { passwordListItem.Name, passwordListItem.Host, passwordListItem.User, passwordListItem.Domain, password, passwordListItem.Description });
            }

            return returnList.ToArray();
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            // Needs a non-empty list, since there would be nothing to pick from otherwise.
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList &&
                   connection.Credentials.PasswordList != null && connection.Credentials.PasswordList.Length != 0;
        }

        public CredentialDynamicParameterBrowseResult GetCredentialDynamicParameterBrowseResult(Connection connection, Connection credentials)
        {
            // The dialog shows the list sorted by PasswordListSortPriority. When connection is
            // null, the credentials entry is used in its place as the context.
            ISelectPasswordListEntryResult dialogSelectPasswordListEntry = Kernel.UIService.ShowSelectPasswordListEntry(PasswordListHelper.SortPasswordListItems(credentials.Credentials.PasswordList, credentials.Credentials.PasswordListSortPriority), connection ?? credentials, credentials);

            if (dialogSelectPasswordListEntry.Canceled)
            {
                return new CredentialDynamicParameterBrowseResult(false);
            }

            // The description is the user of the chosen item. An empty user falls back to the
            // linked-credential label.
            string entryValue = dialogSelectPasswordListEntry.Result.User;
            if (string.IsNullOrEmpty(entryValue))
            {
                entryValue = UIResources.lblLinkedCredential;
            }

            // The stored value is the item's Id as a string, not its position in the list.
            return new CredentialDynamicParameterBrowseResult(true, dialogSelectPasswordListEntry.Result.Id.ToString(), entryValue);
        }
    }
}
