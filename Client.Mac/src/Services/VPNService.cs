using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The VPN kinds Kernel hands out (every VPNTypeDescriptor class of the core and of this program with a constructor
    /// taking nothing) and the VPN open/close machinery over them: a kind's opener comes from its descriptor
    /// (CreateOpener, through the registered IVPNOpenerFactory); the VPNs opened here are kept until they are closed.
    /// An entry inherits its VPN from the nearest parent folder that holds one, or from its data source.
    /// </summary>
    public class VPNService : IVPNService
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, VpnResult> opened = new Dictionary<string, VpnResult>();
        private VPNTypeDescriptor[] descriptors;

        public string ServiceName => "VPNService";

        public VPNTypeDescriptor[] Descriptors => descriptors ??= DescriptorLoader.CreateAll<VPNTypeDescriptor>();

        IConnectionTypeDescriptor[] IBaseConnectionTypeService.Descriptors => Descriptors;

        public VPNTypeDescriptor Find(VPNApplication connectionType, string connectionSubType)
            => Descriptors.FirstOrDefault(d => d.IsOfType(connectionType, connectionSubType));

        public bool IsExcludedType(VPNTypeDescriptor vpnTypeDescriptor) => ConnectionManager.IsExcludedType(vpnTypeDescriptor);

        /// <summary>
        /// No caller in this version, and the tree doesn't show what a VPN group's ping adds (D6).
        /// </summary>
        public VpnResult AddVPNGroupInfoAfterPing(Connection connection) => throw new NotSupportedException();

        /// <summary>
        /// An entry set to inherit its VPN gets a copy of the settings that apply to it (its parent folder's, or its
        /// data source's); its own ID stays on the copy.
        /// </summary>
        public void ApplyInheritedVPN(Connection connection)
        {
            if (connection == null || !IsInherited(connection.VPN))
            {
                return;
            }

            var holder = GetVPNHolder(connection);
            var vpn = holder != null && holder != connection ? holder.VPN : connection.VPN.Application == VPNApplication.InheritFromDataSource ? EngineCurrencyManager.FromConnection(connection)?.DataSource?.VPN : null;
            if (vpn == null)
            {
                return;
            }

            var copy = vpn.Clone();
            copy.Cid = connection.ID;
            connection.VPN = copy;
        }

        /// <summary>
        /// Closes the entry's VPN through its kind's opener. Unless forced (the user's own close), a VPN whose close
        /// mode isn't on-disconnect stays open.
        /// </summary>
        public bool CloseVPN(Connection connection, bool forceClose = false)
        {
            var vpnConnection = Resolve(connection);
            if (vpnConnection == null || (!forceClose && !vpnConnection.VPN.AutoClose))
            {
                return false;
            }

            var descriptor = Find(vpnConnection.VPN.Application, vpnConnection.VPN.ApplicationSubType);
            var opener = descriptor?.SupportVPNClose == true ? descriptor.CreateOpener() : null;
            if (opener == null)
            {
                return false;
            }

            VpnResult result;
            lock (sync)
            {
                opened.Remove(Key(connection), out result);
            }

            return opener.Close(result?.Name ?? vpnConnection.VPN.VPNName, vpnConnection);
        }

        public string[] GetAllVPNGroupName(Connection[] connections)
            => (connections ?? []).Select(c => c.VPN.VPNGroupName).Where(n => !string.IsNullOrEmpty(n)).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();

        /// <summary>
        /// With an inherited kind or mode, the kind of the settings that apply; else the original.
        /// </summary>
        public VPNTypeDescriptor GetInheritedVPNDescriptor(Connection connection, bool isApplicationInherited, bool isConnectModeInherited, VPNTypeDescriptor originalTypeDescriptor)
        {
            if (!isApplicationInherited && !isConnectModeInherited)
            {
                return originalTypeDescriptor;
            }

            var vpnConnection = Resolve(connection);
            return vpnConnection == null ? originalTypeDescriptor : Find(vpnConnection.VPN.Application, vpnConnection.VPN.ApplicationSubType) ?? originalTypeDescriptor;
        }

        /// <summary>
        /// The entry the entry depends on as its VPN (TemporaryAccessManager.GetLinkedConnections): the session named by
        /// the VPN settings that apply (the entry's own, else its folder's), for the kinds that open through another
        /// entry (those VPNConnection.VPNName looks up); null for the other kinds.
        /// </summary>
        public Connection GetInheritedVPNConnection(Connection connection, Connection[] inheritedGroups = null, ConnectionEngine engine = null)
        {
            var vpn = GetVPNHolder(connection, inheritedGroups, engine)?.VPN;
            return vpn?.Application is VPNApplication.ExistingSession or VPNApplication.SSH or VPNApplication.ExistingProxyTunnel
                ? (engine ?? EngineCurrencyManager.FromConnection(connection))?.FindConnection(vpn.ExistingSessionID)
                : null;
        }

        /// <summary>
        /// The entry whose VPN settings apply: the entry itself, else the nearest parent folder that doesn't inherit
        /// (groups walked from the last, as the credential inheritance does); null when none holds one.
        /// </summary>
        private static Connection GetVPNHolder(Connection connection, Connection[] inheritedGroups = null, ConnectionEngine engine = null)
        {
            if (connection == null)
            {
                return null;
            }

            if (!IsInherited(connection.VPN))
            {
                return connection;
            }

            inheritedGroups ??= GroupConnectionTypeManager.GetInheritedGroups(connection, true, engine);
            for (int i = inheritedGroups.Length - 1; i > -1; i--)
            {
                var group = inheritedGroups[i];
                if (group != null && group != connection && !IsInherited(group.VPN))
                {
                    return group;
                }
            }

            return null;
        }

        /// <summary>
        /// The credential entry linked to the VPN settings that apply to the entry.
        /// </summary>
        public Connection GetInheritedVPNCredentialConnection(Connection connection, Connection[] inheritedGroups = null, ConnectionEngine engine = null)
        {
            var vpnConnection = GetVPNHolder(connection, inheritedGroups, engine);
            var id = vpnConnection?.VPN.VPNCredentialConnectionID;
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            engine ??= EngineCurrencyManager.FromConnection(vpnConnection);
            return engine?.FindConnection(id);
        }

        public VPNMode GetInheritedVPNMode(Connection connection) => Resolve(connection)?.VPN.Mode ?? VPNMode.None;

        public OpenedConnection[] GetOpenedConnections() => Descriptors.SelectMany(d => d.GetOpenedConnections() ?? []).ToArray();

        /// <summary>
        /// An entry another entry can use as its VPN (an existing session): a session entry, not a folder, credential,
        /// data entry, document, contact or tool; with a VPN kind given, one whose own VPN isn't that kind (no loop).
        /// </summary>
        public bool IsLinkableVPN(Connection connection, VPNApplication? application = null)
        {
            if (connection == null || !ConnectionDefinitionManager.IsSessionType(connection))
            {
                return false;
            }

            return application == null || connection.VPN.Application != application.Value || !connection.VPN.Enabled;
        }

        /// <summary>
        /// Open when this service opened it and its process (if any) still runs, or when its kind finds it open.
        /// </summary>
        public bool IsOpened(Connection connection)
        {
            var vpnConnection = Resolve(connection);
            if (vpnConnection == null)
            {
                return false;
            }

            lock (sync)
            {
                if (opened.TryGetValue(Key(connection), out var result))
                {
                    if (result.Process == null || !result.Process.HasExited)
                    {
                        return true;
                    }

                    opened.Remove(Key(connection));
                }
            }

            return Find(vpnConnection.VPN.Application, vpnConnection.VPN.ApplicationSubType)?.IsOpened(vpnConnection) ?? false;
        }

        /// <summary>
        /// Opens the entry's VPN (inherited settings applied to a copy, so an entry being edited keeps its own) through
        /// its kind's opener, also for the kinds the user can't open on their own (SupportVPNOpen: the menu's Open VPN,
        /// not the entry's open); an opened result is kept
        /// for IsOpened and CloseVPN. Null when no kind or opener serves it.
        /// </summary>
        public VpnResult OpenVPN(Connection connection, OpenConnectionParameter parameter = null)
        {
            if (connection == null)
            {
                return null;
            }

            if (IsInherited(connection.VPN))
            {
                connection = connection.Clone(false, false);
                ApplyInheritedVPN(connection);
            }

            var descriptor = Find(connection.VPN.Application, connection.VPN.ApplicationSubType);
            var opener = descriptor?.CreateOpener();
            var result = opener?.Open(connection, parameter);
            if (result != null && result.Opened)
            {
                lock (sync)
                {
                    opened[Key(connection)] = result;
                }
            }

            return result;
        }

        /// <summary>
        /// The address the VPN check pings: the VPN's custom host (and port), else the entry's own.
        /// </summary>
        public IsOnlineParameter ToVPNIsOnlineParameter(Connection connection)
        {
            var vpn = connection.VPN;
            return string.IsNullOrEmpty(vpn.PingCustomHost)
                ? connection.ToIsOnlineParameter()
                : vpn.PingCustomPort > 0 ? new IsOnlineParameter(vpn.PingCustomHost, vpn.PingCustomPort) : new IsOnlineParameter(vpn.PingCustomHost);
        }

        /// <summary>
        /// Tells the user the VPN is being waited for (seconds in the message), then waits the time given (ms).
        /// </summary>
        public void ShowWaitVPN(int waitTime)
        {
            Kernel.UIService.ShowWaitingForVPN(waitTime / 1000);
            Thread.Sleep(waitTime);
        }

        private static bool IsInherited(VPNConnection vpn)
            => vpn.Mode is VPNMode.Inherit or VPNMode.Inherited or VPNMode.InheritFromParent or VPNMode.InheritGroup
               || vpn.Application is VPNApplication.Inherit or VPNApplication.Inherited or VPNApplication.InheritFromDataSource;

        /// <summary>
        /// The entry's VPN settings holder, or a copy carrying its data source's settings.
        /// </summary>
        private Connection Resolve(Connection connection)
        {
            if (connection == null || !IsInherited(connection.VPN))
            {
                return connection;
            }

            var holder = GetVPNHolder(connection);
            if (holder != null || connection.VPN.Application != VPNApplication.InheritFromDataSource)
            {
                return holder;
            }

            var copy = connection.Clone(false, false);
            ApplyInheritedVPN(copy);
            return IsInherited(copy.VPN) ? null : copy;
        }

        /// <summary>
        /// One key per VPN (the settings that apply, not the entry): entries sharing a folder's VPN share it.
        /// </summary>
        private string Key(Connection connection)
        {
            var vpn = (Resolve(connection) ?? connection).VPN;
            return string.Join("|", vpn.Application, vpn.ApplicationSubType, vpn.VPNName, vpn.ExecutableFileName, vpn.OpenArguments, vpn.ExistingSessionID);
        }
    }
}
