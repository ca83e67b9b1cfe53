/*
 * Describes the MacroScriptTools folder kind, passing its name, folder icon and legacy icon to the
 * base and enabling credentials and a credential repository.
 */
using System.Data.Common;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class GroupMacroScriptToolsConnectionTypeDescriptor : GroupConnectionTypeDescriptor
    {
        #region Members
        #endregion

        #region Properties
        
        /// <summary>
        /// Only the mode changes; the variable prefix stays the inherited GROUP.
        /// </summary>
        public override VariableMode VariableMode => VariableMode.MacroScriptTools;

        #endregion

        #region Constructors
        public GroupMacroScriptToolsConnectionTypeDescriptor() : base(BusinessResources.GroupConnectionType_MacroScriptTools, GroupConnectionType.MacroScriptTools, SvgNames.FolderMacroScriptTools, SvgNames.MacroScriptTool)
        {
            // Both flags start false in the base, so each kind must set them.
            SupportCredentials = true;
            SupportCredentialRepository = true;
        }
        #endregion
    }
}
