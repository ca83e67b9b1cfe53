/*
 * Maps the ILO connection type's generic host, credential and URL operations onto the connection's
 * ILO object, where a single Url field holds the address. GetHost parses that Url and returns only
 * its host name, while GetHostUrl, GetHostUrlMain and GetParameter return the Url unchanged. User
 * name, password and domain are read and written through a cast of the ILO object to
 * WebConnection, so that object must be a WebConnection for those calls to succeed.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ILOConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public ILOConnectionTypeDescriptor() :
            base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_Ilo, ConnectionType.ILO, SvgNames.HPILo)
        {
            this.ConnectionCategory = ConnectionCategory.GroupRemoteManagement;
            this.SupportEmbedded = true;
            this.SupportExternal = true;
            this.SupportReconnectEmbedded = true;
            this.SupportBuiltIn = true;
            this.SupportConnectionOverrides = true;
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        public override string DefaultOS
        {
            get
            {
                return "None";
            }
        }

        public override string[] Keywords
        {
            get
            {
                return new string[] { "HP", "ILO", "RMM" };
            }
        }

        public override string GetHost(Connection connection)
        {
            Uri.TryCreate(connection.ILO.Url, UriKind.Absolute, out Uri url);
            return url?.Host;
        }

        public override string GetHostDomain(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            return ((WebConnection)connection.ILO).Domain;
        }

        public override string GetHostPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, CredentialResolveMode resolving = CredentialResolveMode.ResolveWithDescriptor)
        {
            return ((WebConnection)connection.ILO).Password;
        }

        public override string GetHostUrl(Connection connection)
        {
            return connection.ILO.Url;
        }

        public override string GetHostUrlMain(Connection connection)
        {
            return connection.ILO.Url;
        }

        public override string GetHostUserName(Connection connection)
        {
            return ((WebConnection)connection.ILO).UserName;
        }

        public override string GetParameter(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            return connection.ILO.Url;
        }

        public override void SetHost(Connection connection, string host)
        {
            // The given value replaces the whole Url, so any scheme or path in the old Url is
            // lost. GetHost then returns a host only if the new value parses as an absolute URI.
            connection.ILO.Url = host;
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            ((WebConnection)connection.ILO).Domain = domain;
        }

        public override bool SetHostPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, string password)
        {
            ((WebConnection)connection.ILO).Password = password;
            // Always reports success once the password is stored on the WebConnection.
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            ((WebConnection)connection.ILO).UserName = userName;
        }
    }
}
