/*
 * Describes the VMware Remote Console connection type. The constructor turns on credentials,
 * credential repository, embedded and external launch, turns off pre-connect, and files the type
 * under the View category. The host, domain, username and password accessors read and write the
 * matching fields of the connection's VMRC settings directly. Static members name the console
 * executable, the default console type, and which console types count as deprecated or hidden.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class VMwareVmrcConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        private const string DefaultPath = "VMware\\VMware Remote Console";

        public VMwareVmrcConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_VMRC, ConnectionType.VMWare, SvgNames.VMwareVmrc)
        {
            this.SupportCredentialRepository = true;
            this.SupportCredentials = true;
            this.SupportEmbedded = true;
            this.SupportExternal = true;
            this.SupportPreConnect = false;
            // Host repository support is not fixed here; it copies the current value of
            // HostTypeManager.IsRepositorySupported when the descriptor is constructed.
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;
            this.ConnectionCategory = ConnectionCategory.View;
        }

        public const string APPLICATION_EXECUTABLE = "vmrc.exe";

        public static VMWareConsoleType DefaultConsoleType => VMWareConsoleType.VMRC;

        /// <summary>
        /// Ticket is the only console type marked deprecated.
        /// </summary>
        public static VMWareConsoleType[] DeprecatedConsoleTypes { get; } =
        new[]
        {
            VMWareConsoleType.Ticket,
        };

        /// <summary>
        /// WebUrl is the only console type marked hidden.
        /// </summary>
        public static VMWareConsoleType[] HiddenConsoleTypes { get; } =
        new[]
        {
            VMWareConsoleType.WebUrl,
        };

        /// <summary>
        /// Unlike the Chrome Remote Desktop getters, these getters have no null check and return
        /// stored values as they are, empty strings included.
        /// </summary>
        public override string GetHost(Connection connection)
        {
            return connection.VMRC.Hostname;
        }

        public override string GetHostDomain(Connection connection)
        {
            return connection.VMRC.Domain;
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Full)
        {
            return connection.VMRC.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.VMRC.UserName;
        }

        public override void SetHost(Connection connection, string host)
        {
            connection.VMRC.Hostname = host;
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            connection.VMRC.Domain = domain;
        }

        /// <summary>
        /// The password is stored as given, and the method returns true in every case.
        /// </summary>
        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.VMRC.Password = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.VMRC.UserName = userName;
        }
    }
}
