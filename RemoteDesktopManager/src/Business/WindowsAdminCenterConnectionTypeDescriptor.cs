/*
 * Describes Windows Admin Center as an Infrastructure connection type that can run embedded,
 * externally or built in. Its settings live in connection.WindowsAdminCenter. A single Url field
 * serves as the host, the URL, the main URL and the parameter. GetHost parses Url down to its host
 * name, while SetHost writes its argument into Url unchanged, so a value set through SetHost may
 * not read back the same. The domain, user name and password map directly onto their own fields.
 */
using System;
using Daldevel.Platform;

using PR = Daldevel.RemoteDesktopManager.Properties.Resources;
using BR = Daldevel.RemoteDesktopManager.Properties.BusinessResources;

using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class WindowsAdminCenterConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public WindowsAdminCenterConnectionTypeDescriptor() : base(BR.ConnectionType_WindowsAdminCenter, ConnectionType.WindowsAdminCenter, SvgNames.WindowsAdminCenter)
        {
            ConnectionCategory = ConnectionCategory.Infrastructure;
            SupportEmbedded = true;
            SupportExternal = true;
            SupportBuiltIn = true;

            SupportConnectionOverrides = true;
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        /// <summary>
        /// These terms add matches beyond the display name, and each access builds a new array.
        /// </summary>
        public override string[] Keywords
            => new[]
            {
                "Windows Admin Center",
                "WAC",
                "RMM"
            };

        public override string GetHost(Connection connection)
        {
            // TryCreate fails for a null Url, a relative value or a bare name such as "server01".
            // In those cases url stays null and GetHost returns null. With a full URL that
            // includes a scheme and a port, only the host part is returned.
            Uri.TryCreate(connection.WindowsAdminCenter.Url, UriKind.Absolute, out var url);
            return url?.Host;
        }

        public override string GetHostDomain(Connection connection)
        {
            return connection.WindowsAdminCenter.Domain;
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.All)
        {
            return connection.WindowsAdminCenter.Password;
        }

        public override string GetHostUrl(Connection connection)
        {
            // GetHostUrl and GetHostUrlMain return the same stored Url.
            return connection.WindowsAdminCenter.Url;
        }

        public override string GetHostUrlMain(Connection connection)
        {
            return connection.WindowsAdminCenter.Url;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.WindowsAdminCenter.UserName;
        }

        public override string GetParameter(Connection connection)
        {
            return connection.WindowsAdminCenter.Url;
        }

        public override void SetHost(Connection connection, string host)
        {
            // The value becomes the whole Url with no scheme added. A bare host name set here
            // therefore makes GetHost return null.
            connection.WindowsAdminCenter.Url = host;
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            connection.WindowsAdminCenter.Domain = domain;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.WindowsAdminCenter.Password = password;
            // This always reports success, because the value is stored with no checks.
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.WindowsAdminCenter.UserName = userName;
        }
    }
}
