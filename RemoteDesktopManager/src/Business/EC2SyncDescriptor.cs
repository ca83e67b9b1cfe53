/*
 * Builds connection entries from the EC2 instances that AwsManager returns for one AWS account,
 * and later keeps matched entries in step with them. CreateConnections calls ImportFromEC2.
 * ImportFromEC2 fetches the instances with the region, access key and secret stored on the sync
 * connection, and GetConnectionFromInstance turns each instance into a connection. GetOptionValue
 * decides which instance property fills each imported field. When virtual groups are off, group
 * entries are also produced for every folder level that the engine does not already hold. On later
 * syncs, UpdateFields copies the name, username, password and tags onto an existing matched
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class EC2SyncDescriptor : SyncTypeDescriptor
    {
        #region Constructors and Destructors

        public EC2SyncDescriptor()
            : base(BusinessResources.SyncConnectionType_EC2, SyncConnectionType.EC2, SvgNames.Sync)
        {
            // Turns on ID matching in the base class. GetConnectionFromInstance passes each
            // instance's InstanceId to SetBasicSettings.
            SupportIDMatching = true;
        }

        #endregion

        #region Public

        /// <summary>
        /// A new array is built on every read. Each of the four fields uses the same flags and no
        /// matching field.
        /// </summary>
        public override SyncField[] FieldsToSynchronize
        {
            get
            {
                return new[]
                {
                    new SyncField(SyncConnectionType.EC2, SyncFieldName.Name, SyncMatchingField.None, true, false, false),
                    new SyncField(SyncConnectionType.EC2, SyncFieldName.Host, SyncMatchingField.None, true, false, false),
                    new SyncField(SyncConnectionType.EC2, SyncFieldName.Username, SyncMatchingField.None, true, false, false),
                    new SyncField(SyncConnectionType.EC2, SyncFieldName.Tags, SyncMatchingField.None, true, false, false)
                };
            }
        }

        protected override string DebugHeader => nameof(EC2SyncDescriptor);

        /// <summary>
        /// Reuses the sync connection's credential slots. UserName becomes the access key ID and
        /// Password becomes the secret. Region must equal an endpoint's display name, otherwise
        /// Endpoint is null.
        /// </summary>
        public static AwsManager.AwsApiCallInfo GetAwsApiCallInfo(Connection connection)
        {
            return new AwsManager.AwsApiCallInfo() { Endpoint = RegionEndPointFromString(connection.Sync.Region), AccessKeyId = connection.Sync.UserName, SecretAccessKey = connection.Sync.Password };
        }

        /// <summary>
        /// Null input yields an empty array. The second tuple element is false on every path.
        /// </summary>
        public override (Connection[], bool) CreateConnections(ConnectionEngine engine, Connection syncConnection)
        {
            if (engine == null || syncConnection == null)
            {
                return ([], false);
            }

            LogDebug(nameof(CreateConnections), "Creating connections");
            var connections = new List<Connection>();
            ImportFromEC2(syncConnection, connections);

            // Without virtual groups, explicit group entries are created for each level of each
            // imported connection's group path.
            if (!syncConnection.Sync.CreateVirtualGroups)
            {
                var headerGroups = new List<Connection>();
                foreach (var connection in connections)
                {
                    foreach (var group in connection.Groups)
                    {
                        // Builds the folder path one segment at a time. For an AwsEC2 connection
                        // named "web" in group "A\B", the lookups are "A" and then "A\B\web". For
                        // other types they are "A" and then "A\B".
                        var currentFolder = string.Empty;
                        foreach (var cle in GroupConnectionManager.SplitGroup(group, false))
                        {
                            if (string.IsNullOrEmpty(currentFolder))
                                currentFolder = cle;
                            else
                            {
                                if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.AwsEC2)
                                    currentFolder = $"{currentFolder}\\{cle}\\{connection.Name}";
                                else
                                    currentFolder = $"{currentFolder}\\{cle}";
                            }

                            var groupConnection = engine.FindConnectionGroup(currentFolder, true);
                            if (groupConnection == null)
                            {
                                // A missing level becomes a Normal group template at that path. It
                                // is named after the current segment, so "A\B\web" is named "B".
                                groupConnection = TemplateManager.CreateDefaultTypeTemplate(GroupConnectionType.Normal, null, false, currentFolder);
                                groupConnection.Name = cle;
                                // Several connections can share a path, so a group with the same
                                // Group and Name is only queued once.
                                if (!headerGroups.Any(c => c.Group == groupConnection.Group && c.Name == groupConnection.Name))
                                {
                                    headerGroups.Add(groupConnection);
                                }
                            }
                        }
                    }
                }

                connections.AddRange(headerGroups);
            }

            return ([.. connections], false);
        }
        /// <summary>
        /// Appends to the supplied list rather than returning a new one. Unexpected failures are
        /// logged and reported here instead of propagating, except NotImplementedException.
        /// </summary>
        public void ImportFromEC2(Connection connection, List<Connection> connections)
        {
            try
            {
                connections ??= [];
                var awsInstances = AwsManager.GetRunningInstancesWrapped(GetAwsApiCallInfo(connection), out var awsError);

                //Display Error if any
                if (awsError != null && !string.IsNullOrEmpty(awsError.ErrorCode))
                {
                    UIManager.ShowExternalErrorMessage(MsgResources.TheServerReturnedAnError, awsError.Message);
                }

                if (awsInstances == null)
                {
                    return;
                }

                foreach (var awsInstance in awsInstances)
                {
                    var newConnection = GetConnectionFromInstance(awsInstance, connection);
                    // Instances with an unknown platform give null, and entries without a usable
                    // name are dropped.
                    if (newConnection != null && !string.IsNullOrWhiteSpace(newConnection.Name))
                    {
                        connections.Add(newConnection);
                    }
                }
            }
            catch (NotImplementedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                // Silent syncs log the exception without showing a message.
                if (!connection.Sync.IsSilent)
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
            }
        }
        /// <summary>
        /// Starts from the base class result and ORs in each field change. A true result means the
        /// matched connection was modified.
        /// </summary>
        protected override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
        {
            var needUpdate = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

            if (NeedsUpdate(matchingConnection, SyncFieldName.Name, fieldsToSynchronize, createdConnection.Name))
            {
                SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
                needUpdate = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Username, fieldsToSynchronize, createdConnection.HostUserName))
            {
                SetUsername(matchingConnection, fieldsToSynchronize, createdConnection.HostUserName);
                needUpdate = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Password, fieldsToSynchronize, createdConnection.HostPassword))
            {
                SetPassword(matchingConnection, fieldsToSynchronize, createdConnection.HostPassword);
                needUpdate = true;
            }

            // Quoting is applied before the comparison so that it matches the quoted form stored
            // by SetTags. Otherwise every sync would report a tag change.
            var newTags = StringUtils.EnsureQuote(createdConnection.MetaInformation.Keywords);
            if (NeedsUpdate(matchingConnection, SyncFieldName.Tags, fieldsToSynchronize, newTags))
            {
                SetTags(matchingConnection, fieldsToSynchronize, newTags);
                needUpdate = true;
            }

            return needUpdate;
        }

        #endregion

        #region Private

        /// <summary>
        /// Maps an import setting to the matching instance property. CustomField expands instance
        /// variables inside customValue. Any setting not listed falls back to defaultValue.
        /// </summary>
        private static string GetOptionValue(AwsInstance awsInstance, AwsFieldImportSettings property, string defaultValue, string customValue)
        {
            var value = property switch
            {
                AwsFieldImportSettings.Name => awsInstance.Name,
                AwsFieldImportSettings.Id => awsInstance.InstanceId,
                AwsFieldImportSettings.OperatingSystem => awsInstance.Platform,
                AwsFieldImportSettings.InstanceType => awsInstance.InstanceType,
                AwsFieldImportSettings.State => awsInstance.StateName,
                AwsFieldImportSettings.AwsGroups => awsInstance.GroupId,
                AwsFieldImportSettings.KeyPair => awsInstance.KeyName,
                AwsFieldImportSettings.PublicDns => awsInstance.PublicDnsName,
                AwsFieldImportSettings.PrivateDns => awsInstance.PrivateDnsName,
                AwsFieldImportSettings.PublicIp => awsInstance.IpAddress,
                AwsFieldImportSettings.PrivateIp => awsInstance.PrivateIpAddress,
                AwsFieldImportSettings.Tags => awsInstance.Tags,
                AwsFieldImportSettings.CustomField => AwsManager.ResolveAWSVariables(awsInstance, customValue),
                _ => defaultValue,
            };

            return value;
        }
        private static Amazon.RegionEndpoint RegionEndPointFromString(string regionName)
        {
            // Returns null when no region's display name equals regionName.
            return Amazon.RegionEndpoint.EnumerableAllRegions.FirstOrDefault(region => region.DisplayName == regionName);
        }

        /// <summary>
        /// Returns null for a platform that is neither null, empty nor "windows"
        /// (case-insensitive). ImportFromEC2 skips such instances.
        /// </summary>
        private Connection GetConnectionFromInstance(AwsInstance awsInstance, Connection syncConnection)
        {
            // When the sync connection supplies a template, it is used as an RDP-typed base. Only
            // the port and username are adjusted.
            var connection = SyncTypeDescriptor.CreateTemplate(syncConnection, true, Daldevel.RemoteDesktopManager.ConnectionType.RDPConfigured);
            var fieldsToSync = GetFieldsToSynchronize(syncConnection.Sync.Fields);

            if (connection == null)
            {
                // Without a template, an empty platform string creates a Putty connection. Any
                // other value starts as RDPConfigured.
                connection = ConnectionManager.CreateConnectionInstance(awsInstance.Platform == "" ? Daldevel.RemoteDesktopManager.ConnectionType.Putty : Daldevel.RemoteDesktopManager.ConnectionType.RDPConfigured, true, true);
                // A null platform is handled as SSH. The RDP instance is switched to Putty on port
                // 22, and the login name defaults to "ec2-user".
                if (awsInstance.Platform == null)
                {
                    connection.ConnectionType = Daldevel.RemoteDesktopManager.ConnectionType.Putty;
                    connection.SubMode = 2;
                    connection.HostPort = 22;

                    SyncTypeDescriptor.SetPuttyLoginName(connection, fieldsToSync, GetOptionValue(awsInstance, syncConnection.Sync.ImportUsername, "ec2-user", syncConnection.Sync.CustomImportUsername));
                }
                else if (awsInstance.Platform != "" && string.Compare(awsInstance.Platform, "windows", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    LogManager.LogSilentError("Received unknown platform from AWS EC2", true);
                    return null;
                }
            }
            else
            {
                connection.HostPort = 22;
                // Template path: the username defaults to "ec2-user" when the import setting gives
                // no other value.
                SetUsername(connection, fieldsToSync, GetOptionValue(awsInstance, syncConnection.Sync.ImportUsername, "ec2-user", syncConnection.Sync.CustomImportUsername));
            }

            connection.OpenEmbedded = true;

            // The name defaults to the instance's NameOrDnsName. InstanceId is passed as the
            // identifier for matching.
            SetBasicSettings(syncConnection, connection, GetOptionValue(awsInstance, syncConnection.Sync.ImportName, awsInstance.NameOrDnsName, syncConnection.Sync.CustomImportName), awsInstance.InstanceId, syncConnection.Sync.DestinationGroup);
            // The host defaults to the public DNS name. When that is empty, the private DNS name
            // is used.
            SetHost(connection, fieldsToSync, GetOptionValue(awsInstance, syncConnection.Sync.ImportHost, string.IsNullOrEmpty(awsInstance.PublicDnsName) ? awsInstance.PrivateDnsName : awsInstance.PublicDnsName, syncConnection.Sync.CustomImportHost), true);

            // With the operating-system setting, a null platform would yield no text, so such
            // instances are tagged "Linux" directly.
            if (syncConnection.Sync.ImportTags == AwsFieldImportSettings.OperatingSystem && awsInstance.Platform == null)
            {
                SetTags(connection, fieldsToSync, "Linux");
            }
            else
            {
                // Comma-separated values become quoted words. For example, "web, prod" becomes
                // web" "prod, ready for outer quotes.
                var tags = GetOptionValue(awsInstance,
                    syncConnection.Sync.ImportTags,
                    awsInstance.Tags,
                    !string.IsNullOrWhiteSpace(syncConnection.Sync.CustomImportTags) ? syncConnection.Sync.CustomImportTags : string.Empty)
                    .Replace(", ", "\" \"");

                if (!string.IsNullOrWhiteSpace(tags))
                    SetTags(connection, fieldsToSync, tags);
            }

            // Fallback for when no username was set above. Here the default is empty rather than
            // "ec2-user".
            if (string.IsNullOrWhiteSpace(connection.HostUserName))
            {
                SetUsername(connection, fieldsToSync, GetOptionValue(awsInstance, syncConnection.Sync.ImportUsername, string.Empty, syncConnection.Sync.CustomImportUsername));
            }

            return connection;
        }

        #endregion
    }
}
