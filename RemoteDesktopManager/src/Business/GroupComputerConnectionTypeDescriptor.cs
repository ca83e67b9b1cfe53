using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Folder type for computer entries; workstation, server and printer folders derive from it.
    /// </summary>
    public abstract class GroupComputerConnectionTypeDescriptor : GroupConnectionTypeDescriptor
    {
        #region Properties

        public override VariableMode VariableMode => VariableMode.Computer;

        public override string VariablePrefix => "COMPUTER";
        #endregion

        #region Constructors
        protected GroupComputerConnectionTypeDescriptor(string name, GroupConnectionType connectionType, string svgName, string svgLegacyName) : base(name, connectionType, svgName, svgLegacyName)
        {
            SupportCredentials = true;
            SupportCredentialRepository = true;
        }
        #endregion
    }
}
