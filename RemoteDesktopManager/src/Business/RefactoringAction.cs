/*
 * Defines the base for refactoring actions, which rework a set of connections and record the
 * outcome in four lists: added, deleted, edited and to-select. A caller invokes Execute, which
 * clears those lists through Reset and then hands the connections to the subclass's DoExecute.
 * DoExecute uses the static helpers to build new host, credential or VPN entries from an existing
 * connection, to point connections at such entries, and to find other editable connections that
 * share the same host or credentials. The subclass then reports each touched connection through
 * the MarkAs methods, and the caller reads the results back through the array properties.
 */
using System;
using System.Collections.Generic;
using Daldevel.Drawing;
using RemoteDesktopManager.AddOn;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class RefactoringAction
    {
        /// <summary>
        /// These four lists are the action's only per-instance state. They fill through the MarkAs
        /// methods during DoExecute and are emptied by Reset at the start of every Execute, so they
        /// describe the latest run only.
        /// </summary>
        private readonly List<Connection> addedConnectionList = new List<Connection>();
        private readonly List<Connection> deletedConnectionList = new List<Connection>();
        private readonly List<Connection> editedConnectionList = new List<Connection>();
        private readonly List<Connection> toSelectConnectionList = new List<Connection>();
        /// <summary>
        /// Fixed values for GroupName, which subclasses set through its protected setter.
        /// </summary>
        public const string GroupName_ConvertTo = "ConvertTo";
        public const string GroupName_Extractors = "Extractors";
        public const string GroupName_SubConnection = "SubConnection";
        public const string GroupName_Template = "Template";

        /// <summary>
        /// Each of the four array properties returns a new array from List.ToArray, so a caller
        /// that changes the array does not change the recorded list.
        /// </summary>
        public Connection[] AddedConnection
        {
            get { return addedConnectionList.ToArray(); }
        }

        public BatchActionCategory Category { get; set; }

        public Connection[] DeletedConnection
        {
            get { return deletedConnectionList.ToArray(); }
        }

        public Connection[] EditedConnection
        {
            get { return editedConnectionList.ToArray(); }
        }

        public string GroupName { get; protected set; }
        public Image LargeImage { get; protected set; }
        public string Name { get; protected set; }
        public Image SmallImage { get; protected set; }
        public string Text { get; protected set; }
        public string TextRibbon { get; protected set; }

        public Connection[] ToSelectConnection
        {
            get { return toSelectConnectionList.ToArray(); }
        }

        /// <summary>
        /// Reset runs first so that results left over from an earlier run are not mixed into this
        /// one. DoExecute is called without an engine, so its engine parameter stays null on this
        /// path. Because Reset is virtual, an override runs in its place, and the lists are cleared
        /// only if that override reaches the base implementation.
        /// </summary>
        public bool Execute(Connection[] connections)
        {
            Reset();
            return DoExecute(connections);
        }

        protected abstract bool DoExecute(Connection[] connections, ConnectionEngine engine = null);

        /// <summary>
        /// Detaches a connection's own credentials and points it at credentialEntry instead. Data
        /// entries are handled through their DataEntry object, and every other type through the
        /// connection itself. keepOTPInformation is read only in the non-DataEntry branch. For a
        /// non-private connection with credentialEntry ID X, CredentialConnectionID becomes X. For
        /// a private one, CredentialConnectionID gets the fixed literal and X goes to
        /// PersonalConnectionID.
        /// </summary>
        protected static void AttachCredentialEntryToConnection(Connection connection, Connection credentialEntry, bool keepOTPInformation = false)
        {
            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                connection.DataEntry.ClearCredential();
                connection.DataEntry.CredentialConnectionGroup = string.Empty;
                // If the credential entry carries an OTP key, the connection's OTP source is
                // switched so the OTP also comes from the linked entry.
                if (!string.IsNullOrEmpty(credentialEntry.Credentials.OTPKey))
                {
                    connection.OTP.SourceMode = CredentialSourceMode.ExternalCredentialOTP;
                }
                if (!connection.IsPrivate)
                {
                    connection.DataEntry.CredentialConnectionID = credentialEntry.ID.ToString();
                }
                else
                {
                    connection.DataEntry.CredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    connection.DataEntry.PersonalConnectionID = credentialEntry.ID.ToString();
                }
            }
            else
            {
                // The OTP is cloned before ClearCredential so that, when keepOTPInformation is
                // true, the settings as they were before clearing can be put back. In that case
                // the switch to an external OTP source below is skipped.
                ConnectionOTP saveOtp = connection.OTP.Clone();
                connection.ClearCredential();

                if (keepOTPInformation)
                {
                    connection.OTP = saveOtp;
                }

                connection.CredentialConnectionGroup = string.Empty;
                if (!keepOTPInformation && !string.IsNullOrEmpty(credentialEntry.Credentials.OTPKey))
                {
                    connection.OTP.SourceMode = CredentialSourceMode.ExternalCredentialOTP;
                }
                if (!connection.IsPrivate)
                {
                    connection.CredentialConnectionID = credentialEntry.ID.ToString();
                }
                else
                {
                    connection.CredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    connection.PersonalConnectionID = credentialEntry.ID.ToString();
                }
            }
        }

        /// <summary>
        /// Makes the connection use vpnEntry as an existing session, identified by its IDString.
        /// The subtype and the VPN credential link are blanked so that no settings from the old
        /// embedded VPN remain.
        /// </summary>
        protected static void AttachExistingVpnToConnection(Connection connection, Connection vpnEntry)
        {
            if (connection.VPN.Application == VPNApplication.SshTerminalServiceSSHTunnelProvider)
            {
                // in this case, the vpn old type was a terminal service. We want to set it as sshtunnel
                connection.VPN.Application = VPNApplication.SSHTunnelProvider;
            }
            else
            {
                connection.VPN.Application = VPNApplication.ExistingPPTPSession;
            }
            connection.VPN.ApplicationSubType = string.Empty;
            connection.VPN.ExistingSessionID = vpnEntry.IDString;
            connection.VPN.VPNCredentialConnectionID = string.Empty;
        }

        /// <summary>
        /// Moves the host out of the connection: the literal host is emptied and replaced by a
        /// reference to hostEntry.
        /// </summary>
        protected static void AttachHostEntryToConnection(Connection connection, Connection hostEntry)
        {
            connection.Host = string.Empty;
            connection.HostConnectionID = hostEntry.IDString;
            connection.HostSourceMode = HostSourceMode.ExistingHost;
        }

        /// <summary>
        /// Builds the list of connections that can serve as a parent. It skips legacy children,
        /// legacy parents, sub-connections and anything in selectedConnections, so a connection
        /// cannot become its own parent. Each match is added as the result of Clone(true), not as
        /// the engine's own instance.
        /// </summary>
        protected static Connection[] AvailableParents(Connection[] selectedConnections)
        {
            List<Connection> list = new List<Connection>();
            foreach (Connection connection in EngineCurrencyManager.CurrentUIEngine.Connections)
            {
                if (!connection.IsChildLegacy && !connection.HasChildrenLegacy && !connection.IsSubConnection && !RefactoringAction.IsSelected(selectedConnections, connection.ID))
                {
                    Connection connection2 = connection.Clone(true);
                    list.Add(connection2);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Keeps the connections whose ID is not in parentIDs and preserves their order. For
        /// example, with parentIDs {A} and input [A, B, C], the result is [B, C].
        /// </summary>
        protected static Connection[] ExcludeConnections(List<Guid> parentIDs, Connection[] convertedConnections)
        {
            List<Connection> list = new List<Connection>();
            foreach (Connection connection in convertedConnections)
            {
                if (!parentIDs.Contains(connection.ID))
                {
                    list.Add(connection);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Domain, user name and password are always filled through the ConnectionManager
        /// extractors. The OTP fields are filled only when checkOTPs is true and the connection has
        /// a configured OTP. Otherwise they stay at CredentialInfo's defaults, so two connections
        /// that differ only in OTP compare by their base credentials alone.
        /// </summary>
        protected static CredentialInfo GetCredentials(Connection connection, bool checkOTPs = false)
        {
            CredentialInfo credential = new CredentialInfo();
            OTPInfo otp = OtpHelper.GetConfiguredOTPInfo(connection);

            credential.Domain = ConnectionManager.ExtractDomain(connection);
            credential.UserName = ConnectionManager.ExtractUserName(connection);
            credential.Password = ConnectionManager.ExtractPassword(connection);

            if (checkOTPs && otp != null)
            {
                credential.OTPAccountName = otp.QRCodeAccountName;
                credential.OTPApplicationName = otp.QRCodeApplicationName;
                // Code size and hash algorithm are converted to CredentialInfo's form here.
                // GetNewCredentialEntryFromConnection converts them back with the matching To
                // methods.
                credential.OTPCodeSize = OtpHelper.FromOTPCodeSize(otp.CodeSize);
                credential.OTPHashAlgorithm = OtpHelper.FromOTPHashAlgorithm(otp.HashAlgorithm);
                credential.OTPKey = otp.Key;
                credential.OTPTimeStep = otp.TimeStep;
                credential.OTPRecoveryCodes = otp.RecoveryCodes;
            }

            return credential;
        }

        /// <summary>
        /// Finds every other connection whose Host string is exactly equal to host. Host entries
        /// themselves are left out, as is the connection whose ID is connectionID and any
        /// connection the current UI engine's security does not allow to be edited.
        /// </summary>
        protected static Connection[] GetMatchingConnectionsByHost(Guid connectionID, string host)
        {
            List<Connection> matchingEntryList = new List<Connection>();
            ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;

            foreach (Connection drConnection in ConnectionManager.Connections)
            {
                // The cheap comparisons run before the permission check, so CanEdit is reached
                // only for real candidates.
                if (drConnection.ConnectionType != ConnectionType.HostEntry && drConnection.Host == host && connectionID != drConnection.ID && engine.Security.CanEdit(drConnection).Result)
                {
                    matchingEntryList.Add(drConnection);
                }
            }
            return matchingEntryList.ToArray();
        }

        /// <summary>
        /// Returns null when the connection has no host, so callers must handle null. Otherwise it
        /// creates a new, not yet recorded host entry carrying the given name, group and host.
        /// </summary>
        protected static Connection GetNewHostEntryFromConnection(Connection connection, string newEntryName, string groupName)
        {
            string host = connection.Host;
            if (string.IsNullOrEmpty(host))
            {
                return null;
            }
            Connection connectionInstance = ConnectionManager.CreateConnectionInstance(ConnectionType.HostEntry, true, true);
            connectionInstance.Name = newEntryName;
            connectionInstance.Group = groupName;

            connectionInstance.Host = host;

            return connectionInstance;
        }

        /// <summary>
        /// Works like GetMatchingConnectionsByHost, but compares the result of GetCredentials for
        /// each candidate with credentialInfo. Because checkOTPs is passed through, the OTP data
        /// takes part in the match only when both sides were read with it.
        /// </summary>
        protected static Connection[] GetMatchingConnectionsByCredentials(Guid connectionID, CredentialInfo credentialInfo, bool checkOTPs)
        {
            List<Connection> matchingEntryList = new List<Connection>();
            ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;

            foreach (Connection drConnection in ConnectionManager.Connections)
            {
                if (drConnection.ConnectionType != ConnectionType.CredentialEntry && GetCredentials(drConnection, checkOTPs).IsEquals(credentialInfo) && connectionID != drConnection.ID && engine.Security.CanEdit(drConnection).Result)
                {
                    matchingEntryList.Add(drConnection);
                }
            }
            return matchingEntryList.ToArray();
        }

        /// <summary>
        /// Returns null when the connection yields no credentials at all. Otherwise it creates a
        /// domain-type credential entry holding the extracted domain, user name and password. OTP
        /// data is copied only when present, and the recovery codes go into MetaInformation, not
        /// into Credentials.
        /// </summary>
        protected static Connection GetNewCredentialEntryFromConnection(Connection connection, string newCredentialEntryName, string group, bool checkOTPs)
        {
            CredentialInfo credentialInfo = GetCredentials(connection, checkOTPs);
            if (credentialInfo.IsEmpty)
            {
                return null;
            }
            Connection connectionInstance = ConnectionManager.CreateConnectionInstance(ConnectionType.CredentialEntry, true, true);
            connectionInstance.Name = newCredentialEntryName;
            connectionInstance.Group = group;

            connectionInstance.Credentials.Domain = credentialInfo.Domain;
            connectionInstance.Credentials.UserName = credentialInfo.UserName;
            connectionInstance.Credentials.Password = credentialInfo.Password;
            connectionInstance.Credentials.CredentialType = CredentialResolverConnectionType.Domain;

            if (!credentialInfo.IsOTPEmpty)
            {
                connectionInstance.Credentials.OTPKey = credentialInfo.OTPKey;
                connectionInstance.Credentials.OTPQRCodeAccountName = credentialInfo.OTPAccountName;
                connectionInstance.Credentials.OTPQRCodeApplicationName = credentialInfo.OTPApplicationName;
                connectionInstance.Credentials.OTPTimeStep = credentialInfo.OTPTimeStep;
                connectionInstance.Credentials.OTPCodeSize = OtpHelper.ToOTPCodeSize(credentialInfo.OTPCodeSize);
                connectionInstance.Credentials.OTPHashAlgorithm = OtpHelper.ToOTPHashAlgorithm(credentialInfo.OTPHashAlgorithm);
                connectionInstance.MetaInformation.OTPRecoveryCodes = credentialInfo.OTPRecoveryCodes;
            }

            return connectionInstance;
        }

        /// <summary>
        /// The new VPN entry is placed in the main form's current group and takes over the
        /// connection's VPN credential link and a clone of its VPN settings. The mode is then
        /// forced to standalone and closing is tied to the connection, so the entry can work as a
        /// shared session.
        /// </summary>
        protected static Connection GetNewVpnFromConnection(Connection connection, string newVPNName)
        {
            Connection connectionInstance = ConnectionManager.CreateConnectionInstance(ConnectionType.VPN, true, true);
            connectionInstance.Name = newVPNName;
            connectionInstance.Group = Kernel.UIService.FrmMain.CurrentGroup;
            connectionInstance.CredentialConnectionID = connection.VPN.VPNCredentialConnectionID;
            connectionInstance.VPN = connection.VPN.Clone();
            connectionInstance.VPN.Mode = VPNMode.StandAlone;
            connectionInstance.VPN.CloseMode = VPNCloseMode.OnConnectionCloseOnly;

            //for the terminal service, set the terminal configuration otherwise the user should edit the vpn
            //connect by hand and we want to minimize those.
            if (connection.VPN.Application == VPNApplication.SshTerminalServiceSSHTunnelProvider)
            {
                connectionInstance.Terminal = connection.Terminal.Clone();
            }
            return connectionInstance;
        }

        /// <summary>
        /// Linear search by ID. It returns false for an empty sequence.
        /// </summary>
        protected static bool IsSelected(IEnumerable<Connection> selected, Guid connectionID)
        {
            foreach (Connection connection in selected)
            {
                if (connection.ID == connectionID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Blanks the three credential fields directly; other credential settings are left as they
        /// are.
        /// </summary>
        protected static void RemoveCredentialEntry(Connection connection)
        {
            connection.Credentials.Domain = string.Empty;
            connection.Credentials.UserName = string.Empty;
            connection.Credentials.Password = string.Empty;
        }

        /// <summary>
        /// Blanks the data entry's credential fields and removes the first connection-type item
        /// marked as Credentials. The item is removed after the loop, so the collection is not
        /// changed while it is being enumerated.
        /// </summary>
        protected static void RemoveDataEntry(Connection connection)
        {
            connection.DataEntry.Domain = string.Empty;
            connection.DataEntry.UserName = string.Empty;
            connection.DataEntry.Password = string.Empty;
            DataEntryConnectionTypeInfo item = null;
            foreach (DataEntryConnectionTypeInfo connectionTypeInfo in connection.DataEntry.ConnectionTypes)
            {
                if (connectionTypeInfo.DataEntryConnectionType == DataEntryConnectionType.Credentials)
                {
                    item = connectionTypeInfo;
                    break;
                }
            }
            if (item != null)
            {
                connection.DataEntry.ConnectionTypes.Remove(item);
            }
        }

        /// <summary>
        /// The same as RemoveDataEntry, but for the web credential fields and the WebCredentials
        /// type item.
        /// </summary>
        protected static void RemoveWebEntry(Connection connection)
        {
            connection.DataEntry.WebDomain = string.Empty;
            connection.DataEntry.WebUserName = string.Empty;
            connection.DataEntry.WebPassword = string.Empty;
            DataEntryConnectionTypeInfo item = null;
            foreach (DataEntryConnectionTypeInfo connectionTypeInfo in connection.DataEntry.ConnectionTypes)
            {
                if (connectionTypeInfo.DataEntryConnectionType == DataEntryConnectionType.WebCredentials)
                {
                    item = connectionTypeInfo;
                    break;
                }
            }
            if (item != null)
            {
                connection.DataEntry.ConnectionTypes.Remove(item);
            }
        }

        /// <summary>
        /// Offers the other editable connections with the same host for relinking to hostEntryID.
        /// An empty array means there was no host or no match. Null is returned when the selection
        /// dialog gives back null or nothing. Only the connections the user checked are changed,
        /// and they are returned so the caller can mark them as edited.
        /// </summary>
        protected static Connection[] SearchAndApplyHostToAllMatchingSession(RefactoringAction action, Connection connection, string hostEntryID)
        {
            string host = connection.Host;
            if (string.IsNullOrEmpty(host))
            {
                return new Connection[0];
            }
            Connection[] matchingConnectionsByHost = RefactoringAction.GetMatchingConnectionsByHost(connection.ID, host);
            if (matchingConnectionsByHost.Length == 0)
            {
                return new Connection[0];
            }
            List<Connection> list = new List<Connection>();

            // Get the entries to update
            Connection[] array = Kernel.UIService.SelectConnectionsWithCheckBox(matchingConnectionsByHost);

            if (ArrayUtils.IsNullOrEmpty(array))
            {
                return null;
            }

            foreach (Connection connection2 in array)
            {
                connection2.Host = string.Empty;
                connection2.HostConnectionID = hostEntryID;
                connection2.HostSourceMode = HostSourceMode.ExistingHost;
                list.Add(connection2);
            }
            return list.ToArray();
        }

        /// <summary>
        /// The credential counterpart of SearchAndApplyHostToAllMatchingSession: the matches come
        /// from GetMatchingConnectionsByCredentials and are shown in the refactoring list. Null
        /// means the list returned null. An empty array means there was nothing to match or the
        /// list returned no entries. Each returned connection gets the link to credentialEntryID
        /// before its own credentials are cleared.
        /// </summary>
        protected static Connection[] SearchAndApplyToAllMatchingSession(RefactoringAction action, Connection connection, string credentialEntryID, bool checkOTPs)
        {
            CredentialInfo credential = RefactoringAction.GetCredentials(connection, checkOTPs);
            if (credential.IsEmpty)
            {
                return new Connection[0];
            }
            Connection[] matchingConnectionsByCredentials = RefactoringAction.GetMatchingConnectionsByCredentials(connection.ID, credential, checkOTPs);
            if (matchingConnectionsByCredentials.Length == 0)
            {
                return new Connection[0];
            }
            Connection[] array = Kernel.UIService.ShowRefactoringMatchingEntryList(matchingConnectionsByCredentials);
            if (array == null)
            {
                return null;
            }
            for (int i = 0; i < array.Length; i++)
            {
                Connection connection2 = array[i];
                connection2.CredentialConnectionID = credentialEntryID;
                connection2.CredentialConnectionGroup = string.Empty;
                connection2.ClearCredential();
            }
            return array;
        }

        /// <summary>
        /// Each MarkAs method ignores a null connection. The array versions also ignore a null or
        /// empty array and drop null items, so the result lists never hold null.
        /// </summary>
        protected void MarkAsAdded(Connection connection)
        {
            if (connection == null)
            {
                return;
            }
            addedConnectionList.Add(connection);
        }

        protected void MarkAsAdded(Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return;
            }
            addedConnectionList.AddRange(ArrayUtils.FilterOutNull(connections));
        }

        protected void MarkAsDeleted(Connection connection)
        {
            if (connection == null)
            {
                return;
            }
            deletedConnectionList.Add(connection);
        }

        protected void MarkAsDeleted(Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return;
            }
            deletedConnectionList.AddRange(ArrayUtils.FilterOutNull(connections));
        }

        protected void MarkAsEdited(Connection connection)
        {
            if (connection == null)
            {
                return;
            }
            editedConnectionList.Add(connection);
        }

        protected void MarkAsEdited(Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return;
            }
            editedConnectionList.AddRange(ArrayUtils.FilterOutNull(connections));
        }

        protected void MarkAsToSelect(Connection connection)
        {
            if (connection == null)
            {
                return;
            }
            toSelectConnectionList.Add(connection);
        }

        protected void MarkAsToSelect(Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return;
            }
            toSelectConnectionList.AddRange(ArrayUtils.FilterOutNull(connections));
        }

        /// <summary>
        /// The default is visible in all states; subclasses override it to hide themselves based on
        /// states.
        /// </summary>
        public virtual bool IsVisible(ConnectionControlStates states)
        {
            return true;
        }

        /// <summary>
        /// Enabled by default, as it is visible by default; a kind overrides this where its states say otherwise.
        /// </summary>
        public virtual bool IsEnabled(ConnectionControlStates states)
        {
            return true;
        }

        /// <summary>
        /// Clears all four result lists.
        /// </summary>
        public virtual void Reset()
        {
            addedConnectionList.Clear();
            editedConnectionList.Clear();
            deletedConnectionList.Clear();
            toSelectConnectionList.Clear();
        }
    }

}
