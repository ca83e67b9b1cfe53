/*
 * Fetches devices, and optionally virtual machines, from a NetBox server and turns each into a
 * connection entry placed in a folder path built from its region chain, site, location and
 * cluster. CreateConnections reads filter values from the configured fields, queries the API
 * client and drops devices without a management IP when asked. It then tags the virtual machines
 * and hands the combined list to CreateSessions. CreateSessions shares one per-run group list that
 * is deduplicated by group and name and appended after all device connections. UpdateFields later
 * copies values from a freshly built connection onto an already matched one, one field at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.NetBox;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    public class NetBoxSynchronizer : SynchronizerBase
    {
        public NetBoxSynchronizer(ISynchronizerExecutionContext context) : base(context, SyncConnectionType.NetBox)
        {
        }

        /// <summary>
        /// All thirteen entries carry identical flag values. The Enabled state that
        /// GetFieldsToSynchronize yields for Region, Site, Room and Description also decides, in
        /// CreateSessions, which folders are built and whether group descriptions are filled.
        /// </summary>
        public override SyncField[] FieldsToSynchronize =>
        [
            new (SyncConnectionType.NetBox, SyncFieldName.SessionName, SyncMatchingField.None, true, false, false),
            new (SyncConnectionType.NetBox, SyncFieldName.Host, SyncMatchingField.None, true, false, false),
            new (SyncConnectionType.NetBox, SyncFieldName.Description, SyncMatchingField.None, true, false, false),
            new (SyncConnectionType.NetBox, SyncFieldName.Tags, SyncMatchingField.None, true, false, false),
            new (SyncConnectionType.NetBox, SyncFieldName.Manufacturer, SyncMatchingField.None, true, false, false),
            new (SyncConnectionType.NetBox, SyncFieldName.SerialNumber, SyncMatchingField.None, true, false, false),
            new (SyncConnectionType.NetBox, SyncFieldName.Region, SyncMatchingField.None, true, false, false),
            new (SyncConnectionType.NetBox, SyncFieldName.Site, SyncMatchingField.None, true, false, false),
            new (SyncConnectionType.NetBox, SyncFieldName.Room, SyncMatchingField.None, true, false, false),
            new (SyncConnectionType.NetBox, SyncFieldName.Rack, SyncMatchingField.None, true, false, false),
            new (SyncConnectionType.NetBox, SyncFieldName.AssetTag, SyncMatchingField.None, true, false, false),
            new (SyncConnectionType.NetBox, SyncFieldName.Role, SyncMatchingField.None, true, false, false),
            new (SyncConnectionType.NetBox, SyncFieldName.DeviceType, SyncMatchingField.None, true, false, false),
        ];

        /// <summary>
        /// CreateSessions passes each NetBox device Id, as a string, to SetBasicSettings alongside
        /// the device name.
        /// </summary>
        public override bool SupportIDMatching => true;

        protected override string DebugHeader => "NetBoxSyncDescriptor";

        public override (Connection[], bool) CreateConnections(Connection syncConnection)
        {
            // The progress text is hidden in the finally block, so it disappears on success and on
            // any caught failure alike.
            Context.ShowWaitProgress(string.Format(MsgResources.FetchingX, UIResources.lblRemoteMachines.ToInlineLower()), WaitProgressMode.TextOnly);

            try
            {
                string baseUrl = syncConnection.Sync.NetBoxUrl;
                string token = syncConnection.Sync.NetBoxToken;
                // The client is built only from the URL and token stored on the sync connection's
                // settings.
                NetBoxApiClient? client = new NetBoxApiClient(baseUrl, token);

                SyncField[] fieldsToSynchronize = GetFieldsToSynchronize(syncConnection.Sync.Fields);

                // Each filter comes from the matching configured field. A missing field or a blank
                // value becomes null, and anything else is trimmed and lowercased, so "
                // Core-Switch " is sent as "core-switch".
                string? nameFilter = NormalizeFilterValue(fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.SessionName)?.FilterValue);
                string? roleFilter = NormalizeFilterValue(fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Role)?.FilterValue);
                string? tagFilter = NormalizeFilterValue(fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Tags)?.FilterValue);
                string? siteFilter = NormalizeFilterValue(fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Site)?.FilterValue);
                string? regionFilter = NormalizeFilterValue(fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Region)?.FilterValue);
                string? rackFilter = NormalizeFilterValue(fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Rack)?.FilterValue);
                string? manufacturerFilter = NormalizeFilterValue(fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Manufacturer)?.FilterValue);
                string? deviceTypeFilter = NormalizeFilterValue(fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.DeviceType)?.FilterValue);

                // Result blocks until the request finishes. Any exception it raises, including a
                // wrapped one, lands in the catch below, which returns an empty array with the
                // flag set to true.
                List<Business.NetBox.Device> devices = client.GetDevicesAsync(
                    nameFilter,
                    roleFilter,
                    tagFilter,
                    siteFilter,
                    regionFilter,
                    rackFilter,
                    manufacturerFilter,
                    deviceTypeFilter).Result;

                // Keeps a device if either its primary IPv4 or its primary IPv6 is present. The
                // filter runs before virtual machines are added, so it never removes them.
                if (syncConnection.Sync.OnlyDevicesContainingAManagementIP)
                {
                    devices = devices.Where(d => d.PrimaryIp4 != null || d.PrimaryIp6 != null).ToList();
                }

                if (syncConnection.Sync.IncludeVirtualMachines)
                {
                    // Only the name, role, tag and site filters reach the virtual machine query.
                    // The region, rack, manufacturer and device type filters have no effect on
                    // these entries.
                    List<Business.NetBox.Device> virtualMachines = client.GetVirtualMachinesAsync(nameFilter, roleFilter, tagFilter, siteFilter).Result;

                    // The IsVirtualMachine flag is what makes CreateSessions add a cluster folder
                    // level for these entries.
                    virtualMachines.ForEach(vm => vm.IsVirtualMachine = true);
                    devices.AddRange(virtualMachines);
                }

                // The second tuple element is false here and true from the catch block, so callers
                // can tell an empty result apart from a failed fetch.
                return (CreateSessions(devices.ToArray(), syncConnection, client).ToArray(), false);
            }
            catch (Exception ex)
            {
                // The failure is reported only through the debug log, carrying the full exception
                // text.
                Context.LogDebug($"Failed to fetch NetBox devices: {ex}");
                return ([], true);
            }
            finally
            {
                Context.HideProgress();
            }
        }

        /// <summary>
        /// The base result is computed first, and each field below is then checked with NeedsUpdate
        /// against the value on the newly created connection. Any single change makes the method
        /// return true. Host is written with a final argument of false here, whereas CreateSessions
        /// passes true when it first sets the host.
        /// </summary>
        public override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
        {
            bool updated = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

            if (NeedsUpdate(matchingConnection, SyncFieldName.SessionName, fieldsToSynchronize, createdConnection.Name))
            {
                SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Host, fieldsToSynchronize, createdConnection.Host))
            {
                SetHost(syncConnection, matchingConnection, fieldsToSynchronize, createdConnection.Host, false);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Description, fieldsToSynchronize, createdConnection.Description))
            {
                SetDescription(matchingConnection, fieldsToSynchronize, createdConnection.Description);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Tags, fieldsToSynchronize, createdConnection.MetaInformation.Keywords))
            {
                SetTags(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.Keywords);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Manufacturer, fieldsToSynchronize, createdConnection.MetaInformation.Manufacturer))
            {
                SetManufacturer(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.Manufacturer);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.SerialNumber, fieldsToSynchronize, createdConnection.MetaInformation.SerialNumber))
            {
                SetSerialNumber(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.SerialNumber);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Site, fieldsToSynchronize, createdConnection.MetaInformation.Site))
            {
                SetSite(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.Site);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Room, fieldsToSynchronize, createdConnection.MetaInformation.Room))
            {
                SetRoom(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.Room);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Rack, fieldsToSynchronize, createdConnection.MetaInformation.Rack))
            {
                SetRack(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.Rack);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.AssetTag, fieldsToSynchronize, createdConnection.MetaInformation.AssetTag))
            {
                SetAssetTag(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.AssetTag);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Role, fieldsToSynchronize, createdConnection.MetaInformation.Role))
            {
                SetRole(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.Role);
                updated = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.DeviceType, fieldsToSynchronize, createdConnection.MetaInformation.DeviceType))
            {
                SetDeviceType(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.DeviceType);
                updated = true;
            }

            return updated;
        }

        /// <summary>
        /// Exactly one template ID is reported, taken from the sync settings.
        /// </summary>
        protected override IEnumerable<string> GetConfiguredTemplateIDs(Connection connection)
        {
            return [connection.Sync.TemplateID];
        }

        /// <summary>
        /// A group counts as a duplicate when both its Group path and its Name match an entry
        /// already in the list. CreatePhysicalGroupConnection can return the same existing group
        /// for many devices, and this check keeps it from being added more than once.
        /// </summary>
        private static void AddGroupIfNotExists(List<Connection> groupList, Connection newGroup)
        {
            if (!groupList.Any(c => c.Group == newGroup.Group && c.Name == newGroup.Name))
            {
                groupList.Add(newGroup);
            }
        }

        /// <summary>
        /// Returns the address without its mask for the configured host type. A missing IP, or a
        /// host type outside the three cases, gives an empty string. For example, IPv4 on a device
        /// with only an IPv6 primary address yields "".
        /// </summary>
        private static string GetNetBoxHost(SyncHostType hostType, Business.NetBox.Device device)
        {
            return hostType switch
            {
                SyncHostType.Primary => device.PrimaryIp?.AddressWithoutMask ?? string.Empty,
                SyncHostType.IPv4 => device.PrimaryIp4?.AddressWithoutMask ?? string.Empty,
                SyncHostType.IPv6 => device.PrimaryIp6?.AddressWithoutMask ?? string.Empty,
                _ => string.Empty,
            };
        }

        private static string? NormalizeFilterValue(string? filterValue)
        {
            if (string.IsNullOrWhiteSpace(filterValue))
            {
                return null;
            }

            return filterValue.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Looks up the group by its full path first. Name, description, group type and creation
        /// source are set only on a group created here, so an existing group is returned unchanged.
        /// </summary>
        private Connection CreatePhysicalGroupConnection(Connection syncConnection, string path, string name, string? description = null, GroupConnectionType groupType = GroupConnectionType.Default)
        {
            var group = Context.FindConnectionGroup(path);

            if (group is null)
            {
                group = Context.CreateGroupConnection(path);
                group.Name = name;
                group.Description = description ?? "";
                group.GroupDetails.GroupType = groupType;
                group.CreationSource = syncConnection.IDString;
            }

            return group;
        }

        /// <summary>
        /// Builds one connection per device from a shared template, deriving its folder path and
        /// metadata fields. The group entries collected along the way are appended at the end.
        /// </summary>
        private List<Connection> CreateSessions(Business.NetBox.Device[] devices, Connection syncConnection, NetBoxApiClient client)
        {
            List<Connection> connections = [];
            List<Connection> groupList = [];
            List<NestedObject> regions = [];
            List<Site> sites = [];

            bool regionSearch = false;
            bool siteSearch = false;
            bool roomSearch = false;
            // Regions and sites are fetched at most once per run, before the device loop, and only
            // when the matching fields are enabled.
            bool searchForDescriptions = false;

            // When no template is produced, each device instead gets a fresh RDP connection from
            // the context, with OpenEmbedded set.
            Connection template = CreateTemplate(syncConnection, true, ConnectionType.RDPConfigured);
            var fieldsToSync = GetFieldsToSynchronize(syncConnection.Sync.Fields);

            var regionUrnField = fieldsToSync.FirstOrDefault(f => f.Field == SyncFieldName.Region);
            if (regionUrnField is not null && regionUrnField.Enabled)
            {
                regionSearch = true;
                // The full region list is loaded once, and LinkParents connects each region to its
                // parent so that GetRegionPath can build the whole chain for one region.
                regions = client.GetRegionsAsync().Result;
                RegionUtils.LinkParents(regions);
            }

            var siteUrnField = fieldsToSync.FirstOrDefault(f => f.Field == SyncFieldName.Site);
            if (siteUrnField is not null && siteUrnField.Enabled)
            {
                siteSearch = true;
            }

            var roomUrnField = fieldsToSync.FirstOrDefault(f => f.Field == SyncFieldName.Room);
            if (roomUrnField is not null && roomUrnField.Enabled)
            {
                roomSearch = true;
            }

            var descriptionField = fieldsToSync.FirstOrDefault(f => f.Field == SyncFieldName.Description);
            if (descriptionField is not null && descriptionField.Enabled)
            {
                searchForDescriptions = true;
            }

            // Sites are fetched when any location field is enabled. Region lookup needs them too,
            // because a device's region is found through its site record.
            if (regionSearch || siteSearch || roomSearch)
            {
                sites = client.GetSitesAsync().Result;
            }

            foreach (var device in devices)
            {
                List<string> groups = [];
                // The folder path starts at the destination group for every device and grows by
                // one level for each of region, site, location and cluster that applies.
                string selectedGroup = syncConnection.Sync.DestinationGroup;

                // Each device gets its own clone of the template, so setting values below never
                // changes the template or other devices.
                var connection = template?.Clone(false, true) ?? Context.CreateConnectionInstance(ConnectionType.RDPConfigured);

                if (connection is null)
                {
                    continue;
                }

                if (template is null)
                {
                    connection.OpenEmbedded = true;
                }

                string cumulativePath = string.Empty;
                // Every ancestor of the destination group gets its own group entry. For example,
                // "Servers\Lab" yields "Servers" and then "Servers\Lab".
                foreach (string dir in SplitGroupPath(syncConnection.Sync.DestinationGroup))
                {
                    cumulativePath = string.IsNullOrEmpty(cumulativePath) ? dir : $@"{cumulativePath}\{dir}";
                    AddGroupIfNotExists(groupList, CreatePhysicalGroupConnection(syncConnection, cumulativePath, dir));
                }

                //Handle Region
                if (regionSearch)
                {
                    if (device.Site?.Id is int siteId)
                    {
                        //Use the device's site to find the corresponding region
                        var site = sites.FirstOrDefault(s => s.Id == siteId);
                        // The region comes from the site record in the fetched sites list, matched
                        // by the device's site Id, not from the device itself.
                        var ownerRegions = RegionUtils.GetRegionPath(regions.FirstOrDefault(s => s.Id == site?.Region?.Id));

                        foreach (var region in ownerRegions)
                        {
                            // The slash-to-backslash replacement also affects names: a region
                            // named "EU/West" under "Servers" produces the path "Servers\EU\West",
                            // while the group keeps the name "EU/West".
                            selectedGroup = Path.Combine(selectedGroup, region.Name).Replace('/', '\\');
                            AddGroupIfNotExists(groupList, CreatePhysicalGroupConnection(syncConnection, selectedGroup, region.Name, searchForDescriptions ? region.Description : null));
                        }
                    }
                }

                if (siteSearch)
                {
                    if (device.Site?.Name is not null)
                    {
                        // The Site field is set on the connection only when site grouping is
                        // enabled and the device has a site name.
                        SetSite(connection, fieldsToSync, device.Site.Name);
                        selectedGroup = Path.Combine(selectedGroup, device.Site.Name).Replace('/', '\\');
                        // The site folder is typed as a location group. Its description, when
                        // wanted, comes from the fetched site record rather than from the device's
                        // own site reference.
                        AddGroupIfNotExists(groupList, CreatePhysicalGroupConnection(syncConnection, selectedGroup, device.Site.Name, searchForDescriptions ? sites.FirstOrDefault(s => s.Id == device.Site.Id)?.Description : null, GroupConnectionType.Location));
                    }
                }

                if (roomSearch)
                {
                    if (device.Location?.Name is not null)
                    {
                        // The NetBox location name is stored as the Room value and also becomes
                        // the next folder level, below the site.
                        SetRoom(connection, fieldsToSync, device.Location.Name);
                        selectedGroup = Path.Combine(selectedGroup, device.Location.Name).Replace('/', '\\');
                        AddGroupIfNotExists(groupList, CreatePhysicalGroupConnection(syncConnection, selectedGroup, device.Location.Name, searchForDescriptions ? device.Location.Description : null));
                    }
                }

                if (device.IsVirtualMachine)
                {
                    if (device.Cluster?.Name is not null)
                    {
                        // The cluster folder is added only for entries fetched as virtual
                        // machines, and it goes below any region, site and location levels.
                        selectedGroup = Path.Combine(selectedGroup, device.Cluster.Name).Replace('/', '\\');
                        AddGroupIfNotExists(groupList, CreatePhysicalGroupConnection(syncConnection, selectedGroup, device.Cluster.Name, searchForDescriptions ? device.Cluster.Description : null));
                    }
                }

                groups.Add(selectedGroup);

                // The accumulated folder path becomes the connection's group, and the NetBox
                // device Id string is passed alongside the device name.
                SetBasicSettings(syncConnection, connection, device.Name, device.Id.ToString(), groups.FirstOrDefault() ?? string.Empty);

                //Add the other groups to the Group column with ';' separator
                if (groups.Count > 1)
                {
                    connection.Group += string.Join(";", groups.Skip(1));
                }

                // Apply session type from NetBox custom field override
                if (device.CustomFields?.TryGetValue("session_type", out var sessionTypeObj) == true)
                {
                    string? sessionType = sessionTypeObj?.ToString()?.ToLowerInvariant();

                    connection.ConnectionType = sessionType switch
                    {
                        "rdp" => ConnectionType.RDPConfigured,
                        "ssh" => ConnectionType.PSSessionSSH,
                        "vnc" => ConnectionType.VNC,
                        "telnet" => ConnectionType.Telnet,
                        "website" => ConnectionType.Webpage,
                        _ => connection.ConnectionType,
                    };
                }

                // The host is resolved from the configured host type before it is set. When no
                // address is available it is an empty string.
                string host = GetNetBoxHost(syncConnection.Sync.SyncHostType, device);
                SetHost(syncConnection, connection, fieldsToSync, host, true);
                SetDescription(connection, fieldsToSync, device.Description ?? string.Empty);
                // Tags are joined with single spaces, and a null tag list gives an empty string.
                SetTags(connection, fieldsToSync, string.Join(" ", device.Tags ?? []));
                SetManufacturer(connection, fieldsToSync, device.DeviceType?.Manufacturer?.Name ?? string.Empty);
                SetSerialNumber(connection, fieldsToSync, device.Serial ?? string.Empty);
                SetRack(connection, fieldsToSync, device.Rack?.Name ?? string.Empty);
                SetAssetTag(connection, fieldsToSync, string.Join(" ", device.AssetTag ?? string.Empty));
                // The DeviceRole reference is preferred, with Role used when DeviceRole is null.
                // When both are null the Role field is set to an empty string.
                SetRole(connection, fieldsToSync, (device.DeviceRole ?? device.Role)?.Name ?? string.Empty);
                SetDeviceType(connection, fieldsToSync, device.DeviceType?.Model ?? string.Empty);

                connections.Add(connection);
            }

            // Group entries follow all device connections in the returned list, and each distinct
            // group path and name pair appears only once.
            connections.AddRange(groupList);

            return connections;
        }
    }
}
