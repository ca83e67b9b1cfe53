/*
 * Synchronizes entries from a Spiceworks server. CreateConnections logs in with the sync's host
 * and credentials, fetches the devices, keeps those in the configured group and builds one entry
 * per device by cloning a template made from the sync connection. Devices are identified by their
 * integer ID, so on later runs UpdateFields can match existing entries and refresh their name and
 * host. Login or retrieval failures return the error flag with an empty list and show a message
 * unless the sync is silent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.SpiceworksManagement;
using Daldevel.SpiceworksManagement.Business;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SpiceworksSyncDescriptor : SyncTypeDescriptor
    {
        public SpiceworksSyncDescriptor()
        : base(Properties.BusinessResources.SyncConnectionType_Spiceworks, SyncConnectionType.Spiceworks, SvgNames.Sync)
        {
            // Turns on ID matching, which the IDInt matching fields below rely on.
            SupportIDMatching = true;
        }

        /// <summary>
        /// Only name and host take part in the sync, both matched by the device's integer ID. A new
        /// array is built on each read.
        /// </summary>
        public override SyncField[] FieldsToSynchronize => new[]
        {
            new SyncField(SyncConnectionType.Spiceworks, SyncFieldName.Name, SyncMatchingField.IDInt, true, false, false),
            new SyncField(SyncConnectionType.Spiceworks, SyncFieldName.Host, SyncMatchingField.IDInt, true, false, false)
        };

        protected override string DebugHeader => "SpiceworksSyncDescriptor";

        public override (Connection[] connections, bool error) CreateConnections(ConnectionEngine engine, Connection syncConnection)
        {
            SpiceworksLoginResult loginResult = SpiceworksManager.Login(syncConnection.Sync.Host, syncConnection.Sync.UserName, syncConnection.Sync.Password);

            if (!loginResult.Result)
            {
                if (!syncConnection.Sync.IsSilent)
                {
                    UIManager.ShowErrorMessage(Properties.MsgResources.UnableToLoginToSpiceworks);
                }

                return (Array.Empty<Connection>(), true);
            }

            // The device request uses the web client that the login returned.
            SpiceworksDevicesResult devicesResult = loginResult.WebClient.GetDevices();

            if (devicesResult.SpiceworksDevices == null)
            {
                if (!syncConnection.Sync.IsSilent)
                {
                    UIManager.ShowErrorMessage(Properties.MsgResources.UnableToRetrieveTheDevices + "\r\n\r\n" + devicesResult.Message);
                }

                // Raw XML, when the server returned any, is passed on for API error handling after
                // the message.
                if (!string.IsNullOrEmpty(devicesResult.Xml))
                {
                    SpiceworksManager.ApiError(devicesResult.Xml);
                }

                return (Array.Empty<Connection>(), true);
            }

            List<Connection> connections = new();
            List<SpiceworksDevice> devices = new();

            LogDebug(nameof(CreateConnections), $"Received {devicesResult.SpiceworksDevices.Length} devices");

            foreach (SpiceworksDevice device in devicesResult.SpiceworksDevices)
            {
                // The configured group is lowercased before being looked up in the device's
                // groups, and devices outside it are dropped. An empty device list is not an error
                // and yields an empty result.
                if (SpiceworksManager.GetDeviceGroups(device).Contains(syncConnection.Sync.SpiceworksGroup.ToLower()))
                {
                    devices.Add(device);
                }
            }

            // One template is built per run and each device gets its own clone, so the sync
            // connection's settings are shared but no entry instance is.
            Connection template = CreateTemplate(syncConnection, false);

            foreach (SpiceworksDevice device in devices)
            {
                Connection matchingConnection = template.Clone(false, true);
                string destinationGroup = syncConnection.Sync.DestinationGroup;

                // For web entries, the template's name becomes an extra subgroup: destination
                // Spiceworks and template name Portal give Spiceworks\Portal.
                if (matchingConnection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Web)
                {
                    destinationGroup = destinationGroup + "\\" + matchingConnection.Name;
                }

                // The device name becomes the entry name, and the device ID, as a string, becomes
                // the ID used for matching.
                SetBasicSettings(syncConnection, matchingConnection, device.Name, device.Id.ToString(), destinationGroup);

                SyncField[] fieldsToSynchronize = GetFieldsToSynchronize(syncConnection.Sync.Fields);

                // The host is set from the device name.
                SetHost(matchingConnection, fieldsToSynchronize, device.Name, true);

                LogDebug(nameof(CreateConnections), $"Created connection for {matchingConnection.Name}");

                connections.Add(matchingConnection);
            }

            return (connections.ToArray(), false);
        }

        protected override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
        {
            // Base updates run first. Name and Host are then applied only when NeedsUpdate reports
            // a difference for a synchronized field, and the result is true if any step changed
            // something.
            var updated = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

            if (NeedsUpdate(matchingConnection, SyncFieldName.Name, fieldsToSynchronize, createdConnection.Name))
            {
                SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Host, fieldsToSynchronize, createdConnection.Host))
            {
                SetHost(matchingConnection, fieldsToSynchronize, createdConnection.Host, false);
                updated = true;
            }

            return updated;
        }

        protected override bool ValidatePreSyncParameters(Connection connection)
        {
            // A host is the only required setting; the credentials are tested only when the login
            // runs.
            return !string.IsNullOrEmpty(connection.Sync.Host);
        }
    }
}
