using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business.Recording;

namespace RemoteDesktopManager.Free
{
    /// <summary>
    /// Adapter that exposes the shared managers through the add-on connection service interface;
    /// every member forwards to a static manager, so behaviour and thread rules are those of the
    /// manager called.
    /// </summary>
    class IBusinessConnectionServiceImp : Daldevel.RemoteDesktopManager.Services.IBusinessConnectionService
    {
        //
        // Summary:
        //     Brings back a list of connection.
        public Connection[] Connections => ConnectionManager.Connections;

        //
        // Summary:
        //     Gets UserId params names
        public string[] ConnectionStringManagerUserIdParamNames => ConnectionStringManager.UserIdParamNames;

        //
        // Summary:
        //     Gets Password params names
        public string[] ConnectionStringPasswordParamNames => ConnectionStringManager.PasswordParamNames;

        /// <summary>
        /// Hands the result of a closed session back to the connection type manager so
        /// type-specific cleanup can run.
        /// </summary>
        public void AfterClose(Daldevel.RemoteDesktopManager.Business.Connectors.Results.ConnectionResult connectionResult)
        {
            ConnectionTypeManager.AfterClose(connectionResult);
        }

        //
        // Summary:
        //     Called after the connection is opened.
        //
        // Parameters:
        //   connection:
        //     The connection.
        public void AfterConnect(Connection connection)
        {
            ConnectionTypeManager.AfterConnect(connection);
        }

        //
        // Summary:
        //     Find the connection in memory
        //
        // Parameters:
        //   id:
        //     Connection ID
        //
        // Returns:
        //     Return the connection or Null
        public Connection FindConnection(Guid? id)
        {
            // Lookup goes through the data source engine currently in use, so the answer depends
            // on which data source is active at call time.
            return EngineCurrencyManager.DataSourceEngine.FindConnection(id);
        }

        //
        // Summary:
        //     Find the connection in memory
        //
        // Parameters:
        //   id:
        //     Connection ID
        //
        // Returns:
        //     Return the connection or Null
        public Connection FindConnection(string id)
        {
            return EngineCurrencyManager.DataSourceEngine.FindConnection(id);
        }

        //
        // Summary:
        //     Find the VPN service descriptor based on the vpn application.
        //
        // Parameters:
        //   application:
        //     The vpn application
        //
        //   applicationSubType:
        //     The vpn application SubType
        //
        // Returns:
        //     Returns the vpn application service descriptor
        public IVPNTypeDescriptor FindVPNTypeDescriptor(VPNApplication application, string applicationSubType)
        {
            return VPNManager.Find(application, applicationSubType);
        }

        //
        // Summary:
        //     Gets the connection status behavior.
        //
        // Parameters:
        //   connection:
        //     The connection.
        public ConnectionStatusBehavior GetConnectionStatusBehavior(Connection connection)
        {
            return ConnectionStatusManager.GetConnectionStatusBehavior(connection);
        }

        //
        // Summary:
        //     Gets the connection status text.
        //
        // Parameters:
        //   status:
        //     The status.
        public string GetConnectionStatusText(string status)
        {
            return ConnectionStatusManager.GetConnectionStatusText(status);
        }

        //
        // Summary:
        //     Get the parsed ConnectionString
        //
        // Parameters:
        //   connection:
        //     Connection instance
        public DataConnectionString GetConnectionString(Connection connection, bool resolving = true)
        {
            return ConnectionTypeManager.GetConnectionString(connection, resolving);
        }

        //
        // Summary:
        //     Find the actual credential of connection or its parent. The UserName, the Password
        //     and the Domain property is return a resolve value. The resolving behavior apply
        //     to all types of connection. Comparare to GetCredential methodes, the user input
        //     are not taking in account by this method.
        //
        // Parameters:
        //   connection:
        //     The connection from which we extract the resolved credential
        //
        //   credentialConnectionID:
        //     Force the credential connection id used to resolve the credential
        //
        // Returns:
        //     The resolved credential result.
        public RemoteDesktopManager.AddOn.CredentialInfo GetCredentialResolved(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination)
        {
            return CredentialTypeManager.GetCredentialResolved(connection, credentialConnectionID, destination);
        }

        //
        // Summary:
        //     Get the default OS for the connection type.
        //
        // Parameters:
        //   connectionType:
        //     The connection type.
        //
        //   connectionSubType:
        //     The connection sub type.
        //
        // Returns:
        //     The default OS of the connection.
        public string GetDefaultOS(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.GetDefaultOS(connectionType, connectionSubType);
        }

        //
        // Summary:
        //     Gets the default port for the connection type
        //
        // Parameters:
        //   connection:
        //     The connection.
        public int GetDefaultPort(Connection connection)
        {
            return ConnectionTypeManager.GetDefaultPort(connection);
        }

