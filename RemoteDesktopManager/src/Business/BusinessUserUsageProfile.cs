namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The business user's profile: credentials, information, contacts, documents, folders and
    /// templates, without the IT kinds (sessions, macros and scripts, VPNs, synchronizers, IT assets).
    /// </summary>
    public class BusinessUserUsageProfile : BaseUsageProfile
    {
        public override bool ITAssetManagementTypeEnabled => false;

        public override bool MacroScriptToolTypeEnabled => false;

        public override bool SessionTypeEnabled => false;

        public override bool SynchronizerTypeEnabled => false;

        public override bool VPNTypeEnabled => false;
    }
}
