/*
 * Defines two group-folder descriptors, one for teams and one for credentials, that both turn on
 * credential and credential-repository support. It also adds an extension that asks a vault
 * content descriptor whether it supports the type behind an arbitrary descriptor object, by
 * pulling a connection type or VPN application out of that object.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Concurrent;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class GroupTeamConnectionTypeDescriptor : GroupConnectionTypeDescriptor
    {
        public GroupTeamConnectionTypeDescriptor() : base(
            Daldevel.RemoteDesktopManager.Properties.BusinessResources.GroupConnectionType_Team, 
            Daldevel.RemoteDesktopManager.GroupConnectionType.Team,
            Daldevel.RemoteDesktopManager.Managers.SvgNames.FolderTeam, 
            Daldevel.RemoteDesktopManager.Managers.SvgNames.Team)
        {
            // Team folders accept credentials directly and from a credential repository.
            this.SupportCredentials = true;
            this.SupportCredentialRepository = true;
        }
    }

    public class GroupCredentialsConnectionTypeDescriptor : GroupConnectionTypeDescriptor
    {
        public GroupCredentialsConnectionTypeDescriptor() : base(
            Daldevel.RemoteDesktopManager.Properties.BusinessResources.GroupConnectionType_Credentials, 
            Daldevel.RemoteDesktopManager.GroupConnectionType.Credentials,
            Daldevel.RemoteDesktopManager.Managers.SvgNames.FolderCredentials, 
            Daldevel.RemoteDesktopManager.Managers.SvgNames.Credentials)
        {
            this.SupportCredentials = true;
            this.SupportCredentialRepository = true;
        }
    }

    public static class VaultContentTypeDescriptorExtension
    {
        /// <summary>
        /// Type tests run top to bottom and the first match wins, so an object that fits more than
        /// one pattern is judged by the earliest branch. PAM descriptors supply their
        /// ConnectionType, connection descriptors GetConnectionType(), and VPN descriptors their
        /// Application.
        /// </summary>
        public static bool IsSupportedTypeByDescriptor(this VaultContentTypeDescriptor vaultContentTypeDescriptor, object descriptor)
        {
            if (descriptor is PamProviderTypeDescriptor pamProviderTypeDescriptor)
            {
                return vaultContentTypeDescriptor.IsSupportedType(pamProviderTypeDescriptor.ConnectionType);
            }
            else if (descriptor is PamTypeDescriptor pamTypeDescriptor)
            {
                return vaultContentTypeDescriptor.IsSupportedType(pamTypeDescriptor.ConnectionType);
            }
            else if (descriptor is BaseConnectionTypeDescriptor connectionTypeDescriptor)
            {
                return vaultContentTypeDescriptor.IsSupportedType(connectionTypeDescriptor.GetConnectionType());
            }
            else if (descriptor is VPNTypeDescriptor vpnTypeDescriptor)
            {
                return vaultContentTypeDescriptor.IsSupportedType(vpnTypeDescriptor.Application);
            }
            
            // A null descriptor fails every pattern and, like any unlisted type, yields false.
            return false;
        }
    }
}