        public string GetDescriptionRtfPlain(string descriptionRtf)
        {
            return RtfHelper.ToText(descriptionRtf);
        }

        public string GetHost(Connection connection)
        {
            return ConnectionTypeManager.GetHost(connection);
        }

        public string GetHostDomain(Connection connection, bool resolving = true)
        {
            return ConnectionTypeManager.GetHostDomain(connection, resolving);
        }

        public string GetHostExtended(Connection connection)
        {
            return ConnectionTypeManager.GetHostExtended(connection);
        }

        public string GetHostFull(Connection connection)
        {
            return ConnectionTypeManager.GetHostFull(connection);
        }

        public bool GetHostHasPromptForCredentials(Connection connection)
        {
            return ConnectionTypeManager.GetHostHasPromptForCredentials(connection);
        }

        public string GetHostPassword(Connection connection, bool resolving = true)
        {
            return ConnectionTypeManager.GetHostPassword(connection, resolving);
        }

        public int GetHostPort(Connection connection)
        {
            return ConnectionTypeManager.GetHostPort(connection);
        }

        public string GetHostUrl(Connection connection)
        {
            return ConnectionTypeManager.GetHostUrl(connection);
        }

        public string GetHostUrlMain(Connection connection)
        {
            return ConnectionTypeManager.GetHostUrlMain(connection);
        }

        public string GetHostUserName(Connection connection, bool resolving = true)
        {
            return ConnectionTypeManager.GetHostUserName(connection, resolving);
        }

        public string GetHostWithPort(Connection connection)
        {
            return ConnectionTypeManager.GetHostWithPort(connection);
        }

        /// <summary>
        /// Return the group hierarchy as an array (include empty groups)
        /// </summary>
        /// <param name="groupName">The group string</param>
        /// <returns>The groups in their respective order</returns>
        public string[] GetMultiGroups(string groupName)
        {
            return GroupConnectionTypeManager.GetMultiGroups(groupName);
        }

        //
        // Summary:
        //     Gets the override mode.
        //
        // Parameters:
        //   connection:
        //     The connection.
        public ConnectionSettingOverrideMode? GetOverrideMode(Connection connection)
        {
            // The manager returns a plain value, so this nullable result is never null here;
            // callers may still test HasValue to fit the interface.
            return new ConnectionSettingOverrideMode?(ConnectionOverrideManager.GetOverrideMode(connection));
        }

        //
        // Summary:
        //     Gets the value of the parameter.
        //
        // Parameters:
        //   connection:
        //     The 'Generic' parameter.
        public string GetParameterValue(Connection connection)
        {
            return ConnectionTypeManager.GetParameterValue(connection);
        }

        public string GetPortLabel(Connection connection)
        {
            // The label is just the resolved port number as text, with no extra formatting, so it
            // always matches GetHostPort.
            return ConnectionTypeManager.GetHostPort(connection).ToString();
        }

        public DataPrivateKey GetPrivateKey(Connection connection, bool resolving = true)
        {
            return ConnectionTypeManager.GetPrivateKey(connection, resolving);
        }

        //
        // Summary:
        //     Get the name of a repository from its ID.
        //
        // Parameters:
        //   repositoryId:
        //     The repository ID.
        //
        // Returns:
        //     The repository name.
        public string GetRepositoryName(string repositoryId)
        {
            // This fixed ID stands for the private vault and gets its localized name here instead
            // of a repository lookup.
            if (repositoryId == "00000000-0000-0000-0000-000000000002")
            {
                return Daldevel.RemoteDesktopManager.Properties.UIResources.gbPrivateVault;
            }

            return RepositoryManager.GetRepositoryName(repositoryId);
        }

        public string GetTypeName(Connection connection)
        {
            return ConnectionTypeManager.GetTypeName(connection);
        }

        //
        // Summary:
        //     Determines whether the specified group name is cross department.
        //
        // Parameters:
        //   groupName:
        //     Name of the group.
        public bool? IsCrossDepartment(string groupName)
        {
            // Always wraps a definite answer, so the nullable result is never null from this
            // implementation.
            return new bool?(GroupConnectionTypeManager.IsCrossDepartment(groupName));
        }

        //
        // Summary:
        //     Determines whether the status is default.
        //
        // Parameters:
        //   status:
        //     The status.
        public bool IsDefaultStatus(string status)
        {
            return ConnectionStatusManager.IsDefault(status);
        }

        //
        // Summary:
        //     Return if the connection is in the local favorites.
        //
        // Parameters:
        //   connection:
        //     The connection.
        public bool IsLocalFavorite(Connection connection)
        {
            return FavoriteManager.IsLocalFavorite(connection);
        }

