/*
 * Turns the running EC2 instances reachable with the sync entry's stored region and keys into
 * session entries for the synchronization framework in SynchronizerBase. CreateConnections drives
 * the run: ImportFromEC2 fetches the instances through AwsSynchronizerManager and passes each one
 * to GetConnectionFromInstance. That method picks a session type from the template or the instance
 * platform, then fills name, host, tags and username through GetOptionValue. Physical group
 * entries are appended when virtual groups are not used. UpdateFields later copies changed fields
 * from a freshly built entry onto an existing matching one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    public class EC2Synchronizer : SynchronizerBase
    {
        /// <summary>
        /// Built once per synchronizer from the same execution context passed to the base class,
        /// and used by ImportFromEC2 to fetch instances.
        /// </summary>
        private readonly AwsSynchronizerManager awsManager;

        public EC2Synchronizer(IEC2SynchronizerExecutionContext synchronizerExecutionContext) : base(synchronizerExecutionContext, SyncConnectionType.EC2)
        {
            awsManager = new AwsSynchronizerManager(synchronizerExecutionContext);
        }

        /// <summary>
        /// Default field set for EC2 sync entries; a new array is built on every get.
        /// </summary>
        public override SyncField[] FieldsToSynchronize
        {
            get
            {
                return new[]
                {
                    new SyncField(SyncConnectionType.EC2, SyncFieldName.Name, SyncMatchingField.Nothing, true, false, false),
                    new SyncField(SyncConnectionType.EC2, SyncFieldName.Host, SyncMatchingField.Nothing, true, false, false),
                    new SyncField(SyncConnectionType.EC2, SyncFieldName.Username, SyncMatchingField.Nothing, true, false, false),
                    new SyncField(SyncConnectionType.EC2, SyncFieldName.Tags, SyncMatchingField.Nothing, true, false, false)
                };
            }
        }

        public override bool SupportIDMatching => true;

        protected override string DebugHeader => nameof(EC2Synchronizer);

        /// <summary>
        /// Builds the AWS call settings from the sync entry: the region display name selects the
        /// endpoint, and the entry's UserName and Password fields supply the access key ID and
        /// secret key. An unrecognized region name leaves Endpoint null.
        /// </summary>
        public static AwsApiCallInfo GetAwsApiCallInfo(Connection connection)
        {
            var apiCallInfo = new AwsApiCallInfo
            {
                Endpoint = RegionEndPointFromString(connection.Sync.Region),
                AccessKeyId = connection.Sync.UserName,
                SecretAccessKey = connection.Sync.Password,
            };

            return apiCallInfo;
        }

        /// <summary>
        /// Returns false as the second tuple item on every normal return, even when the fetch
        /// failed and the list is empty; fetch errors are reported inside ImportFromEC2 instead.
        /// </summary>
        public override (Connection[], bool) CreateConnections(Connection syncConnection)
        {
            LogDebug(nameof(CreateConnections), "Creating connections");

            var connections = new List<Connection>();

            ImportFromEC2(syncConnection, connections);

            // ImportFromEC2 shows the status bar progress but does not hide it, so it is closed
            // here, before group entries are built.
            Context.HideProgress();

            //Add physical groups if virutal group are not allowed
            if (!syncConnection.Sync.CreateVirtualGroups || !Context.AllowVirtualGroups)
            {
                // Group entries are derived from the instance entries just collected, so they can
                // only be built after the import, and they are appended to the same list.
                connections.AddRange(CreatePhysicalGroupConnections(syncConnection, connections));
            }

            return (connections.ToArray(), false);
        }

        /// <summary>
        /// Appends to the caller's list rather than returning one. On any failure other than
        /// NotImplementedException, the list keeps whatever was added before the error and the run
        /// continues.
        /// </summary>
        public void ImportFromEC2(Connection connection, List<Connection> connections)
        {
            try
            {
                Context.ShowWaitProgress(string.Format(MsgResources.FetchingX, UIResources.lblInstances.ToInlineLower()), WaitProgressMode.Statusbar);

                // A null result counts as no instances, so an API error still reaches the loop,
                // which then has an empty list.
                var awsInstances = awsManager.GetRunningInstancesWrapped(GetAwsApiCallInfo(connection), out var errorInfo) ?? new List<AwsInstance>();

                // An API error is shown regardless of IsSilent, unlike the unexpected-error path
                // below.
                if (errorInfo != null && !string.IsNullOrEmpty(errorInfo.ErrorCode))
                {
                    Context.ShowErrorMessage(MsgResources.TheServerReturnedAnError + Environment.NewLine + Environment.NewLine + errorInfo.Message);
                }

                foreach (var awsInstance in awsInstances)
                {
                    var tConnection = GetConnectionFromInstance(awsInstance, connection);

                    // Instances that could not be mapped (unknown platform, failed instance
                    // creation) or that end up with a blank name are dropped without a message.
                    if (tConnection != null && !string.IsNullOrWhiteSpace(tConnection.Name))
                        connections.Add(tConnection);
                }
            }
            catch (NotImplementedException)
            {
                // NotImplementedException propagates to the caller instead of being logged and
                // swallowed by the general handler below.
                throw;
            }
            catch (Exception ex)
            {
                ((ICsvPasswordImporterExecutionContext)Context).LogSilentError(ex);
                if (!connection.Sync.IsSilent)
                {
                    Context.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                }
            }
        }

        public override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
        {
            // Starts from the base class result and ORs in each field checked here; every check
            // runs even after one succeeds, so all differing fields are copied in one pass.
            var needsUpdate = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);
            if (NeedsUpdate(matchingConnection, SyncFieldName.Name, fieldsToSynchronize, createdConnection.Name))
            {
                SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
                needsUpdate = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Username, fieldsToSynchronize, createdConnection.HostUserName))
            {
                SetUsername(matchingConnection, fieldsToSynchronize, createdConnection.HostUserName);
                needsUpdate = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Password, fieldsToSynchronize, createdConnection.HostPassword))
            {
                SetPassword(matchingConnection, fieldsToSynchronize, createdConnection.HostPassword);
                needsUpdate = true;
            }

            // Keywords go through EnsureQuote before the comparison, so the check and the stored
            // tags use the same form.
            var keywords = createdConnection.MetaInformation.Keywords.EnsureQuote();
            if (NeedsUpdate(matchingConnection, SyncFieldName.Tags, fieldsToSynchronize, keywords))
            {
                SetTags(matchingConnection, fieldsToSynchronize, keywords);
                needsUpdate = true;
            }

            return needsUpdate;
        }

        protected override IEnumerable<string> GetConfiguredTemplateIDs(Connection connection)
        {
            return new [] { connection.Sync.TemplateID };
        }

        /// <summary>
        /// Maps an import setting to the matching instance property. Custom expands variables in
        /// customValue through AwsSynchronizerManager, and unlisted settings return defaultValue.
        /// Only null falls back to the default; an empty string is kept. Example: ImportUsername
        /// set to Name, on an instance whose Name is null, yields the supplied 'ec2-user'.
        /// </summary>
        private static string GetOptionValue(AwsInstance awsInstance, AwsFieldImportSettings property, string defaultValue, string customValue)
        {
            var value = property switch
            {
                AwsFieldImportSettings.Name => awsInstance.Name,
                AwsFieldImportSettings.InstanceId => awsInstance.InstanceId,
                AwsFieldImportSettings.Platform => awsInstance.Platform,
                AwsFieldImportSettings.InstanceType => awsInstance.InstanceType,
                AwsFieldImportSettings.StateName => awsInstance.StateName,
                AwsFieldImportSettings.GroupId => awsInstance.GroupId,
                AwsFieldImportSettings.KeyName => awsInstance.KeyName,
                AwsFieldImportSettings.PublicDnsName => awsInstance.PublicDnsName,
                AwsFieldImportSettings.PrivateDnsName => awsInstance.PrivateDnsName,
                AwsFieldImportSettings.IpAddress => awsInstance.IpAddress,
                AwsFieldImportSettings.PrivateIpAddress => awsInstance.PrivateIpAddress,
                AwsFieldImportSettings.Tags => awsInstance.Tags,
                AwsFieldImportSettings.Custom => AwsSynchronizerManager.ResolveAWSVariables(awsInstance, customValue),
                _ => defaultValue,
            };

            return value ?? defaultValue;
        }

        private static RegionEndpoint RegionEndPointFromString(string regionName)
        {
            // Matches the display name exactly and case-sensitively; returns null when no region
            // matches.
            return RegionEndpoint.EnumerableAllRegions.FirstOrDefault(region => region.DisplayName == regionName);
        }

        /// <summary>
        /// Returns null when the instance is skipped. Without a template, the platform decides the
        /// type: null becomes PuTTY on port 22, an empty string becomes SSHShell, 'windows' in any
        /// case stays RDPConfigured, and any other value is logged and skipped.
        /// </summary>
        private Connection GetConnectionFromInstance(AwsInstance awsInstance, Connection syncConnection)
        {
            Connection connection;

            var connectionFields = GetFieldsToSynchronize(syncConnection.Sync.Fields);

            //We try to load from a template
            connection = Context.CreateFromTemplate(syncConnection.Sync.TemplateID, true, ConnectionType.RDPConfigured);
            if (connection != null)
            {
                // Template-based entries get port 22 and a username defaulting to 'ec2-user'
                // whatever the instance platform.
                connection.HostPort = 22;
                SetUsername(connection, connectionFields, GetOptionValue(awsInstance, syncConnection.Sync.ImportUsername, "ec2-user", syncConnection.Sync.CustomImportUsername));
            }
            else
            {
                ConnectionType cType;
                // Null and 'windows' both start as RDPConfigured here; the null case is switched
                // to PuTTY below, once the instance exists.
                if (awsInstance.Platform == "")
                {
                    cType = ConnectionType.SSHShell;
                }
                else
                {
                    cType = ConnectionType.RDPConfigured;
                }
                connection = Context.CreateConnectionInstance(cType);
                if (connection == null)
                {
                    ((ICsvPasswordImporterExecutionContext)Context).LogSilentError($"Cannot create connection instance {cType}");
                    return null;
                }
                // The SSHShell case (empty platform) gets no port or login here; its username
                // comes from the blank-username step at the end.
                if (awsInstance.Platform == null)
                {
                    connection.ConnectionType = ConnectionType.PuTTY;
                    connection.HostPort = 22;
                    SetPuttyLoginName(connection, connectionFields, GetOptionValue(awsInstance, syncConnection.Sync.ImportUsername, "ec2-user", syncConnection.Sync.CustomImportUsername));
                }
                else if (awsInstance.Platform != "" && !"windows".Equals(awsInstance.Platform, StringComparison.OrdinalIgnoreCase))
                {
                    ((ICsvPasswordImporterExecutionContext)Context).LogSilentError("Received unknown platform from AWS EC2");
                    return null;
                }
            }

            connection.OpenEmbedded = true;

            // The name defaults to NameOrDnsName when the configured setting yields null; the
            // instance ID is passed as the second identifier, with the sync entry's destination
            // group.
            SetBasicSettings(syncConnection, connection, GetOptionValue(awsInstance, syncConnection.Sync.ImportName, awsInstance.NameOrDnsName, syncConnection.Sync.CustomImportName), awsInstance.InstanceId, syncConnection.Sync.DestinationGroup);

            // The host defaults to the public DNS name and falls back to the private one when the
            // public name is null or empty.
            SetHost(syncConnection, connection, connectionFields, GetOptionValue(awsInstance, syncConnection.Sync.ImportHost, string.IsNullOrEmpty(awsInstance.PublicDnsName) ? awsInstance.PrivateDnsName : awsInstance.PublicDnsName, syncConnection.Sync.CustomImportHost), true);

            //Instances without a platform are tagged as Linux when the platform is imported as tags
            if (syncConnection.Sync.ImportTags == AwsFieldImportSettings.Platform && awsInstance.Platform == null)
            {
                SetTags(connection, connectionFields, "Linux");
            }else{
                // Each ", " is replaced by a quote, space, quote, so 'web, prod' becomes web"
                // "prod. A custom tag value that is only whitespace is passed as an empty string,
                // and a blank result leaves the tags unset.
                var newTags = GetOptionValue(awsInstance, syncConnection.Sync.ImportTags, awsInstance.Tags, !string.IsNullOrWhiteSpace(syncConnection.Sync.CustomImportTags) ? syncConnection.Sync.CustomImportTags : string.Empty).Replace(", ", "\" \"");
                if (!string.IsNullOrWhiteSpace(newTags))
                    SetTags(connection, connectionFields, newTags);
            }

            // Fills the username only if the earlier steps left it blank, this time with an empty
            // default instead of 'ec2-user'. This applies to entries such as the RDP and SSHShell
            // ones built without a template.
            if (string.IsNullOrWhiteSpace(connection.HostUserName))
            {
                SetUsername(connection, connectionFields, GetOptionValue(awsInstance, syncConnection.Sync.ImportUsername, string.Empty, syncConnection.Sync.CustomImportUsername));
            }

            return connection;
        }
    }
}
