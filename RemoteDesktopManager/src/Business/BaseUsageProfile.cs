namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Which kinds of entries a usage profile offers when adding one; every kind by default.
    /// </summary>
    public abstract class BaseUsageProfile
    {
        public virtual bool ContactTypeEnabled => true;

        public virtual bool CredentialManagementTypeEnabled => true;

        public virtual bool DashboardEnabled => true;

        public virtual bool DocumentTypeEnabled => true;

        public virtual bool FolderTypeEnabled => true;

        public virtual bool InformationTypeEnabled => true;

        public virtual bool ITAssetManagementTypeEnabled => true;

        public virtual bool MacroScriptToolTypeEnabled => true;

        public virtual bool MiscellaneousTypeEnabled => true;

        public virtual bool SessionTypeEnabled => true;

        /// <summary>
        /// The credential kinds offered; null offers them all.
        /// </summary>
        public virtual CredentialResolverConnectionType[] SupportedCredentialTypes => null;

        public virtual bool SynchronizerTypeEnabled => true;

        public virtual bool TemplateTypeEnabled => true;

        public virtual bool VPNTypeEnabled => true;
    }
}
