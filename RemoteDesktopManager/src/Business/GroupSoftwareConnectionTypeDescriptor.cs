/*
 * Describes the software folder kind: its name, software folder icon and legacy software icon go
 * to the base, and credentials and a credential repository are enabled.
 */
using System.Data.Common;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class GroupSoftwareConnectionTypeDescriptor : GroupConnectionTypeDescriptor
    {
        #region Members
        #endregion

        #region Properties

        /// <summary>
        /// Software mode and the SOFTWARE prefix replace the base's Group mode and GROUP prefix for
        /// variables in these folders.
        /// </summary>
        public override VariableMode VariableMode => VariableMode.Software;

        public override string VariablePrefix => "SOFTWARE";
        #endregion

        #region Constructors
        public GroupSoftwareConnectionTypeDescriptor() : base(BusinessResources.GroupConnectionType_Software, GroupConnectionType.Software, SvgNames.FolderSoftware, SvgNames.Software)
        {
            SupportCredentials = true;
            SupportCredentialRepository = true;
        }
        #endregion
    }
}
