using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Importers.RoyalTSV3;

/// <summary>
/// All properties stay strings as read, so dates and IDs are not parsed here.
/// </summary>
public class RoyalBase : ICredential
{
    public string CredentialId { get; set; }
    public string CredentialFromParent { get; set; }
    public string CredentialMode { get; set; }
    public string CredentialName { get; set; }
    public string CredentialPassword { get; set; }
    public string CredentialUsername { get; set; }
    public string Created { get; set; }
    public string CreatedBy { get; set; }
    public string ID { get; set; }
    public string Modified { get; set; }
    public string ModifiedBy { get; set; }
    public string Name { get; set; }
    public string ParentID { get; set; }
    public string SecureGatewayFromParent { get; set; }
    public string SecureGatewayID { get; set; }

    /// <summary>
    /// Blank or whitespace-only passwords count as no password.
    /// </summary>
    public virtual bool HasPassword => !string.IsNullOrWhiteSpace(this.CredentialPassword);
}

public class RTSZDocument
{
    /// <summary>
    /// Each child element name maps to its own subtype, so mixed items in one list deserialize into
    /// the right classes; an element with another name is not added to Items.
    /// </summary>
    [XmlElement("RoyalDocument", typeof(RoyalDocument))]
    [XmlElement("RoyalRDSConnection", typeof(RoyalRDSConnection))]
    [XmlElement("RoyalSSHConnection", typeof(RoyalSSHConnection))]
    [XmlElement("RoyalSecureGateway", typeof(RoyalSecureGateway))]
    [XmlElement("RoyalCredential", typeof(RoyalCredential))]
    [XmlElement("RoyalVNCConnection", typeof(RoyalVNCConnection))]
    [XmlElement("RoyalWebConnection", typeof(RoyalWebConnection))]
    [XmlElement("RoyalFolder", typeof(RoyalFolder))]
    public RoyalBase[] Items { get; set; }
}

public class RoyalDocument : RoyalBase
{
    public string PasswordHash { get; set; }

    /// <summary>
    /// A document counts as holding a password when it has a non-blank hash, whatever its
    /// credential password field holds.
    /// </summary>
    public override bool HasPassword => !string.IsNullOrWhiteSpace(this.PasswordHash);
}
