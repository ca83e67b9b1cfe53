/*
 * Plain data classes that XmlSerializer fills from an exported connection document. RTSZDocument
 * is the root, and its Items array holds every entry as one of the RoyalBase subclasses, chosen by
 * the element name. RoyalBase carries the identity, parent, credential and gateway fields that
 * every item shares. HasPassword is virtual, so RoyalDocument can base its answer on its own hash
 * field.
 */
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Importers.RoyalTSV3;

/// <summary>
/// All properties stay strings as read, so dates and IDs are not parsed here.
/// </summary>
public class RoyalBase : ICredential
{
    /// <summary>
    /// If an element is missing, XmlSerializer leaves its property null, so callers must handle
    /// null in any field.
    /// </summary>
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

/// <summary>
/// There is no XmlRoot attribute, so XmlSerializer expects the root element to be named
/// RTSZDocument, after the type.
/// </summary>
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
    /// <summary>
    /// The hash is kept exactly as read, and only this field decides RoyalDocument.HasPassword.
    /// </summary>
    public string PasswordHash { get; set; }

    /// <summary>
    /// A document counts as holding a password when it has a non-blank hash, whatever its
    /// credential password field holds.
    /// </summary>
    public override bool HasPassword => !string.IsNullOrWhiteSpace(this.PasswordHash);
}

public class RoyalCredential : RoyalBase
{
    /// <summary>
    /// These fields sit beside the inherited CredentialPassword and CredentialUsername. The
    /// inherited HasPassword looks only at CredentialPassword, so a credential with Password set
    /// and CredentialPassword empty still reports false.
    /// </summary>
    public string Password { get; set; }
    public string UserName { get; set; }
}

public class RoyalFolder : RoyalBase
{
    public string Description { get; set; }
}

public class RoyalRDSConnection : RoyalBase
{
    /// <summary>
    /// Flags, sizes and ports stay as raw text. Code that converts them to bool or int must cope
    /// with null or empty values from missing elements.
    /// </summary>
    public string AllowDesktopComposition { get; set; }
    public string AllowFontSmoothing { get; set; }
    public string AllowThemes { get; set; }
    public string AllowWallpaper { get; set; }
    public string AudioRedirectionMode { get; set; }
    public string BitmapPersistence { get; set; }
    public string ColorDepth { get; set; }
    public string ConnectToAdministerOrConsole { get; set; }
    public string Description { get; set; }
    public string DesktopHeight { get; set; }
    public string DesktopWidth { get; set; }
    public string DisplayMode { get; set; }
    public string Drives { get; set; }
    public string EnableWindowsKey { get; set; }
    public string PhysicalAddress { get; set; }
    public string RDPPort { get; set; }
    public string RedirectClipboard { get; set; }
    public string RedirectDevices { get; set; }
    public string RedirectDrives { get; set; }
    public string RedirectPorts { get; set; }
    public string RedirectPrinters { get; set; }
    public string RedirectSmartCards { get; set; }
    public string SmartSizing { get; set; }
    public string StartProgram { get; set; }
    public string URI { get; set; }
    public string WorkDir { get; set; }
}

public class RoyalSecureGateway : RoyalBase
{
    public string Description { get; set; }
    public string SecureGatewayHost { get; set; }
    /// <summary>
    /// The inherited HasPassword does not look at this gateway password.
    /// </summary>
    public string SecureGatewayPassword { get; set; }
    public string SecureGatewayPort { get; set; }
    public string SecureGatewayUsername { get; set; }
}

public class RoyalSSHConnection : RoyalBase
{
    public string Description { get; set; }
    /// <summary>
    /// The same class covers both kinds of connection, and only the text in this flag tells them
    /// apart.
    /// </summary>
    public string IsTelnetConnection { get; set; }
    public string Port { get; set; }
    public string URI { get; set; }
}

public class RoyalVNCConnection : RoyalBase
{
    /// <summary>
    /// The port is text and may be empty, so a caller parsing it needs a fallback for that case.
    /// </summary>
    public string Port { get; set; }
    public string SwapMouseButtons { get; set; }
    public string URI { get; set; }
    public string ViewOnly { get; set; }
}

public class RoyalWebConnection : RoyalBase
{
    /// <summary>
    /// This mapping is kept unparsed, in the same form as every other field of the model.
    /// </summary>
    public string AutoFillMapping { get; set; }
    public string Description { get; set; }
    public string URI { get; set; }
}
