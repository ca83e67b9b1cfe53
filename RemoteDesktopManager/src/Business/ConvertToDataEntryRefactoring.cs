/*
 * Converts credential entries and qualifying web data entries into data entries that hold their
 * own domain, user name and password. IsVisible offers the action only when every selected
 * connection passes CanBeConverted, which includes edit permission. DoExecute resolves an engine
 * when none is given. It then sends one connection through a dialog-driven conversion and several
 * through a batch conversion. Both paths change the connection objects in place and hand them to
 * MarkAsEdited.
 */
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConvertToDataEntryRefactoring : RefactoringAction
    {
        public ConvertToDataEntryRefactoring()
        {
            Name = "DataEntry";
            Category = BatchActionCategory.Edit;
            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.DataEntry);
            SmallImage = ImageResources.GetSvgSmallImage(SvgNames.DataEntry);
            Text = UIResources.mnuConvertToDataEntry;
            TextRibbon = UIResources.gbDataEntry;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            // A group selection or an empty selection hides the action; otherwise All needs each
            // selected connection to qualify, so one unconvertible entry hides it.
            if (states == null || states.IsGroupSelected || ArrayUtils.IsNullOrEmpty(states.CurrentConnections))
                return false;

            return states.CurrentConnections.All(CanBeConverted);
        }

        protected override bool DoExecute(Connection[] connections, ConnectionEngine engine = null)
        {
            Reset();

            if (connections == null || connections.Length < 1)
                return false;

            if (engine == null)
                engine = EngineCurrencyManager.EngineOrDefault(connections);

            // Only a single connection goes through the interactive path, where cancellation or a
            // permission refusal yields null and the action reports failure.
            if (connections.Length == 1)
            {
                var result = ConvertToDataEntry(connections[0], engine);
                if (result == null)
                    return false;
                MarkAsEdited(result);
            }
            else
            {
                // With two or more connections no dialog is shown and groups stay as they are;
                // connections with empty credentials are skipped, so the array can be shorter than
                // the input.
                var results = ConvertToDataEntry(connections);
                if (results == null)
                    return false;
                foreach (var result in results)
                {
                    MarkAsEdited(result);
                }
            }

            return true;
        }

        /// <summary>
        /// Credential entries qualify only with the default credential type and no password prompt.
        /// Data entries qualify when no listed type is Credential and some type is Web with an
        /// empty CredentialConnectionID. For example, types Web alone return true, while Web plus
        /// Credential returns false because the first loop exits before the second runs.
        /// </summary>
        private static bool CanBeConverted(Connection connection)
        {
            if (connection == null || !EngineCurrencyManager.EngineOrDefault(connection).Security.CanEdit(connection).Result)
                return false;

            switch (connection.ConnectionType)
            {
                case ConnectionType.Credential:
                    if (connection.Credentials.CredentialType == CredentialResolverConnectionType.Default &&
                        !connection.Credentials.PromptForPassword)
                        return true;
                    break;
                case ConnectionType.DataEntry:
                    foreach (DataEntryConnectionTypeInfo info in connection.DataEntry.ConnectionTypes)
                    {
                        if (info.DataEntryConnectionType == DataEntryConnectionType.Credential)
                            return false;
                    }

                    foreach (DataEntryConnectionTypeInfo info in connection.DataEntry.ConnectionTypes)
                    {
                        if (info.DataEntryConnectionType == DataEntryConnectionType.Web &&
                            string.IsNullOrEmpty(connection.DataEntry.CredentialConnectionID))
                            return true;
                    }

                    break;
            }

            return false;
        }

        /// <summary>
        /// Modifies the passed connection and returns that same instance. It returns null when
        /// credentials are empty, the dialog is canceled, or the entry must leave its group but the
        /// role cannot add in root.
        /// </summary>
        private static Connection ConvertToDataEntry(Connection connection,
            ConnectionEngine engine)
        {
            var credentials = GetCredentials(connection, false);

            if (credentials.IsEmpty)
                return null;

            var result = Kernel.UIService.ShowRefactoringConvertToDataEntry(connection.Name);

            if (result.Canceled)
                return null;

            // The root permission check comes before any field is assigned, so a refusal leaves
            // the connection unchanged.
            if (!result.KeepInTheSameGroup)
            {
                if (!engine.Role.CanAddInRoot)
                {
                    UIManager.ShowErrorMessage(MsgResources.YouDoNotHaveThePermissionToAddEntriesInTheRootOrTheCurrentGroup);
                    return null;
                }

                connection.Group = string.Empty;
            }

            // Credentials were read at the top while the connection still had its old type; they
            // are copied in only after the type switch and the appended Credential type info.
            connection.ConnectionType = ConnectionType.DataEntry;
            connection.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(DataEntryConnectionType.Credential, string.Empty));

            connection.DataEntry.Domain = credentials.Domain;
            connection.DataEntry.UserName = credentials.UserName;
            connection.DataEntry.Password = credentials.Password;
            connection.OpenEmbedded = true;

            RemoveCredentialEntry(connection);
            RemoveWebEntry(connection);

            return connection;
        }

        private static Connection[] ConvertToDataEntry(Connection[] connections)
        {
            var result = new System.Collections.Generic.List<Connection>();

            foreach (var connection in connections)
            {
                var credentials = GetCredentials(connection, false);
                if (!credentials.IsEmpty)
                {
                    connection.ConnectionType = ConnectionType.DataEntry;
                    connection.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(DataEntryConnectionType.Credential, string.Empty));

                    connection.DataEntry.Domain = credentials.Domain;
                    connection.DataEntry.UserName = credentials.UserName;
                    connection.DataEntry.Password = credentials.Password;
                    connection.OpenEmbedded = true;

                    RemoveCredentialEntry(connection);
                    RemoveWebEntry(connection);
                    result.Add(connection);
                }
            }

            return result.ToArray();
        }
    }
}
