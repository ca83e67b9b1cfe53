/*
 * Describes the domain folder kind: its name, domain folder icon and legacy domain icon go to the
 * base, its variables switch from group mode to domain mode, and credentials plus a credential
 * repository are enabled.
 */
using System.Data.Common;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class GroupDomainConnectionTypeDescriptor : GroupConnectionTypeDescriptor
    {
        #region Members
        #endregion

        #region Properties

        public override VariableMode VariableMode => VariableMode.Domain;
        /// <summary>
        /// Replaces the inherited GROUP prefix.
        /// </summary>
        public override string VariablePrefix => "DOMAIN";
        #endregion

        #region Constructors
        public GroupDomainConnectionTypeDescriptor() : base(BusinessResources.GroupConnectionType_Domain, GroupConnectionType.Domain, SvgNames.FolderDomain, SvgNames.Domain)
        {
            SupportCredentials = true;
            SupportCredentialRepository = true;
        }
        #endregion
    }
}
