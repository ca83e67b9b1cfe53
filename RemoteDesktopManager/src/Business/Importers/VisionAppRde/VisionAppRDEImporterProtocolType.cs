namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The protocol of an imported session, from its ConnectionProperties block. None: no block gives a known
    /// protocol; Other: an external-application session.
    /// </summary>
    public enum VisionAppRDEImporterProtocolType
    {
        None,
        RemoteDesktop,
        RemoteVnc,
        Ssh,
        Citrix,
        Telnet,
        Web,
        Other
    }
}
