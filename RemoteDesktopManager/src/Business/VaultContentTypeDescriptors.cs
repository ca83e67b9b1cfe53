namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a vault of one content type may hold: the kinds of entries and of VPNs it accepts. Folders go in
    /// every vault.
    /// </summary>
    public abstract class VaultContentTypeDescriptor
    {
        public abstract VaultContentType VaultContentType { get; }

        public bool IsSupportedType(ConnectionType connectionType) => IsFolder(connectionType) || Supports(connectionType);

        /// <summary>A descriptor's type as its GetConnectionType gives it: an entry, PAM or VPN kind.</summary>
        public bool IsSupportedType(object connectionType) => connectionType switch
        {
            ConnectionType type => IsSupportedType(type),
            PamConnectionType pamType => IsSupportedType(pamType),
            VPNApplication application => IsSupportedType(application),
            _ => false,
        };

        /// <summary>PAM kinds go in a PAM vault and in one that holds every kind.</summary>
        public virtual bool IsSupportedType(PamConnectionType pamConnectionType) => false;

        /// <summary>VPNs belong to sessions: only a vault that holds every kind holds them.</summary>
        public virtual bool IsSupportedType(VPNApplication application) => false;

        protected abstract bool Supports(ConnectionType connectionType);

        /// <summary>Whether the vault takes each family of entries that the add-entry menus offer.</summary>
        public bool ContactTypeEnabled => Supports(ConnectionType.Contact);
        public bool CredentialTypeEnabled => Supports(ConnectionType.Credential);
        public bool InformationTypeEnabled => Supports(ConnectionType.DataEntry);
        public bool DocumentTypeEnabled => Supports(ConnectionType.Document);
        public bool SessionTypeEnabled => Supports(ConnectionType.RDPConfigured);
        public bool MacroScriptToolTypeEnabled => Supports(ConnectionType.SessionTool);

        private static bool IsFolder(ConnectionType connectionType)
            => connectionType is ConnectionType.Group or ConnectionType.SmartGroup or ConnectionType.VirtualGroup or ConnectionType.TemplateGroup;
    }

    /// <summary>A standard vault, where all entry types are available.</summary>
    public class VaultContentTypeEverythingDescriptor : VaultContentTypeDescriptor
    {
        public override VaultContentType VaultContentType => VaultContentType.Everything;

        public override bool IsSupportedType(VPNApplication application) => true;

        public override bool IsSupportedType(PamConnectionType pamConnectionType) => true;

        protected override bool Supports(ConnectionType connectionType) => true;
    }

    /// <summary>Secrets used in DevOps and command-line processes: credential entries.</summary>
    public class VaultContentTypeSecretsDescriptor : VaultContentTypeDescriptor
    {
        public override VaultContentType VaultContentType => VaultContentType.Secrets;

        protected override bool Supports(ConnectionType connectionType) => connectionType is ConnectionType.Credential;
    }

    /// <summary>Entries for all credential types, not only the secrets.</summary>
    public class VaultContentTypeCredentialsDescriptor : VaultContentTypeDescriptor
    {
        public override VaultContentType VaultContentType => VaultContentType.Credentials;

        protected override bool Supports(ConnectionType connectionType)
            => connectionType is ConnectionType.Credential or ConnectionType.VaultCredential or ConnectionType.SecondaryCredential;
    }

    /// <summary>Information, contacts, assets and documents helpful in a business organization.</summary>
    public class VaultContentTypeBusinessInformationDescriptor : VaultContentTypeDescriptor
    {
        public override VaultContentType VaultContentType => VaultContentType.Business;

        protected override bool Supports(ConnectionType connectionType)
            => connectionType is ConnectionType.DataEntry or ConnectionType.NoteDataEntry or ConnectionType.Contact or ConnectionType.Document
                or ConnectionType.EmbeddedDocument or ConnectionType.Information or ConnectionType.InventoryReport;
    }

    /// <summary>Privileged access: the PAM accounts, providers and their credentials.</summary>
    public class VaultContentTypePAMDescriptor : VaultContentTypeDescriptor
    {
        public override VaultContentType VaultContentType => VaultContentType.PAM;

        public override bool IsSupportedType(PamConnectionType pamConnectionType) => true;

        protected override bool Supports(ConnectionType connectionType)
            => connectionType is ConnectionType.PamAccount or ConnectionType.PamCertificate or ConnectionType.PamConnection
                or ConnectionType.PamCredentialEntry or ConnectionType.PamDatasource;
    }
}