        //
        // Summary:
        //     Return if the connection is in the shared favorites.
        //
        // Parameters:
        //   connection:
        //     The connection.
        public bool IsSharedFavorite(Connection connection)
        {
            return FavoriteManager.IsSharedFavorite(connection);
        }

        //
        // Summary:
        //     Prepares the session tool credentials.
        //
        // Parameters:
        //   connection:
        //     The connection.
        //
        //   originalConnectionID:
        //     The original connection ID. (In case of special Ctrl+u or Ctrl+p)
        public void PrepareSessionToolCredentials(Connection connection, string originalConnectionID = "")
        {
            // The original connection ID is accepted for the interface but is not passed on, so
            // only the connection itself decides the credentials prepared.
            SessionToolManager.PrepareCredentials(connection);
        }

        //
        // Summary:
        //     Resolves the host IP.
        //
        // Parameters:
        //   host:
        //     The host.
        public string ResolveHostIP(string host)
        {
            // The second argument is passed as false on every call; a null address means the host
            // did not resolve and is turned into an empty string.
            System.Net.IPAddress address = Daldevel.RemoteDesktopManager.Managers.PingManager.ResolveHostIP(host, false);
            if (address == null)
            {
                return string.Empty;
            }
            return address.ToString();
        }

        //
        // Summary:
        //     Resolve the SessionRecordingFileNameMode in the connection, parent and root and
        //     replace variable
        //
        // Parameters:
        //   connection:
        //     Connection associate to the session
        public string ResolveSessionRecordingCustomFileName(Connection connection)
        {
            // A null connection yields an empty name, which callers treat the same as "no custom
            // file name".
            if (connection == null)
            {
                return string.Empty;
            }
            // The root connection supplies the fallback custom name whenever a level asks for the
            // default mode.
            Connection rootConnection = RootConnectionManager.RootConnection;
            switch (connection.Recording.FileNameMode)
            {
                case SessionRecordingFileNameMode.Inherit:
                    // Walks the inherited groups from the last entry back to the first, and the
                    // first group with a Default or Custom mode decides the result; Inherit
                    // entries and null entries are skipped.
                    Connection[] inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection, true);
                    for (int i = inheritedGroups.Length - 1; i > -1; i--)
                    {
                        Connection connection2 = inheritedGroups[i];
                        if (connection2 == null)
                        {
                            continue;
                        }

                        switch (connection2.Recording.FileNameMode)
                        {
                            case SessionRecordingFileNameMode.Default:
                                // Default at a group level defers to the root, but only if the
                                // root is Custom with a non-empty name; otherwise the walk goes on
                                // to the next group.
                                if (rootConnection.Recording.FileNameMode == SessionRecordingFileNameMode.Custom && !string.IsNullOrEmpty(rootConnection.Recording.CustomFileName))
                                {
                                    return VariableManager.ReplaceVariables(rootConnection.Recording.CustomFileName, rootConnection);
                                }
                                break;
                            case SessionRecordingFileNameMode.Custom:
                                // A Custom group returns its name even when empty, unlike the
                                // connection-level Custom case below.
                                return VariableManager.ReplaceVariables(connection2.Recording.CustomFileName, connection2);
                        }
                    }
                    // If no group settles it, the result is the empty string.
                    break;
                case SessionRecordingFileNameMode.Custom:
                    // An empty custom name on the connection falls through to the empty result,
                    // not to the root.
                    if (!string.IsNullOrEmpty(connection.Recording.CustomFileName))
                    {
                        return VariableManager.ReplaceVariables(connection.Recording.CustomFileName, connection);
                    }
                    break;
                case SessionRecordingFileNameMode.Default:
                    if (rootConnection.Recording.FileNameMode == SessionRecordingFileNameMode.Custom && !string.IsNullOrEmpty(rootConnection.Recording.CustomFileName))
                    {
                        return VariableManager.ReplaceVariables(rootConnection.Recording.CustomFileName, rootConnection);
                    }
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the recording path under the first recording data directory, in a subfolder named
        /// by the connection log ID.
        /// </summary>
        public FormatFileNameResult ResolveSessionRecordingFileName(string connectionID, string connectionLogID, SessionRecordingType recordingType, SessionRecordingMode sessionRecordingMode, string customFileName = "")
        {
            FormatFileNameResult result = new FormatFileNameResult();

            // Only the first directory is used; when there are none, an error is shown and nothing
            // is formatted.
            string[] recordingDataDirectories = FileManager.RecordingDataDirectories.ToArray<string>();
            
            if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(recordingDataDirectories))
            {
				LogManager.LogDebug(@"Store Directory is null or Empty during ResolveSessionRecordingFileName.", Daldevel.RemoteDesktopManager.DebugLevel.Error);
                MessageBoxHelper.ShowError(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToStartRecording);
                // Cancellation is reported only in Ask mode, so other modes get an uncancelled
                // result with no file name.
                result.IsCancelled = sessionRecordingMode == SessionRecordingMode.Ask;
                return result;
            }

            // Path.Combine returns the log ID alone when the base is empty, so this check mainly
            // catches both parts being empty.
            string directory = System.IO.Path.Combine(recordingDataDirectories[0], connectionLogID);
            if (string.IsNullOrWhiteSpace(directory))
            {
				LogManager.LogDebug(@"Directory that store the recording is null or empty.", Daldevel.RemoteDesktopManager.DebugLevel.Error);
                MessageBoxHelper.ShowError(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToStartRecording);
                result.IsCancelled = sessionRecordingMode == SessionRecordingMode.Ask;
                return result;
            }

            try
            {
                // Creating the folder first means the formatter always gets an existing directory;
                // any IO or permission error ends with the same message and cancellation rule as
                // above.
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(directory);
                if (!di.Exists)
                {
                    di.Create();
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                MessageBoxHelper.ShowError(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToStartRecording);
                result.IsCancelled = sessionRecordingMode == SessionRecordingMode.Ask;
                return result;
            }

            return SessionRecordingManager.FormatFileName(directory, connectionID, connectionLogID, recordingType, customFileName);
        }


        //
        // Summary:
        //     Resolve the SessionRecordingMode in the connection, parent and root
        //
        // Parameters:
        //   connection:
        //     Current connection
        public SessionRecordingMode ResolveSessionRecordingMode(Connection connection)
        {
            return SessionRecordingManager.ResolveSessionRecordingMode(connection);
        }

        //
        // Summary:
        //     Resolve the SessionRecordingTarget in the connection, parent and root
        //
        // Parameters:
        //   connection:
        //     Current connection
        public SessionRecordingTarget ResolveSessionRecordingTarget(Connection connection)
        {
            return SessionRecordingManager.ResolveSessionRecordingTarget(connection);
        }

        public void SetConnectionString(Connection connection, DataConnectionString connectionString)
        {
            ConnectionTypeManager.SetConnectionString(connection, connectionString);
        }

        public void SetHost(Connection connection, string host)
        {
            ConnectionTypeManager.SetHost(connection, host);
        }

        public void SetHostDomain(Connection connection, string domain)
        {
            ConnectionTypeManager.SetHostDomain(connection, domain);
        }

        public void SetHostFull(Connection connection, string host)
        {
            ConnectionTypeManager.SetHostFull(connection, host);
        }

        public bool SetHostPassword(Connection connection, System.Security.SecureString password)
        {
            return ConnectionTypeManager.SetHostPassword(connection, password);
        }

        public bool SetHostPassword(Connection connection, string password)
        {
            return ConnectionTypeManager.SetHostPassword(connection, password);
        }

        public void SetHostPort(Connection connection, int port)
        {
            ConnectionTypeManager.SetHostPort(connection, port);
        }

        public void SetHostUrl(Connection connection, string value)
        {
            ConnectionTypeManager.SetHostUrl(connection, value);
        }

        public void SetHostUserName(Connection connection, string userName)
        {
            ConnectionTypeManager.SetHostUserName(connection, userName);
        }

        public void SetHostWithPort(Connection connection, string host)
        {
            ConnectionTypeManager.SetHostWithPort(connection, host);
        }

        public void SetPrivateKey(Connection connection, DataPrivateKey privateKey)
        {
            ConnectionTypeManager.SetPrivateKey(connection, privateKey);
        }

        //
        // Summary:
        //     Use in list to sort Item Manually
        //
        // Parameters:
        //   x:
        //
        //   y:
        //
        // Returns:
        //     O is x == y, -1 if x < y and 1 if x > y
        public int SortConnection(Connection x, Connection y)
        {
            return ConnectionManager.SortConnection(x,y);
        }

        //
        // Summary:
        //     Determines whether the specified connection support session recording.
        //
        // Parameters:
        //   connection:
        //     The connection.
        public bool SupportSessionRecording(Connection connection)
        {
            // A null connection is reported as not supporting recording instead of reaching the
            // type lookup.
            if (connection == null)
            {
                return false;
            }
            return ConnectionTypeManager.SupportSessionRecording(connection.ConnectionType, connection.ConnectionSubType);
        }

        //
        // Summary:
        //     Updates the connection string to new value.
        //
        // Parameters:
        //   connectionString:
        //
        //   paramNames:
        //
        //   newValue:
        //
        //   providerType:
        public string UpdateConnectionStringToNewValue(string connectionString, string[] paramNames, string newValue, ConnectionStringDataProviderType providerType)
        {
            return ConnectionStringManager.UpdateConnectionStringToNewValue(connectionString, paramNames, newValue, providerType);
        }
    }

}
