/*
 * Fronts VPNService for the VPN that an entry opens before it connects: descriptors, inherited VPN
 * settings, credentials and modes, opening, closing, checking state, and building online-check
 * parameters. It also owns two lists that last for the whole run and concern data sources'
 * before-connect VPNs. One holds the IDs of data sources whose VPN has been opened or tried; the
 * other pairs each opened VPN entry with its data source's ID. Nothing in this class adds to or
 * removes from either list, so the code that opens and closes those VPNs keeps the two lists in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The attribute applies to the whole class, so unused-parameter warnings are silenced for
    /// every member.
    /// </summary>
    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
    internal static class VPNManager
    {
        internal static VPNTypeDescriptor[] Descriptors { get { return VPNService.Descriptors; } }

        /// <summary>
        /// The VPN entries opened for a data source before it loads (its before-connect VPN file), with the data
        /// source's ID, so that the data source's VPN button can close them again.
        /// </summary>
        internal static List<KeyValuePair<Guid, Connection>> OpenedVpnConnectionsWithLinkedDataSourceIDs { get; } = new List<KeyValuePair<Guid, Connection>>();

        /// <summary>The data sources whose before-connect VPN was opened (or tried) in this run: it opens once per run.</summary>
        internal static List<Guid> VpnOpenedOnFirstConnectDataSourceIDs { get; } = new List<Guid>();

        internal static VpnResult AddVPNGroupInfoAfterPing(Connection connection)
        {
            return VPNService.AddVPNGroupInfoAfterPing(connection);
        }

        internal static void ApplyInheritedVPN(Connection connection)
        {
            VPNService.ApplyInheritedVPN(connection);
        }

        internal static VPNTypeDescriptor Find(VPNApplication vpnApplication, string applicationSubType)
        {
            return VPNService.Find(vpnApplication, applicationSubType);
        }

        internal static object FindNetworkInterface(VPNConnection vpn)
        {
            return null;
        }

        /// <summary>
        /// Starts from the entry's own VPN descriptor.
        /// </summary>
        internal static VPNTypeDescriptor GetInheritedVPNDescriptor(Connection connection, bool isApplicationInherited, bool isConnectModeInherited)
        {
            // Reads connection.VPN without a null check, so both the connection and its VPN must
            // be non-null.
            return GetInheritedVPNDescriptor(connection, isApplicationInherited, isConnectModeInherited, connection.VPN.VPNTypeDescriptor);
        }

        internal static VPNTypeDescriptor GetInheritedVPNDescriptor(Connection connection, bool isApplicationInherited, bool isConnectModeInherited, VPNTypeDescriptor originalTypeDescriptor)
        {
            return VPNService.GetInheritedVPNDescriptor(connection, isApplicationInherited, isConnectModeInherited, originalTypeDescriptor);
        }

        internal static VPNMode GetInheritedVPNMode(Connection connection)
        {
            return VPNService.GetInheritedVPNMode(connection);
        }
        /// <summary>
        /// inheritedGroups and engine default to null and are passed on as given. The service
        /// decides what null means for each.
        /// </summary>
        internal static Connection GetInheritedVPNConnection(Connection connection, Connection[] inheritedGroups =null, ConnectionEngine engine= null)
        {
            return VPNService.GetInheritedVPNConnection(connection, inheritedGroups, engine);
        }
        internal static Connection GetInheritedVPNCredentialConnection(Connection connection, Connection[] inheritedGroups = null, ConnectionEngine engine = null)
        {
            return VPNService.GetInheritedVPNCredentialConnection(connection, inheritedGroups, engine);
        }

        internal static OpenedConnection[] GetOpenedConnections(System.Diagnostics.Process[] processesCached = null)
        {
            return VPNService.GetOpenedConnections();
        }

        /// <summary>
        /// The default of a nullable enum is null, so leaving application out passes no application
        /// to the service.
        /// </summary>
        internal static bool IsLinkableVPN(Connection connection, VPNApplication? application = default)
        {
            return VPNService.IsLinkableVPN(connection, application);
        }

        /// <summary>
        /// forceClose defaults to false and is passed on unchanged.
        /// </summary>
        internal static bool CloseVPN(Connection connection, bool forceClose = false)
        {
            return VPNService.CloseVPN(connection, forceClose);
        }

        internal static bool IsOpened(Connection connection)
        {
            return VPNService.IsOpened(connection);
        }
        internal static VpnResult OpenVPN(Connection connection, OpenConnectionParameter parameter = null)
        {
            return VPNService.OpenVPN(connection, parameter);
        }

        internal static IsOnlineParameter ToVPNIsOnlineParameter(Connection connection)
        {
            return VPNService.ToVPNIsOnlineParameter(connection);
        }
    }
}
