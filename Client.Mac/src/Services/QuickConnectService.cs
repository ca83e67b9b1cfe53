using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Managers;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// Opens a session that isn't saved: the parameter's entry, else a new entry of the quick connect kind (a session
    /// kind's name, in the forms the quick connect windows store, or a template's ID), with the host, port, title,
    /// RD gateway and credentials given.
    /// </summary>
    public class QuickConnectService : IQuickConnectService
    {
        public string ServiceName => "QuickConnectService";

        public bool QuickConnect(QuickConnectParameter parameter)
        {
            var connection = parameter.Connection ?? Create(parameter.QuickConnectType);
            if (connection == null)
            {
                return false;
            }

            var types = Kernel.ConnectionTypeService;
            if (!string.IsNullOrEmpty(parameter.HostName))
            {
                types.SetHostWithPort(connection, parameter.HostName);
                connection.Name = parameter.HostName;
            }

            if (parameter.Port > 0)
            {
                types.SetHostPort(connection, parameter.Port);
            }

            if (!string.IsNullOrEmpty(parameter.TabTitle))
            {
                connection.Name = parameter.TabTitle;
            }

            if (!string.IsNullOrEmpty(parameter.RDGateway))
            {
                connection.RDP.GatewayHostname = parameter.RDGateway;
            }

            if (!string.IsNullOrEmpty(parameter.CredentialID))
            {
                connection.CredentialConnectionID = parameter.CredentialID;
            }
            else if (!string.IsNullOrEmpty(parameter.UserName))
            {
                connection.CredentialConnectionID = string.Empty;
                types.SetHostUserName(connection, parameter.UserName);
                types.SetHostDomain(connection, parameter.Domain ?? string.Empty);
                if (parameter.Password != null)
                {
                    types.SetHostPassword(connection, parameter.Password);
                }
            }

            return ConnectionManager.OpenConnection(connection, new OpenConnectionParameter(parameter.ConnectionMode)) != null;
        }

        /// <summary>
        /// The windows store the kind as the type's name (any case), "rdp"/"RDP" for RDP, "ard" for Apple Remote
        /// Desktop (the menu item's text) and "LocalWayk" for Wayk;
        /// anything else is a template's ID (null when none has it).
        /// </summary>
        private static Connection Create(string quickConnectType)
        {
            var name = string.Equals(quickConnectType, "rdp", StringComparison.OrdinalIgnoreCase) ? nameof(ConnectionType.RDPConfigured)
                : quickConnectType == "ard" ? nameof(ConnectionType.AppleRemoteDesktop)
                : quickConnectType == "LocalWayk" ? nameof(ConnectionType.Wayk) : quickConnectType;
            if (!string.IsNullOrEmpty(name) && !Guid.TryParse(name, out _) && Enum.TryParse(name, true, out ConnectionType type))
            {
                return ConnectionManager.CreateConnectionInstance(type, true);
            }

            return TemplateManager.CreateFromTemplate(quickConnectType, false);
        }
    }
}
