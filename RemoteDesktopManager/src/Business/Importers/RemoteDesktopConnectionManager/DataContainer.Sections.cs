using System.Xml.Serialization;

// The rest of the RDCMan 2.7 file's schema types that DataContainer.cs's RDCManFile names (written from RDCMV27Importer,
// which reads them): a group, a server, their properties and their settings sections, each section with its
// "inherit" attribute.

namespace Daldevel.RemoteDesktopManager.Business.Importers.RemoteDesktopConnectionManager
{
public class properties {
    [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string name { get; set; }
}

public class group {
    [XmlElement("properties")]
    public properties[] properties { get; set; }

    /// <summary>The groups nested in this one.</summary>
    [XmlElement("group")]
    public group[] subGroup { get; set; }

    [XmlElement("server", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public groupServer[] server { get; set; }

    [XmlElement("logonCredentials")]
    public logonCredentials[] logonCredentials { get; set; }

    [XmlElement("connectionSettings")]
    public connectionSettings[] connectionSettings { get; set; }

    [XmlElement("gatewaySettings")]
    public gatewaySettings[] gatewaySettings { get; set; }

    [XmlElement("remoteDesktop")]
    public remoteDesktop[] remoteDesktop { get; set; }

    [XmlElement("localResources")]
    public localResources[] localResources { get; set; }

    [XmlElement("securitySettings")]
    public securitySettings[] securitySettings { get; set; }

    [XmlElement("displaySettings")]
    public displaySettings[] displaySettings { get; set; }
}

public class groupServer {
    [XmlElement("properties")]
    public groupServerProperties groupServerProperties { get; set; }

    [XmlElement("logonCredentials")]
    public logonCredentials[] logonCredentials { get; set; }

    [XmlElement("connectionSettings")]
    public connectionSettings[] connectionSettings { get; set; }

    [XmlElement("gatewaySettings")]
    public gatewaySettings[] gatewaySettings { get; set; }

    [XmlElement("remoteDesktop")]
    public remoteDesktop[] remoteDesktop { get; set; }

    [XmlElement("localResources")]
    public localResources[] localResources { get; set; }

    [XmlElement("securitySettings")]
    public securitySettings[] securitySettings { get; set; }

    [XmlElement("displaySettings")]
    public displaySettings[] displaySettings { get; set; }
}

public class groupServerProperties {
    public string displayName { get; set; }

    public string name { get; set; }

    public string comment { get; set; }
}

public class logonCredentials {
    public string userName { get; set; }

    public string domain { get; set; }

    [XmlAttribute]
    public string inherit { get; set; }
}

public class connectionSettings {
    public string connectToConsole { get; set; }

    public string startProgram { get; set; }

    public string workingDir { get; set; }

    /// <summary>The schema's default port when the section leaves it out.</summary>
    public string port { get; set; } = "3389";

    [XmlAttribute]
    public string inherit { get; set; }
}

public class gatewaySettings {
    [XmlAttribute]
    public string inherit { get; set; }
}

public class remoteDesktop {
    public string size { get; set; }

    public string sameSizeAsClientArea { get; set; }

    public string fullScreen { get; set; }

    public string colorDepth { get; set; }

    [XmlAttribute]
    public string inherit { get; set; }
}

public class localResources {
    public string audioRedirection { get; set; }

    public string audioRedirectionQuality { get; set; }

    public string audioCaptureRedirection { get; set; }

    public string keyboardHook { get; set; }

    public string redirectClipboard { get; set; }

    public string redirectDrives { get; set; }

    public string redirectPorts { get; set; }

    public string redirectPrinters { get; set; }

    public string redirectSmartCards { get; set; }

    [XmlAttribute]
    public string inherit { get; set; }
}

public class securitySettings {
    public string authentication { get; set; }

    [XmlAttribute]
    public string inherit { get; set; }
}
}
